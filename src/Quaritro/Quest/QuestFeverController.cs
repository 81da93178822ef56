/*
 * Gives one entry point to the fever effect animation and the fever gauge, forwarding gauge values
 * and start and end calls to the two child controllers. Awake links the effect's animation
 * callbacks to the gauge, and passes effect completion on to the callback set through
 * onEffectComplete.
 */
using System;
using UnityEngine;

namespace Quaritro.Quest
{
    public class QuestFeverController : MonoBehaviour
    {
        [SerializeField]
        private QuestFeverEffectController _effectController; 
        [SerializeField]
        private QuestFeverGaugeController _gaugeController;

        private Action _onEffectComplete;
        
        public Action onEffectComplete
        {
            set => _onEffectComplete = value;
        }

        private void Awake()
        {
            _effectController.onGaugeActive = () => { _gaugeController.PlayGaugeEffect(); };
            // Completion is forwarded straight to the value set in onEffectComplete, so that value
            // needs to be assigned before the effect ends.
            _effectController.onComplete = () => { _onEffectComplete(); };
        }

        public void SetValueGauge(int value)
        {
            _gaugeController.SetValueGauge(value);
        }

        public void SetValueGaugeImmediate(int value)
        {
            _gaugeController.SetValueGaugeImmediate(value);
        }

        public void SetValueActiveGauge(float value)
        {
            _gaugeController.SetValueActiveGauge(value);
        }

        public void SetValueAddText(int value)
        {
            _gaugeController.SetValueAddText(value);
        }

        public void FeverStart()
        {
            _effectController.Play();
        }

        public void FeverEnd()
        {
            // Ends the gauge effect first and then hides the effect root.
            _gaugeController.FinishGaugeEffect();
            
            _effectController.Finish();
        }

        public void OnFeverLastTurn()
        {
            _gaugeController.ParticleOff();
        }
        
        public void PlayGaugeEffect()
        {
            _gaugeController.PlayGaugeEffect();
        }
    }
}
