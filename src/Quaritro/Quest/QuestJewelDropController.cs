/*
 * Animates one collected jewel. Init places it at a random point inside a given rect and loads its
 * item texture. GetJewel then pops it, runs the appear callback, waits, runs the move callback,
 * and flies it to a target while it shrinks, spins and fades. On completion it raises onGetFinish
 * and destroys its own game object, so each instance plays once.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.Sound;
using RALDATOR.UI;

namespace Quaritro.Quest
{
    public class QuestJewelDropController : MonoBehaviour
    {
        [SerializeField] private RectTransform _jewelRoot;
        [SerializeField] private float _floatingTime = 0.5f;
        [SerializeField] private GameObject _efflRoot;
        [SerializeField] private RawImage _jewelImage;
        [SerializeField] private UnityEvent _onGetFinish = new UnityEvent();
        [SerializeField] private ParticleSystem _trailEffect;
        private Vector3 _from;
        private Action _appearCallback;
        private Action _moveCallback;

        public UnityEvent onGetFinish
        {
            get { return _onGetFinish; }
        }


        public void Init(RectTransform jewelRect, int itemId, Action appearCallBack, Action moveCallback)
        {
            _appearCallback = appearCallBack;
            _moveCallback = moveCallback;

            // Offsets fall within the rect's local bounds, to which its local position is added.
            // For example, a 200-wide rect centred on its pivot gives x between -100 and 100.
            var xFrom = UnityEngine.Random.Range(jewelRect.rect.xMin, jewelRect.rect.xMax);
            var yFrom = UnityEngine.Random.Range(jewelRect.rect.yMin, jewelRect.rect.yMax);

            _from = new Vector3(xFrom, yFrom) + jewelRect.localPosition;
            transform.localPosition = _from;

            RALDATOR.ResourceLoader.TextureLoader.Item.Load(itemId, _jewelImage);
        }

        public void GetJewel(Vector3 to)
        {
            // Timeline: a 0.7s pop, then a _floatingTime wait, then a 0.7s flight in which the
            // move, shrink, 680-degree spin and fade all run together. With the default 0.5s wait,
            // the flight ends at 1.9s.
            DOTween.Sequence()
                .Append(_jewelImage.rectTransform.DOScale(new Vector3(1.1f, 1.1f), 0.7f).SetEase(Ease.OutBack))
                .InsertCallback(0.2f, () =>
                {
                    // This runs 0.2s into the 0.7s pop, while the jewel is still growing.
                    _efflRoot.SetActive(true);
                    if (_appearCallback != null)
                        _appearCallback();
                })
                .AppendInterval(_floatingTime)
                .AppendCallback(() =>
                {
                    if (_moveCallback != null)
                        _moveCallback();
                    // This requires a WiggleEffect component on the jewel image.
                    _jewelImage.GetComponent<WiggleEffect>().enabled = false;
                })
                .Append(_jewelRoot.DOMove(to, 0.7f).SetEase(Ease.InBack))
                .Join(_jewelImage.rectTransform.DOScale(new Vector3(0.5f, 0.5f), 0.7f).SetEase(Ease.InQuart))
                .Join(_jewelImage.rectTransform.DORotate(new Vector3(0, 0, 680), 0.7f, RotateMode.FastBeyond360)
                    .SetEase(Ease.InCubic))
                .Join(_jewelImage.DOFade(0.1f, 0.7f).SetEase(Ease.InExpo))
                .InsertCallback(2f, () =>
                {
                    // Emission stops at a fixed 2s mark, whatever _floatingTime is.
                    var particleSystemEmission = _trailEffect.emission;
                    particleSystemEmission.enabled = false;
                })
                .OnComplete(() =>
                {
                    _onGetFinish.Invoke();
                    Destroy(gameObject);
                })
                .Play();
        }
    }
}
