/*
 * One ofuda marker on the timer. PlayEffect shows its vanish effect, invokes the serialized
 * _onVanish event, then waits 0.2 s and fades it out over 0.4 s; Reset restores it for another
 * round.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

namespace Quaritro.Battle.Play
{
    public class BattlePlayTapOfudaController : MonoBehaviour
    {
        //inspector
        //***********************************************************

        [Header("Images")]
        [SerializeField]
        private Image _ofuda;

        [SerializeField]
        private GameObject _vanishEffectRoot;

        /// <summary>
        /// Gauge value at or below which BattlePlayTapController calls PlayEffect.
        /// </summary>
        [SerializeField]
        private float _vanishCondition;

        [SerializeField]
        private UnityEvent _onVanish;

        //***********************************************************

        public UnityEvent onVanish;

        private Image _lineImage;

        private Sequence _sequence;

        public float vanishCondition { get { return _vanishCondition; } }

        /// <summary>
        /// Replaces the serialized _onVanish that PlayEffect invokes; the public onVanish field is
        /// a separate event that nothing here invokes.
        /// </summary>
        public UnityEvent lonVanish { set { _onVanish = value; } }

        //演出系
        //-----------------------------------------------------------
        public void PlayEffect()
        {
            _vanishEffectRoot.SetActive(true);

            // 消えるときの演出
            _sequence = DOTween.Sequence()
                .AppendCallback(() =>
                {
                    if (_onVanish!=null) _onVanish.Invoke();
                })
                .AppendInterval(0.2f)
                .Append(this._ofuda.DOFade(0, 0.4f).SetEase(Ease.InCubic))
                .Play();
        }

        public void Reset()
        {
            _vanishEffectRoot.SetActive(false);
            _ofuda.fillAmount = 1;
            // A zero-duration fade brings the alpha back to 1 after PlayEffect faded it out.
            _ofuda.DOFade(1,0);
        }
    }
}
