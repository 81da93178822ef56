/*
 * Shows one rank reward: the item icon for the "item" give type only, the count as "×N", and the
 * rate as a percentage.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;

namespace Quaritro.MilkHall
{
    public class RankRewardIcon : MonoBehaviour
    {
        [SerializeField] private RawImage _itemIcon;
        [SerializeField] private Text _itemNumText;
        [SerializeField] private Text _percentageText;

        public void SetData(MilkHallRankBonusMasterData data)
        {
            if (data.give_type == "item")
            {
                TextureLoader.Item.LoadOrDownload(data.give_id, _itemIcon);
            }
            _itemNumText.text = $"×{data.give_count}";
            // The rate is in hundredths of a percent, so 1250 becomes 12.5 and shows as "12.5%".
            _percentageText.text = $"{data.rate * 0.01f:0.0}%";
        }
    }
}
