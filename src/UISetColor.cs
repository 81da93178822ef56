/*
 * Builds DOTween sequences that tint the object's Graphic color. Go tints to ToColor, back tints
 * to FromColor, and go-back tints to ToColor and then to FromColor. Without a Graphic, each
 * property returns an empty sequence.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UISetColor : UIAnimationBehaviour
{

    public float Duration = 0.5f;
    public Color ToColor = Color.black;
    public Color FromColor = Color.white;

    protected override Sequence PursueGoSequence {
        get {
            Sequence sequence = DOTween.Sequence();
            Graphic target = this.gameObject.GetComponent<Graphic>();
            if (target)
            {
                // Each leg is half of Duration, so with the default 0.5 a one-way tint takes
                // 0.25s.
                sequence.Append(target.DOColor(ToColor, Duration * 0.5f));
            }
            
            return sequence;
        }
    }
    
    protected override Sequence PursueBackSequence {
        get {
            Sequence sequence = DOTween.Sequence();
            Graphic target = this.gameObject.GetComponent<Graphic>();
            if (target)
            {
                sequence.Append(target.DOColor(FromColor, Duration * 0.5f));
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
                // The two half-Duration legs make the round trip last the full Duration, 0.5s by
                // default, starting from whatever color is current.
                sequence.Append(target.DOColor(ToColor, Duration * 0.5f));
                sequence.Append(target.DOColor(FromColor, Duration * 0.5f));
            }
            
            return sequence;
        }
    }
}
