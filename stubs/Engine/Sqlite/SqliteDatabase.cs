// Stand-in for the Unity SQLite wrapper (SqliteDatabase, DataTable, DataRow), handing on to Microsoft.Data.Sqlite.
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

public class DataRow : Dictionary<string, object> { }

public class DataTable
{
    public List<string> Columns { get; } = new List<string>();
    public List<DataRow> Rows { get; } = new List<DataRow>();
}

// A database file under Application.persistentDataPath; "?" placeholders take the bound values in order.
public class SqliteDatabase
{
    readonly string _path;

    public SqliteDatabase(string dbName) { _path = Path.Combine(Application.persistentDataPath, dbName); }

    SqliteConnection Open()
    {
        var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = _path, Mode = SqliteOpenMode.ReadWriteCreate }.ToString());
        connection.Open();
        return connection;
    }

    static SqliteCommand Command(SqliteConnection connection, string query, IList<object> bindParams)
    {
        var command = connection.CreateCommand();
        // Microsoft.Data.Sqlite binds names only: each bare ? outside quotes becomes $pN.
        var sql = new System.Text.StringBuilder();
        char quote = '\0';
        int n = 0;
        foreach (var ch in query)
        {
            if (quote != '\0') { if (ch == quote) quote = '\0'; }
            else if (ch == '\'' || ch == '"') quote = ch;
            else if (ch == '?') { sql.Append("$p").Append(++n); continue; }
            sql.Append(ch);
        }
        command.CommandText = sql.ToString();
        for (int i = 0; bindParams != null && i < bindParams.Count; i++)
            command.Parameters.AddWithValue("$p" + (i + 1), bindParams[i] ?? System.DBNull.Value);
        return command;
    }

    public void ExecuteNonQuery(string query, IList<object> bindParams = null)
    {
        using (var connection = Open())
        using (var command = Command(connection, query, bindParams)) command.ExecuteNonQuery();
    }

    public DataTable ExecuteQuery(string query, IList<object> bindParams = null)
    {
        var table = new DataTable();
        using (var connection = Open())
        using (var command = Command(connection, query, bindParams))
        using (var reader = command.ExecuteReader())
        {
            for (int i = 0; i < reader.FieldCount; i++) table.Columns.Add(reader.GetName(i));
            while (reader.Read())
            {
                var row = new DataRow();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    object value = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    // Integers come back as int and reals as double, as the wrapper hands them out.
                    if (value is long l) value = (int)l;
                    row[table.Columns[i]] = value;
                }
                table.Rows.Add(row);
            }
        }
        return table;
    }
}
