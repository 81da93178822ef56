/*
 * Drives the gem exchange shop panel. On Awake it fetches the shop list, caches the LP, SP and
 * card-limit offers and writes their prices and the card count label. Button listeners are wired
 * only after that fetch fills the card-limit offer, and they read the cached offers when clicked.
 * LP and SP buttons open a modal recovery dialog. The card-limit button checks gems and the limit
 * cap before opening the exchange popup, and the history button opens the usage history popup.
 */
using System.Collections;
using System.Linq;
using Quaritro.Card;
using Quaritro.Common;
using Quaritro.Home;
using Quaritro.Shop.ShopUseGemHistory;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Shop.ShopUseGem
{
    public class ShopUseGemController : MonoBehaviour
    {
        [SerializeField] private RecoveryItemDialog pfRecoveryItemDialog;
        [SerializeField] private ExchangeCardLimitPopup _prefabPopup;
        [SerializeField] private ShopUseGemHistoryPopup _prefabUseGemHistoryPopup;

        [Header("Button")]
        [SerializeField] private Button lpButton;
        [SerializeField] private Button spButton;
        [SerializeField] private Button cardLimitButton;
        [SerializeField] private Button useGemHistoryButton;


        [Header("Label")]
        [SerializeField] private Text cardLimitText;
        [SerializeField] private Text lpPriceText;
        [SerializeField] private Text spPriceText;
        [SerializeField] private Text cardLimitPriceText;

        private ExchangeShopItemDto _lp;
        private ExchangeShopItemDto _sp;
        private ExchangeShopItemDto _cardLimit;


        private void Awake()
        {
            StartCoroutine(_Awake());
        }

        /// <summary>
        /// Running as a coroutine lets Awake wait for the network fetch before any button is wired.
        /// </summary>
        private IEnumerator _Awake()
        {
            yield return GetAndRefresh();
            // If the fetch failed, the cached offers stay null and no button gets a listener, so
            // the buttons do nothing.
            if (_cardLimit == null) yield break;

            lpButton.onClick.AddListener(() =>
            {
                UpperViewManager.CreateAndShow<RecoveryItemDialog>(pfRecoveryItemDialog, UpperViewMode.Modal,
                    UpperViewLayer.Popup).Initialize(RecoveryItemDialog.Mode.LP, ItemManager.UItemList);
            });
            spButton.onClick.AddListener(() =>
            {
                UpperViewManager.CreateAndShow<RecoveryItemDialog>(pfRecoveryItemDialog, UpperViewMode.Modal,
                    UpperViewLayer.Popup).Initialize(RecoveryItemDialog.Mode.SP, ItemManager.UItemList);
            });

            cardLimitButton.onClick.AddListener(() =>
            {
                PlayerData data = SingletonBehaviour<ContentsDataManager>.Instance.playerData;
                // The gem check runs first, so a player short on gems sees the gem shortage
                // message even when the cap would also block the purchase.
                if (ItemManager.gem_count < _cardLimit.cost_count)
                {
                    AlertManager.ShowConfirmAlert(
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_lack_of_gems"),
                        null,
                        UpperViewLayer.Alert,
                        AlertManager.SizeType.Small);
                    return;
                }
                else if (data.card_limit + 5 > 300)
                {
                    AlertManager.ShowConfirmAlert(
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_cant_buy_more"),
                        null,
                        UpperViewLayer.Alert,
                        AlertManager.SizeType.Small);
                    return;
                }
                // The popup gets the per-set cost and the cached offer, and Refresh is called only
                // after both are set.
                ExchangeCardLimitPopup pu = UpperViewManager.CreateAndShow<ExchangeCardLimitPopup>(_prefabPopup, UpperViewMode.Popup);
                pu.GemCostPerSet = _cardLimit.cost_count;
                pu.CardLimit = _cardLimit;
                pu.Refresh();
            });

            useGemHistoryButton.onClick.AddListener(() =>
            {
                UpperViewManager.CreateAndShow<ShopUseGemHistoryPopup>(_prefabUseGemHistoryPopup, UpperViewMode.Popup);
            });

        }

        public IEnumerator GetAndRefresh()
        {
            ShopListDto Dto = null;
            bool succeeded = false;
            yield return new ShopListApi().ConnectAndWait<ShopListDto>((suc, dto) =>
            {
                succeeded = suc;
                Dto = dto;
            });
            // On failure, the offers and labels keep their previous values.
            if (!succeeded) yield break;
            // First throws if the list has no entry with this give_type, so the fetch stops before
            // any label is written.
            _lp = Dto.shop.exchange_gem.item_list
                .First(i => i.give_type == "ap");
            _sp = Dto.shop.exchange_gem.item_list
                .First(i => i.give_type == "bp");
            _cardLimit = Dto.shop.exchange_gem.item_list
                .First(i => i.give_type == "card_limit");
            lpPriceText.text = "×" + _lp.cost_count;
            spPriceText.text = "×" + _sp.cost_count;
            cardLimitPriceText.text = "×" + _cardLimit.cost_count;
            // Rich text colours the shop's card count and the slash, then appends the player's
            // card limit, for example "12/" followed by "100".
            cardLimitText.text = $"<color=#5A1408FF>{Dto.shop_status.card_count}/</color>{SingletonBehaviour<ContentsDataManager>.Instance.playerData.card_limit}";
        }

        //lp回復処理
        private IEnumerator BuyLp()
        {
            // Posts one exchange of the cached LP offer, sending its id, cost type and cost. A
            // success alert is shown only when the request succeeds.
            var api = new ExchangeFinishApi();
            api.AddPostParameter(new
            {
                exchange_shop_id = _lp.m_exchange_shop_id,
                ap_count = 1,
                cost_type = _lp.cost_type.ToString(),
                cost_count = _lp.cost_count
            });
            bool succeeded = false;
            ExchangeFinishDto Dto;
            yield return api.ConnectAndWait<ExchangeFinishDto>((suc, dto) =>{
                succeeded = suc;
                Dto = dto;
            });
            if (!succeeded)
                yield break;
            AlertManager.ShowConfirmAlert(
                SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_lp_recovered_title"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_lp_recovered"),
                () => {},
                UpperViewLayer.Alert,
                AlertManager.SizeType.Small);
        }

        private IEnumerator BuySp()
        {
            // Same flow as the LP purchase, using the SP offer and bp_count, and showing the SP
            // recovered texts.
            var api = new ExchangeFinishApi();
            api.AddPostParameter(new
            {
                exchange_shop_id = _sp.m_exchange_shop_id,
                bp_count = 1,
                cost_type = _sp.cost_type.ToString(),
                cost_count = _sp.cost_count
            });
            bool succeeded = false;
            ExchangeFinishDto Dto;
            yield return api.ConnectAndWait<ExchangeFinishDto>((suc, dto) => {
                succeeded = suc;
                Dto = dto;
            });
            if (!succeeded)
                yield break;
            AlertManager.ShowConfirmAlert(
                SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_sp_recovered_title"),
                SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_sp_recovered"),
                () => {},
                UpperViewLayer.Alert,
                AlertManager.SizeType.Small);
        }
    }
}
