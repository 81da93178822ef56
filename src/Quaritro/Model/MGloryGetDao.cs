namespace Quaritro.Model
{
	/// <summary>
	/// m_gloryデータ取得用Dao
	/// </summary>
	public class MGloryGetDao : MasterDBSqliteDao
	{
		/// <summary>
		/// SQL文を取得する
		/// </summary>
		protected override string Query
		{
			get
			{
				// Takes no parameters and loads every row that is not deleted.
				return "SELECT * FROM `m_glory` WHERE `del_flag` != 1;";
			}
		}
	}
}
