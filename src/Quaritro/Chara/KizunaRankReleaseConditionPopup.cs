/*
 * Popup listing every intimacy bonus of one character in order of required intimacy. Each row is
 * tagged with the current kizuna rank so a cell can compare the two.
 */
using Quaritro.Model;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using UniRx;
using RALDATOR.UI;
using System.Linq;

namespace Quaritro.Chara
{
	public class KizunaRankReleaseConditionPopup : PopupBase
	{
		[SerializeField]
		Button pbClose;

		[SerializeField]
		ItemListerView itemListerView;

		//オープン処理
		public void Init(int mCharaId, int currentKizunaRank){

			pbClose.onClick.RemoveAllListeners();
			pbClose.onClick.AddListener(()=> HideAndDestroySelf());

			//リスト内容の修正
			var dao = new MCharaIntimacyBonusGetDao ();
			// The bonus query is filtered by this character id.
			dao.AddParameter (mCharaId);
			var widgetDatas = dao.Read<MCharaIntimacyBonus> ()
				                  .OrderBy (b => b.condition_intimacy)
				                  .Select (b => new ItemCell.ItemData {
				MCharaIntimacyBonus = b,
				CurrentKizunaRank = currentKizunaRank
			}).ToList ();
			itemListerView.SetItemList (widgetDatas);
		}


		public override void OnClickBackKey()
		{
			base.OnClickBackKey();
			if (pbClose != null) {
				// The back key takes the close path, which hides and destroys the popup.
				pbClose.onClick.Invoke();
			}
		}
	}
}
