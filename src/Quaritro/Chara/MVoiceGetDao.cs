/*
 * Builds the query for non-deleted voice rows whose id matches any bound parameter, with one
 * placeholder per parameter.
 */
using System.Text;

namespace Quaritro.Chara
{
	public class MVoiceGetDao: MasterDBSqliteDao
	{
		public MVoiceGetDao()
		{
		}

		protected override string Query {
			get {
				var sb = new StringBuilder("SELECT * FROM `m_voice` WHERE `m_voice_id` IN ( ?");

				for (var i = 1; i < Parameter.Count; i++) {
					sb.Append(", ?");
				}

				sb.Append(" ) AND `del_flag` != 1;");

				return sb.ToString();
			}
		}
	}
}
