/*
 * Popup that exchanges one exchange-shop item for its cost. Init stores the item, wires the amount
 * buttons and calls Refresh. Refresh redraws icons, names, owned counts, balance before and after,
 * and button states, chosen by give_type. Submit runs _Exchange, which posts the exchange. On
 * success it refreshes any ShopUseMedalController and invokes the caller's callback. It then shows
 * a completion alert whose first button, through OnClickResultPopupClose, moves to the scene that
 * holds the received kind of reward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro;
using Quaritro.Card;
using Quaritro.Model;
using Quaritro.Shop;
using Quaritro.Shop.ShopUseMedal;
using Quaritro.Story.Campaign;
using RALDATOR.UpperView;
using RALDATOR.ResourceLoader;
using UnityEngine;
using UnityEngine.UI;
using Quaritro.CharaDressUp;
using Quaritro.Album.Voice;


[RequireComponent(typeof(CanvasGroup))]
public class ShopBuyItemsPopup : PopupBase
{
    [SerializeField] private Button pbClose;
    [SerializeField] private Button pbSubmit;
    [SerializeField] private Button pbMinus;
    [SerializeField] private Button pbPlus;
    [SerializeField] private Button pbMin;
    [SerializeField] private Button pbMax;
    [SerializeField] private List<RawImage> _useItemIconList;
    [SerializeField] private RawImage imgItemIcon;
    [SerializeField] private SmallThumbnailItemController cardThumb;
    [SerializeField] private Transform cardGrid;
    [SerializeField] private Text _confirmText;
    [SerializeField] private Text lbItemName;
    [SerializeField] private Text lbItemDesc;
    [SerializeField] private Text lbAmountOwn;
    [SerializeField] private Text lbAvailable;
    [SerializeField] private Text lbCost;
    [SerializeField] private Text lbAmountExchange;
    [SerializeField] private Text lbMedalBefore;
    [SerializeField] private Text lbMedalAfter;
    [SerializeField] private GameObject _paymentTextObject;  // 有償通貨で交換する場合のみ表示
    [SerializeField] private RawImage _faceIconImage;
    [SerializeField] private GameObject _voiceIconObject;
    /// <summary>
    /// Starts at 1; plus is clamped to MaxExchangeAmount and minus to no less than 1.
    /// </summary>
    private int _exchangeAmount = 1;           // 交換数
    /// <summary>
    /// For example, a cost of 50 with an amount of 3 gives 150.
    /// </summary>
    private int TotalPrice { get { return _itemData.cost_count * _exchangeAmount; } }  // 総価格
    ExchangeShopItemDto _itemData;
    [SerializeField] private Text _getCountText;
    [SerializeField] private GameObject _getCountGrid;

    /// <summary>  maximum exchangeable amount</summary>
    private int MaxExchangeAmount
    {
        get {
            // limit_count 0 means no limit. Otherwise the rest is limit minus already exchanged.
            // Integer division floors the affordable count. For example, limit 5, exchanged 2,
            // holding 230 at cost 50 gives min(3, 4) = 3.
            int remainingCount = _itemData.limit_count == 0 ? int.MaxValue : _itemData.limit_count - _itemData.exchange_count;
            int remainingPrice = _userItemCount / _itemData.cost_count;
            return Math.Min(remainingCount, remainingPrice);
        }
    }
    /// <summary>
    /// Read fresh through a new ExchangeShopCostManager on each access, so it reflects the current
    /// held amount.
    /// </summary>
    private int _userItemCount
    {
        get {
            var exchangeShopCostManager = new ExchangeShopCostManager();
            return exchangeShopCostManager.GetHaveCountFromExchangeShopData(_itemData);
        }
    }

    /// <summary>  Exchange Shop Item Dialog Initialize</summary>
    public void Init(ExchangeShopItemDto itemData, Action onExchangeItem = null)
    {
        _itemData = itemData;
        pbClose.onClick.AddListener(() => HideAndDestroySelf());  // 閉じる
        pbPlus.onClick.AddListener(() => {  // +
            // The prefix ++ changes the field first, and the result is then clamped to the
            // maximum.
            _exchangeAmount = Math.Min(MaxExchangeAmount, ++_exchangeAmount);
            Refresh();
        });
        pbMinus.onClick.AddListener(() => {  // -
            _exchangeAmount = Math.Max(1, --_exchangeAmount);
            Refresh();
        });

        // MIN/MAX are hidden for medal and paid offers and shown for every other cost type.
        bool hideMinMaxButtons = _itemData.cost_type == CostType.medal || _itemData.cost_type == CostType.pay;
        pbMin.gameObject.SetActive(!hideMinMaxButtons);
        // The MIN and MAX handlers are attached even when the buttons are hidden.
        pbMin.onClick.AddListener(() => {  // MIN
            _exchangeAmount = 1;
            Refresh();
        });
        pbMax.gameObject.SetActive(!hideMinMaxButtons);
        pbMax.onClick.AddListener(() => {  // MAX
            // Jumps to the largest allowed amount; this is 0 when the player holds less than one
            // unit cost.
            _exchangeAmount = MaxExchangeAmount;
            Refresh();
        });
        // The lambda reads _exchangeAmount when pressed, so the amount shown at that moment is
        // sent.
        pbSubmit.onClick.AddListener(() => StartCoroutine(_Exchange(_itemData, _exchangeAmount, onExchangeItem)));
        Refresh();
    }

    /// <summary>  exchange shop item dialog Display update</summary>
    private void Refresh()
    {
        var exchangeShopCostManager = new ExchangeShopCostManager();
        int displayItemId = exchangeShopCostManager.GetDisplayItemIdFromExchangeShopData(_itemData);
        // Cost icons stay hidden until the texture arrives.
        _useItemIconList.ForEach(icon => icon.gameObject.SetActive(false));
        TextureLoader.Item.LoadOrDownload(displayItemId, (texture) =>
        {
            // Skips the update if the texture failed or any icon was destroyed before the load
            // finished.
            if (texture == null || _useItemIconList.Any(icon => icon == null)) return;

            _useItemIconList.ForEach(icon =>
            {
                icon.texture = texture;
                icon.gameObject.SetActive(true);
            });
        });
        _confirmText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_exchange_item_confirm_text"), MasterDataRepository.item.FindOne(displayItemId).item_name);
        _faceIconImage.gameObject.SetActive(false);
        _voiceIconObject.SetActive(false);
        _getCountText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("item_count"), _itemData.give_count);
        // The give count line appears only when one exchange gives more than one unit.
        _getCountGrid.SetActive(_itemData.give_count > 1);

        // Refresh runs on every amount change, so old card thumbnails are destroyed before a new
        // one is added.
        foreach (Transform card in cardGrid)
        {
            Destroy(card.gameObject);
        }

        // The give_type string picks the layout. Any other value leaves the reward fields as they
        // were.
        switch (_itemData.give_type)
        {
            #region item
            case "item":
                {
                    TextureLoader.Item.LoadOrDownload(_itemData.give_id, (tex) => imgItemIcon.texture = tex);
                    imgItemIcon.transform.parent.gameObject.SetActive(true);
                    lbItemName.text = _itemData.MItem.item_name;
                    lbItemDesc.text = _itemData.MItem.description;
                    lbAmountOwn.text = ItemManager.CountOwnItems(new int[] { _itemData.give_id }).ToString();
                }
                break;
            #endregion

            #region card
            case "card":
                {
                    SmallThumbnailItemController smallThumb = Instantiate(cardThumb, cardGrid);
                    smallThumb.DrawData(new ThumbnailDrawData()
                    {
                        m_card_id = _itemData.give_id,
                        limit_break = _itemData.limit_break,
                        display_limit_break_flag = _itemData.display_limit_break_flag,
                        default_image_type = DefaultThumbnailType.NoImage,
                        scale = 0.9f
                    }, CardStatusType.none);
                    imgItemIcon.transform.parent.gameObject.SetActive(false);
                    lbItemName.text = string.Format("【{0}】{1}", _itemData.MCard.card_name, _itemData.MCard.MCharaDetail.FullName);
                    lbItemDesc.text = string.Empty;
                    // Counts the copies of this card already in the player's card list.
                    lbAmountOwn.text = CardManager.UCardList.Count((c) => c.m_card_id == _itemData.give_id).ToString();
                }
                break;
            #endregion

            #region bgm
            case "bgm":
                {
                    string path = "bgm/thumb/" + _itemData.MBgm.image_file_name;
                    TextureLoader.Default.LoadOrDownload(path, (texture) => imgItemIcon.texture = texture);
                    imgItemIcon.transform.parent.gameObject.SetActive(true);
                    lbItemName.text = _itemData.MBgm.description;
                    lbItemDesc.text = string.Empty;
                    // BGM, story and voice rewards show a fixed label instead of an owned count.
                    lbAmountOwn.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("exchange_item_count_zero_label");
                }
                break;
            #endregion

            #region story
            case "story":
                {
                    var itemData = MasterDataRepository.subStory.FindOne(_itemData.give_id);
                    // This case hides the icon image itself, not its parent, and shows it again
                    // only when the texture loads.
                    imgItemIcon.gameObject.SetActive(false);
                    TextureLoader.Default.LoadOrDownload(string.Format("fes/common/Icon_Square_FesStory_{0}.png", itemData.story_number), (texture) =>
                    {
                        if (texture == null || imgItemIcon == null) return;

                        imgItemIcon.texture = texture;
                        imgItemIcon.gameObject.SetActive(true);
                    });
                    lbItemName.text = itemData.title;
                    lbItemDesc.text = string.Empty;
                    lbAmountOwn.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("exchange_item_count_zero_label");
                    // A route character id of 0 means the face icon stays hidden.
                    if (_itemData.MSubStory.MSubStoryRoute.m_chara_id != 0)
                    {
                        TextureLoader.CharaFaceIcon.Load(_itemData.MSubStory.MSubStoryRoute.m_chara_id, _faceIconImage);
                        _faceIconImage.gameObject.SetActive(true);
                    }
                }
                break;
            #endregion

            #region voice
            case "voice":
                {
                    _voiceIconObject.SetActive(true);
                    TextureLoader.CharaFaceIcon.Load(_itemData.MVoice.Mchara.m_chara_id, _faceIconImage);
                    _faceIconImage.gameObject.SetActive(true);
                    imgItemIcon.transform.parent.gameObject.SetActive(false);
                    lbItemName.text = _itemData.MVoice.title;
                    lbItemDesc.text = string.Empty;
                    lbAmountOwn.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("exchange_item_count_zero_label");
                }
                break;
            #endregion
        }
        // With limit 0, the unlimited text shows; otherwise the remaining count shows, for example
        // 5 − 2 = 3.
        lbAvailable.text = _itemData.limit_count == 0 ? SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_infinit")
        : string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_medal_times_remaining"), _itemData.limit_count - _itemData.exchange_count);
        lbCost.text = _itemData.cost_count.ToString();
        lbAmountExchange.text = _exchangeAmount.ToString();

        int userItemCount = _userItemCount;
        lbMedalBefore.text = userItemCount.ToString();
        // Balance after the exchange, for example 230 − 150 = 80.
        lbMedalAfter.text = (userItemCount - TotalPrice).ToString();

        _paymentTextObject.SetActive(_itemData.cost_type == CostType.pay);

        // Minus and MIN work only above 1, and plus and MAX only below the maximum.
        pbMinus.interactable = (_exchangeAmount > 1);
        pbPlus.interactable = (_exchangeAmount < MaxExchangeAmount);
        pbMin.interactable = (_exchangeAmount > 1);
        pbMax.interactable = (_exchangeAmount < MaxExchangeAmount);
    }

    /// <summary>  Exchange shop item</summary>
    private IEnumerator _Exchange(ExchangeShopItemDto data, int exchangeCount, Action onExchangeItem = null)
    {
        Quaritro.Shop.ShopUseGem.ExchangeFinishDto Dto = null;
        var api = new Quaritro.Shop.ShopUseGem.ExchangeFinishApi();
        // Sends the shop id, amount and cost details; cost_type is sent as its enum name.
        api.AddPostParameter(new
        {
            m_exchange_shop_id = data.m_exchange_shop_id,
            count = exchangeCount,
            cost_type = data.cost_type.ToString(),
            cost_count = data.cost_count,
            cost_id = data.cost_id
        });

        bool succeeded = false;
        yield return api.ConnectAndWait<Quaritro.Shop.ShopUseGem.ExchangeFinishDto>((suc, dto) =>
        {
            succeeded = suc;
            Dto = dto;
        });  // 交換APIを呼び出す
        // On failure the popup stays open and nothing is refreshed.
        if (!succeeded) yield break;  // なんかあったら終了

        #region 処理が成功するとここに来る
        // The shop controller is found by a scene search and skipped when absent. GetAndRefresh
        // with no argument fetches a new list, so counts and stock update.
        var uiController = FindObjectOfType<ShopUseMedalController>();
        if (uiController != null)
        {
            uiController.GetAndRefresh();
        }

        onExchangeItem?.Invoke();

        // Waits one frame before building the completion alert.
        yield return null;

        string message = SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_exchange_done_popup");
        // The extra text key ends with give_type, for example
        // "shop_use_gem_exchange_done_popup_card". It is appended only when that text is not
        // empty.
        string addition = SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_exchange_done_popup_" + data.give_type);
        if (!string.IsNullOrEmpty(addition))
        {
            message += addition;
        }

        // 完了ダイアログ　交換品ごとに異なるボタンを表示
        AlertManager.ShowYesNoAlert(
            SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_exchange_done_popup_title"),
            message,
            SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_exchange_done_button_" + data.give_type),
            SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_close"),
            (agreed) => HideAndDestroySelf(() => { if (agreed) OnClickResultPopupClose(data); }),
            UpperViewLayer.Alert, AlertManager.SizeType.Small, true
        );
        #endregion
    }

    /// <summary>
    /// The back key runs the base handling, then does what the close button does.
    /// </summary>
    public override void OnClickBackKey()
    {
        base.OnClickBackKey();
        if (pbClose != null) pbClose.onClick.Invoke();
    }

    /// <summary>
    /// 報酬受領ポップアップを閉じた後に呼ぶ
    /// </summary>
    /// <param name="data">交換品データ</param>
    private void OnClickResultPopupClose(ExchangeShopItemDto data)
    {
        // Turns the give_type string into GiveType. A parse failure is reported, and the player
        // stays where they are.
        GiveType giveType = GiveType.none;
        try
        {
            giveType = (GiveType)System.Enum.Parse(typeof(GiveType), data.give_type);
        }
        catch (Exception e)
        {
            ErrorReportApi.SendClientErrorReport($"{e.Message}@{e.StackTrace}");
            return;
        }
        // Each reward kind opens its own scene. none and any other value do nothing.
        switch (giveType)
        {
            case GiveType.item:
                SceneTransitionManager.GotoScene(SceneType.ItemList, null, TransitionType.BgChange);
                break;
            case GiveType.bgm:
                // A BGM reward opens dress-up on the Bgm tab for the current home character.
                SceneTransitionManager.GotoScene(SceneType.CharaDressUp,
                    new CharaDressUpSceneParams(SingletonBehaviour<ContentsDataManager>.Instance.homeCharaId, Quaritro.CharaDressUp.TabType.Bgm), TransitionType.BgChange);
                break;
            case GiveType.story:
                SceneTransitionManager.GotoScene(SceneType.StorySelect, new StoryCampaignSelectParam(data.MSubStory.MSubStoryRoute.m_chara_id), TransitionType.BgChange);
                break;
            case GiveType.card:
                SceneTransitionManager.GotoScene(SceneType.CardList, null, TransitionType.BgChange);
                break;
            case GiveType.voice:
                SceneTransitionManager.GotoScene(SceneType.AlbumVoice, new AlbumVoiceSceneParams(data.MVoice.Mchara.m_chara_id, true), TransitionType.BgChange);
                break;
        }
    }
}
