/*
 * Draws one cooperator row in the recycling list and handles its taps. DrawData stores the item,
 * reuses or creates the leader thumbnail, then fills the titles, attribute icon, attribute value,
 * friend markers and texts. A click hands the uid to the controller through its static Main, and a
 * long tap on the thumbnail fetches and opens the friend's card detail. Because cells are reused,
 * listeners are replaced rather than added on each draw.
 */
using Quaritro.Battle;
using Quaritro.Card;
using Quaritro.FriendList;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.BattleFriendSelect
{
    public class CooperatorListerCell : ItemListerCell<CooperatorInfo>
    {
        [SerializeField]
        private CardDetailController pfCardDetailPopup = null;
        [SerializeField]
        private GameObject thumbnail = null;
        public CardType enemyColor { private get; set; }
        [SerializeField]
        private Text lbUserNickname = null;
        [SerializeField]
        private Text lbAttrPoint = null;
        [SerializeField]
        private Text lbUserRank = null;
        [SerializeField]
        private Text lbSkillDesc = null;
        [SerializeField]
        private Text lbGachaPoint = null;
        [SerializeField]
        private Button pbThis = null;
        [SerializeField]
        private RawImage imgTitle1 = null;
        [SerializeField]
        private RawImage imgTitle2 = null;
        [SerializeField]
        private List<GameObject> attrs2 = null;
        [SerializeField]
        private GameObject goGachaPoint = null;
        [SerializeField]
        private GameObject badgeFriend = null;

        private CooperatorInfo _data;

        private SmallThumbnailItemController leaderThumb;


        /// <summary>
        /// Reads _data, so it is only valid after DrawData has run.
        /// </summary>
        public bool IsFirstCell => _data.IsFirstCooperator;

        protected override IEnumerator DrawData(CooperatorInfo data)
        {
            _data = data;

            // A recycled cell already has its thumbnail as a child; only a fresh cell instantiates
            // one from the prefab at a fixed local offset.
            this.leaderThumb = this.GetComponentInChildren<SmallThumbnailItemController>();
            if (leaderThumb == null)
            {
                GameObject copy = Instantiate(thumbnail, this.transform);
                copy.transform.localPosition = new Vector3(-500f, -68f);
                leaderThumb = copy.GetComponent<SmallThumbnailItemController>();
            }

            // カードサムネ
            this.leaderThumb.DrawData(new ThumbnailDrawData(data.card, 0.8f, DefaultThumbnailType.NoImage, new bool[] { true, true, true, false, false, false, false, false, true }), CardStatusType.level, true);
            // AddSingleListener keeps a redrawn cell from stacking long-tap handlers.
            this.leaderThumb.onLongTap.AddSingleListener(() => ShowCardDetail());

            // ボタン
            this.pbThis.onClick.RemoveAllListeners();
            this.pbThis.onClick.AddListener(() =>
            {
                Debug.Log($"協力者を選択します。dlap_uid：{data.dlap_uid}");
                BattleFriendSelectController.Main.SelectCooperator(data.dlap_uid);
            });

            // 実績タイトル
            TextureLoader.Title.LoadOrDownload(data.set_glory_list[0], imgTitle1);
            // Expects set_glory_list to hold at least two entries.
            TextureLoader.Title.LoadOrDownload(data.set_glory_list[1], imgTitle2);

            // 英雄の属性画像
            attrs2.ForEach(a => a.SetActive(false));
            // The enum value is used one-based, so a color value of 1 shows attrs2[0].
            attrs2[(int)enemyColor - 1].SetActive(true);

            // 属性値 通常時は該当属性値。クイックバトルは総評。
            lbAttrPoint.text = string.Format("{0:n0}", SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes == null ? data.card.GetAttributeValue(this.enemyColor) : data.total_param);
            
            // フレンドの時はガチャポイント/バッヂを表示
            goGachaPoint.SetActive(data.is_friend);
            badgeFriend.SetActive(data.is_friend);

            // テキスト
            lbUserNickname.text = data.name;
            lbUserRank.text = data.rank.ToString();
            lbGachaPoint.text = data.point.ToString();
            // For example, skill level 3 gives "LV3 " followed by that level's description.
            lbSkillDesc.text = string.Format("LV{0} {1}", data.card.skill_level, data.card.MCardSkillLevel.description);

            yield break;
        }


        /// <summary>
        /// Asks the server for the friend's card detail and opens it in a popup. A failed call
        /// shows nothing.
        /// </summary>
        private void ShowCardDetail()
        {
            FriendCardDetailApi api = new FriendCardDetailApi();
            api.AddPostParameter(new FriendCardDetailPostParameter(_data.dlap_uid, _data.card.card_number));
            api.Connect<FriendCardDetailDto>((bool suc, FriendCardDetailDto dto) =>
            {
                if (!suc) return;
                
                if (_data.card.specify_params != null)
                {
                    // The local specify_params replace the fetched ones only when at least one
                    // value is above zero.
                    if (_data.card.specify_params.Any(d => d > 0))
                        dto.card_detail.specify_params = _data.card.specify_params;
                }
                
                var popup = UpperViewManager.CreateAndShow<CardDetailController>(pfCardDetailPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
                popup.Initialize(dto.card_detail);
            });
        }

        /// <summary>
        /// Relies on DrawData having created leaderThumb; the guide calls it before focusing the
        /// first cell.
        /// </summary>
        public void FobbitOpenCardDetail()
        {
            leaderThumb.SetInteractable(false);
        }
    }
}
