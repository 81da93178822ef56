/*
 * Runs a popup where the player picks a birthday on a drum-roll date input and registers it. Init
 * wires the buttons. OK opens a yes/no confirmation that shows the chosen date. On yes, a date
 * later than the server's now_date raises an error alert; otherwise PlayerRegisterBirthdayApi
 * sends the date, and on success the popup destroys itself and passes (true, date) to the close
 * action. Closing instead passes (false, date) once the popup has hidden, then moves to the Home
 * scene, and the back key takes this same close path.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Shop
{
    /// <summary>
    /// ショップ誕生日入力ポップアップ
    /// </summary>
    public class ShopBirthdayInputPopup : PopupBase
    {
        [SerializeField] private DrumRollDateInput _dateInput;
        [SerializeField] private Button _ok;
        [SerializeField] private Button _close;

        /// <summary>
        /// 有効な誕生日か
        /// </summary>
        private bool IsValidBirthday
        {
            // A date equal to now_date counts as valid, and only a later date fails.
            get { return _dateInput.currentDate <= SingletonBehaviour<ContentsDataManager>.Instance.commonData.now_date; }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(Action<bool, DateTime> closeAction = null)
        {
            // Listeners are cleared first so that calling Init again does not stack handlers, and
            // one click still runs each flow once.
            _close.onClick.RemoveAllListeners();
            _ok.onClick.RemoveAllListeners();

            //ドラムロールの初期化
            _dateInput.Init(
                1900,
                SingletonBehaviour<ContentsDataManager>.Instance.commonData.now_date.Year,
                1990);   //1990年を初期値にする

            //OKボタンクリック時、確認アラートを表示
            _ok.onClick.AddListener(() =>
            {
                //誕生日登録アラートの内容に日付を当てはめる
                var strTitle = SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title");
                var strMessage = SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_alert_birthday_confirm_message");
                // The message text needs a {0} placeholder. The date goes in with no zero padding,
                // for example 1990年3月5日.
                strMessage = string.Format(strMessage, _dateInput.currentDate.ToString("yyyy年M月d日"));

                // The date is checked only after the player answers yes. A no answer leaves the
                // popup open and sends nothing.
                AlertManager.ShowYesNoAlert(
                    strTitle, strMessage,
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                    delegate (bool isAgreed)
                    {
                        //はい以外ならリターン
                        if (!isAgreed)
                            return;

                        //未来の日付を選択していたらリターン
                        if (!IsValidBirthday)
                        {
                            var invalidStrTile = SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title");
                            var invalidStrBody = SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_alert_invalid_birthday_message");

                            // The error alert leaves this popup open, so the player can pick
                            // another date and press OK again.
                            AlertManager.ShowConfirmAlert(
                                    invalidStrTile,
                                    invalidStrBody,
                                    null,
                                    UpperViewLayer.Alert,
                                    AlertManager.SizeType.Small);

                            return;
                        }

                        //誕生日登録API
                        var api = new PlayerRegisterBirthdayApi(_dateInput.currentDate);
                        // If the request fails, the popup stays open and closeAction is not
                        // called. On success, HideAndDestroySelf starts before closeAction
                        // receives the registered date.
                        api.Connect<BaseDto>((isSuccess, dto) =>
                        {
                            if (!isSuccess)
                                return;

                            this.HideAndDestroySelf();

                            if (closeAction != null)
                                closeAction(true, _dateInput.currentDate);
                        });
                    },
                    UpperViewLayer.Alert,
                    AlertManager.SizeType.Small);
            });

            //クローズボタン
            _close.onClick.AddListener(() =>
            {
                // closeAction(false, …) runs inside the hide callback and before the move to Home,
                // so the caller sees the cancellation before the scene changes.
                this.HideAndDestroySelf(() =>
                {
                    //クローズアクションを実行
                    if (closeAction != null)
                        closeAction(false, _dateInput.currentDate);

                    SceneTransitionManager.GotoScene(SceneType.Home, null, TransitionType.BgChange);
                });
            });
        }

        /// <summary>
        /// スマホ戻るキータップ対応
        /// </summary>
        public override void OnClickBackKey()
        {
            // After the base handling, the back key reuses the close button's listener so it
            // cancels in the same way. The null check also covers a button that was never assigned
            // or has been destroyed.
            base.OnClickBackKey();

            if(_close != null)
            {
                _close.onClick.Invoke();
            }
        }
    }
}
