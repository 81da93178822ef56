/*
 * Fills the player rank panel after a quest. Initialize shows the new rank and the experience
 * gained and loads the before and after rank data into the level gauge, and UpdateGauge later
 * starts that gauge's animation.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;

namespace Quaritro.Quest.Result
{
    public class PlayerRankController : MonoBehaviour
    {
        #region

        [SerializeField] private Text NameLabel;
        [SerializeField] private Text RankParameterLabel;
        [SerializeField] private Text ExpIncrementLabel;
        [SerializeField] private SlicedGauge ExpSlider;
        [SerializeField] private LevelUpGaugeView LevelGauge;

        #endregion

        public void Initialize(RankUpInfo rankUpInfo)
        {
            // The new rank is before plus add, so rank 20 with add 1 shows 21.
            RankParameterLabel.text = (rankUpInfo.rank.before + rankUpInfo.rank.add).ToString();
            // The gained amount fills the {0} slot of the exp_up_param external text.
            ExpIncrementLabel.text = string.Format(ExternalTextController.Instance.GetText("exp_up_param"), rankUpInfo.rank_exp.add);

            LevelUpData data = new LevelUpData()
            {
                max_level = rankUpInfo.max,
                before_status = new LevelUpStatusData()
                {
                    level = rankUpInfo.rank.before,
                    exp_percent = rankUpInfo.rank_exp.before_progress,
                    exp_point = rankUpInfo.rank_exp.before,
                },
                after_status = new LevelUpStatusData()
                {
                    level = (rankUpInfo.rank.before + rankUpInfo.rank.add),
                    exp_percent = rankUpInfo.rank_exp.after_progress,
                },
            };

            LevelGauge.SetData(data);
        }

        public IEnumerator UpdateGauge()
        {
            yield return new WaitForSeconds(1f);
            // UpdateGauge ends right after starting the animation, so yielding on it waits only
            // for the one-second delay.
            StartCoroutine(LevelGauge.StartAnimation());
            
        }
    }
}
