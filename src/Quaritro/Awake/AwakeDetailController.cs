/*
 * Runs the screen where the player picks duplicate copies to sacrifice when awakening a chosen
 * card, then plays the awakening sequence and shows the result. OnEnterScene runs
 * InitializeCoroutine, which reads the chosen card from the scene parameter and calls
 * GetAndRefresh to build the sacrifice list, labels, bells and button listeners. Each selection
 * change recomputes the preview level and bells and trims surplus sacrifices. The awake button
 * leads through one or two yes/no alerts in OnSelectAwakeYes before StartEffect posts the request,
 * plays the effect and opens AwakeResultPopup. After success, StartEffect updates the shared scene
 * parameter and reruns InitializeCoroutine, so the screen shows the new awakening count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Quaritro.Common;
using Quaritro.Card;
using RALDATOR;
using RALDATOR.UpperView;
using RALDATOR.ResourceLoader;
using RALDATOR.Sound;
using RALDATOR.UI;
using UniRx;

namespace Quaritro.Awake
{
    /// <summary>
    /// 覚醒対象選択画面。
    /// </summary>
    public class AwakeDetailController : SceneControllerBase
    {
        // プロパティ指定.
        [SerializeField, Header("Buttons")]
        private Button AwakeButton;

        [SerializeField, Header("Labels")]
        Text RaceText;
        [SerializeField]
        Text CharaNameText;
        [SerializeField]
        Text BeforeLevelText;
        [SerializeField]
        Text AfterLevelText;
        [SerializeField]
        Text AttentionTitle;
        [SerializeField]
        Text AttentionText;

        [SerializeField, Header("Images")]
        CardImageController CardImg;

        [SerializeField, Header("子コントローラ")]
        AwakeResultPopup ConfirmPopup;
        [SerializeField]
        AwakeCharaSelectorView Selector;

        [SerializeField]
        GameObject BeforeBell;

        [SerializeField]
        GameObject AfterBell;

        [SerializeField]
        CardDetailController DetailController;

        [SerializeField, Header("misc")]
        private AwakingEffectController EffectPrototype;  // AwakingEffectControllerのPrefab.
        [SerializeField]
        private Transform EffectParent;                    // AwakingEffectControllerの親
        [SerializeField]
        private GameObject UIPartsRoot;                    // UIパーツルート.
        /// <summary>
        /// Its first click after activation is what ends the wait for a tap in StartEffect.
        /// </summary>
        [SerializeField]
        private Button ScreenCollider;                     // 画面接触防止コライダー.

        // 前画面から引き継ぐもの.
        CardSummaryDto CardDetail;
        // 配列で持ってるリストからidで検索して取ってくる.
        CardListDto _cardList;

        /// <summary>
        /// Filled by StartEffect with the last awaking response; the result popup's after values
        /// are read from it.
        /// </summary>
        AwakeApiDto AwakeDto;

        // 最後に持った情報を持ってく.
        CardSummaryDto CardSummary;

        /// <summary>
        /// Rebuilt on each GetAndRefresh; StartEffect counts its selectable entries to decide
        /// whether another awakening is possible.
        /// </summary>
        private List<ThumbnailDrawData> sacrificeList = new List<ThumbnailDrawData>(); // 選択対象一覧.

        public override IEnumerator OnEnterScene()
        {
            // Base scene entry finishes before the screen is built.
            yield return base.OnEnterScene();

            yield return InitializeCoroutine();
        }

        private IEnumerator InitializeCoroutine()
        {
            // コライダーを無効にしておく.
            ScreenCollider.gameObject.SetActive(false);

            // The scene parameter must be a CardSummaryDto or the cast throws; StartEffect later
            // changes this same object in place.
            CardDetail = (CardSummaryDto)SceneTransitionManager.currentSceneParam;
            Selector.SetData(CardDetail);

            // リストデータ更新.
            bool isConnectionSuccess = false;
            // GetAndRefresh reports true as soon as it takes the locally held card list, so the
            // early exit below depends only on the value passed to the callback.
            yield return GetAndRefresh(isSuccess_ => 
            {
                isConnectionSuccess = isSuccess_;
            });

            // 通信失敗時は終了する.
            if (!isConnectionSuccess)
            {
                yield break;
            }
            
            // リストが変更されたときのコールバック設定.
            SingletonBehaviour<ContentsDataManager>.Instance.AddOnCardListChangedListener(gameObject, () =>
            {
                // Each card list change reruns GetAndRefresh without a callback, rebuilding
                // candidates and listeners.
                StartCoroutine(GetAndRefresh());
            });
        }

        /// <summary>
        /// Builds the sacrifice candidates from CardManager.UCardList, fills the labels and card
        /// image, draws the bell rows and (re)binds the long tap, selection, back and awake
        /// handlers.
        /// </summary>
        private IEnumerator GetAndRefresh(System.Action<bool> resultCallback_ = null )
        {
            // Cleared first so repeated refreshes do not add the same thumbnails twice.
            this.sacrificeList.Clear();

            // リストデータ作成.
            _cardList = new CardListDto();
            _cardList.card_list = CardManager.UCardList;

            if (resultCallback_ != null)
            {
                resultCallback_(true);
            }

            // Candidates share the master card id and rarity, are a different owned copy (so the
            // chosen card itself is excluded by card_number), and do not have limit_break 4.
            var list = _cardList.card_list.FindAll(c => c.m_card_id == CardDetail.m_card_id && c.card_number != CardDetail.card_number && c.rarity == CardDetail.rarity && c.limit_break != 4);
            foreach (var card in list)
            {
                ThumbnailDrawData thumbnailData = new ThumbnailDrawData(card, 0.8f, DefaultThumbnailType.NoImage, new bool[] { true, true, false, true, true });

                // Protected or in-use copies are still listed but cannot be selected.
                if (card.protect_flag || card.use_flag == true)
                {
                    thumbnailData.is_selectable = false;
                }
                else
                {
                    thumbnailData.is_selectable = true;
                }

                this.sacrificeList.Add(thumbnailData);
            }

            // The selection is cleared before the new items are set, so each refresh starts with
            // nothing chosen.
            Selector.SetSelection(null, false);
            Selector.SetItemList(sacrificeList);

            RaceText.text = CardDetail.card_name;

            CharaNameText.text = CardDetail.chara_name;

            var textData = SingletonBehaviour<ExternalTextController>.Instance;
            // Both labels start from the current max_level; the after label changes only when the
            // selection changes.
            BeforeLevelText.text = string.Format(textData.GetText("awake_card_level_before"), CardDetail.card_level, CardDetail.max_level);
            AfterLevelText.text = string.Format(textData.GetText("awake_card_level_after"), CardDetail.card_level, CardDetail.max_level);
    
            // The full image is shown only after all its images finish downloading.
            yield return CardImg.DownloadAllImage(CardDetail);
            CardImg.ShowFullImage();

            AttentionTitle.text = (CardDetail.MCard.awoken_change_flag) ? textData.GetText("awake_detail_cardtype_normal") : textData.GetText("awake_detail_cardtype_nochange");

            // The type-change warning appears only for a card that has never been awakened or
            // evolved and whose master data allows the change.
            if (CardDetail.limit_break == 0 && CardDetail.evolve_count <= 0 && CardDetail.MCard.awoken_change_flag)
            {
                // カードタイプが変わるテキスト.
                AttentionText.text = textData.GetText("awake_detail_attention_change");
            }
            else
            {
                // カードタイプは変わらないテキスト.
                AttentionText.text = textData.GetText("awake_detail_attention_nochange");
            }

            // 覚醒数分の鐘オブジェクトを生成.
            for (int i = 0; i < CardDetail.limit_break; i++)
            {
                // Each bell is a clone of the template under the same parent, shifted 72 units per
                // index: limit_break 3 gives offsets 0, 72 and 144, then the template is hidden.
                var b = Instantiate(BeforeBell, BeforeBell.transform.parent);
                b.transform.localPosition += new Vector3(72f * i, 0f);
                b.SetActive(true);
            }

            BeforeBell.SetActive(false);

            for (int i = 0; i < CardDetail.limit_break; i++)
            {
                var b = Instantiate(AfterBell, AfterBell.transform.parent);
                b.transform.localPosition += new Vector3(72f * i, 0f);
                b.SetActive(true);
            }

            AfterBell.SetActive(false);

            // Removing old listeners first keeps repeated refreshes from stacking handlers.
            Selector.onLongTapItem.RemoveAllListeners();
            Selector.onLongTapItem.AddListener((cell, data) =>
            {
                // The popup opens before the request returns and is initialized only when the
                // request succeeds, using the card list held by this screen.
                var controller = UpperViewManager.CreateAndShow<CardDetailController>(DetailController, UpperViewMode.Popup, UpperViewLayer.Popup);
                new CardDetailApi(data.card_number).Connect<CardDetailDto>((suc, dto) => {
                    if( !suc) return;
                    controller.Initialize(dto.card_detail,false, null, false, _cardList.card_list, dto.is_enable_evolve);
                });
            });

            Selector.onChangeSelection.RemoveAllListeners();
            Selector.onChangeSelection.AddListener(selectedData =>
            {
                // The awake button is enabled only while at least one sacrifice is selected.
                if (!selectedData.Any())
                {
                    AwakeButton.interactable = false;
                }
                else
                {
                    AwakeButton.interactable = true;
                }

                // Each sacrifice is worth one awakening plus its own limit_break.
                int selectedLBCount = selectedData.Count();
                foreach (var d in selectedData)
                {
                    selectedLBCount += d.limit_break.Value;
                }

                // Clamps the preview to the rarity's max_limit_break: max 4, current 1, sacrifices
                // with limit_break 0 and 2 give 2 + 2 = 4, clamped to 4 - 1 = 3.
                if (CardDetail.MCardRare.max_limit_break < CardDetail.limit_break + selectedLBCount)
                {
                    // 上限突破すると、画像だけ上限突破して、鐘が上限突破しない。
                    selectedLBCount = CardDetail.MCardRare.max_limit_break - CardDetail.limit_break;
                }
                
                // Each preview awakening adds 5 to the max level: max_level 50 with 3 awakenings
                // shows 65.
                int level = CardDetail.max_level + (selectedLBCount * 5);
                AfterLevelText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("awake_card_level_after"), CardDetail.card_level, level);

                // Every child of the bell row's parent other than the template is destroyed before
                // the row is redrawn.
                foreach (var tr in AfterBell.transform.parent)
                {
                    if (AfterBell != ((Transform)tr).gameObject)
                    {
                        Destroy(((Transform)tr).gameObject);
                    }
                }

                // The after row shows the current count plus the clamped preview count.
                int newLimitbreak = CardDetail.limit_break + selectedLBCount;
                for (int i = 0; i < newLimitbreak; i++)
                {
                    var b = Instantiate(AfterBell, AfterBell.transform.parent);
                    b.transform.localPosition += new Vector3(72f * i, 0f);
                    b.SetActive(true);
                }

                AfterBell.SetActive(false);

                // The unclamped total is computed again, this time to trim the selection.
                int limitBreak = CardDetail.limit_break + selectedData.Count();
                foreach (var d in selectedData)
                {
                    limitBreak += d.limit_break.Value;
                }
                // listToRemove is the same list object as selectedData, so removals below change
                // the selection itself; what remains is applied as the new selection.
                List<ThumbnailDrawData> listToRemove = selectedData;
                // Goes from the lowest limit_break up and drops a sacrifice while the total
                // without it still reaches the max. Trace: max 4, current 1, picks 0 and 2 give 5;
                // without the 0 card it is 4, not below 4, so that card is dropped; without the 2
                // card it would be 1, so the loop stops and only the 2 card stays selected.
                foreach (var d in selectedData.OrderBy(x => x.limit_break))
                {
                    limitBreak -= d.limit_break.Value + 1;
                    if (limitBreak < CardDetail.MCardRare.max_limit_break)
                    {
                        break;
                    }
                    listToRemove.Remove(d);
                }
                // Items are set again together with the trimmed selection.
                Selector.SetItemListWithSelection(this.sacrificeList, listToRemove);
            });

            // 戻るボタン.
            NavigationController.Instance.SetBackButtonCallback(() =>
            {
                // Back returns to the awake card list scene.
                SceneTransitionManager.GotoScene(SceneType.AwakeCardList);
            });
            AwakeButton.onClick.RemoveAllListeners();
            AwakeButton.onClick.AddListener(() =>
            {
                // The first confirmation; its answer goes to OnSelectAwakeYes.
                AlertPopup alertYesNo = AlertManager.ShowYesNoAlert(
                SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("awake_confirm_text"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                OnSelectAwakeYes,
                UpperViewLayer.Alert,
                AlertManager.SizeType.Small);

                // The second button (index 1) gets the Decide sound type when it has a
                // CommonButtonAction.
                var NoButton = alertYesNo.GetButtonByIndex(1);
                var noButtonSeController = NoButton.GetComponent<CommonButtonAction>();
                if (noButtonSeController != null)
                {
                    noButtonSeController.soundType = CommonButtonAction.SoundType.Decide;
                }
            });
        }

        /// <summary>
        /// Covers the screen, posts the awakening, plays the effect until the player taps, then
        /// restores the UI, rebuilds the screen and shows the result popup.
        /// </summary>
        private IEnumerator StartEffect()
        {
            // 選択したカードを保持
            List<ThumbnailDrawData> selectedCardList = Selector.selectedDataList;

            // Music fades to 0 over 0.5 seconds and is restored to 1 after the effect.
            SoundManager.BGM.Fade(0f, 0.5f);

            var fadeBlack = GameObjectUtil.InstantiateFromResources("Prefabs/SceneTransition_FadeBlack");
            bool fadeFinished = false;
            UpperViewManager.Show(fadeBlack, UpperViewMode.Modal, UpperViewLayer.Transition, () => {
                fadeFinished = true;
            });
            // The request starts only after the black fade fully covers the screen.
            yield return new WaitUntil(() => { return fadeFinished; });

            // API
            var api = new AwakeCardApi();
            // Keys come from ParameterKey names: awaking takes the awakened card's number,
            // sacrifice a JSON array of the sacrificed card numbers.
            api.PostParameter.Add(ParameterKey.awaking.ToString(), CardDetail.card_number.ToString());
            api.PostParameter.Add(ParameterKey.sacrifice.ToString(), new JsonArray<int>(selectedCardList.Select(c => c.card_number)));
            bool succeeded = false;
            yield return api.ConnectAndWait<AwakeApiDto>((suc, dto) => {
                succeeded = suc;
                AwakeDto = dto;
            });
            // On failure the coroutine ends here, before any effect or popup.
            if (!succeeded)
            {
                yield break;
            }

            AwakeResultPopupData confirmPopupData = new AwakeResultPopupData();
            confirmPopupData.race = CardDetail.card_name;
            confirmPopupData.charaName = CardDetail.chara_name;
            confirmPopupData.awakeCountBefore = CardDetail.limit_break;
            confirmPopupData.evolveCount = CardDetail.evolve_count;
            // The after count and both levels come from the server response; the before count
            // comes from the local card.
            confirmPopupData.awakeCountAfter = AwakeDto.card.limit_break;
            confirmPopupData.levelBefore = AwakeDto.awaking.before;
            confirmPopupData.levelAafter = AwakeDto.awaking.after;

            bool displayLimitBreakFlag = AwakeDto.card.display_limit_break_flag;
            confirmPopupData.cardInfo = new CardFullLoadInfo(CardDetail.m_card_id, displayLimitBreakFlag, CardFullImageType.card);
            confirmPopupData.isAgain = true;

            // isAgain becomes false when no selectable candidates are left after these sacrifices,
            // or when the card reached limit_break 4, the value excluded from candidates in
            // GetAndRefresh.
            var count = sacrificeList.Where(x => x.is_selectable == true).Count() - selectedCardList.Count;
            if (count == 0 || AwakeDto.card.limit_break == 4)
            {
                confirmPopupData.isAgain = false;
            }


            // 演出用.
            UIPartsRoot.SetActive(false);
            NavigationController.Instance.gameObject.SetActive(false);
            NaviMenuController.Instance.gameObject.SetActive(false);
            // The effect registers its resources, and the download must finish before it draws the
            // card images.
            var effect = Instantiate(EffectPrototype, EffectParent);
            effect.Init(CardDetail, AwakeDto.card, selectedCardList);
            effect.RegisterDownloadInfo();
            yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);
            effect.DrawCardImages();

            fadeFinished = false;
            // The black fade is removed only after the images are drawn, so the animation starts
            // on a ready view.
            UpperViewManager.Hide(fadeBlack, () => { fadeFinished = true; });
            yield return new WaitUntil(() => { return fadeFinished; });

            effect.StartAnimation();

            // The tap-catching collider is enabled one second after the animation starts.
            yield return new WaitForSeconds(1f);

            // コライダー発行
            ScreenCollider.gameObject.SetActive(true);

            //タップするまで待つ
            yield return ScreenCollider.OnClickAsObservable().First().ToYieldInstruction();

            ScreenCollider.gameObject.SetActive(false);

            fadeFinished = false;
            UpperViewManager.Show(fadeBlack, UpperViewMode.Modal, UpperViewLayer.Transition, () => {
                fadeFinished = true;
            });
            yield return new WaitUntil(() => { return fadeFinished; });


            SoundManager.BGM.Fade(1f, 0.5f);

            Destroy(effect.gameObject);
            UIPartsRoot.SetActive(true);

            NavigationController.Instance.gameObject.SetActive(true);
            NaviMenuController.Instance.gameObject.SetActive(true);

            // The scene parameter is changed in place so the rerun InitializeCoroutine reads the
            // new limit_break and display flag.
            var cardDetail = (CardSummaryDto)SceneTransitionManager.currentSceneParam;
            cardDetail.display_limit_break_flag = displayLimitBreakFlag;
            cardDetail.limit_break = confirmPopupData.awakeCountAfter;

            // The screen is rebuilt behind the black fade before the popup appears.
            yield return InitializeCoroutine();
            
            var confirmPopup = UpperViewManager.CreateAndShow<AwakeResultPopup>(ConfirmPopup, 
            RALDATOR.UpperView.UpperViewMode.Popup,
            RALDATOR.UpperView.UpperViewLayer.Popup);
            // The popup gets the card number for its detail button.
            confirmPopup.SetData(confirmPopupData, cardDetail.card_number);
            fadeFinished = false;
            UpperViewManager.HideAndDestroy(fadeBlack, () => { fadeFinished = true; });
            yield return new WaitUntil(() => { return fadeFinished; });
        }


        /// <summary>
        /// Member names are sent as POST keys through ToString, so renaming a member changes the
        /// request.
        /// </summary>
        private enum ParameterKey
        {
            awaking,
            sacrifice,
        }

        /// <summary>
        /// Handles the first confirmation; when a sacrifice has been leveled, has opened nodes or
        /// is awakened, it asks a second time with a warning.
        /// </summary>
        private void OnSelectAwakeYes(bool answer)
        {
            if (!answer)
            {
                return;
            }
            // Set when any sacrifice has a level above 1.
            bool levelRaised = false;
            bool nodeReleased = false;
            bool limitBroken = false;
            // Each selected sacrifice is looked up in CardManager.UCardList by card number.
            foreach (var data in Selector.selectedDataList)
            {
                var card = CardManager.UCardList.FirstOrDefault(x => x.card_number == data.card_number);

                // A missing card sends an error report and stops; nothing is awakened.
                if (card == null)
                {
                    ErrorReportApi.SendClientErrorReport("card data is empty, so could not check sacrifice list.");
                    return;
                }

                if (card.card_level > 1)
                {
                    levelRaised = true;
                }

                // A non-empty opened_node_id_list counts as opened nodes.
                if (!string.IsNullOrEmpty(card.opened_node_id_list))
                {
                    nodeReleased = true;
                }

                if (card.limit_break > 0)
                {
                    limitBroken = true;
                }
            }

            // With no flags set the effect starts at once, with no second alert.
            if (!levelRaised && !nodeReleased && !limitBroken)
            {
                StartCoroutine(StartEffect());
                return;
            }

            // Each flag that is set appends its text to the base message; leveled and awakened
            // sacrifices give base, level and awakening texts in that order.
            string message = SingletonBehaviour<ExternalTextController>.Instance.GetText("awake_attention_popup_message");

            if (levelRaised)
            {
                message += SingletonBehaviour<ExternalTextController>.Instance.GetText("awake_attention_popup_card_raised_level");
            }

            if (nodeReleased)
            {
                message += SingletonBehaviour<ExternalTextController>.Instance.GetText("awake_attention_popup_card_released_node");
            }

            if (limitBroken)
            {
                message += SingletonBehaviour<ExternalTextController>.Instance.GetText("awake_attention_popup_card_broken_limit");
            }

            // The second, medium-sized confirmation; only its yes answer starts the effect.
            AlertManager.ShowYesNoAlert(
                SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                message,
                SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                OnYesCheckImportantCards,
                UpperViewLayer.Alert,
                AlertManager.SizeType.Medium);
        }

        /// <summary>
        /// Starts StartEffect only on yes.
        /// </summary>
        private void OnYesCheckImportantCards(bool isYes)
        {
            if (!isYes)
            {
                return;
            }

            StartCoroutine(StartEffect());
        }
    }
}
