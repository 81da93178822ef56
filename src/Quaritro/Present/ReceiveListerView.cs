/*
 * Recycling scroll list of ReceiveCell rows for received presents, with no extra cell setup.
 */
using RALDATOR.ResourceLoader;
using RALDATOR.UI;

namespace Quaritro.Present
{
	/// <summary>
	/// アイテム受取一覧リスト
	/// </summary>
	public class ReceiveListerView : RecycleScrollItemLister<ReceiveCell, PresentListDto>
	{
		protected override void OnCreateCell(ReceiveCell cell)
		{
		}
	}
}
