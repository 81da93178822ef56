/*
 * List cell for one user in the friend list. DrawData stores the user, then Refresh draws the
 * leader card thumbnail, name, rank, titles and last activity, and shows only the action buttons
 * that fit the user's relation to the local player. Each button opens a confirmation popup for its
 * action, while the thumbnail fetches and shows the leader card's detail. Cells are reused, so
 * every handler is cleared before it is attached again.
 */
using System.Collections;
using Quaritro.Card;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;
using RALDATOR.UpperView;
using RALDATOR;
using RALDATOR.ResourceLoader;

namespace Quaritro.FriendList
{
    public class UserListerCell : ItemListerCell<ListUserData>
    {
        [Header("Prefab")]
        [SerializeField] private CardDetailController pfCardDetailPopup;
        [SerializeField] private FriendListShowDeckPopup pfFriendListShowDeckPopup;
        [SerializeField] private FriendListConfirmPopup pfFriendListConfirmPopup;

        [Header("Thumb")]
        [SerializeField] private GameObject thumbnail;
        
        [Header("Image")]
        [SerializeField] private RawImage imgUserTitle1;
        [SerializeField] private RawImage imgUserTitle2;

        [Header("Label")]
        [SerializeField] private Text lbNickname;
        [SerializeField] private Text lbUserRank;
        [SerializeField] private Text lbUserProfile;
        [SerializeField] private Text lbLastActivity;

        [Header("GameObject")]
        [SerializeField] private GameObject badgeNew;

        [Header("Button")]
        [SerializeField] private Button pbViewParty;
        [SerializeField] private Button pbRemove;
        [SerializeField] private Button pbWithdraw;
        [SerializeField] private Button pbRefuse;
        [SerializeField] private Button pbApprove;
        [SerializeField] private Button pbApply;

        /// <summary>
        /// The current user; handlers read this field when clicked, so a reused cell acts on
        /// whatever user it last drew.
        /// </summary>
        private ListUserData _user;

        protected override IEnumerator DrawData(ListUserData data) {
            Debug.Log($"DrawData: {data.RelationWithLocalPlayer}");
            _user = data;
            yield return Refresh();
        }

        /// <summary>
        /// With no leader card the thumbnail is hidden and its click handler cleared.
        /// </summary>
        private IEnumerator RefreshLeader() {
            ThumbCardData leader = _user.leader_card;
            if (null == leader) {
                // Inactive children are searched too, so a thumbnail hidden earlier is found
                // again.
                SmallThumbnailItemController old = GetComponentInChildren<SmallThumbnailItemController>(true);
                if (null != old) {
                    old.onClick.RemoveAllListeners();
                    old.gameObject.SetActive(false);
                }
                yield break;
            }
            
            SmallThumbnailItemController item = GetComponentInChildren<SmallThumbnailItemController>(true);
            // The thumbnail is created on first use only, at a fixed local position and sibling
            // index 2 within the cell.
            if (null == item) {
                GameObject go = Instantiate(thumbnail, transform);
                go.transform.localPosition = new Vector3(-422.0f, -66.0f);
                go.transform.SetSiblingIndex(2);
                item = go.GetComponent<SmallThumbnailItemController>();
            }
            item.gameObject.SetActive(true);
            item.DrawData(new ThumbnailDrawData(leader, 0.8f, DefaultThumbnailType.NoImage, new[]{true, true, true}), CardStatusType.level, true);
            
            // Clearing first stops a reused cell from stacking one click handler per refresh.
            item.onClick.RemoveAllListeners();
            item.onClick.AddListener(() => {
                FriendCardDetailApi req = new FriendCardDetailApi();
                // The detail is requested by the leader's owner uid and card number.
                req.AddPostParameter(new FriendCardDetailPostParameter(leader.DlapUidOwner, leader.card_number));

                req.Connect<FriendCardDetailDto>((suc, dto) => {
                    // A failed request shows nothing.
                    if (!suc)
                        return;

                    var cardDetail = dto.card_detail;
                    UpperViewManager.CreateAndShow(pfCardDetailPopup,
                            UpperViewMode.Popup,
                            UpperViewLayer.Popup)
                        .Initialize(cardDetail, false);
                    
                });
            });
        }

