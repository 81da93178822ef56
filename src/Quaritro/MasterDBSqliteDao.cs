/*
 * Base for DAOs that read the master SQLite database. Its path is built from the "master_token"
 * PlayerPrefs value, and a new database object is created on each access.
 */
using Quaritro.Model;
using UnityEngine;

namespace Quaritro
{
    public abstract class MasterDBSqliteDao : AbstractSQLiteDao
    {
        protected MasterDBSqliteDao()
        {
        }

        protected override SqliteDatabase Database
        {
            get
            {
                // The token is read on every access, so a changed token takes effect without
                // creating a new DAO.
                var dbPath = "data/sqlite/" + PlayerPrefs.GetString("master_token", string.Empty);
                return new SqliteDatabase(dbPath);
            }
        }
    }
}
