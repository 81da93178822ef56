using Quaritro.FriendList;
using Quaritro.Model;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro
{
    /// <summary>
    /// Asks the player to confirm one friend action on one player, runs the matching request, then
    /// refreshes the list and closes.
    /// </summary>
    public class FriendListConfirmPopup : PopupBase
    {
        [SerializeField]
        private Text lbDesc;

        [SerializeField]
        private FriendListConfirmItem cell;

        [SerializeField]
        private Button pbYes;

        [SerializeField]
        private Button pbNo;

        private ListUserData _user;

        private ActionType _actionType;

        private Action _onClose;

        /// <summary>
        /// Call once per instance. Listeners are added without clearing, so a second call would run
        /// the action twice per tap. The text key is built from the enum's number, for example
        /// friend_list_confirm_3 for Approve.
        /// </summary>
        public void Init(ListUserData user, ActionType actionType, Action onClose = null)
        {
            _user = user;
            _actionType = actionType;
            _onClose = onClose;

            lbDesc.text = ExternalTextController.Instance.GetText($"friend_list_confirm_{(int)actionType}");
            cell.DrawData(user);
            pbYes.onClick.AddListener(() => StartCoroutine(CallApi()));
            pbNo.onClick.AddListener(() => HideAndDestroySelf(() => _onClose?.Invoke()));
        }

        /// <summary>
        /// Each case posts the target's id, waits for the reply, then waits for the completion
        /// alert. On failure the coroutine ends at once, so the popup stays open, the list isn't
        /// refreshed and onClose isn't called.
        /// </summary>
        private IEnumerator CallApi()
        {
            // Written only by the reply callback, so its value is the outcome of the request just
            // awaited.
            var succeeded = false;
            switch (_actionType)
            {
                case ActionType.Remove:
                    FriendBreakOffDto breakoffResponse = null;
                    var breakoffApi = new FriendBreakOffApi();
                    breakoffApi.AddPostParameter(new { dlap_uid_to = _user.dlap_uid });
                    yield return breakoffApi.ConnectAndWait<FriendBreakOffDto>((suc, dto) =>
                    {
                        succeeded = suc;
                        breakoffResponse = dto;
                    });
                    if (!succeeded)
                        yield break;

                    yield return AlertManager.ShowConfirmAlertAndWait(ExternalTextController.Instance.GetText("complete_popup_title"),
                        ExternalTextController.Instance.GetText("friend_list_removed"));
                    break;

                case ActionType.Withdraw:
                    FriendWithdrawDto withdrawDto = null;
                    var withdrawApi = new FriendWithdrawApi();
                    withdrawApi.AddPostParameter(new { dlap_uid_to = _user.dlap_uid });
                    yield return withdrawApi.ConnectAndWait<FriendWithdrawDto>((suc, dto) =>
                    {
                        succeeded = suc;
                        withdrawDto = dto;
                    });
                    if (!succeeded)
                        yield break;

                    yield return AlertManager.ShowConfirmAlertAndWait(ExternalTextController.Instance.GetText("complete_popup_title"),
                        ExternalTextController.Instance.GetText("friend_list_withdrawn"));
                    break;

                case ActionType.Refuse:
                    FriendRefuseDto refuseDto = null;
                    var refuseApi = new FriendRefuseApi();
                    refuseApi.AddPostParameter(new { dlap_uid_to = _user.dlap_uid });
                    yield return refuseApi.ConnectAndWait<FriendRefuseDto>((suc, dto) =>
                    {
                        succeeded = suc;
                        refuseDto = dto;
                    });
                    if (!succeeded)
                        yield break;

                    yield return AlertManager.ShowConfirmAlertAndWait(ExternalTextController.Instance.GetText("complete_popup_title"),
                        ExternalTextController.Instance.GetText("friend_list_refused"));
                    break;

                case ActionType.Approve:
                    FriendApproveDto approveDto = null;
                    var approveApi = new FriendApproveApi();
                    approveApi.AddPostParameter(new { dlap_uid_to = _user.dlap_uid });
                    yield return approveApi.ConnectAndWait<FriendApproveDto>((suc, dto) =>
                    {
                        succeeded = suc;
                        approveDto = dto;
                    });
                    if (!succeeded)
                        yield break;

                    yield return AlertManager.ShowConfirmAlertAndWait(ExternalTextController.Instance.GetText("complete_popup_title"),
                        ExternalTextController.Instance.GetText("friend_list_approved"));
                    break;

                case ActionType.Apply:
                    FriendApplyDto applyDto = null;
                    var applyApi = new FriendApplyApi();
                    applyApi.AddPostParameter(new { dlap_uid_to = _user.dlap_uid });
                    yield return applyApi.ConnectAndWait<FriendApplyDto>((suc, dto) =>
                    {
                        succeeded = suc;
                        applyDto = dto;
                    });
                    if (!succeeded)
                        yield break;

                    yield return AlertManager.ShowConfirmAlertAndWait(ExternalTextController.Instance.GetText("complete_popup_title"),
                        ExternalTextController.Instance.GetText("friend_list_sent"));
                    break;
            }

            // Main is null when no friend list screen exists; the refresh is then skipped and the
            // popup still closes.
            if (FriendListController.Main != null)
            {
                yield return FriendListController.Main.CoGetAndRefresh(null);
            }

            // Waits one frame after the refresh before closing.
            yield return null;
            HideAndDestroySelf(() => _onClose?.Invoke());
        }

        /// <summary>
        /// The numeric values form the confirm text keys, so reordering or inserting members
        /// changes which text each action shows.
        /// </summary>
        public enum ActionType
        {
            Remove,
            Withdraw,
            Refuse,
            Approve,
            Apply
        }

        #region UpperViewObject

        /// <summary>
        /// The back key acts like No, so it closes the popup and calls onClose.
        /// </summary>
        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            if (pbNo != null)
            {
                pbNo.onClick.Invoke();
            }
        }

        #endregion
    }
}
