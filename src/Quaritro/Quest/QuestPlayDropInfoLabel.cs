/*
 * Shows one drop group's total count on a button and creates its per-item detail panel. Init
 * clones the detail prototype and hands it the total text's SetValue as its callback, so each
 * GetDropItem call animates the total. It then tints the add text with the group color and shows
 * the current sum without animation. PopAddText spawns a copy of the pop text beside the original,
 * and PlayGetEffect pulses the button.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using DG.Tweening;

namespace Quaritro.Quest {
    public class QuestPlayDropInfoLabel : MonoBehaviour
    {
        [SerializeField] Button _detailButton;
        [SerializeField] CountAnimationText _dropSumAnimationText;
        [SerializeField] Text _addText; 
        [SerializeField] PopAnimationText _dropAdd;
        [SerializeField] RawImage _dropDetailButtonImage;
        [SerializeField] QuestPlayDropDetail _dropDetailPrototype;
        [SerializeField] Transform _dropDetailRoot;
        QuestPlayDropDetail _dropDetail;
        [SerializeField] AnimationCurve _customEase;

        public Vector3 posText
        {
            get
            {
                return _dropSumAnimationText.transform.position;
            }
        }

        public void Init(QuestDropInfo dropInfo, Dictionary<int, int> dicCount, bool isLast, UnityAction onClick)
        {
            // GetDropItem depends on this, because _dropDetail is only assigned here.
            _dropDetail = Instantiate(_dropDetailPrototype, _dropDetailRoot);
            _dropDetail.gameObject.SetActive(true);
            _dropDetail.Init (dropInfo, dicCount, isLast, _dropSumAnimationText.SetValue);
            _addText.color = StringUtil.ToColor(string.Format("{0}00", dropInfo.color));

            if (_dropDetailButtonImage != null) {
                TextureLoader.Default.LoadOrDownload(dropInfo.image_file_name, _dropDetailButtonImage);
            }

            _detailButton.onClick.AddListener (onClick);
            _dropSumAnimationText.SetValueImmediate(_dropDetail.GetSum());
        }

        public void PopAddText(int value)
        {
            var text = Instantiate(_dropAdd);
            // Passing false keeps the clone's local layout values, so it appears where the
            // original sits under the same parent.
            text.transform.SetParent (_dropAdd.transform.parent, false);
            text.SetValue (value, true);
        }

        public void GetDropItem(int m_item_id, int count)
        {
            _dropDetail.SetValue (m_item_id, count);
        }

        public void PlayGetEffect()
        {
            Sequence sequence = DOTween.Sequence()
                .OnStart (
                    () => { 
                        // Resetting the scale at the start lets a repeated effect begin from
                        // normal size. The tween ends at 1.2 and stays there until the next call.
                        _detailButton.transform.localScale = Vector3.one;
                    }
                );
            sequence.Append (
                _detailButton.transform.DOScale(new Vector3(1.2f, 1.2f), 0.4f).SetEase(_customEase)
            ).Play();
        }
    }
}
