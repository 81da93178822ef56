/*
 * One select entry: a character and the currently selected id.
 */
using Quaritro.Model;

namespace Quaritro.Chara
{
	public class CharaSelectCellData
	{
		public MChara mChara;
		public int targetId;
	}
}
