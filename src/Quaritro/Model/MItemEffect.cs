using System;
using System.Collections.Generic;

namespace Quaritro.Model
{
	// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

	/// <summary>
	/// m_item_effectデータ取得用クラス
	/// </summary>
	public class MItemEffect
	{
		/// <summary>
		/// 属性名:m_item_effect_id
		/// 説明:M_ITEM_EFFECT ID
		/// </summary>
		public int m_item_effect_id{ get; set; }
		/// <summary>
		/// 属性名:m_item_id
		/// 説明:M_ITEM ID
		/// </summary>
		public int m_item_id{ get; set; }
		/// <summary>
		/// 属性名:effect_type
		/// 説明:効果タイプ
		/// </summary>
		public ItemEffectType effect_type{ get; set; }
		/// <summary>
		/// 属性名:rate
		/// 説明:仮rate
		/// </summary>
		public int rate{ get; set; }
		/// <summary>
		/// 属性名:目対象になる敵種別、カンマ区切り
		/// 説明:N_BATTLE_TYPEの順で記述
		/// </summary>
		public string target_enemy_type_list{ get; set; }

		/// <summary>
		/// Parsed once, on first access.
		/// </summary>
		private List<BattleType> _battle_type_list;

		public List<BattleType> battle_type_list
		{
			get
			{
				if (_battle_type_list == null)
				{
					_battle_type_list = GetBattleTypeEnums();
				}
			
				return _battle_type_list;
			}
		}

		private List<BattleType> GetBattleTypeEnums()
		{
			// Throws if target_enemy_type_list is null; an empty string gives an empty list.
			string[] enum_types = target_enemy_type_list.Split(',');
			List<BattleType> enum_list = new List<BattleType>();
			foreach (var enum_type in enum_types)
			{
				// IsDefined is case-sensitive and does not trim, so " x" or a wrong case is
				// skipped even though Parse ignores case.
				if (Enum.IsDefined(typeof(BattleType), enum_type))
				{
					BattleType battle_type = (BattleType)Enum.Parse(typeof(BattleType), enum_type, true);
					enum_list.Add(battle_type);
				}				
			}
			return enum_list;
		}
		
	}
}
