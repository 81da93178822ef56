using Quaritro.Card;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.FriendList
{
    /// <summary>
    /// Summary row for one player in the confirm popup: leader thumbnail, name, rank and time since
    /// last activity.
    /// </summary>
    public class FriendListConfirmItem : MonoBehaviour
    {
        [SerializeField]
        private CardDetailController pfCardDetailPopup;

        [Header("Thumb")]
        [SerializeField]
        private GameObject thumbnail;

        [Header("Label")]
        [SerializeField]
        private Text lbNickname;

        [SerializeField]
        private Text lbUserRank;

        [SerializeField]
        private Text lbLastActivity;

        private ListUserData _user;

        public void DrawData(ListUserData data)
        {
            _user = data;
            Refresh();
        }

        private void Refresh()
        {
            RefreshLeader();
            lbNickname.text = _user.nickname;
            lbUserRank.text = _user.rank.ToString();
            lbLastActivity.text = StringUtil.FormatSeconds(_user.SecondsElapsed, true);
        }

        /// <summary>
        /// Nothing is drawn when the player has no leader card. The thumbnail is created once and
        /// reused on later refreshes.
        /// </summary>
        private void RefreshLeader()
        {
            var leader = _user.leader_card;
            if (leader == null)
            {
                return;
            }

            var item = GetComponentInChildren<SmallThumbnailItemController>();
            if (item == null)
            {
                var prefab = Instantiate(thumbnail, transform);
                prefab.transform.localPosition = new Vector3(-345f, -1f);
                item = prefab.GetComponent<SmallThumbnailItemController>();
            }

            item.DrawData(new ThumbnailDrawData(leader, 1f, DefaultThumbnailType.NoImage, new[] { true, true, true }), CardStatusType.level, true);
            // Clears the old listener so redrawing doesn't stack handlers, which would send one
            // detail request per handler.
            item.onClick.RemoveAllListeners();
            item.onClick.AddListener(() =>
            {
                var cardDetailApi = new FriendCardDetailApi();
                cardDetailApi.AddPostParameter(new
                {
                    owner_dlap_uid = leader.DlapUidOwner == 0 ? _user.dlap_uid : leader.DlapUidOwner,
                    card_number = leader.card_number
                });
                cardDetailApi.Connect<FriendCardDetailDto>((suc, dto) =>
                {
                    // On failure no popup opens; any error display is left to the request layer.
                    if (!suc)
                    {
                        return;
                    }
                    var popup = RALDATOR.UpperView.UpperViewManager.CreateAndShow(pfCardDetailPopup, RALDATOR.UpperView.UpperViewMode.Popup,
                                RALDATOR.UpperView.UpperViewLayer.Popup);
                    popup.Initialize(dto.card_detail);
                });
            });
        }
    }
}
