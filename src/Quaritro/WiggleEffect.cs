/*
 * Moves the object each frame by offsetting its starting local position with two summed sine
 * waves, one on x and one on y. Start records that base position and picks a time factor, and
 * Update advances its own timer and applies the new offset.
 */
using UnityEngine;

namespace Quaritro
{
    public class WiggleEffect : MonoBehaviour
    {
        [SerializeField] private float Freq;
        [SerializeField] private float Amp;
        [SerializeField] private float Octaves = 1f;
        [SerializeField] private float AmpMult = 0.5f;
        [SerializeField] private float FreqYRatio = 0.2f;
        [SerializeField] private bool IsRandom;

        private float TimeFactor;

        private Vector3       Position;
        private float         Timer;

        // Start is called before the first frame update
        void Start()
        {
            Position = transform.localPosition;

            // The random factor scales only the frequency of the first sine term, so each random
            // instance wiggles at a slightly different rate.
            TimeFactor = IsRandom ? Random.Range(0.7f, 0.9f) : 1f;
        }

        // Update is called once per frame
        void Update()
        {
            Timer += Time.deltaTime;

            float x = Wiggle(Freq, Amp, Octaves, AmpMult, Timer);
            // The y axis uses the same amplitude with a scaled frequency; for example, Freq 1 and
            // FreqYRatio 0.2 give a 0.2 Hz base wave on y.
            float y = Wiggle(Freq * FreqYRatio, Amp, Octaves, AmpMult, Timer);
            transform.localPosition = Position + new Vector3(x, y, 0f);
        }

        float Wiggle(float freq, float amp, float octaves, float ampMult, float? time = null)
        {
            // When no time is passed, Time.time is used instead.
            float t  = time.HasValue ? time.Value : Time.time;
            float wx = amp * Mathf.Sin(2f * Mathf.PI * freq * t * TimeFactor);
            // The second term runs at octaves times the frequency with amp times ampMult as its
            // amplitude, so amp 1 and ampMult 0.5 give a summed peak of at most 1.5.
            float wy = amp * ampMult * Mathf.Sin(2f * Mathf.PI * octaves * freq * t);
            return wx + wy;
        }
    }
}
