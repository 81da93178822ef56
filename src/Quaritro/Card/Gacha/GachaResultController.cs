/*
 * Runs the screen shown after a gacha draw. OnEnterScene takes the draw result from the scene
 * parameter and downloads the drawn cards' thumbnails, plus the tutorial character when the
 * point-gacha tutorial is due. It then fetches the gacha list to find the series that was played
 * and wires the convert, END, single-draw and multi-draw buttons. OnAppearScene starts any pending
 * tutorial, flips each drawn card into view, lifts the mask and queues the server's popups. A draw
 * button leads to either a shortage alert or a confirm popup. Ticket costs always open one popup
 * that lists every ticket gacha in the series. GachaResult, GachaSeries and gachaSeriesType are
 * set on entry and read by every later handler.
 */
namespace Quaritro.Card.Gacha
{
    using Quaritro.CardDiscard;
    using Quaritro.Common;
    using Quaritro.Story.Main;
    using Quaritro.Tutorial;
    using DG.Tweening;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;
    using UnityEngine;
    using UnityEngine.UI;
    using RALDATOR;
    using RALDATOR.ResourceLoader;
    using RALDATOR.Sound;
    using RALDATOR.UI;
    using RALDATOR.UpperView;

    public class GachaResultController : SceneControllerBase
    {
        [Header("Prefab")]
        [SerializeField]
        GachaResultDiscardPopup pfDiscardPopup;

        [Header("Button")]
        [SerializeField]
        Button pbDiscard;
        [SerializeField]
        Button GachaButtonSingle;
        [SerializeField]
        Button GachaButtonMultiple;
        [SerializeField]
        Button EndButton;

        [Header("Other")]
        [SerializeField]
        Text ButtonMultipleText;
        [SerializeField]
        GameObject Card;
        [SerializeField]
        Transform CardLayout;
        [SerializeField]
        GachaTicketConfirmPopup TicketUseConfirmPopup;
        [SerializeField]
        GachaItemConfirmPopup ItemConfirmPopup;
        [SerializeField]
        GameObject Mask;

        GachaPlayApiDto GachaResult;
        GachaListDto GachaList;
        GachaSeriesDto GachaSeries;
        GachaSeries gachaSeriesType;
        ResourceUpdateDto _resourceUpdateDto = null;

        IEnumerator _pointTutorial;

        FullScreenResourceDownloader _resourceDownloader;

        public GachaResultController() { }

        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();

            // A scene parameter of any other type throws InvalidCastException here, before
            // anything else runs.
            GachaResult = (GachaPlayApiDto)SceneTransitionManager.currentSceneParam;
            if (GachaResult.gacha.cost_type == GachaCostType.gem)
            {
                // The event is tracked only for gem-cost draws. Point, pay and ticket draws are
                // not tracked.
                AdjustSettings.TrackEventGemGacha();
            }

            // サムネ読み込み
            GachaResult.drop_list.ForEach(c => 
                TextureLoader.CardThumb.RegisterDownloadInfo(
                    new CardLoadInfo(c.m_card_id, false, CardImageType.thumb_rectangle),
                    ResourceDownloader.QueueType.Default));

            // チュートリアルフロー中「ポイントガチャ」が必要な場合はキャラ画像を読み込み
            // NOTE:　DL済みなら、すぐに成功扱い
            if (NeedsPointGachaTutorial)
            {
                TutorialUtility.RegisterDownloadTutorialChara(new TutorialChara[] { TutorialChara.nn00aa });
            }

            // 上記で登録した素材を同期的にDownload
            yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default, queueType: ResourceDownloader.QueueType.Default);

