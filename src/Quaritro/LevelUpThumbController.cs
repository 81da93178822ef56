/*
 * Shows one character's square thumbnail and intimacy gauge for a battle result. Initialize starts
 * the thumbnail load and passes the member's before and after levels and progress to the gauge
 * view. AnimationStart or AnimationSkip then drives that gauge, and IsAnimating reports its state
 * so a caller can wait on it.
 */
using Quaritro.Battle.Result;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;

namespace Quaritro
{
    public class LevelUpThumbController : MonoBehaviour
    {
        [SerializeField] private RawImage _thumbnail;
        [SerializeField] private LevelUpGaugeView _expSlider;

        public bool IsAnimating => _expSlider.IsAnimating;

        public void Initialize(BattleFinishDto.Intimacy member)
        {
            // The texture is set only in the load callback, so the image may appear after
            // Initialize has returned.
            TextureLoader.CharaThumb.LoadOrDownload(new CharaLoadInfo(member.m_chara_id, CharaImageType.thumb_square), (Texture2D tex) =>
            {
                _thumbnail.texture = tex;
            });

            var data = new LevelUpData()
            {
                max_level = member.intimacy.max,
                exp_add = member.intimacy_exp.add,
                before_status = new LevelUpStatusData()
                {
                    level = member.intimacy.before,
                    exp_percent = member.intimacy_exp.before_progress,
                    exp_point = member.intimacy_exp.before
                },
                after_status = new LevelUpStatusData()
                {
                    level = member.intimacy.after,
                    exp_percent = member.intimacy_exp.after_progress,
                    exp_point = member.intimacy_exp.before
                }
            };

            _expSlider.SetData(data);
        }

        public void AnimationStart(bool isPlaySE)
        {
            _expSlider.isPlaySE = isPlaySE;
            // The gauge coroutine runs on this component, so deactivating or destroying this
            // GameObject stops the animation.
            StartCoroutine(_expSlider.StartAnimation());
        }

        public void AnimationSkip()
        {
            _expSlider.ShowResult();
        }
    }
}
