/*
 * Returns all m_title_voice rows whose del_flag isn't 1, with no parameters.
 */
namespace Quaritro.Model
{
	public class MTitleVoiceGetDao : MasterDBSqliteDao
	{
		protected override string Query {
			get { return "SELECT * FROM `m_title_voice` WHERE `del_flag` != 1;"; }
		}

	}
}
