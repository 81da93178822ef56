using Quaritro.Model;

namespace Quaritro.Battle
{
	/// <summary>
	/// Parameters sent when the battle starts.
	/// </summary>
	public class BattlePlayPostParameter
	{
		/// <summary>
		/// バトルID
		/// </summary>
		public int m_battle_id { get; set; }

		/// <summary>
		/// フレンドID
		/// </summary>
		public int cooperator_id { get; set; }

		/// <summary>
		/// 使用デッキ数
		/// </summary>
		public int use_deck_count { get; set; }
	}
}
