/*
 * Lets the player assign cards to member groups, shows the rank and rewards that the groups' total
 * earns, saves each edit to the server and starts the outing. Show fetches the deck list and wraps
 * it in a DeckMemberData. Repaint then redraws the rank view, the group views, the reward icons
 * and the go or not-ready button from that data. Each button or card pick changes _deckData,
 * repaints, and then posts the card numbers of the active groups through ExecuteSaveDeck. A
 * card-list change elsewhere reloads the deck and refreshes any open card popup. Hide undoes the
 * map lock and the auto-talk change that Show makes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Card;
using Quaritro.Model;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.Sound;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.MilkHall
{
    public class SelectMemberView : MonoBehaviour
    {
        /// <summary>
        /// Raw server response from the last successful deck-list request. It is set to null before
        /// each request and replaced by the response's dto.
        /// </summary>
        private MilkHallDeckListDto _deckListDto;
        /// <summary>
        /// Working copy of the groups that every button and card pick edits. It is rebuilt from
        /// scratch on each reload, so unsaved local changes are lost then.
        /// </summary>
        private DeckMemberData _deckData;
        private SelectMemberRankData _rankData;
        /// <summary>
        /// Rank returned by the rank view on the last Repaint. It is passed to the reward popup and
        /// is null before the first Repaint.
        /// </summary>
        private MilkHallRankMasterData _currentRank;

        [SerializeField] private CanvasGroup _rootGroup = null;
        [SerializeField] private SelectMemberRankView _rankView = null;
        [SerializeField] private SelectMemberGroupView[] _groupViews = null;
        [SerializeField] private RankRewardIcon[] _rewardIcons = null;
        [SerializeField] private Button _checkRewardButton = null;
        [SerializeField] private Button _autoSettleButton = null;
        [SerializeField] private Button _removeAllButton = null;
        [SerializeField] private Button _decideButton = null;
        [SerializeField] private Button _notReadyButton = null;
        [SerializeField] private GameObject _readyMark = null;
        [SerializeField] private Transform _charaSDContainer = null;
        [SerializeField] private MilkHallTutorialScenario _tutorialScenario = null;
        [SerializeField] private RankRewardPopup _rewardPopupPrototype = null;
        [SerializeField] private SelectCardPopup _selectCardPopupPrototype = null;

        /// <summary>
        /// Set by the owner of this view and called at the end of ExecuteCall with the current deck
        /// data.
        /// </summary>
        public Action<DeckMemberData> onDecide { private get; set; }

        /// <summary>
        /// Track the open card-picking popup and what it was opened for, so that a card-list reload
        /// can refresh it with new data.
        /// </summary>
        private SelectCardPopup _showingSelectCardPopup = null;
        private int _showingSelectCardCharaId = 0;
        private int _showingSelectedCardNumber = 0;

        /// <summary>
        /// Returns one character-id list per active group view, in view order. Repaint activates
        /// views 0 to deckCount-1 in order, so an index into this list matches the same index in
        /// _deckData.decks.
        /// </summary>
        private List<List<int>> GetCharaIdList()
        {
            return _groupViews
                    .Where(view => view.gameObject.activeSelf)
                    .Select(group => group.charaIdList)
                    .ToList();
        }

        private void Awake()
        {
            // ランク報酬ボタン
            _checkRewardButton.onClick.AddListener(() =>
            {
                // ランク報酬ポップアップを生成
                var popup = UpperViewManager.CreateAndShow(
                    _rewardPopupPrototype,
                    UpperViewMode.Popup,
                    UpperViewLayer.Popup
                );
                // _currentRank is null before any Repaint, so the popup then gets a null rank.
                popup.SetData(_rankData, _currentRank?.rank);
            });

            // 自動編成ボタン
            _autoSettleButton.onClick.AddListener( () =>
            {
                // The recommendation only covers the characters of the groups currently shown.
                _deckData.SetRecommendedDeck(GetCharaIdList());
                Repaint();
                StartCoroutine(ExecuteSaveDeck());
            });

            // 全員除外ボタン
            _removeAllButton.onClick.AddListener(() =>
            {
                _deckData.RemoveAll();
                Repaint();
                StartCoroutine(ExecuteSaveDeck());
            });

            // おでかけボタン
            _decideButton.onClick.AddListener(() =>
            {
                // While the tutorial is not finished, the outing starts at once without the yes/no
                // confirmation.
                if (_tutorialScenario.GetPhase() != MilkHallTutorialScenario.Phase.Done)
                {
                    StartCoroutine(ExecuteCall());
                }
                else
                {
                    var popup = AlertManager.ShowYesNoAlert(
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("milkhall_alert_confirm_call"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                        result =>
                        {
                            if (result == true)
                            {
                                // Only an explicit yes starts the outing; dismissing the alert or
                                // choosing no does nothing.
                                StartCoroutine(ExecuteCall());
                            }
                        },
                        UpperViewLayer.Alert
                    );

                    // OKボタンの効果音変更
                    var okButton = popup.GetButtonByIndex(1);
                    var commonButtonAction = okButton.GetComponent<CommonButtonAction>();
                    // The sound type is changed only if the button carries a CommonButtonAction.
                    if (commonButtonAction != null)
                    {
                        commonButtonAction.soundType = CommonButtonAction.SoundType.Decide;
                    }
                }
            });

            // おでかけ不可ボタン
            _notReadyButton.onClick.AddListener(() =>
            {
                AlertManager.ShowConfirmAlert(
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("milkhall_alert_no_deck"), null
                );
            });

            // 各組のコールバックを設定
            foreach (var group in _groupViews)
            {
                // Each group reports which character slot was tapped and the card currently in it.
                // charaData is null when the slot is empty.
                group.onSelect = (charaData, charaId) =>
                {
                    // selectableCards: 該当キャラクターが含まれているカードのリスト
                    var selectableCards = _deckData.allCards
                        .Where(card => card.character_id == charaId)
                        .ToList();

                    // If the player owns no card of this character, an alert is shown instead of
                    // the picker.
                    if (selectableCards == null || selectableCards.Count == 0)
                    {
                        AlertManager.ShowConfirmAlert(
                            SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                            SingletonBehaviour<ExternalTextController>.Instance.GetText("milkhall_alert_no_card"), null
                        );
                        return;
                    }

                    _showingSelectCardPopup = UpperViewManager.CreateAndShow(
                        _selectCardPopupPrototype,
                        UpperViewMode.Popup,
                        UpperViewLayer.Popup
                    );
                    _showingSelectCardCharaId = charaId;
                    // -1 marks a slot with no card, so the refresh in UpdateCardInfoCoroutine
                    // preselects nothing.
                    _showingSelectedCardNumber = (charaData != null) ? charaData.card_number : -1;
                    _showingSelectCardPopup.SetData(selectableCards, charaData);
                    _showingSelectCardPopup.onSelectCard = selectedCardData =>
                    {
                        // The popup is destroyed and the reference cleared before the deck is
                        // edited, so a later reload will not try to refresh a destroyed popup.
                        UpperViewManager.HideAndDestroy(_showingSelectCardPopup.gameObject, null, true);
                        _showingSelectCardPopup = null;
                        
                        // Finds the first active group that contains the character, then the slot
                        // inside it. Example: id lists [[4,5],[7,9]] and charaId 9 give deckIndex
                        // 1 and cardIndex 1.
                        var deckIndex = GetCharaIdList().FindIndex(list => list.IndexOf(charaId) != -1);
                        var cardIndex = GetCharaIdList()[deckIndex].IndexOf(charaId);

                        _deckData.decks[deckIndex][cardIndex] = (CardSummaryDto)selectedCardData;
                        Repaint();
                        StartCoroutine(ExecuteSaveDeck());
                    };
                };
            }
            // Each change to the card list elsewhere refetches the deck list and repaints.
            ContentsDataManager.Instance.AddOnCardListChangedListener(gameObject, () =>
            {
                StartCoroutine(UpdateCardInfoCoroutine());
            });

            // キャラSDのロード
            var charaSD = CharaSDLoader.Load(9, _charaSDContainer, new Vector3(55f, 55f, 1f));
            // The character model is loaded into a container that stays hidden until ShowCoroutine
            // has data.
            charaSD.PlayAnimation(CharaSDController.PoseType.Stand, CharaSDController.BodyType.Idle, CharaSDController.FaceType.Basic);
        }

        /// <summary>
        /// Makes sure the common content data is loaded, then requests the deck list again and
        /// rebuilds _deckData from it. It stops quietly when loading fails, when no user data
        /// exists or when the request fails, and the old deck data then stays in place.
        /// </summary>
        private IEnumerator UpdateCardInfoCoroutine()
        {
            var isSuccess = false;
            yield return ContentsDataManager.Instance.GetCommonIfNull(suc => isSuccess = suc);
            if (!isSuccess)
            {
                yield break;
            }

            if (ContentsDataManager.Instance.UserData == null)
            {
                yield break;
            }

            _deckListDto = null;
            var api = new MilkHallDeckListApi();
            var succeeded = false;
            yield return api.ConnectAndWait<MilkHallDeckListDto>((suc, dto) =>
            {
                succeeded = suc;
                _deckListDto = dto;
            });

            if (!succeeded)
            {
                yield break;
            }

            _deckData = new DeckMemberData(_deckListDto.deck_list);

            Repaint();

            // A popup that is still open is refilled with the new card list. Its selection is
            // looked up again by card number in the reloaded cards.
            if (_showingSelectCardPopup != null)
            {
                var selectableCards = _deckData.allCards
                        .Where(card => card.character_id == _showingSelectCardCharaId)
                        .ToList();
                var selectedCard = _deckData.allCards
                        .FirstOrDefault(card => card.card_number == _showingSelectedCardNumber);
                _showingSelectCardPopup.SetData(selectableCards, selectedCard);
            }
        }


        /// <summary>
        /// Keeps the rank table used by Repaint, then loads and reveals the view. It disables
        /// auto-talk only when loading succeeded.
        /// </summary>
        public IEnumerator Show(SelectMemberRankData rankData)
        {
            _rankData = rankData;

            // 非表示にしておく
            _rootGroup.alpha = 0f;
            _charaSDContainer.gameObject.SetActive(false);

            gameObject.SetActive(true);
            yield return ShowCoroutine();
            // On a failed request ShowCoroutine has already called Hide, which turned auto-talk
            // back on. Returning here keeps it from being switched off again for a hidden view.
            if (!gameObject.activeSelf)
            {
                yield break;
            }

            // 自動次ページ送りを無効にする
            var talkController = FindObjectOfType<TalkController>();
            if (talkController != null)
            {
                talkController.autoTalkEnabled = false;
            }
        }

        /// <summary>
        /// Map input is locked before the request; if the request fails, the view is hidden, the
        /// lock is released and the header sets the navigation back to Top.
        /// </summary>
        private IEnumerator ShowCoroutine()
        {
            // マップの操作を禁止
            var mapController = FindObjectOfType<MapController>();
            if (mapController != null)
            {
                mapController.LockInput();
            }

            _deckListDto = null;
            var api = new MilkHallDeckListApi();
            var succeeded = false;
            yield return api.ConnectAndWait<MilkHallDeckListDto>((suc, dto) =>
            {
                succeeded = suc;
                _deckListDto = dto;
            });

            if (!succeeded)
            {
                Hide();
                yield break;
            }

            // Reveals the content and the character only after the deck data exists, because
            // Repaint reads _deckData.
            _deckData = new DeckMemberData(_deckListDto.deck_list);

            _rootGroup.alpha = 1f;
            _charaSDContainer.gameObject.SetActive(true);
            Repaint();
        }

        /// <summary>
        /// Deactivates the view and gives control back to the map and to auto-talk. Show relies on
        /// this both on failure and when the outing starts.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
            _rootGroup.alpha = 0f;
            // マップの操作を許可
            var mapController = FindObjectOfType<MapController>();
            if (mapController != null)
            {
                mapController.UnlockInput();
            }

            // 自動次ページ送りを有効にする
            var talkController = FindObjectOfType<TalkController>();
            if (talkController != null)
            {
                talkController.autoTalkEnabled = true;
            }
        }

        /// <summary>
        /// Requires _deckData and _rankData to be set. Every view list is fitted to the data: extra
        /// views are hidden, and data beyond the number of views is not shown.
        /// </summary>
        private void Repaint()
        {
            // ランク情報のUIを更新
            _currentRank = _rankView.UpdateRank(_deckData, _rankData);

            // 組み合わせのUIを更新
            var deckCount = Mathf.Min(_deckData.decks.Count, _groupViews.Length);
            // Example: 3 decks and 4 group views show views 0 to 2 and hide view 3.
            for (var i = 0; i < deckCount; i++)
            {
                _groupViews[i].gameObject.SetActive(true);
                _groupViews[i].SetData(_deckData.decks[i]);
            }

            for (var i = deckCount; i < _groupViews.Length; i++)
            {
                _groupViews[i].gameObject.SetActive(false);
            }

            // ランク報酬アイコンのUIを更新
            var totalParam = _deckData.GetTotalParam();
            // The reward icons use the rank computed from the total parameter. rankBonusMasterData
            // is indexed by that rank's value.
            var currentRank = _rankData.GetRankByTotalParam(totalParam);
            var rankBonuses = _rankData.rankBonusMasterData[currentRank.rank];
            var bonusCount = Mathf.Min(rankBonuses.Count, _rewardIcons.Length);
            for (var i = 0; i < bonusCount; i++)
            {
                _rewardIcons[i].gameObject.SetActive(true);
                _rewardIcons[i].SetData(rankBonuses[i]);
            }

            for (var i = bonusCount; i < _rewardIcons.Length; i++)
            {
                _rewardIcons[i].gameObject.SetActive(false);
            }

            // 出発ボタンの状態を更新
            var isReady = _groupViews.Any(group => group.IsReady());
            _decideButton.gameObject.SetActive(isReady);
            _notReadyButton.gameObject.SetActive(!isReady);
        }

        /// <summary>
        /// Saves the deck and closes the view. It then plays a voice line of a random member of a
        /// complete group and hands the deck to onDecide. These steps run even when the save fails,
        /// because ExecuteSaveDeck does not report its result.
        /// </summary>
        private IEnumerator ExecuteCall()
        {
            yield return ExecuteSaveDeck();

            Hide();

            var charaIdList = new List<int>();
            foreach (var decks in _deckData.decks)
            {
                // A group with any empty slot is skipped, so only complete groups supply a voice.
                if (decks.Contains(null))
                {
                    continue;
                }
                charaIdList.AddRange(decks.Select(card => card.character_id));
            }
            if (charaIdList.Count > 0)
            {
                // The integer Random.Range excludes its upper bound: with 6 ids, the index is 0 to
                // 5.
                var index = UnityEngine.Random.Range(0, charaIdList.Count);
                var targetCharaId = charaIdList[index];
                // Only the first hakoniwa voice found for that character is used.
                var voiceData = MasterDataRepository.clientVoice.FindAll()
                    .Where(d => d.category_type == CategoryType.hakoniwa && d.m_chara_id == targetCharaId)
                    .FirstOrDefault();
                if (voiceData != null)
                {
                    // おでかけボタンを押した音が鳴った後で鳴らしたいので、遅延させる
                    Observable.Timer(TimeSpan.FromSeconds(0.3f)).Subscribe((_) =>
                    {
                        SoundManager.Voice.Play(voiceData.voice_file_name);
                    });
                }
            }

            onDecide?.Invoke(_deckData);
        }

        /// <summary>
        /// Posts the card numbers of each active group view, in view order, as the members of deck
        /// 1 in the hakoniwa category. A failed request only ends the coroutine, and callers are
        /// not told about it.
        /// </summary>
        private IEnumerator ExecuteSaveDeck()
        {
            var deckMembers = new JsonArray<JsonArray<int>>();
            foreach (var groupView in _groupViews)
            {
                if (groupView.gameObject.activeSelf)
                {
                    deckMembers.Add(new JsonArray<int>(groupView.cardNumberArray));
                }
            }
            Debug.Log(deckMembers);
            var editDeckApi = new MilkHallEditDeckApi();
            editDeckApi.PostParameter["deck_category"] = "hakoniwa";
            editDeckApi.PostParameter["deck_number"] = 1;
            editDeckApi.PostParameter["members"] = deckMembers;
            BaseDto editDeckDto = null;
            var succeeded = false;
            yield return editDeckApi.ConnectAndWait<BaseDto>((suc, dto) =>
            {
                succeeded = suc;
                editDeckDto = dto;
            });

            if (!succeeded)
            {
                yield break;
            }
        }
    }
}
