using System.Collections.Generic;
using System.Linq;
using Quaritro;

namespace Quaritro.Model
{
	// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

	/// <summary>
	/// m_missionデータ取得用クラス
	/// </summary>
	public class MMission
	{
		/// <summary>
		/// 属性名:m_mission_id
		/// 説明:M_MISSION ID
		/// </summary>
		public int m_mission_id{ get; set; }
		/// <summary>
		/// 属性名:m_mission_group_id
		/// 説明:M_MISSION_GROUP ID
		/// </summary>
		public int m_mission_group_id{ get; set; }
		/// <summary>
		/// 属性名:name
		/// 説明:ミッション名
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
		/// 属性名:url_scheme
		/// 説明:url
		/// </summary>
		public string url_scheme{ get; set; }
		/// <summary>
		/// 属性名:link_name
		/// 説明:遷移ボタン名
		/// </summary>
		public string link_name{ get; set; }

		/// <summary>
		/// Builds a new object on every read, unlike MGlory, which caches its bonus.
		/// </summary>
		public GiveBonus GiveBonus
		{
			get
			{
				return new GiveBonus()
				{
					give_type = give_type,
					give_id = give_id,
					give_count = give_count
				};
			}
		}

		/// <summary>
		/// Loaded once per mission and then reused.
		/// </summary>
		private List<MMissionDetail> _mMissionDetails;
		
		public List<MMissionDetail> MMissionDetails
		{
			get
			{
				if (_mMissionDetails == null)
				{
					// Only this mission's id is bound.
					var dao = new MMissionDetailGetDao();
					dao.AddParameter(m_mission_id);
					_mMissionDetails = dao.Read<MMissionDetail>().ToList();
				}

				return _mMissionDetails;
			}
		}
	}
}
