/*
 * Moves the object along local Y to Size and back to 0. SetEase is called on the Sequence returned
 * by Append, so OutCirc applies to the whole sequence timeline. With Duration 0.5, go and back
 * each take 0.375s. Go-back rises in 0.125s and falls in 0.375s, for 0.5s in total.
 */
using UnityEngine;
using DG.Tweening;

public class UIBadgeAnim : UIAnimationBehaviour {
    public float Duration = 0.5f;
    public float Size = 0.1f;
    
    protected override Sequence PursueGoSequence {
        get {
            Sequence bsequence = DOTween.Sequence();
            bsequence.Append(transform.DOLocalMoveY(Size, Duration * 0.75f)).SetEase(Ease.OutCirc);
            return bsequence;
        }
    }
    protected override Sequence PursueBackSequence {
        get {
            Debug.Log("Button : PursueBackSequence");
            Sequence bsequence = DOTween.Sequence();
            bsequence.Pause();
            bsequence.Append(transform.DOLocalMoveY(0f, Duration * 0.75f)).SetEase(Ease.OutCirc);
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
