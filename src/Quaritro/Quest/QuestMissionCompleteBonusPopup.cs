/*
 * Popup announcing a quest mission completion bonus. Init fills the title and description and
 * wires the close button to hide and destroy the popup and then run the optional callback. It
 * shows either a card thumbnail or a downloaded item icon, with the bonus name and count, and the
 * back key goes through the same close button.
 */
using Quaritro.Card;
using Quaritro.Model;
using System;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.Quest
{
    public class QuestMissionCompleteBonusPopup : PopupBase
    {
        [Header("Button")]
        [SerializeField] private Button pbClose;

        [Header("UI")]
        [SerializeField] private GameObject thumbnail;
        [SerializeField] private Transform cardParent;
        [SerializeField] private Text lbPopupTitle;
        [SerializeField] private Text lbPopupDescription;
        [SerializeField] private RawImage imgItemThumb;
        [SerializeField] private Text lbItemName;
        [SerializeField] private Text lbItemCount;

        public void Init(string title, string description, MQuestMissionCompleteBonus bonus, Action closeCallback)
        {
            lbPopupTitle.text = title;
            lbPopupDescription.text = description;

            if (ContentsDataManager.Instance.commonData.is_tutorial)
            {
                // In the tutorial the close button is moved to x = 0 and keeps its height.
                pbClose.transform.localPosition = new Vector3(0, pbClose.transform.localPosition.y);
            }

            //--- 閉じるボタンイベント
            pbClose.onClick.AddListener(() => HideAndDestroySelf(() =>
            {
                // A null closeCallback is allowed, and the popup still closes.
                if (closeCallback != null)
                {
                    closeCallback();
                }
            }));

            // The item icon's parent container is shown only for item bonuses, so for a card bonus
            // it stays hidden.
            imgItemThumb.transform.parent.gameObject.SetActive(bonus.give_type == GiveType.item);

            // カードかアイテムでサムネイル表示
            if (bonus.give_type == GiveType.card)
            {
                // An existing thumbnail under cardParent is reused, so calling Init again does not
                // add a second card.
                SmallThumbnailItemController cardThumbnail = cardParent.GetComponentInChildren<SmallThumbnailItemController>();
                if (cardThumbnail == null)
                {
                    var thumbnailObj = GameObject.Instantiate(thumbnail, cardParent);
                    thumbnailObj.transform.localPosition = new Vector3(-240f, -2f, 0);
                    cardThumbnail = thumbnailObj.GetComponent<SmallThumbnailItemController>();
                }
                cardThumbnail.DrawData(
                    new ThumbnailDrawData()
                    {
                        m_card_id = bonus.give_id,
                        display_limit_break_flag = false,
                        scale = 1f,
                        default_image_type = DefaultThumbnailType.NoImage,
                    },
                    CardStatusType.none,
                    true
                );

                // Card bonuses show the character's full name and the card name on two lines.
                lbItemName.text = bonus.MCard.MCharaDetail.FullName + "\n" + bonus.MCard.card_name;
            }
            else
            {
                TextureLoader.Item.LoadOrDownload(bonus.give_id, imgItemThumb);
                lbItemName.text = bonus.MItem.item_name;
            }
            // The n0 format adds group separators, so a count of 1500 shows as ×1,500 under an
            // English culture.
            lbItemCount.text = $"×{bonus.give_count:n0}";
        }

        //--- 戻るボタンの検知
        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            if (pbClose != null)
            {
                // Invoking the button's listeners runs the same hide-and-callback path as a tap.
                pbClose.onClick.Invoke();
            }
        }
    }
}
