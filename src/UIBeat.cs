/*
 * Pulses the uniform scale to 1 + Size and back to 1, without easing calls. With defaults, go
 * reaches 1.1 in 0.125s and back returns to 1 in 0.375s. Go-back chains both steps, so one pulse
 * lasts exactly Duration, which is 0.5s.
 */
using UnityEngine;
using DG.Tweening;

public class UIBeat : UIAnimationBehaviour {
    public float Duration = 0.5f;
    public float Size = 0.1f;
    
    protected override Sequence PursueGoSequence {
        get {
            Sequence bsequence = DOTween.Sequence();
            bsequence.Append(transform.DOScale(1.0f + Size, Duration * 0.25f));
            return bsequence;
        }
    }
    protected override Sequence PursueBackSequence {
        get {
            Sequence bsequence = DOTween.Sequence();
            bsequence.Pause();
            bsequence.Append(transform.DOScale(1.0f, Duration * 0.75f));
            return bsequence;
        }
    }
    protected override Sequence PursueGoBackSequence {
        get {
            Sequence bsequence = DOTween.Sequence();
            bsequence.Pause();
            bsequence.Append(transform.DOScale(1.0f + Size, Duration * 0.25f));
            bsequence.Append(transform.DOScale(1.0f, Duration * 0.75f));
            return bsequence;
        }
    }
}
