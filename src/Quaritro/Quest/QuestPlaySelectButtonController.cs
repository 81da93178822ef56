/*
 * Controls one choice button: it swaps the button sprite by drop type, forwards click listeners
 * and interactable state to its Button, and plays or resets the character shown in place of the
 * button art. The owning group controller fades its canvasGroup when the other side is chosen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using RALDATOR.UI;

namespace Quaritro.Quest
{
    // 選択肢の個別ボタンコントローラ。
    public class QuestPlaySelectButtonController : MonoBehaviour
    {
        [SerializeField]
        private Sprite[] _buttonSpriteList;
        [SerializeField]
        private GameObject _particleRoot;
        [SerializeField]
        private GameObject _charaRoot;
        [SerializeField]
        private Button _buttonSelect;
        [SerializeField]
        private Image _buttonImage;
        [SerializeField]
        private Image _maskImage;
        [SerializeField]
        private RawImage _charaImage;
        [SerializeField]
        private GameObject _npcLabelRoot;
        [SerializeField]
        private GameObject _balloonNoticeMedalRoot;

        private Dictionary<DropType, Sprite> _dicSelectButtonImage;
        public CanvasGroup canvasGroup;

        private void Awake()
        {
            // At least four sprites are required, in the order red, blue, green, none; a DropType
            // outside these four makes SetPartsItemType throw KeyNotFoundException.
            _dicSelectButtonImage = new Dictionary<DropType, Sprite>
            {
                { DropType.red, _buttonSpriteList[0] },
                { DropType.blue, _buttonSpriteList[1] },
                { DropType.green, _buttonSpriteList[2] },
                { DropType.none, _buttonSpriteList[3] }
            };
        }

        public void PlayCharaAppear()
        {
            _buttonImage.enabled = false;
            _maskImage.enabled = false;
            _npcLabelRoot.SetActive(false);
            _balloonNoticeMedalRoot.SetActive(false);
            DOTween.Sequence()
                   .Append(_charaRoot.transform.DOScale(1.1f, 0.5f).SetEase(Ease.OutCubic))
                   .Play();
        }

        public void PlaySmokeEffect()
        {
            _particleRoot.SetActive(true);
        }

        public void ResetChara()
        {
            // The character returns to scale 0.9, so the next PlayCharaAppear grows it to 1.1
            // again; the label and medal balloon hidden there are not re-shown here.
            _charaRoot.transform.localScale = new Vector3(0.9f, 0.9f);
            _buttonImage.enabled = true;
            _maskImage.enabled = true;
            _particleRoot.SetActive(false);
        }

        public void SetBuutonListner(UnityAction onClick)
        {
            // AddListener appends, so each call adds one more handler rather than replacing the
            // last one.
            _buttonSelect.onClick.AddListener(onClick);
        }

        public void SetInteractable(bool enabled)
        {
            _buttonSelect.interactable = enabled;
        }

        public void SetPartsItemType(DropType type)
        {
            _buttonImage.sprite = _dicSelectButtonImage[type];
        }
    }
}
