/*
 * Shows one character's talks in a popup: the name, a standing SD model, overall and per-character
 * read counts, and a list that can be filtered to unread talks and sorted up or down. Initialize
 * must run first, since it stores the talk list that every redraw reads and wires all four
 * controls. Each toggle or sort change then calls DrawScroll again. Map input is locked while the
 * popup shows and unlocked after it hides. Select and close are forwarded to the caller's
 * callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Model;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;
using Random = UnityEngine.Random;

namespace Quaritro.MilkHall
{
    public class MilkHallTalkListPopup : PopupBase
    {
        [SerializeField] private Text _charaNameText;
        [SerializeField] private Text _allCountText;
        [SerializeField] private Text _charaCountText;
        [SerializeField] private Text _yetOnlyText;
        [SerializeField] private Button _selectButton;
        [SerializeField] private Button _sortButton;
        [SerializeField] private Button _closeButton;
        [SerializeField] private Toggle _yetOnlyToggle;
        [SerializeField] private GameObject _ascIcon;
        [SerializeField] private GameObject _descIcon;
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private Transform _sdCharaRoot;
        [SerializeField] private MilkHallTalkListScroll _talkListScroll;

        /// <summary>
        /// Set by Initialize and read by every DrawScroll; it stays null if Initialize returns
        /// early.
        /// </summary>
        private List<CharaHakoniwaTalkData> _talkDataList;

        /// <summary>設定がクリックされたら何かするための仕掛け</summary>
        public Action onSelect { private get; set; }

        /// <summary>閉じるボタンがクリックされたときの動作</summary>
        public Action onClose { private get; set; }

        public override IEnumerator PlayShowAnimation()
        {
            var mapController = FindObjectOfType<MapController>();

            if (mapController != null)
            {
                mapController.LockInput();
            }

            yield return base.PlayShowAnimation();
        }

        public override IEnumerator PlayHideAnimation()
        {
            yield return base.PlayHideAnimation();
            var mapController = FindObjectOfType<MapController>();

            if (mapController != null)
            {
                mapController.UnlockInput();
            }
        }

        /// <summary>
        /// Logs an error and returns before wiring any control when the status, the talk list or
        /// the character master entry is missing.
        /// </summary>
        public void Initialize(int charaId, MilkHallTalkListDto dto)
        {
            var charaData = MasterDataRepository.chara.FindOne(charaId);
            if (dto.hakoniwa_talk_status == null || dto.chara_hakoniwa_talk_list == null || charaData == null)
            {
                Debug.LogError("necessary data is null.");
                return;
            }

            _talkDataList = dto.chara_hakoniwa_talk_list;

            // Resets to the unfiltered, ascending state; the ascending icon's visibility is the
            // sort state that DrawScroll reads.
            _yetOnlyToggle.isOn = false;
            _ascIcon.SetActive(true);
            _descIcon.SetActive(false);
            _yetOnlyText.text = ExternalTextController.Instance.GetText("common_label_off");
            _yetOnlyToggle.onValueChanged.RemoveAllListeners();
            _yetOnlyToggle.onValueChanged.AddListener((state) =>
            {
                if (state) _yetOnlyText.text = ExternalTextController.Instance.GetText("common_label_on");
                else _yetOnlyText.text = ExternalTextController.Instance.GetText("common_label_off");

                DrawScroll();
            });
            _sortButton.onClick.RemoveAllListeners();
            _sortButton.onClick.AddListener(() =>
            {
                // Toggling both icons flips the sort; they stay opposite because Initialize turns
                // one on and the other off.
                _ascIcon.SetActive(!_ascIcon.activeSelf);
                _descIcon.SetActive(!_descIcon.activeSelf);
                DrawScroll();
            });
            _selectButton.onClick.RemoveAllListeners();
            _selectButton.onClick.AddListener(() =>
            {
                if (onSelect != null) onSelect();
            });
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() =>
            {
                if (onClose != null) onClose();
            });

            _charaNameText.text = charaData.chara_name;

            // The model is loaded under _sdCharaRoot, reparented there, and drawn in the popup
            // sorting layer with its order raised by one.
            var charaSDC = CharaSDLoader.Load(charaId, _sdCharaRoot, Vector3.one);
            charaSDC.AddOrderInLayer(1);
            charaSDC.SetSortingLayer(UpperViewLayer.Popup);
            charaSDC.transform.SetParent(_sdCharaRoot);
            charaSDC.PlayAnimation(CharaSDController.PoseType.Stand, CharaSDController.BodyType.Idle, CharaSDController.FaceType.Basic);

            _allCountText.text = string.Format(ExternalTextController.Instance.GetText("common_label_count"), dto.hakoniwa_talk_status.current, dto.hakoniwa_talk_status.max);
            // The per-character count is read talks over all talks in the list, for example 3 of
            // 8, using the same count format as the overall status.
            _charaCountText.text = string.Format(ExternalTextController.Instance.GetText("common_label_count"), dto.chara_hakoniwa_talk_list.Where(x => x.read_flag).Count(), dto.chara_hakoniwa_talk_list.Count);

            DrawScroll();
        }

        /// <summary>
        /// Rebuilds the list from _talkDataList on each call. It drops read talks when the toggle
        /// is on, sorts by character id then script id in the direction of the visible icon, and
        /// returns the scroll to the top.
        /// </summary>
        private void DrawScroll()
        {
            if (_ascIcon.activeSelf)
            {
                _talkListScroll.SetItemList(_talkDataList.Where(x => !_yetOnlyToggle.isOn || !x.read_flag)
                    .OrderBy(x => x.m_chara_id).ThenBy(x => x.m_hakoniwa_script_id).ToList());
            }
            else
            {
                _talkListScroll.SetItemList(_talkDataList.Where(x => !_yetOnlyToggle.isOn || !x.read_flag)
                    .OrderByDescending(x => x.m_chara_id).ThenByDescending(x => x.m_hakoniwa_script_id).ToList());
            }

            // The scroll reset is deferred 10 ms past SetItemList; in ScrollRect, a vertical
            // normalized position of 1 is the top.
            Observable.Timer(TimeSpan.FromMilliseconds(10)).Subscribe(_ =>
            {
                _scrollRect.verticalNormalizedPosition = 1f;
            });
        }

        /// <summary>
        /// Androidのバックキーが押されたときの特殊動作
        /// </summary>
        public override void OnClickBackKey()
        {
            // The back key behaves as the close button, which only forwards to onClose, so closing
            // itself is left to that callback.
            base.OnClickBackKey();

            if (_closeButton != null)
            {
                _closeButton.onClick.Invoke();
            }
        }
    }
}
