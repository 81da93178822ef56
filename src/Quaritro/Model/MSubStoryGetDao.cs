/*
 * Fixed query with no parameters that returns every m_sub_story row whose del_flag isn't 1.
 */
using System.Text;

namespace Quaritro.Model
{
	public class MSubStoryGetDao : MasterDBSqliteDao
	{
        protected override string Query {
            get {
                StringBuilder sb = new StringBuilder ("SELECT * FROM `m_sub_story` WHERE `del_flag` != 1;");
                return sb.ToString ();
            }
        }

	}
}
