/*
 * Moves the object along local Y and logs each time a sequence is built. Back goes to 20 in
 * Duration*0.5 and then to 0 in Duration*0.15. Go-back rises to Size in 0.125s, climbs to 300 over
 * a fixed 5.5s, then falls to 0 in 0.425s, about 6.05s with defaults. SetEase acts on the whole
 * sequence, so the last OutCirc call shapes its timeline.
 */
using UnityEngine;
using DG.Tweening;


public class UIPopAnim : UIAnimationBehaviour {
    public float Duration = 0.5f;
    public float Size = 0.1f;
    
    protected override Sequence PursueGoSequence {
        get {
            Sequence bsequence = DOTween.Sequence();
            Debug.Log("PursueGoSequence");
            bsequence.Append(transform.DOLocalMoveY(Size, Duration * 0.25f));
            return bsequence;
        }
    }
    protected override Sequence PursueBackSequence {
        get {
            Debug.Log("PursueBackSequence");
            Sequence bsequence = DOTween.Sequence();
            bsequence.Pause();
            bsequence.Append(transform.DOLocalMoveY(20f, Duration * 0.5f));
            bsequence.Append(transform.DOLocalMoveY(0f, Duration * 0.15f)).SetEase(Ease.OutCirc);
            return bsequence;
        }
    }
    protected override Sequence PursueGoBackSequence {
        get {
            Debug.Log("PursueGoBackSequence");
            Sequence bsequence = DOTween.Sequence();
            bsequence.Pause();
            bsequence.Append(transform.DOLocalMoveY(Size, Duration * 0.25f)).SetEase(Ease.OutCirc);
            bsequence.Append(transform.DOLocalMoveY(300f, 5.5f)).SetEase(Ease.OutCirc);
            bsequence.Append(transform.DOLocalMoveY(0f, Duration * 0.85f)).SetEase(Ease.OutCirc);
            return bsequence;
        }
    }
}
