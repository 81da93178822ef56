/*
 * Defines the login bonus record with nested types for the received item, support points and bonus
 * item list. All members are settable properties with parameterless constructors.
 * DailyLoginBonusController reads support_info.get_point and the first id of
 * get_item.m_login_bonus_item_id_list.
 */
using System;
using System.Collections.Generic;
using MessagePack;
using Quaritro.Model;

namespace Quaritro.Home
{
    public class LoginBonus
    {
        public LoginBonus()
        {
        }
        public int m_login_bonus_id { get; set; }
		public LoginBonusType category_type { get; set; }
		public string image_file_name { get; set; }
		public DateTime end_date { get; set; }
		public int login_count { get; set; }
		public GetItem get_item { get; set; }
		public supportInfo support_info { get; set; }
		public List<LoginGiveBonus> item_list { get; set; }

		public class GetItem
		{
			public GetItem()
			{

			}
			/// <summary>
			/// Only the first element selects the image shown on the daily bonus screen.
			/// </summary>
			public int[] m_login_bonus_item_id_list { get; set; }
			public int m_chara_id { get; set; }
			public int m_card_id { get; set; }
			public bool display_limit_break_flag { get; set; }
			public string voice_file_name { get; set; }
			public string chara_name { get; set; }
			public string comment { get; set; }
		}

		public class supportInfo
		{
			public supportInfo()
			{

			}
			/// <summary>
			/// A value above 0 turns on the support effect and text on the daily screen.
			/// </summary>
			public int get_point { get; set; }
			public int support_count { get; set; }
		}

		public class LoginGiveBonus : GiveBonus
		{
			public LoginGiveBonus()
			{
			}
			public int m_login_bonus_item_id { get; set; }
			public int clear_login_count { get; set; }
		}
	}
}
