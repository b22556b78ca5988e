/*
 * Adds SQLite connection extensions that run SELECT last_insert_rowid() on that connection and
 * return the rowid of its most recent insert, as int or long.
 */
using System;

using DynamicSql = App.Resources.StringTable;

using Microsoft.Data.Sqlite;

namespace DataAccess
{
	public static class SqliteRowIdExtensions
	{
		const string LastRowIdFunction = "last_insert_rowid()";

		public static int GetLastRowIdInt32(this SqliteConnection db)
		{
			using (SqliteCommand cmd = db.CreateCommand())
			{
				cmd.CommandText = LastRowIdQuery;
				// Convert.ToInt32 throws OverflowException for rowids above int.MaxValue;
				// GetLastRowIdInt64 avoids that.
				return Convert.ToInt32(cmd.ExecuteScalar());
			}
		}

		const string LastRowIdQuery = "SELECT last_insert_rowid()";

		public static long GetLastRowIdInt64(this SqliteConnection db)
		{
			using (SqliteCommand cmd = db.CreateCommand())
			{
				cmd.CommandText = LastRowIdQuery;
				return Convert.ToInt64(cmd.ExecuteScalar());
			}
		}
	}
}
