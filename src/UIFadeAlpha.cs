/*
 * Builds DOTween fade sequences for the base animation class. Go fades a CanvasGroup to ToAlpha,
 * back fades it to FromAlpha, and go-back fades the Graphic's alpha out and back. When the needed
 * component is missing, each property returns an empty sequence.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class UIFadeAlpha : UIAnimationBehaviour {

    public float ToAlpha;
    public float Duration = 0.5f;
    public float FromAlpha = 1.0f;

    protected override Sequence PursueGoSequence {
        get {
            Sequence sequence = DOTween.Sequence();
            CanvasGroup cg = this.gameObject.GetComponent<CanvasGroup>();
            if (cg)
            {
                // Append returns the sequence itself, so OutCirc eases the whole sequence; each
                // leg lasts half of Duration, which is 0.25s with the default 0.5.
                sequence.Append(cg.DOFade(ToAlpha, Duration * 0.5f)).SetEase(Ease.OutCirc);
            }
            
            return sequence;
        }
    }
    
    protected override Sequence PursueBackSequence {
        get {
            Sequence sequence = DOTween.Sequence();
            CanvasGroup cg = this.gameObject.GetComponent<CanvasGroup>();
            if (cg)
            {
                sequence.Append(cg.DOFade(FromAlpha, Duration * 0.5f));
            }
            return sequence;
        }
    }

    protected override Sequence PursueGoBackSequence {
        get {
            Sequence sequence = DOTween.Sequence();
            Graphic target = this.gameObject.GetComponent<Graphic>();
            if (target)
            {
                // This uses the Graphic rather than the CanvasGroup, and the two legs together
                // take the full Duration.
                sequence.Append(target.DOFade(ToAlpha, Duration * 0.5f));
                sequence.Append(target.DOFade(FromAlpha, Duration * 0.5f));
            }

            return sequence;
        }
    }
}
