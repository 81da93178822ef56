/*
 * Shows one member's name, square thumbnail and intimacy gauge on the quest result screen.
 * Initialize loads the thumbnail asynchronously and passes the intimacy levels and progress to the
 * gauge. The Animation methods and IsAnimating let the result screen start, skip and wait on that
 * gauge.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;


namespace Quaritro.Quest.Result
{
    public class MemberKizunaRankController : MonoBehaviour
    {
        [SerializeField] private Text CharaNameLabel;
        [SerializeField] private RawImage Thumbnail;
        [SerializeField] private CountAnimationText IntimacyExpIncrementLabel;
        [SerializeField] private LevelUpGaugeView IntimacyExpSlider;
        private ResultInfo.Intimacy _member;

        public bool IsAnimating
        {
            get
            {
				// IsAnimating is false when no gauge is assigned or the gauge is inactive, so a
				// waiting caller does not block on a hidden gauge.
				if (IntimacyExpSlider == null) return false;
                return IntimacyExpSlider.isActiveAndEnabled && IntimacyExpSlider.IsAnimating;
            }
        }

        public void Initialize(ResultInfo.Intimacy member)
        {
            _member = member;

            CharaNameLabel.text = member.MCharaDetail.FullName;
			// The thumbnail stays hidden until its texture arrives in the callback below.
			Thumbnail.gameObject.SetActive(false);
			TextureLoader.CharaThumb.LoadOrDownload(new CharaLoadInfo(member.m_chara_id, CharaImageType.thumb_square), (Texture2D tex) =>
            {
				// The callback can run after this object is destroyed, and Unity's null check then
				// skips the assignment.
				if (Thumbnail == null) return;
				
                Thumbnail.texture = tex;
                Thumbnail.gameObject.SetActive(true);
            });

            LevelUpData data = new LevelUpData()
            {
                max_level = member.intimacy.max,
                exp_add = member.intimacy_exp.add,
                before_status = new LevelUpStatusData()
                {
                    level = member.intimacy.before,
                    exp_percent = member.intimacy_exp.before_progress
                },
                after_status = new LevelUpStatusData()
                {
                    level = member.intimacy.after,
                    exp_percent = member.intimacy_exp.after_progress
                }
            };

            IntimacyExpSlider.SetData(data);
        }

        public void AnimationStart(bool isPlaySE)
        {
			IntimacyExpSlider.isPlaySE = isPlaySE;
            StartCoroutine(IntimacyExpSlider.StartAnimation());
        }

        public void AnimationSkip()
        {
            IntimacyExpSlider.ShowResult();
        }
    }

    
}
