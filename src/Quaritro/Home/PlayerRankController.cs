/*
 * Shows the player's rank and experience progress, reading ContentsDataManager every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Home
{
    public class PlayerRankController : MonoBehaviour
    {
        [SerializeField]
        Text RankLabel;

        [SerializeField]
        Text PercentageLabel;

        [SerializeField]
        Slider ExpGauge;

        protected void Update()
        {
            UpdateImp();
        }

        private void UpdateImp()
        {
            PlayerData playerData = ContentsDataManager.Instance.playerData;
            if (playerData != null)
            {
                RankLabel.text = playerData.rank.ToString();

                // Progress is current_exp divided by need_exp. A need_exp of zero or less counts
                // as full, 1.0. For example, 30 of 120 gives 0.25, which shows as 25 and sets the
                // slider to a quarter.
                var exp = ContentsDataManager.Instance.playerData.need_exp <= 0 ? 1.0f : (float)ContentsDataManager.Instance.playerData.current_exp / (float)ContentsDataManager.Instance.playerData.need_exp;

                if (!float.IsInfinity(exp))
                {
                    PercentageLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("percentage"), Mathf.Floor(
                            exp * 100));
                    ExpGauge.value = exp;
                    ExpGauge.interactable = false;
                }
            }
        }
    }
}
