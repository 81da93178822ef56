/*
 * Builds DOTween sequences that tilt the object about its X axis. Go tips to +Angle and back, back
 * tips to -Angle and back, and go-back does both as one full swing.
 */
using DG.Tweening;
using UnityEngine;

public class UITickTackX : UIAnimationBehaviour
{

    public float Duration = 2.0f;

    public float Angle = 30.0f;
    
    protected override Sequence PursueGoSequence {
        get {
            Sequence sequence = DOTween.Sequence();
            // Each leg is a quarter of Duration, 0.5s with the defaults, and targets absolute
            // Euler angles, so Y and Z rotation are reset to 0.
            sequence.Append(transform.DORotate(new Vector3(Angle, 0, 0), Duration * 0.25f));
            sequence.Append(transform.DORotate(new Vector3(0, 0, 0), Duration * 0.25f));

            return sequence;
        }
    }
    
    protected override Sequence PursueBackSequence {
        get {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(transform.DORotate(new Vector3(-Angle, 0, 0), Duration * 0.25f));
            sequence.Append(transform.DORotate(new Vector3(0, 0, 0), Duration * 0.25f));

            return sequence;
        }
    }
    
    protected override Sequence PursueGoBackSequence {
        get {
            Sequence sequence = DOTween.Sequence();
            
            // The four quarter-Duration legs add up to the full Duration, 2s by default.
            sequence.Append(transform.DORotate(new Vector3(Angle, 0, 0), Duration * 0.25f));
            sequence.Append(transform.DORotate(new Vector3(0, 0, 0), Duration * 0.25f));
            sequence.Append(transform.DORotate(new Vector3(-Angle, 0, 0), Duration * 0.25f));
            sequence.Append(transform.DORotate(new Vector3(0, 0, 0), Duration * 0.25f));

            return sequence;
        }
    }
}
