/*
 * Clones the template tab once for each TabType value that applies to the current fes, marks the
 * requested tab active, and then hides the template.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Quaritro.EventRanking
{
	// イベント報酬ランキング:タブコントローラー
	public class EventRankingTabController : MonoBehaviour
	{
		[SerializeField]
		EventRankingTab _tab = null;

		public void Initialize( TabType initTab )
		{
			// This is true when no point-bonus master row matches the current fes id, and in that
			// case the PointBonus tab is skipped.
			var hasPointBonus = Model.MasterDataRepository.fesPointBonus.FindAll().Any(x =>
				x.m_fes_id == SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.m_fes_id) == false;

			// タブの数だけ生成する
			foreach ( TabType tabType in Enum.GetValues( typeof( TabType ) ) )
			{
				if (tabType == TabType.PointBonus && hasPointBonus)
				{
					continue;
				}

				// A revival fes keeps only the PointBonus tab, and the tower tab needs a
				// tower-type fes.
				if (tabType != TabType.PointBonus && SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.isRevival)
				{
					continue;
				}

				if (tabType == TabType.TowerEventRanking
					&& SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.isFesTypeTower == false)
				{
					continue;
				}

				// Clones are placed under the template's parent so they sit in the same layout,
				// and the template itself is deactivated afterwards.
				var tab = Instantiate( _tab, _tab.transform.parent );
				tab.Initialize( tabType, tabType == initTab );
			}
			_tab.gameObject.SetActive( false );
		}
	}
}
