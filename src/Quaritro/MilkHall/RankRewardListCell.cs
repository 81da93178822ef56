/*
 * Draws one rank row: the colored rank name, the score range text, a reward icon cloned from a
 * hidden prototype for each reward, and the current-rank mark.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;

namespace Quaritro.MilkHall
{
    public class RankRewardListCell : ItemListerCell<RankRewardData>
    {
        [SerializeField] private ColoredRankText _rankText;
        [SerializeField] private Text _rangeText;

        [SerializeField] private RankRewardIcon _itemPrototype;
        [SerializeField] private Transform _itemContainer;
        [SerializeField] private GameObject _currentRankMark;

        private void Awake()
        {
            // The prototype is hidden so that only its clones show.
            _itemPrototype.gameObject.SetActive(false);
        }

        protected override IEnumerator DrawData(RankRewardData data)
        {
            _rankText.SetRank(data.rank_name);

            // A null min means no lower bound and a null max no upper bound; with both set, 1000
            // and 4999 show as "1,000 ～ 4,999".
            if (data.min_param == null)
            {
                _rangeText.text = $"～ {data.max_param:#,0}";
            }
            else if (data.max_param == null)
            {
                _rangeText.text = $"{data.min_param:#,0} ～";
            }
            else
            {
                _rangeText.text = $"{data.min_param:#,0} ～ {data.max_param:#,0}";
            }

            // Old icons are destroyed before new ones are built because cells are reused; the
            // prototype must not sit inside _itemContainer, or it would be destroyed too.
            foreach (Transform _item in _itemContainer)
            {
                Destroy(_item.gameObject);
            }
            for (int i = 0; i < data.reward_list.Count; ++i)
            {
                var rankIcon = Instantiate(_itemPrototype, _itemContainer);
                rankIcon.gameObject.SetActive(true);
                rankIcon.SetData(data.reward_list[i]);
            }

            _currentRankMark.SetActive(data.is_current_rank);

            yield break;
        }
    }
}
