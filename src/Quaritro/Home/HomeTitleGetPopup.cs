/*
 * Popup announcing a newly earned title (glory). Init finds the MGlory by id and fills the
 * description from an external text template. It shows the title's reward as a card, an item, or
 * the title image, depending on the reward's give type. Closing runs the caller's callback and
 * then destroys the popup. The list button goes to the title list scene.
 */
using Quaritro.Card;
using Quaritro.Model;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UpperView;

namespace Quaritro.Home
{
    public class HomeTitleGetPopup : PopupBase
    {
        #region Components
        [Header("Button")]
        [SerializeField]
        private Button pbClose;
        [SerializeField]
        private Button pbGotoTitleList;

        [Header("UI")]
        [SerializeField]
        private Text lbDesc;

        // カード報酬
        [SerializeField]
        private GameObject pnGiveCard;
        [SerializeField]
        private GameObject cardThumbnail;
        [SerializeField]
        private Text lbCharaName;
        [SerializeField]
        private Text lbCardName;
        [SerializeField]
        private Text lbCardCount;

        // アイテム報酬
        [SerializeField]
        private GameObject pnGiveItem;
        [SerializeField]
        private RawImage imgItemThumb;
        [SerializeField]
        private Text lbItemName;
        [SerializeField]
        private Text lbItemCount;

        [SerializeField]
        private RawImage _titleImage;
        #endregion Components

        public void Init(int m_glory_id, UnityAction onClose)
        {

            var dao = new MGloryGetDao();
            // First throws if no MGlory has this id, so the id must exist in master data.
            var glory = dao.Read<MGlory>().First(g => g.m_glory_id == m_glory_id);

            // Listeners are added without clearing old ones, so Init is expected to run once per
            // popup.
            pbClose.onClick.AddListener(() =>
            {
                if (onClose != null) onClose();
                HideAndDestroySelf();
            });

            pbGotoTitleList.onClick.AddListener(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.TitleList, null, TransitionType.BgChange);
            });

            lbDesc.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("home_glory_get_desc"), glory.name);

            var giveBonus = glory.GiveBonus;

            pnGiveCard.SetActive(giveBonus.give_type == GiveType.card);
            pnGiveItem.SetActive(giveBonus.give_type == GiveType.item);
            // The image is hidden for every reward type. Only the glory branch shows it again,
            // after its texture loads.
            _titleImage.gameObject.SetActive(false);

            if (giveBonus.give_type == GiveType.card)
            {
                // Reuses a thumbnail already under the card panel. Otherwise one is created from
                // cardThumbnail at a fixed local position.
                var thumb = pnGiveCard.GetComponentInChildren<SmallThumbnailItemController>();
                if (thumb == null)
                {
                    var go = Instantiate(cardThumbnail, pnGiveCard.transform);
                    go.transform.localPosition = new Vector3(-240, -2, 0);
                    thumb = go.GetComponent<SmallThumbnailItemController>();
                }

                thumb.DrawData(new ThumbnailDrawData
                {
                    m_card_id = giveBonus.give_id,
                    display_limit_break_flag = false,
                    scale = 1.0f,
                    default_image_type = DefaultThumbnailType.NoImage,

                }, CardStatusType.none, true);

                lbCharaName.text = giveBonus.MCard.MCharaDetail.FullName;
                lbCardName.text = giveBonus.MCard.card_name;
                // n0 formats with group separators and no decimals, so a count of 1500 shows as
                // ×1,500 in cultures that use commas.
                lbCardCount.text = string.Format("×{0:n0}", giveBonus.give_count);
            }
            else if (giveBonus.give_type == GiveType.item)
            {
                RALDATOR.ResourceLoader.TextureLoader.Item.LoadOrDownload(giveBonus.give_id, imgItemThumb);
                lbItemName.text = giveBonus.MItem.item_name;
                lbItemCount.text = string.Format("×{0:n0}", giveBonus.give_count);
            }
            else if (giveBonus.give_type == GiveType.glory)
            {
                RALDATOR.ResourceLoader.TextureLoader.Title.LoadOrDownload(m_glory_id, _titleImage, ()=>{
                    // 称号アイコンはサイズが大きいので、Unity側で３倍くらいに拡大される。そのままだと縮小された状態でFade In するので、フェードが良く見えない
                    if (_titleImage != null && _titleImage.gameObject != null)
                    {
                        _titleImage.gameObject.SetActive(true);
                    }
                });
            }
        }

        /// <summary>
        /// The back key reuses the close button's handler, so onClose also runs.
        /// </summary>
        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            if (pbClose != null)
            {
                pbClose.onClick.Invoke();
            }
        }
    }
}
