/*
 * Builds one count label for each item id in a drop group and keeps their counts. Init clones the
 * label prototype under the root for each id, highest id first. It seeds each count from the
 * dictionary, using 0 for a missing id, and hides the border on the last group. SetValue adds to
 * the matching labels and reports the new total of all labels to the callback passed to Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Quaritro.Quest {
	public class QuestPlayDropDetail : MonoBehaviour {
		[SerializeField] QuestPlayDropCountLabel _dropCountPrototype;
		[SerializeField] GameObject _border = default;
		[SerializeField] Transform _dropCountLabelRoot;
		List<QuestPlayDropCountLabel> _dropCountList = new List<QuestPlayDropCountLabel>();
		Action<int> _onSetValue;

        public void Init(QuestDropInfo dropInfo, Dictionary<int, int> dicCount, bool isLast, Action<int> onSetValue)
		{
			_onSetValue = onSetValue;
            _border.SetActive(!isLast);
            foreach(var item_id in dropInfo.item_id_list.OrderByDescending(d => d))
            {
                var dropCount = GameObject.Instantiate(_dropCountPrototype, _dropCountLabelRoot); 
                dropCount.LoadIcon(item_id);
                var count = 0;
                if (dicCount.ContainsKey(dropCount.m_item_id)) {
                    count = dicCount[dropCount.m_item_id];
                }
                dropCount.SetValueImmediate(count);
                dropCount.gameObject.SetActive(true);
                _dropCountList.Add(dropCount);
            }
		}

		public void SetValue(int m_item_id, int value) {
            _dropCountList.Where(d => d.m_item_id == m_item_id).Select(a => {
                a.count += value;
                a.SetValue(a.count);
                return a;
            }).ToList();
			if (_onSetValue != null) {
                _onSetValue(GetSum());
			}
		}

        public int GetSum()
        {
			var sum = 0;
			foreach(var data in _dropCountList) {
				sum += data.count;
			}
			return sum;
        }
    }
}
