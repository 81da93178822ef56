using Quaritro;

namespace Quaritro.Model
{
	/// <summary>
	/// m_gloryデータ取得用クラス
	/// </summary>
	public class MGlory
	{
		/// <summary>
		/// 表示名タイプ
		/// </summary>
		public enum DisplayType
		{
			/// <summary>
			/// The numbers match the master values, so they must not be renumbered.
			/// </summary>
			main = 1,
			events = 2,
		}

		/// <summary>
		/// 属性名:m_glory_id
		/// 説明:m_glory ID
		/// </summary>
		public int m_glory_id{ get; set; }
		/// <summary>
		/// 属性名:display_type
		/// 説明:表示名タイプ
		/// </summary>
		public DisplayType display_type{ get; set; }
		/// <summary>
		/// 属性名:name
		/// 説明:名前
		/// </summary>
		public string name{ get; set; }
		/// <summary>
		/// 属性名:give_type
		/// 説明:報酬種別
		/// </summary>
		public GiveType give_type{ get; set; }
		/// <summary>
		/// 属性名:give_id
		/// 説明:報酬id
		/// </summary>
		public int give_id{ get; set; }
		/// <summary>
		/// 属性名:give_count
		/// 説明:報酬数
		/// </summary>
		public int give_count{ get; set; }
		/// <summary>
		/// 属性名:priority
		/// 説明:優先度
		/// </summary>
		public int priority{ get; set; }
		/// <summary>
		/// 属性名:condition_description
		/// 説明:獲得条件説明
		/// </summary>
		public string condition_description{ get; set; }
		/// <summary>
		/// 属性名:del_flag
		/// 説明:削除フラグ
		/// </summary>
		public int del_flag{ get; set; }

		/// <summary>
		/// 取得済み、設定中の称号の場合、関連情報がセットされる
		/// </summary>
		public TitleList.GloryListDto.HaveGlory.OwnedGloryInfo OwnedGloryInfo { get; set; }

		/// <summary>
		/// この称号が主称号として設定中かフラグで返す(trueなら設定されている)
		/// </summary>
		public bool IsSetToMain { get; set; }
		
		/// <summary>
		/// この称号が副称号として設定中かフラグで返す(trueなら設定されている)
		/// </summary>
		public bool IsSetToSub { get; set; }

		/// <summary>
		/// Built once from the give fields; later changes to those fields are not reflected.
		/// </summary>
		GiveBonus _giveBonus;
		/// <summary>
		/// GiveBonusクラスのパラメータにセットして返す
		/// </summary>
		public GiveBonus GiveBonus
		{
			get
			{
				if (_giveBonus == null)
				{
					// Copies only type, id and count into a new bonus object.
					_giveBonus = new GiveBonus()
					{
						give_type = give_type,
						give_id = give_id,
						give_count = give_count,
					};
				}

				return _giveBonus;
			}
		}
	}
}
