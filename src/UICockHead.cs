/*
 * Supplies three paused DOTween sequences to the base animation class, each wobbling the object's
 * Z rotation; the go-back case reuses the go wobble.
 */
using DG.Tweening;
using UnityEngine;

public class UICockHead : UIAnimationBehaviour
{
    
    protected override Sequence PursueGoSequence {
        get {
            Sequence sequence = DOTween.Sequence();
            sequence.Pause();

            // Targets are absolute Euler angles, so X and Y are reset to 0; swinging from 10 to
            // -10 in 0.2s keeps the 100 degrees per second of the 0.1s legs.
            sequence.Append(transform.DORotate(new Vector3(0,0,10), 0.1f));
            sequence.Append(transform.DORotate(new Vector3(0,0,-10), 0.2f));
            sequence.Append(transform.DORotate(new Vector3(0,0,0), 0.1f));
            return sequence;
        }
    }
    
    protected override Sequence PursueBackSequence {
        get {
            Sequence sequence = DOTween.Sequence();
            sequence.Pause();
            
            // Returns to upright over 0.3s from whatever the rotation currently is.
            sequence.Append(transform.DORotate(new Vector3(0,0,0), 0.3f));

            return sequence;
        }
    }
    
    protected override Sequence PursueGoBackSequence {
        get {
            return PursueGoSequence;
        }
    }
}