        private IEnumerator Refresh()
        {
            // The leader thumbnail is drawn before the rest of the cell.
            yield return RefreshLeader();
            
            if(badgeNew != null)
                badgeNew.SetActive(_user.is_new);

            lbNickname.text = _user.nickname;
            // Rank is formatted with group separators, for example 12345 becomes "12,345" in
            // cultures that use commas, inside a color tag.
            lbUserRank.text = $"RANK <color=#be1374>{_user.rank:n0}</color>";
            // Each title image is optional; when assigned, its entry in the glory list must exist,
            // so both images need two entries.
            if (imgUserTitle1)
            {
                TextureLoader.Title.LoadOrDownload(_user.set_glory_list[0], imgUserTitle1);
            }
            if (imgUserTitle2)
            {
                TextureLoader.Title.LoadOrDownload(_user.set_glory_list[1], imgUserTitle2);
            }
            
            lbLastActivity.text = StringUtil.FormatSeconds(_user.SecondsElapsed, true);

            if (pbViewParty != null)
            {
                pbViewParty.onClick.RemoveAllListeners();
                pbViewParty.onClick.AddListener(() =>
                {
                    // The popup's Init is a coroutine and runs on this cell.
                    StartCoroutine(
                        UpperViewManager.CreateAndShow(pfFriendListShowDeckPopup,
                                UpperViewMode.Popup,
                                UpperViewLayer.Popup)
                            .Init(_user));
                });
            }
            
            if (pbRemove != null)
            {
                // Only friends get the remove button.
                pbRemove.gameObject.SetActive(_user.RelationWithLocalPlayer == ListUserData.Relation.Friend);
                pbRemove.onClick.RemoveAllListeners();
                pbRemove.onClick.AddListener(() =>
                {
                    UpperViewManager.CreateAndShow(pfFriendListConfirmPopup, UpperViewMode.Popup, UpperViewLayer.Popup)
                        .Init(_user,FriendListConfirmPopup.ActionType.Remove);
                });
            }

            if (pbWithdraw != null)
            {
                // Withdraw shows only for requests the local player sent.
                pbWithdraw.gameObject.SetActive(_user.RelationWithLocalPlayer == ListUserData.Relation.Sent);
                pbWithdraw.onClick.RemoveAllListeners();
                pbWithdraw.onClick.AddListener(() =>
                {
                    UpperViewManager.CreateAndShow(pfFriendListConfirmPopup, UpperViewMode.Popup, UpperViewLayer.Popup)
                        .Init(_user,FriendListConfirmPopup.ActionType.Withdraw);
                });
            }

            if (pbRefuse != null)
            {
                // Refuse and approve both show only for requests the local player received.
                pbRefuse.gameObject.SetActive(_user.RelationWithLocalPlayer == ListUserData.Relation.Received);
                pbRefuse.onClick.RemoveAllListeners();
                pbRefuse.onClick.AddListener(() =>
                {
                    UpperViewManager.CreateAndShow(pfFriendListConfirmPopup, UpperViewMode.Popup, UpperViewLayer.Popup)
                        .Init(_user,FriendListConfirmPopup.ActionType.Refuse);
                });
            }

            if (pbApprove != null)
            {
                pbApprove.gameObject.SetActive(_user.RelationWithLocalPlayer == ListUserData.Relation.Received);
                pbApprove.onClick.RemoveAllListeners();
                pbApprove.onClick.AddListener(() =>
                {
                    // The local player's limit is checked before the other user's, and either
                    // being full shows an alert instead of the popup.
                    if (FriendListController.Main.IsFriendFull)
                    {
                        AlertManager.ShowConfirmAlert ( SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title") , 
                            SingletonBehaviour<ExternalTextController>.Instance.GetText("friend_list_error_approve_local_player_friend_full") );
                        return;
                    }

                    if (_user.is_friend_max)
                    {
                        AlertManager.ShowConfirmAlert ( SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title") , 
                            SingletonBehaviour<ExternalTextController>.Instance.GetText("friend_list_error_approve_remote_player_friend_full") );
                        return;
                    }
                    UpperViewManager.CreateAndShow(pfFriendListConfirmPopup, UpperViewMode.Popup, UpperViewLayer.Popup)
                        .Init(_user,FriendListConfirmPopup.ActionType.Approve);
                });
            }

            if (pbApply != null)
            {
                // Apply shows only for users with no relation, and only the local player's friend
                // limit is checked before it opens.
                pbApply.gameObject.SetActive(_user.RelationWithLocalPlayer == ListUserData.Relation.None);
                pbApply.onClick.RemoveAllListeners();
                pbApply.onClick.AddListener(() =>
                {
                    if (FriendListController.Main.IsFriendFull)
                    {
                        AlertManager.ShowConfirmAlert ( SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title") , 
                            SingletonBehaviour<ExternalTextController>.Instance.GetText("friend_list_error_apply_local_player_friend_full") );
                        return;
                    }
                    UpperViewManager.CreateAndShow(pfFriendListConfirmPopup, UpperViewMode.Popup, UpperViewLayer.Popup)
                        .Init(_user,FriendListConfirmPopup.ActionType.Apply);
                }); 
            }

        }

    }
}
