using System.Collections.Generic;
using Quaritro.Model;

namespace Quaritro
{
	/// <summary>
	/// データベースから取得した情報だけで必要な情報を作る場合の処理をするクラスで継承して使う
	/// </summary>
	public abstract class AbstractSQLiteDao 
	{
		/// <summary>
		/// 発行するパラメーターリスト
		/// </summary>
		protected IList<object> Parameter = new List<object>();

		/// <summary>
		/// データベース
		/// </summary>
		protected abstract SqliteDatabase Database { get; }

		/// <summary>
		/// SQLクエリ
		/// </summary>
		protected abstract string Query { get; }

		/// <summary>
		/// SQLiteQueryExecutor
		/// </summary>
		private SQLiteQueryExecutor _queryExecutor;

		/// <summary>
		/// 読み込み処理
		/// 戻り値のクラスで必要なデータが収録できるようにする必要がある
		/// </summary>
		public IList<T> Read<T>() where T : class ,new()
		{
			// The executor is created on first read and reused, so Database is read only once for
			// reads.
			if (_queryExecutor == null)
			{
				_queryExecutor = new SQLiteQueryExecutor(Database);
			}

			// An empty parameter list is passed as null. Parameters collect across calls and are
			// never cleared.
			return _queryExecutor.ExecuteQuery<T>(Query, Parameter.Count == 0 ? null : Parameter);
		}


		/// <summary>
		/// 書き込み処理
		/// </summary>
		public void Write()
		{
			Database.ExecuteNonQuery(Query, Parameter.Count == 0 ? null : Parameter);
		}

		/// <summary>
		/// 使用するパラメーター
		/// </summary>
		public void AddParameter(object parameter)
		{
			Parameter.Add(parameter);
		}

	}
}
