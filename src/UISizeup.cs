/*
 * Scales the object uniformly. Go reaches 1 + Size*1.5 (1.15 with defaults) in Duration*0.5, which
 * is 0.25s. Back ignores Duration: it moves to 1.05 over 0.4s, then to 1 over 0.2s with OutCirc on
 * the whole sequence. Go-back runs 1.15, then 1.1, then 1 in 0.25s, 0.25s and 0.2s, 0.7s in total.
 */
using UnityEngine;
using DG.Tweening;

public class UISizeup : UIAnimationBehaviour {
    public float Duration = 0.5f;
    public float Size = 0.1f;
    
    protected override Sequence PursueGoSequence {
        get {
            Sequence bsequence = DOTween.Sequence();
            bsequence.Pause();
            bsequence.Append(transform.DOScale(1.0f + Size * 1.5f, Duration * 0.5f));
            return bsequence;
        }
    }
    protected override Sequence PursueBackSequence {
        get {
            Sequence bsequence = DOTween.Sequence();
            bsequence.Pause();
            bsequence.Append(transform.DOScale(1.05f, 0.4f));
            bsequence.Append(transform.DOScale(1f, 0.2f)).SetEase(Ease.OutCirc);
            return bsequence;
        }
    }
    protected override Sequence PursueGoBackSequence {
        get {
            Sequence bsequence = DOTween.Sequence();
            bsequence.Pause();
            bsequence.Append(transform.DOScale((1.0f + Size * 1.5f), Duration * 0.5f));
            bsequence.Append(transform.DOScale(1.0f + Size, Duration * 0.5f));
            bsequence.Append(transform.DOScale(1f, 0.2f));
            return bsequence;
        }
    }
}
