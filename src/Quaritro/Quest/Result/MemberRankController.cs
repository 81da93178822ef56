/*
 * Shows one card's name, character name, generated thumbnail and card experience gauge on the
 * quest result screen. Initialize builds all of these from a CardCollect entry. The Animation
 * methods and IsAnimating let the result screen drive the gauge and wait on it.
 */
using Quaritro.Card;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;

namespace Quaritro.Quest.Result
{
    public class MemberRankController : MonoBehaviour
    {
        [SerializeField] private Text CardNameLabel;
        [SerializeField] private Text CharaNameLabel;
        [SerializeField] private GameObject thumbnail;
        [SerializeField] private CountAnimationText ExpIncrementLabel;
        [SerializeField] private LevelUpGaugeView ExpSlider;
        private CardCollect _member;

        public bool IsAnimating
        {
            get
            {
                return ExpSlider.isActiveAndEnabled && ExpSlider.IsAnimating;
            }
        }

        public void Initialize(CardCollect member)
        {
            _member = member;

            // A summary object holding only the card id is used to read the card and character
            // names for that id.
            CardSummaryDto card = new CardSummaryDto() { m_card_id = member.m_card_id };
            CardNameLabel.text = card.card_name;
            CharaNameLabel.text = card.chara_name;

            //カードサムネイルの生成
            var thumbnailObj = GameObject.Instantiate(thumbnail, transform);
            var thumnailItem = thumbnailObj.GetComponent<SmallThumbnailItemController>();

            // The thumbnail is a new copy under this object, placed 326 units left of its origin,
            // and each Initialize call adds another copy.
            thumbnailObj.transform.localPosition = new Vector3(-326, 0, 0);
            thumnailItem.DrawData(
                new ThumbnailDrawData()
                {
                    m_card_id = member.m_card_id,
                    display_limit_break_flag = member.display_limit_break_flag,
                    default_image_type = DefaultThumbnailType.NoImage,
                    scale = 0.8f,
                },
                CardStatusType.none,
                true
            );

            // Sibling index 4 sets its draw order among this object's children, because later
            // siblings render above earlier ones in UI.
            thumbnailObj.transform.SetSiblingIndex(4);

            // The after level is before plus add, so level 10 with add 2 gives 12.
            LevelUpData data = new LevelUpData()
            {
                max_level = member.max,
                exp_add = member.card_exp.add,
                before_status = new LevelUpStatusData()
                {
                    level = member.card_level.before,
                    exp_percent = member.card_exp.before_progress
                },
                after_status = new LevelUpStatusData()
                {
                    level = member.card_level.before + member.card_level.add,
                    exp_percent = member.card_exp.after_progress
                }
            };
            ExpSlider.SetData(data);
        }

        public void AnimationStart(bool isPlaySE)
        {
            ExpSlider.isPlaySE = isPlaySE;
            StartCoroutine(ExpSlider.StartAnimation());
        }

        public void AnimationSkip()
        {
            ExpSlider.ShowResult();
        }
    }
}
