/*
 * Lets the user look up one user by ID and, if that user can take a request, hands off to the
 * friend-request confirm popup. Init must be called once after creation to wire the buttons and
 * the input field. OK is enabled only while the ID field has text. A failed request leaves the
 * popup open, while a not-found or not-requestable result shows an alert and destroys the popup.
 */
using System.Collections;
using Quaritro.Common;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.FriendList
{
    /// <summary>
    /// ID指定検索ポップアップ
    /// </summary>
    public class FriendListIdSearchPopup : PopupBase
    {
        /// <summary>
        /// ポップアップ：フレンド申請確認
        /// </summary>
        [SerializeField] private FriendListConfirmPopup pfFriendListConfirmPopup;

        /// <summary>
        /// ボタン：OK
        /// </summary>
        [SerializeField] private Button pbOK;
        
        /// <summary>
        /// ボタン：キャンセル
        /// </summary>
        [SerializeField] private Button pbCancel;

        /// <summary>
        /// インプットフィールド：ユーザID
        /// </summary>
        [SerializeField] private InputField ifUserId;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            // ボタン操作設定：OK
            pbOK.onClick.AddListener(() =>
            {
                // The search runs as a coroutine on this popup, so destroying the popup also stops
                // a search still in progress.
                StartCoroutine(SearchUser());
            });
            
            // ボタン操作設定：キャンセル
            pbCancel.onClick.AddListener(() =>
            {
                // Cancel closes and destroys the popup without searching.
                HideAndDestroySelf();
            });
            
            // インプット操作設定：ユーザID
            ifUserId.onValueChanged.AddListener(newStringValue =>
            {
                // Each edit of the ID field re-checks whether OK may be pressed.
                Refresh();
            });
            
            // 初期表示
            Refresh();
        }
        
        /// <summary>
        /// 表示更新
        /// </summary>
        private void Refresh()
        {
            // IsNullOrEmpty does not trim, so "" disables OK while "  " enables it.
            pbOK.interactable = !string.IsNullOrEmpty(ifUserId.text);
        }
        
        /// <summary>
        /// ユーザ検索
        /// </summary>
        /// <returns></returns>
        private IEnumerator SearchUser()
        {
            // ユーザ検索成否
            var isSearchSuccess = false;

            // ユーザ検索リクエスト結果
            FriendSearchDto friendSearchDto = null;

            // ユーザ検索リクエスト
            yield return new FriendSearchApi(ifUserId.text).ConnectAndWait<FriendSearchDto>
            (
                (suc, dto) =>
                {
                    // 成否
                    isSearchSuccess = suc;

                    // ユーザ検索データ
                    friendSearchDto = dto;
                }
            );

            // ユーザ検索に失敗したら
            if (!isSearchSuccess) yield break;
            
            // ユーザが存在しなかったら
            if (friendSearchDto.list_user_data == null)
            {
                // A successful reply with no list_user_data means no user matched the ID. An alert
                // reports this and the popup closes.
                AlertManager.ShowConfirmAlert(
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("friend_list_user_not_found"));
                // The popup closes right after the alert, so the user must reopen it to search
                // again.
                HideAndDestroySelf();
            }
            // ユーザが存在する場合
            else
            {
                // ユーザが申請を受診できなかったら．受診できない理由は色々
                if (!friendSearchDto.list_user_data.is_requestable)
                {
                    // The user exists but is_requestable is false, so a different alert is shown
                    // in place of the confirm popup.
                    AlertManager.ShowConfirmAlert(
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                        SingletonBehaviour<ExternalTextController>.Instance.GetText("friend_list_unable_to_apply"));
                    // This popup is closed in this branch as well.
                    HideAndDestroySelf();
                }
                // ユーザが申請を受信できた場合
                else
                {
                    // フレンド申請依頼確認ポップアップ生成
                    UpperViewManager
                        .CreateAndShow(pfFriendListConfirmPopup)
                        .Init(friendSearchDto.list_user_data, FriendListConfirmPopup.ActionType.Apply);

                    // 依頼ポップアップに切り替わるため，このポップアップは破棄
                    HideAndDestroySelf();
                }
            }
        }

        /// <summary>
        /// 戻るキー押下
        /// </summary>
        public override void OnClickBackKey()
        {
            // The back key runs the base handling, then invokes the cancel button's listeners, so
            // the popup closes just as it does when cancel is pressed.
            base.OnClickBackKey();

            // キャンセルを実行
            if (pbCancel != null)
                pbCancel.onClick.Invoke();
        }
    }
}
