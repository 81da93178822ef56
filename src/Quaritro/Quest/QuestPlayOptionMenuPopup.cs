/*
 * Shows the in-quest option menu: retire, interrupt and resume buttons, the quest's mission
 * descriptions, and the mission complete bonus. Init reads the quest's missions and complete bonus
 * from master data and routes each button to its callback in QuestPlayOptionPopupData. It also
 * marks the cleared missions. The back key takes the resume path, which hides and destroys the
 * popup, passing onClose along.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Quaritro.Model;
using RALDATOR.UI;
using RALDATOR.UpperView;
using Quaritro.Card;
using RALDATOR.ResourceLoader;
using DG.Tweening;
using UnityEngine.UI;

namespace Quaritro.Quest {
	public class QuestPlayOptionMenuPopup : PopupBase {
        [Header("Button")]
		[SerializeField] Button _retireButton;
        [SerializeField] Button _interruptButton;
        [SerializeField] Button _restartButton;
        [Header("Mission")]
        [SerializeField] RawImage _missionCompleteBonus;
        [SerializeField] GameObject _itemIconBase;
        [SerializeField] SmallThumbnailItemController _cardThumbPrefab;
        [SerializeField] Transform _cardThumbRoot;
        [SerializeField] List<GameObject> _missionIcon;
        [SerializeField] List<Text> _missionLabel;
		[SerializeField] GameObject _getIcon;
		[SerializeField] GameObject _giveCountRoot;
		[SerializeField] Text _giveCount;

		IList<MQuestMission> _mQuestMissionList;
		MQuestMissionCompleteBonus _mQuestMissionCompleteBonus;

        public void Init(QuestPlayOptionPopupData data) {
            _mQuestMissionList = MasterDataRepository.questMission.FindAll().Where(d => d.m_quest_id == data.m_quest_id).ToList();
            _mQuestMissionCompleteBonus = MasterDataRepository.questMissionCompleteBonus.FindOne(data.m_quest_id);

            _retireButton.onClick.AddListener (() => {
                data.onRetire();
            });
            _interruptButton.onClick.AddListener (() => {
                data.onInterrupt();
            });
            _restartButton.onClick.AddListener (() => {
                HideAndDestroySelf(data.onClose);
            });

            // Labels are filled by index, so the label list must hold at least as many entries as
            // the quest has missions.
            for(var i=0; i<_mQuestMissionList.Count; i++)
            {
                _missionLabel[i].text = _mQuestMissionList[i].MQuestMissionCondition.description;
            }

			// A complete bonus entry must exist for the quest, since it is read directly. Types
			// other than item and card leave both icon areas as they were.
			switch (_mQuestMissionCompleteBonus.give_type) {
				case GiveType.item:
					_itemIconBase.SetActive(true);
					_cardThumbRoot.gameObject.SetActive(false);
					TextureLoader.Item.LoadOrDownload(_mQuestMissionCompleteBonus.give_id, _missionCompleteBonus);
				break;
				case GiveType.card:
					_itemIconBase.SetActive(false);
					_cardThumbRoot.gameObject.SetActive(true);
					
					var go = Instantiate(_cardThumbPrefab, _cardThumbRoot);
					var summary = new CardSummaryDto() { m_card_id = _mQuestMissionCompleteBonus.give_id };
					var drawData = new ThumbnailDrawData(summary, 0.8f, DefaultThumbnailType.NoImage);

					go.DrawData(drawData, CardStatusType.none);
				break;
				default:
				break;
			}
			_giveCount.text = string.Format("×{0}", _mQuestMissionCompleteBonus.give_count);

            // With no cleared missions, the mission icons and the get icon stay in their prefab
            // state.
            if (data.cleared_mission == null) {
                return;
            }
            foreach(var missionId in data.cleared_mission) {
                // Mission ids act as 1-based positions, so id 1 lights the first icon.
                _missionIcon[missionId - 1].SetActive(true);
            }
			// The get icon shows once the cleared count reaches the mission count, for example 3
			// of 3.
			_getIcon.SetActive(data.cleared_mission.Length >= _mQuestMissionList.Count);
        }

        public override void OnClickBackKey () {
            base.OnClickBackKey ();
			if (_restartButton != null) {
				_restartButton.onClick.Invoke();
			}
		}
	}

    public class QuestPlayOptionPopupData {
        public int m_quest_id { get; set; }
        public int[] cleared_mission { get; set; }
        public Action onRetire { get; set; }
        public Action onInterrupt { get; set; }
        public Action onClose { get; set; }
    }
}