            // ガチャリスト
            bool succeeded = false;
            // The callback scans every group of the list and keeps the series whose id matches the
            // played gacha. The group's key is parsed into the GachaSeries enum for the END
            // transition. If several series match, the last one wins. If none match, GachaSeries
            // stays null and both draw buttons end up disabled.
            yield return new GachaListApi().ConnectAndWait<GachaListDto>((suc, dto) => {
                succeeded = suc;
                GachaList = dto;

                foreach (var list in dto.gacha_list)
                {
                    foreach (var series in list.Value)
                    {
                        if(series.m_gacha_series_id == GachaResult.gacha.m_gacha_series_id)
                        {
                            GachaSeries = series;
                            gachaSeriesType = Quaritro.EnumUtil.Parse<GachaSeries>(list.Key);
                        }
                    }
                }
            });
            // On failure the coroutine stops before any listener is attached, so the convert, END
            // and draw buttons do nothing on this visit.
            if (!succeeded) { yield break; }

            // 変換するボタン
            pbDiscard.onClick.AddListener(() =>
            {
                // The popup is given the whole drop list, so every card from this draw can be
                // selected for conversion.
                var popup = UpperViewManager.CreateAndShow<GachaResultDiscardPopup>(pfDiscardPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
                popup.Init(GachaResult.drop_list);
            });

            // 「END」ボタン
            EndButton.onClick.AddListener(() => {
                // Returning passes both the parsed series type and the series id, so GachaTop can
                // reopen the series that was just played.
                SceneTransitionManager.GotoScene(SceneType.GachaTop, new GachaTopSceneParam { gachaSeries = gachaSeriesType, gachaSeriesId = GachaResult.gacha.m_gacha_series_id }, transition: TransitionType.BgChange);
            });

            // 単発ボタン
            GachaDetailDto singleGacha = GachaSeries?.gacha.FindAll(g => g.drop_count == 1 && g.cost_type == GachaResult.gacha.cost_type) is List<GachaDetailDto> singleGachas
                ? singleGachas.Count == 1
                    ? singleGachas[0]
                    : singleGachas.FirstOrDefault(g => g.m_gacha_id == GachaResult.gacha.m_gacha_id) ?? singleGachas.FirstOrDefault()
                : null;
            // The single-draw gacha comes from the series' one-card gachas with the same cost type
            // as the draw just made. If exactly one exists it is used. Otherwise the one with the
            // played gacha's id is preferred, then the first. For example, after a 10-card draw
            // with id 12 and single candidates 10 and 11, none matches 12, so 10 is used. No
            // candidates, or no series, gives null and a disabled button.
            SetGachaButton(GachaButtonSingle, singleGacha);


            // The multi-draw gacha is the first multi-card gacha of the same cost type. Its id is
            // not compared with the played gacha.
            GachaDetailDto multiGacha = GachaSeries?.gacha.Find(g => g.drop_count > 1 && g.cost_type == GachaResult.gacha.cost_type);
            if(multiGacha != null)
            {
                // The drop count fills the text template, so a 10-card gacha puts 10 into the
                // label. When no multi gacha exists, the label keeps its prefab text.
                ButtonMultipleText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("gacha_button_multiple"), multiGacha.drop_count);
            }
            SetGachaButton(GachaButtonMultiple, multiGacha);
        }

        /// <summary>
        ///  ガチャボタンの見た目と機能を実装する
        /// </summary>
        /// <param name="GachaButton">ガチャボタン</param>
        /// <param name="targetGacha">ガチャ情報</param>
        private void SetGachaButton(Button GachaButton, GachaDetailDto targetGacha)
        {
            // A missing gacha and one with is_enable false are treated alike. The button is made
            // non-interactable, left white rather than grey, and still gets a click listener.
            var isEnable = targetGacha != null && targetGacha.is_enable;

            // V-U4デフォルトで色が変わるらしいため、ここでInteractableを設定する必要がある？(SetActiveは用途が限られている模様)
            GachaButton.interactable = isEnable;

            // ガチャが実行可能かどうか
            var isPlayableGacha = false;

            if (isEnable)
            {
                // 通常ガチャでチケットを使用する倍
                // ガチャチケットは複数の種類から引ける可能性があり、どのチケットも0より大きければ実行可能
                if (targetGacha.cost_type == GachaCostType.ticket)
                {
                    // Affordability is checked against every ticket-cost gacha in the series, not
                    // only the target. Owning 0 of ticket A but 1 of ticket B, where B's gacha
                    // costs 1, makes the button playable. The click then opens the ticket popup,
                    // where the gacha is chosen.
                    var use_gacha_ticket = GachaSeries.gacha.FindAll(g => g.cost_type == GachaCostType.ticket);
                    var is_possible = false;

                    foreach(var ugt in use_gacha_ticket)
                    {
                        if(ItemManager.CountOwnItems(new int[1] { ugt.cost_item_id }) >= ugt.cost_item_count)
                        {
                            is_possible = true;
                            break;
                        }
                    }

                    isPlayableGacha = is_possible;
                }
                else
                {
                    // それ以外、ガチャが実行可能かどうかを調べる
                    isPlayableGacha = !IsItemShortage(targetGacha);
                }
            }
            // ガチャボタンの色を不足状態かどうかで味付けする
            var buttonColor = !isEnable || isPlayableGacha ? Color.white : Color.gray;
            // Grey marks only a gacha that is enabled but cannot be paid for. Disabled buttons
            // stay white.
            GachaButton.GetComponent<GraphicColorTransition>().SetColorImmediate(buttonColor);

            // ガチャボタンの挙動
            GachaButton.onClick.AddSingleListener(() => {
                // The affordability value was captured when the button was set up. Balance changes
                // made later on this screen do not change which popup a click opens.
                if (!isPlayableGacha)
                {
                    ShowItemShortagePopup(targetGacha);
                    return;
                }

                ShowConfirmPopup(targetGacha);
            });
        }

        /// <summary>
        /// The tutorials run as separate coroutines, alongside the card animation below, rather
        /// than after it.
        /// </summary>
        public override IEnumerator OnAppearScene()
        {
            yield return base.OnAppearScene();

            // 初回ガチャチュートリアル
            if (NeedsFirstGachaTutorial)
            {
                StartCoroutine(CoPlayFirstGachaTutorial());
            }

            // ポイントガチャチュートリアル
            if (NeedsPointGachaTutorial)
            {
                _pointTutorial = PlayPointGachaTutorial();
                StartCoroutine(_pointTutorial);
            }

            // 引いたカードを演出します。
            foreach (var drop in GachaResult.drop_list)
            {
                // Instantiate copies the template's active state, so each clone is activated
                // explicitly.
                GameObject clone = Instantiate(Card, CardLayout);
                clone.SetActive(true);
                // 表演出
                clone.transform.Rotate(new Vector3(0f, 90f , 0f));
                // Each card starts turned 90 degrees on Y, so it is edge-on. The sequence turns it
                // back to face the camera over 0.5 s, fades its new CanvasGroup to full opacity,
                // and plays the sound 0.2 s in.
                var canvasGroup = clone.AddComponent<CanvasGroup>();
                DOTween.Sequence()
                    .Append(clone.transform.DORotate(Vector3.zero, 0.5f).SetEase(Ease.InOutCubic))
                    .Join(canvasGroup.DOFade(1f , 0.5f))
                    .InsertCallback(0.2f, () =>
                        {
                            SoundManager.SE.Play("se_805", 0.2f);
                        })
                    .Play();

                var cardController = clone.GetComponent<BigThumbnailItemController>();
                cardController.StartDrawData(new ThumbnailDrawData(drop, 1, DefaultThumbnailType.NoImage, new bool[] { false, false, true, false, false, false, true, true }));

                // Cards start 0.2 s apart. With 10 cards the loop takes 2.0 s, and the last card's
                // 0.5 s turn ends at 2.3 s. The wait below then drops the mask at 2.4 s, after
                // every card has settled.
                yield return new WaitForSeconds(0.2f);
            }

            // 全部登場してから次のアクションされるまでに余裕を持たせる
            yield return new WaitForSeconds(0.4f);

            Mask.SetActive(false);

            if (GachaResult.popup_list != null && GachaResult.popup_list.Count > 0)
            {
                // Server popups are started without being awaited, so IsReadyTest below is set
                // while they may still be showing.
                StartCoroutine(CommonPopupManager.ShowPopupListAndWait(GachaResult.popup_list));
            }

            IsReadyTest = true;
        }

        /// <summary>
        /// Both tutorial checks are properties, so the tutorial step is read again on each access.
        /// OnEnterScene and OnAppearScene each test it separately.
        /// </summary>
        private bool NeedsFirstGachaTutorial => TutorialUtility.IsTutorial(TutorialStep.PrologueStart_1_2_3);

        private bool NeedsPointGachaTutorial => TutorialUtility.IsTutorial(TutorialStep.PrologueStart_4_5);

        /// <summary>
        /// ガチャ０チュートリアル(ストーリー再生)
        /// </summary>
        IEnumerator CoPlayFirstGachaTutorial()
        {
            // The END listeners are removed so the tutorial tap does not open GachaTop. After the
            // tutorial ends, the resource list is fetched and DownloadResouces performs the
            // download and the move to StorySelect.
            TutorialManager.StartTutorial();

            var navi = FindObjectOfType<NaviMenuController>();
            if (navi != null)
            {
                // The navi menu is hidden for the rest of this flow and is not shown again here.
                navi.gameObject.SetActive(false);
            }

            EndButton.onClick.RemoveAllListeners();
            yield return new WaitForSeconds(0.5f);
            TutorialManager.LiftUpObject(EndButton.gameObject);
            // The coroutine waits for exactly one END click through UniRx's First before lowering
            // the button again.
            yield return EndButton.OnClickAsObservable().First().ToYieldInstruction();
            TutorialManager.LiftDownObject(EndButton.gameObject);

            yield return TutorialManager.EndTutorialAndWait();
            TutorialManager.DestroyAll();

            yield return RequestDownloadList();
            yield return DownloadResouces();
        }

        private IEnumerator PlayPointGachaTutorial()
        {
            TutorialManager.StartTutorial();

            EndButton.onClick.RemoveAllListeners();
            yield return new WaitForSeconds(0.5f);

            // The layout group is turned off while END is focused so it cannot reposition the
            // button under the focus and arrow. It is turned back on once the click is received.
            var hlg = EndButton.transform.parent.GetComponent<HorizontalLayoutGroup>();
            hlg.enabled = false;

            var pos = EndButton.transform.GetRelativePositionFromCanvas();
            var size = EndButton.GetComponent<RectTransform>().sizeDelta;
            // The focus is padded by 40 by 20 around the button, and the arrow sits at its left
            // edge, 16 units lower, pointing right. A 200 by 80 button gives a 240 by 100 circle
            // and an arrow at pos plus (-100, -16).
            TutorialManager.ShowFocus(pos, size + new Vector2(40, 20), TutorialFocusShape.Circle);
            TutorialManager.ShowArrow(pos + new Vector2(-size.x * 0.5f, -16), TutorialArrowDirection.Right);

            TutorialManager.LiftUpObject(EndButton.gameObject);
            yield return EndButton.OnClickAsObservable().First().ToYieldInstruction();
            TutorialManager.LiftDownObject(EndButton.gameObject);
            TutorialManager.HideArrow();
            TutorialManager.HideFocus();

            hlg.enabled = true;

            // メッセージ表示
            yield return TutorialUtility.ShowMessageAndWait(
                new TutorialMessageInfo(
                    message: SingletonBehaviour<ExternalTextController>.Instance.GetText("tutorial_point_gacha_message6"),
                    Vector2.zero, null, charaImage: TutorialChara.nn00aa)
                );

            // クエスト１へ移動
            var sceneParam = new StorySelectParam(1, 1, 1);
            // The scene change to story 1-1-1 starts before the tutorial is ended and its objects
            // destroyed.
            SceneTransitionManager.GotoScene(SceneType.StorySelect, sceneParam, transition: TransitionType.BgChange);

            yield return TutorialManager.EndTutorialAndWait();
            TutorialManager.DestroyAll();
        }

        // 残高不足中かどうか
        private bool IsItemShortage(GachaDetailDto gacha)
        {
            // The balance compared depends on cost type. Gem uses the gem count, pay counts only
            // purchased gems, and every other type counts the item named by cost_item_id. Needing
            // 300 gems while holding 250 reports a shortage.
            if (gacha.cost_type == GachaCostType.gem)
            {
                return ItemManager.gem_count < gacha.cost_item_count;
            }
            else if (gacha.cost_type == GachaCostType.pay)
            {
                return ItemManager.CountOwnItems(ItemType.gem_purchase) < gacha.cost_item_count;
            }
            else
            {
                return ItemManager.CountOwnItems(gacha.cost_item_id) < gacha.cost_item_count;
            }
        }

        // 残高不足だったらポップアップ
        private void ShowItemShortagePopup(GachaDetailDto gacha)
        {
            // Gem and pay shortages offer the gem shop, point shortages offer to start a quest,
            // and tickets open the ticket popup. Any other cost type shows nothing.
            switch (gacha.cost_type)
            {
                case GachaCostType.gem:
                case GachaCostType.pay: // 購入した通貨は今後通常であればここに来ないので
                    AlertManager.ShowYesNoAlert(
                       SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("gacha_gem_shortage_popup"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                        (answer) =>
                        {
                            if (!answer) { return; }
                            SceneTransitionManager.GotoScene(SceneType.ShopList, new Shop.ShopListSceneParams(Shop.ShopDisplayType.charge_gem), transition: TransitionType.BgChange);
                        }, UpperViewLayer.Alert, sizeType: AlertManager.SizeType.Small
                    );
                    break;
                case GachaCostType.point:
                    AlertManager.ShowYesNoAlert(
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("gacha_point_shortage_popup"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                        (answer) =>
                        {
                            if (!answer) { return; }
                            // The quest is started from this screen's coroutine runner, so it
                            // depends on this controller staying active.
                            StartCoroutine(QuestStartUtil.StartQuest());
                        }, UpperViewLayer.Alert, sizeType: AlertManager.SizeType.Small
                    );
                    break;
                case GachaCostType.ticket:
                    ShowTicketUseConfirmPopup();
                    break;

            }
        }

        // 残高が足りていればポップアップ
        private void ShowConfirmPopup(GachaDetailDto gacha)
        {
            // Each branch fills the same five fields and differs only in where the owned count
            // comes from. These are the same sources IsItemShortage compares.
            var gachaItemConfirmInfo = new GachaItemUsePopupData();
            switch (gacha.cost_type)
            {
                case GachaCostType.gem:
                    var GachaItemConfirmPopup = UpperViewManager.CreateAndShow<GachaItemConfirmPopup>(ItemConfirmPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
                    gachaItemConfirmInfo.own_item_count = ItemManager.gem_count;
                    gachaItemConfirmInfo.gacha_id = gacha.m_gacha_id;
                    gachaItemConfirmInfo.gacha_count = gacha.drop_count;
                    gachaItemConfirmInfo.cost_type = gacha.cost_type;
                    gachaItemConfirmInfo.need_item_count = gacha.cost_item_count;

                    GachaItemConfirmPopup.SetData(gachaItemConfirmInfo);
                    break;
                case GachaCostType.pay:
                    // 購入した通貨を含む
                    var PayGachaItemConfirmPopup = UpperViewManager.CreateAndShow<GachaItemConfirmPopup>(ItemConfirmPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
                    gachaItemConfirmInfo.own_item_count = ItemManager.CountOwnItems(ItemType.gem_purchase);
                    gachaItemConfirmInfo.gacha_id = gacha.m_gacha_id;
                    gachaItemConfirmInfo.gacha_count = gacha.drop_count;
                    gachaItemConfirmInfo.cost_type = gacha.cost_type;
                    gachaItemConfirmInfo.need_item_count = gacha.cost_item_count;

                    PayGachaItemConfirmPopup.SetData(gachaItemConfirmInfo);
                    break;
                case GachaCostType.point:
                    var PointGachaItemConfirmPopup = UpperViewManager.CreateAndShow<GachaItemConfirmPopup>(ItemConfirmPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
                    gachaItemConfirmInfo.own_item_count = ItemManager.CountOwnItems(gacha.cost_item_id);
                    gachaItemConfirmInfo.gacha_id = gacha.m_gacha_id;
                    gachaItemConfirmInfo.gacha_count = gacha.drop_count;
                    gachaItemConfirmInfo.cost_type = gacha.cost_type;
                    gachaItemConfirmInfo.need_item_count = gacha.cost_item_count;

                    PointGachaItemConfirmPopup.SetData(gachaItemConfirmInfo);
                    break;
                case GachaCostType.ticket:
                    ShowTicketUseConfirmPopup();
                    break;
            }
        }

        /// <summary>
        /// ガチャチケット確認ポップアップを表示する
        /// </summary>
        private void ShowTicketUseConfirmPopup()
        {
            // The popup gets one entry per ticket-cost gacha in the series, each with its item,
            // owned count and needed count. It is not limited to the button that was pressed.
            var PointGachaItemConfirmPopup = UpperViewManager.CreateAndShow<GachaTicketConfirmPopup>(TicketUseConfirmPopup, UpperViewMode.Popup, UpperViewLayer.Popup);

            List<GachaItemUsePopupData> listData = new List<GachaItemUsePopupData>();

            var use_gacha_ticket = GachaSeries.gacha.FindAll(g => g.cost_type == GachaCostType.ticket);

            foreach (var ugt in use_gacha_ticket)
            {
                var itemConfirmInfo = new GachaItemUsePopupData();
                itemConfirmInfo.gacha_id = ugt.m_gacha_id;
                itemConfirmInfo.item_id = ugt.cost_item_id;
                itemConfirmInfo.own_item_count = ItemManager.CountOwnItems(new int[1] { ugt.cost_item_id });
                itemConfirmInfo.need_item_count = ugt.cost_item_count;
                listData.Add(itemConfirmInfo);
            }

            PointGachaItemConfirmPopup.SetData(listData);
        }

        /// <summary>
        /// リソースのダウンロード処理を行います
        /// </summary>
        IEnumerator DownloadResouces()
        {
            yield return RequestDownloadList();
            // On a failed request the API has already shown its error and chosen the next scene, so
            // nothing is downloaded and StorySelect is not opened.
            if (_resourceUpdateDto == null)
            {
                yield break;
            }

            _resourceDownloader = new FullScreenResourceDownloader();
            yield return StartCoroutine(_resourceDownloader.Execute(_resourceUpdateDto));

            // クエスト１へ移動
            var sceneParam = new StorySelectParam(1, 1, 1);
            SceneTransitionManager.GotoScene(SceneType.StorySelect, sceneParam, transition: TransitionType.BgChange);
        }

        IEnumerator RequestDownloadList()
        {
            // The previous result is cleared first, so a value left from an earlier call cannot be
            // used.
            _resourceUpdateDto = null;

            bool succeeded = true;

            // リソースアップデートリスト取得
            int resource_version = PlayerPrefs.GetInt("resource_version");
            string last_flush_date = PlayerPrefs.GetString("last_flush_date");

            // The stored resource version and last flush date are sent with the request.
            // PlayerPrefs returns its defaults when either key was never saved.
            yield return new ResourceUpdateApi(resource_version, last_flush_date).ConnectAndWait<ResourceUpdateDto>((suc, dto) => {
                _resourceUpdateDto = dto;
                // The response is also stored on ContentsDataManager, so other code reads the same
                // update list.
                SingletonBehaviour<ContentsDataManager>.Instance.resourceData = dto;

                succeeded = suc;
            });
            if (!succeeded) { yield break; }
        }
    }
}
