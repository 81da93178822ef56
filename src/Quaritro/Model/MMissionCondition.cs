using System;

namespace Quaritro.Model
{
	/// <summary>
	/// m_mission_conditionデータ取得用クラス
	/// </summary>
	public class MMissionCondition
	{
		/// <summary>
		/// 条件種別
		/// </summary>
		public enum ConditionType
		{
			/// <summary>
			/// The numbers are stored in master data, so reordering or renumbering breaks how rows
			/// are mapped.
			/// </summary>
			rankup = 0, //ランクアップ
			chara_get = 1, //キャラクタ入手
			area_complete = 2, //エリア100%達成
			battle = 3, //冒険
			chara_grow_max = 4, //キャラクタ育成最大値
			gacha_series = 5, //ガシャ(旧:シリーズガチャ)
			card_level = 6, //カードレベル
			card_tree = 7, //カード強化ツリー
			story_route_release = 8, //物語解放
			story_series_release = 9, //話数解放
			story_number_release = 10, //話数番号解放
			sub_story_route_release = 11, //サブストーリ解放
			stage_clear = 12, //ミッションステージクリア
			hakoniwa = 13, //箱庭
			transfer = 14, //移籍
			mission_group_clear = 15, //講座クリア
			item = 16, //アイテム
			quest = 17, //ｸｴｽﾄ
		}

		/// <summary>
		/// 条件レアリティ
		/// </summary>
		public enum ConditionRarity
		{
			/// <summary>
			/// none (0) means no rarity condition; the other values run from lowest to highest
			/// rarity.
			/// </summary>
			none = 0,
			N = 1,
			R = 2,
			SR = 3,
			SSR = 4
		}

		/// <summary>
		/// 属性名:m_mission_condition_id
		/// 説明:m_mission_condition id
		/// </summary>
		public int m_mission_condition_id{ get; set; }
		/// <summary>
		/// 属性名:condition_type
		/// 説明:条件種別
		/// </summary>
		public ConditionType condition_type{ get; set; }
		/// <summary>
		/// 属性名:condition_id
		/// 説明:条件id
		/// </summary>
		public int condition_id{ get; set; }
		/// <summary>
		/// 属性名:condition_rare
		/// 説明:条件レアリティ
		/// </summary>
		public ConditionRarity condition_rare{ get; set; }
		/// <summary>
		/// 属性名:condition_num
		/// 説明:条件数
		/// </summary>
		public int condition_num{ get; set; }
		/// <summary>
		/// 属性名:max_count
		/// 説明:1日の上限
		/// </summary>
		public int max_count{ get; set; }
		/// <summary>
		/// 属性名:description
		/// 説明:説明
		/// </summary>
		public string description{ get; set; }
		/// <summary>
		/// 属性名:start_date
		/// 説明:開始日
		/// </summary>
		public DateTime? start_date{ get; set; }
		/// <summary>
		/// 属性名:end_date
		/// 説明:終了日
		/// </summary>
		public DateTime? end_date{ get; set; }
		/// <summary>
		/// 属性名:del_flag
		/// 説明:削除フラグ
		/// </summary>
		public int del_flag{ get; set; }
		/// <summary>
		/// 属性名:reg_date
		/// 説明:登録日
		/// </summary>
		public DateTime? reg_date{ get; set; }
		/// <summary>
		/// 属性名:update_date
		/// 説明:更新日
		/// </summary>
		public DateTime? update_date{ get; set; }
	}
}
