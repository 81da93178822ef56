/*
 * Moves the object along local Y to Size and back to 0. Go and back keep DOTween's default ease.
 * Go-back calls SetEase on the returned Sequence, so OutCirc shapes its whole timeline. With
 * Duration 0.5, go takes 0.125s, back 0.375s, and go-back 0.5s in total.
 */
using UnityEngine;
using DG.Tweening;



public class UIButtonAnim : UIAnimationBehaviour {
    public float Duration = 0.5f;
    public float Size = 0.1f;
    
    protected override Sequence PursueGoSequence {
        get {
            Sequence bsequence = DOTween.Sequence();
            bsequence.Append(transform.DOLocalMoveY(Size, Duration * 0.25f));
            return bsequence;
        }
    }
    protected override Sequence PursueBackSequence {
        get {
            Debug.Log("Button : PursueBackSequence");
            Sequence bsequence = DOTween.Sequence();
            bsequence.Pause();
            bsequence.Append(transform.DOLocalMoveY(0f, Duration * 0.75f));
            return bsequence;
        }
    }
    protected override Sequence PursueGoBackSequence {
        get {
            Sequence bsequence = DOTween.Sequence();
            bsequence.Pause();
            bsequence.Append(transform.DOLocalMoveY(Size, Duration * 0.25f)).SetEase(Ease.OutCirc);
            bsequence.Append(transform.DOLocalMoveY(0f, Duration * 0.75f)).SetEase(Ease.OutCirc);
            return bsequence;
        }
    }
}
