/*
 * Popup listing the intimacy bonuses newly unlocked by the intimacy changes in a result, with the
 * last row flagged.
 */
using System.Collections.Generic;
using Quaritro.Model;
using Quaritro.Quest.Result;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using UniRx;
using RALDATOR.UI;
using System.Linq;

namespace Quaritro.Chara
{
	public class KizunaRankUpPopup : PopupBase
	{
		[SerializeField]
		Button pbClose;

		[SerializeField]
		KizunaRankUpItemListerView itemListerView;

		public static bool HasUnlockedBonuses(List<ResultInfo.Intimacy> intimacy_list)
		{
			return GetUnlockedBonuses(intimacy_list).Count > 0;
		}

		/// <summary>
		/// For each entry, keeps bonuses whose threshold is above the old intimacy and at most the
		/// new one, so going from 3 to 5 unlocks thresholds 4 and 5 but not 3. Rows are grouped per
		/// entry in list order and sorted by threshold within each group. Each call queries the
		/// database once per entry, including calls made through HasUnlockedBonuses.
		/// </summary>
		static List<KizunaRankUpItemCell.ItemData> GetUnlockedBonuses(List<ResultInfo.Intimacy> intimacy_list)
		{
			return intimacy_list.SelectMany(i => {
				var dao = new MCharaIntimacyBonusGetDao ();
				dao.AddParameter (i.m_chara_id);
				return dao.Read<MCharaIntimacyBonus> ()
					.Where (b => i.intimacy.before < b.condition_intimacy && b.condition_intimacy <= i.intimacy.after)
					.OrderBy (b => b.condition_intimacy)
					.Select (b => new KizunaRankUpItemCell.ItemData {
						MCharaIntimacyBonus = b,
						CurrentKizunaRank = i.intimacy.after
					});
			}).ToList ();
		}

		//オープン処理
		public void Init(List<ResultInfo.Intimacy> intimacy_list, bool canPressListBtn = true){
			pbClose.onClick.RemoveAllListeners();
			pbClose.onClick.AddListener(()=> HideAndDestroySelf());

			//リスト内容の修正
			var widgetDatas = GetUnlockedBonuses(intimacy_list);
			if (widgetDatas.Count > 0) {
				widgetDatas.Last ().IsLast = true;
			}
			itemListerView.SetItemList (widgetDatas, canPressListBtn);
		}


		public override void OnClickBackKey()
		{
			base.OnClickBackKey();
			if (pbClose != null) {
				pbClose.onClick.Invoke();
			}
		}
	}
}
