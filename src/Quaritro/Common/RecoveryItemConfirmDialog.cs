/*
 * Confirmation popup shown before spending a recovery item or gems on LP or SP. Init fills the
 * description, subtitle, before and after gauges, owned-count labels and icon from an InitParam,
 * then wires the OK and close buttons. OK disables itself and starts the RecoveryLPSP coroutine.
 * That coroutine calls the exchange API when the item type is one of the gem kinds, and the item
 * consume API otherwise, records Used or Failed from the response, and then hides the dialog.
 * Every hide path ends in OnClosedCallback, which hands _result to the caller's action; closing
 * without a request reports the default Canceled.
 */
using System;
using System.Collections;
using Quaritro.ItemList;
using Quaritro.Model;
using Quaritro.Shop;
using Quaritro.Shop.ShopUseGem;
using Quaritro.UI;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.Common
{
    public class RecoveryItemConfirmDialog : PopupBase
    {
        public enum Results
        {
            Used,
            Canceled,
            Failed,
        }

        /// <summary>
        /// Values the caller supplies to Init. _before, _after and _max feed the gauges of the
        /// active mode, and _itemCount and _consumeCount feed the owned-count labels.
        /// _mExchangeShop and exchangeCount are read only when isItemTypeGem is true.
        /// </summary>
        public class InitParam
        {
            public string _itemName;
            public int _consumeCount;
            public int _before;
            public int _after;
            public int _max;
            public int _itemCount;
            public ItemType _itemType;
            public int _itemEffect;
            public int m_item_id;
            public RecoveryItemDialog.Mode _mode;
            public MExchangeShop _mExchangeShop;
            public int exchangeCount;

            /// <summary>
            /// True for any of the four gem item types. The result picks both the display name used
            /// in the description and which server API RecoveryLPSP calls.
            /// </summary>
            public bool isItemTypeGem()
            {
                if (this._itemType == ItemType.gem_addition ||
                    this._itemType == ItemType.gem_handout ||
                    this._itemType == ItemType.gem_purchase ||
                    this._itemType == ItemType.gem_reward)
                {
                    return true;
                }

                return false;
            }
        }


        [SerializeField] private Text _descriptionLabel;                //!< 説明ラベル

        [SerializeField] private LpSpGaugeController _lpGaugeBefore;    //!< before LPゲージ

        [SerializeField] private LpSpGaugeController _lpGaugeAfter;     //!< after LPゲージ

        [SerializeField] private LpSpGaugeController _spGaugeBefore;    //!< before SPｹﾞｰｼﾞ

        [SerializeField] private LpSpGaugeController _spGaugeAfter;     //!< after SPｹﾞｰｼﾞ

        [SerializeField] private RawImage _itemIcon;                    //!< アイテムアイコン

        [SerializeField] private Text _ConsumeitemCountBefore;          //!< アイテム所持数before

        [SerializeField] private Text _ConsumeitemCountAfter;           //!< アイテム所持数after

        [SerializeField] private Text _subTitleLabel;                   //!< サブタイトルラベル

        [SerializeField] private Button _ok;                            //!< OKﾎﾞﾀﾝ

        [SerializeField] private Button _close;                         //!< Ｘﾎﾞﾀﾝ

        InitParam _initParam;

        Action<Results> _closeAction;

        /// <summary>
        /// Starts as Canceled, so a dialog closed with the X button or the back key reports
        /// Canceled; only the API callbacks in RecoveryLPSP change it.
        /// </summary>
        private Results _result = Results.Canceled;


        /// <summary>
        /// Must run before the OK button or the close button can be used, since RecoveryLPSP and
        /// OnClosedCallback read the _initParam and _closeAction stored here.
        /// </summary>
        public void Init(InitParam initParam_, Action<Results> closeAction_ = null)
        {
            _initParam = initParam_;

            _closeAction = closeAction_;

            InitGauge(initParam_);

            _descriptionLabel.text = GetDescriptionMessage(_initParam);

            _subTitleLabel.text = GetTitleMessage(_initParam._mode);

            _ConsumeitemCountBefore.text = _initParam._itemCount.ToString();

            // Shows the count left after use; for example, 5 owned with 2 consumed shows 5 before
            // and 3 after.
            _ConsumeitemCountAfter.text = (_initParam._itemCount - _initParam._consumeCount).ToString();

            // The icon is filled in asynchronously once the texture is loaded or downloaded, so it
            // can appear after the rest of the dialog.
            TextureLoader.Item.LoadOrDownload(initParam_.m_item_id, (Texture2D tex) =>
            {
                _itemIcon.texture = tex;
                _itemIcon.color = new Color(1f, 1f, 1f, 1f); //アイコンをグレーにしていたので戻す
            });


            //Buttonにイベントを設定
            _ok.onClick.RemoveAllListeners();
            _close.onClick.RemoveAllListeners();

            // Because both buttons' listeners were cleared just above, a repeated Init leaves
            // exactly one handler on each button instead of stacking them.
            _ok.onClick.AddListener(OnYesButton);
            _close.onClick.AddListener(() =>
            {
                HideAndDestroySelf(OnClosedCallback);
            });
        }


        /// <summary>
        /// Runs after the hide completes and passes the final _result to the caller; it does
        /// nothing if no action was given.
        /// </summary>
        private void OnClosedCallback()
        {
            if (this._closeAction != null)
            {
                this._closeAction(this._result);
            }
        }


        //アイテム説明文を取得する
        string GetDescriptionMessage(InitParam initParam_)
        {
            string itemName = initParam_._itemName;

            //ジェム回収石は正確な名称が取れなかったため。
            if (initParam_.isItemTypeGem())
            {
                itemName = SingletonBehaviour<ExternalTextController>.Instance.GetText("gacha_cost_type_gem");
            }

            // Only LP mode gets a percent sign; for example, effect 50 becomes "50%" for LP and
            // stays "50" for SP.
            string itemEffect = initParam_._itemEffect.ToString();

            if (initParam_._mode == RecoveryItemDialog.Mode.LP)
            {
                itemEffect = itemEffect + "%";
            }

            string consumeCount = initParam_._consumeCount.ToString();

            // The localized template receives, in order, the item name, the consume count, the
            // mode name from the enum's ToString (LP or SP), and the effect text.
            string desc =
                string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("item_recovery_confirm_message"),
                    itemName, consumeCount, initParam_._mode.ToString(), itemEffect);

            return desc;
        }


        //タイトルを取得する
        string GetTitleMessage(RecoveryItemDialog.Mode mode_)
        {
            // Any mode other than LP or SP, such as Invalid, yields an empty subtitle.
            if (mode_ == RecoveryItemDialog.Mode.LP)
            {
                return SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_lp_recovery");
            }

            if (mode_ == RecoveryItemDialog.Mode.SP)
            {
                return SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_sp_recovery");
            }

            return string.Empty;
        }


        //LP/SP　ゲージ　設定
        void InitGauge(InitParam initParam_)
        {
            // Only the gauge pair for the current mode is shown. Any mode that is not LP,
            // including Invalid, shows the SP pair.
            bool isLP = initParam_._mode == RecoveryItemDialog.Mode.LP ? true : false;


            _lpGaugeBefore.gameObject.SetActive(isLP);
            _lpGaugeAfter.gameObject.SetActive(isLP);

            _spGaugeBefore.gameObject.SetActive(!isLP);
            _spGaugeAfter.gameObject.SetActive(!isLP);


            if (isLP)
            {
                _lpGaugeBefore.SetValue(initParam_._before, initParam_._max);
                _lpGaugeAfter.SetValue(initParam_._after, initParam_._max);
            }
            else
            {
                _spGaugeBefore.SetValue(initParam_._before, initParam_._max);
                _spGaugeAfter.SetValue(initParam_._after, initParam_._max);
            }
        }

        /// <summary>
        /// LP回収石使用確認ダイアログ:OKボタン
        /// </summary>
        public void OnYesButton()
        {
            // The interactable flag doubles as a guard: the first click disables the button, so
            // further clicks cannot start a second request while the coroutine runs.
            if (!_ok.interactable)
            {
                return;
            }

            _ok.interactable = false;
            StartCoroutine(RecoveryLPSP());
        }


        /// <summary>
        /// LP_SP回復APIをたたく。
        /// </summary>
        public IEnumerator RecoveryLPSP()
        {
            //Gemを消費した場合のレスポンス取得。
            if (this._initParam.isItemTypeGem())
            {
                ExchangeFinishDto responseDto = null;

                var api = new ExchangeFinishApi();

                // The exchange request carries the shop id, the exchange count, the cost type name
                // and the cost count, all taken from _mExchangeShop and exchangeCount.
                api.AddPostParameter<ow<int, int, string, int>>(
                    new ow<int, int, string, int>(
                        this._initParam._mExchangeShop.m_exchange_shop_id,
                        this._initParam.exchangeCount,
                        this._initParam._mExchangeShop.cost_type.ToString(),
                        this._initParam._mExchangeShop.cost_count
                    ));

                // Yielding the wait keeps the coroutine paused until the response arrives. The
                // callback sets _result to Used on success and to Failed otherwise.
                yield return api.ConnectAndWait<ExchangeFinishDto>(
                    (success, dto) =>
                    {
                        this._result = success ? Results.Used : Results.Failed;

                        responseDto = dto;
                    });
            }
            else
            {
                ItemConsumeDto responseDto = null;

                // Non-gem items are spent through the item consume API, using the item id and the
                // number to consume.
                ItemConsumeApi itemConsumeApi = new ItemConsumeApi(this._initParam.m_item_id, this._initParam._consumeCount);
                yield return itemConsumeApi.ConnectAndWait<ItemConsumeDto>(
                    (success, dto) =>
                    {
                        this._result = success ? Results.Used : Results.Failed;

                        responseDto = dto;
                    });
            }

            // The dialog hides after either request finishes, whether it succeeded or failed, so
            // the caller learns the outcome only through the close action.
            HideAndDestroySelf(this.OnClosedCallback);

            yield break;
        }


        //Xボタンを押した時と同じ処理をする。
        public override void OnClickBackKey()
        {
            // Routing through the close button's click gives the same hide path and reported
            // result as the X button; the null check skips this when no close button is assigned.
            base.OnClickBackKey();

            if (_close != null)
            {
                _close.onClick.Invoke();
            }
        }
    }
}
