/*
 * Drives the medal exchange shop screen, which has four lists: card, jewel, BGM and voice.
 * Initialize or GetAndRefresh takes a ShopListDto. When given null, it fetches one with
 * ShopListApi in a coroutine; a response without a shop section is reported and sends the player
 * back to the shop list scene. Refresh then stops BGM previews, shows only the lister view for
 * _currentTab, fills it from _shop.exchange_medal, toggles the empty text from _isListExist and
 * passes _dto to the completion callback. The voice tab also has a character filter and an order
 * toggle, which SetItemVoiceList reads through _charaId and _isAsc.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Shop.ShopUseMedal
{
    public class ShopUseMedalController : MonoBehaviour
    {
        [SerializeField] ItemListerView itemListerView;
        [SerializeField] CardItemListerView cardListerView;
        [SerializeField] BgmListerView bgmListerView;
        [SerializeField] VoiceListerView _voiceListerView;
        [SerializeField] ShopUseMedalTabController tabController;
        [SerializeField] GameObject _emptyTextObject;
        [SerializeField] Chara.CharaSelectPopup _charaSelectPopup;
        [SerializeField] Button _filterButton;
        [SerializeField] Button _ascDescButton;
        [SerializeField] Text _filterText;
        [SerializeField] GameObject _ascImage;
        [SerializeField] GameObject _descImage;
        /// <summary>
        /// Starting tab: Initialize keeps it when its tabType is null, and Refresh keeps the last
        /// value when called without an argument.
        /// </summary>
        TabType _currentTab = TabType.Card;
        ShopListDto _dto;       // バックエンドAPIへの応答
        ShopSetDto _shop;       // _dtoをparseして得られた情報の一部(Medal交換ショップ)
        bool _isInitialized;
        /// <summary>
        /// Character filter for the voice list, set by the select popup; a value of 0 or below
        /// shows voices of all characters.
        /// </summary>
        int _charaId;
        /// <summary>
        /// Voice list order flag, flipped by the order button; when false the server order is kept.
        /// </summary>
        bool _isAsc;
        /// <summary>
        /// Set in Initialize and invoked at the end of each Refresh, so it also fires on tab
        /// switches and filter changes.
        /// </summary>
        System.Action<ShopListDto> _onRefreshComplete;
        /// <summary>
        /// Whether the current tab has at least one entry to show; Refresh uses it to show or hide
        /// the empty text.
        /// </summary>
        bool _isListExist;

        void Awake()
        {
            _filterButton.onClick.AddListener(() =>
            {
                // Each press builds a new popup instance, which is destroyed again on close or
                // after a selection.
                var charaSelectPopup = UpperViewManager.CreateAndShow<Chara.CharaSelectPopup>(_charaSelectPopup);
                charaSelectPopup.onClose = () => UpperViewManager.HideAndDestroy(charaSelectPopup.gameObject);
                charaSelectPopup.onSelect = (int id) =>
                {
                    _charaId = id;
                    // A positive id shows that character's short name as the filter label.
                    // Otherwise the label shows the "all" text. If the master lookup finds
                    // nothing, the label is left unchanged while the filter still applies.
                    if (_charaId > 0)
                    {
                        var chara = Model.MasterDataRepository.chara.FindOne(_charaId);
                        if (chara != null)
                        {
                            _filterText.text = chara.short_name;
                        }
                    }
                    else
                    {
                        _filterText.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("common_all");
                    }

                    // The list is rebuilt in the hide callback, so Refresh runs after the popup is
                    // gone.
                    UpperViewManager.HideAndDestroy(charaSelectPopup.gameObject, () => Refresh(_currentTab));
                };
                // Passes the current filter so the popup opens with it preselected.
                charaSelectPopup.Initialize(_charaId, true);
            });

            // Clears listeners added at runtime before the toggle handler is attached.
            _ascDescButton.onClick.RemoveAllListeners();
            _ascDescButton.onClick.AddListener(() =>
            {
                _isAsc = !_isAsc;
                // Rebuilds only the voice list; Refresh is not called, so the empty text and the
                // completion callback are not updated here.
                SetItemVoiceList(true);
                // Each arrow image is flipped from its own current state, not set from _isAsc.
                _ascImage.SetActive(!_ascImage.activeSelf);
                _descImage.SetActive(!_descImage.activeSelf);
            });
        }

        public void Initialize(ShopListDto dto, TabType? tabType, System.Action<ShopListDto> onRefreshComplete)
        {
            if (_isInitialized) { return; }

            // A null tabType keeps the current tab, which is Card unless changed earlier.
            _currentTab = tabType ?? _currentTab;
            _onRefreshComplete = onRefreshComplete;
            GetAndRefresh(dto);
        }

        /// <summary>
        /// Called with no argument after an exchange, which makes the coroutine fetch a fresh shop
        /// list.
        /// </summary>
        public void GetAndRefresh(ShopListDto dto = null)
        {
            StartCoroutine(CoGetAndRefresh(dto));
        }

        private IEnumerator CoGetAndRefresh(ShopListDto dto = null)
        {
            // The passed value replaces _dto even when null, so the old response is dropped before
            // any fetch.
            _dto = dto;
            if (_dto == null)
            {
                bool success = false;
                yield return new ShopListApi().ConnectAndWait<ShopListDto>((s, d) =>
                {
                    success = s;
                    _dto = d;
                });
                if (!success)
                {
                    // On a failed fetch the UI is left as it was and Refresh is not called.
                    yield break;
                }
            }

            // Catches both a null payload and a response that lacks the shop section.
            if (_dto == null || _dto.shop == null)
            {
                ErrorReportApi.SendClientErrorReport("necessary data is empty, could not initialize exchange item");
                SceneTransitionManager.GotoScene(SceneType.ShopList);
                yield break;
            }

            _shop = _dto.shop;

            // UI初期化
            tabController.Initialize((int)_currentTab - (int)TabType.Card);
            // After any play button press, every BGM cell updates its play state, not just the
            // clicked one.
            bgmListerView.onPlayButtonClicked = () =>
            {
                var bgmCells = bgmListerView.GetCellList();
                foreach (var c in bgmCells)
                {
                    c.UpdatePlayState();
                }
            };

            Refresh(_currentTab);
        }

        public void Refresh(TabType? tabType = null)
        {
            if (tabType != null)
            {
                _currentTab = tabType.Value;
            }

            // BGM previews stop on every refresh, including tab switches.
            StopBgm();

            // The text key is built from the enum name; for example, the Voice tab reads
            // "scene_description_exchange_medal_Voice".
            Common.NavigationController.Instance.SetDescription(SingletonBehaviour<ExternalTextController>.Instance.GetText("scene_description_exchange_medal_" + _currentTab.ToString()));

            cardListerView.gameObject.SetActive((_currentTab == TabType.Card));
            itemListerView.gameObject.SetActive((_currentTab == TabType.Jewel));
            bgmListerView.gameObject.SetActive((_currentTab == TabType.BGM));
            _voiceListerView.gameObject.SetActive((_currentTab == TabType.Voice));
            // The filter and order buttons appear only on the voice tab.
            _filterButton.gameObject.SetActive((_currentTab == TabType.Voice));
            _ascDescButton.gameObject.SetActive((_currentTab == TabType.Voice));
            switch (_currentTab)
            {
                case TabType.Card:
                    // A list counts as present only if the section exists, its item_list is not
                    // null and it has at least one item. When it is absent, the lister view is not
                    // given a new list.
                    _isListExist = _shop.exchange_medal.medal_card != null && _shop.exchange_medal.medal_card.item_list != null && 0 < _shop.exchange_medal.medal_card.item_list.Count;
                    if (_isListExist) cardListerView.SetItemList(_shop.exchange_medal.medal_card.item_list);
                    break;
                case TabType.Jewel:
                    _isListExist = _shop.exchange_medal.medal_stone != null && _shop.exchange_medal.medal_stone.item_list != null && 0 < _shop.exchange_medal.medal_stone.item_list.Count;
                    if (_isListExist) itemListerView.SetItemList(_shop.exchange_medal.medal_stone.item_list);
                    break;
                case TabType.BGM:
                    _isListExist = _shop.exchange_medal.medal_bgm != null && _shop.exchange_medal.medal_bgm.item_list != null && 0 < _shop.exchange_medal.medal_bgm.item_list.Count;
                    if (_isListExist) bgmListerView.SetItemList(_shop.exchange_medal.medal_bgm.item_list);
                    break;
                case TabType.Voice:
                    SetItemVoiceList();
                    break;
                // Any other tab leaves _isListExist as the previous call set it.
                default:
                    break;
            }

            _emptyTextObject.SetActive(!_isListExist);

            _onRefreshComplete?.Invoke(_dto);
        }

        /// <summary>
        /// Builds the voice list from a copy of the server list, filters it by _charaId and
        /// reorders it when _isAsc is set.
        /// </summary>
        private void SetItemVoiceList(bool isAscDescClick = false)
        {
            if (_shop.exchange_medal.medal_voice == null || _shop.exchange_medal.medal_voice.item_list == null)
            {
                _isListExist = false;
                return;
            }

            // Copying keeps Reverse and filtering from changing the list held in _shop.
            var wholeList = new System.Collections.Generic.List<ExchangeShopItemDto>(_shop.exchange_medal.medal_voice.item_list);
            if (_charaId > 0)
            {
                wholeList = wholeList.Where(d => d.MVoice.Mchara.m_chara_id == _charaId).ToList();
            }
            if (_isAsc)
            {
                // Reverse, then a stable OrderBy on IsOutOfStock, puts in-stock items first, each
                // group in reversed order. For example, [A(out), B, C] becomes [C, B, A(out)], and
                // the sort leaves it as [C, B, A].
                wholeList.Reverse();
                wholeList = wholeList.OrderBy(d => d.IsOutOfStock).ToList();
            }

            _voiceListerView.SetItemList(wholeList);
            // A list that is empty after filtering counts as no list, so a character without
            // voices shows the empty text.
            _isListExist = _shop.exchange_medal.medal_voice != null && _shop.exchange_medal.medal_voice.item_list != null && wholeList.Count > 0;
        }

        /// <summary>
        /// Stops every BGM cell; Refresh calls it before switching lists.
        /// </summary>
        public void StopBgm()
        {
            var bgmCells = bgmListerView.GetCellList();
            foreach (var c in bgmCells)
            {
                c.Stop();
            }
        }
    }
}
