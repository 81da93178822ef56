/*
 * Swings the rotation about Y: go turns to +Angle and back to 0, back mirrors it through -Angle,
 * and go-back does both. Each step takes Duration*0.25, so with Duration 2 go and back last 1s and
 * go-back 2s. DORotate targets absolute Euler angles, so any X and Z rotation is driven to 0.
 */
using UnityEngine;
using DG.Tweening;

public class UITickTackY : UIAnimationBehaviour {
    public float Duration = 2.0f;
    public float Angle = 30;

    protected override Sequence PursueGoSequence {
        get {
            Sequence bsequence = DOTween.Sequence();
            bsequence.Append(transform.DORotate(new Vector3(0, Angle, 0), Duration * 0.25f));
            bsequence.Append(transform.DORotate(new Vector3(0, 0, 0), Duration * 0.25f));
            return bsequence;
        }
    }
    protected override Sequence PursueBackSequence {
        get {
            Sequence bsequence = DOTween.Sequence();
            bsequence.Append(transform.DORotate(new Vector3(0, -Angle, 0), Duration * 0.25f));
            bsequence.Append(transform.DORotate(new Vector3(0, 0, 0), Duration * 0.25f));
            return bsequence;
        }
    }
    protected override Sequence PursueGoBackSequence {
        get {
            Sequence bsequence = DOTween.Sequence();
            bsequence.Append(transform.DORotate(new Vector3(0, Angle, 0), Duration * 0.25f));
            bsequence.Append(transform.DORotate(new Vector3(0, 0, 0), Duration * 0.25f));
            bsequence.Append(transform.DORotate(new Vector3(0, -Angle, 0), Duration * 0.25f));
            bsequence.Append(transform.DORotate(new Vector3(0, 0, 0), Duration * 0.25f));
            return bsequence;
        }
    }
}
