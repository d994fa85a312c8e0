/*
 * Helpers over a DbConnection that run parameterized commands built by ConnectionFactory, copy
 * query results into DataTable rows with type conversion, and write tables out as flat XML text.
 * Load fills each row through SetValue, which uses ToText for string columns, and DataTablesToXml
 * also uses ToText, so dates and numbers read the same in both places. MidSearchItem caches one
 * lookup table per key behind a lock, and StringUtil treats whitespace-only text as empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Security;
using System.Text;
using Elderel.Library2.Core;

namespace Elderel.Library2.Utility
{
	public static class DataSetUtil
	{
		public static object ExecuteScalar(string sql, DbConnection connection)
		{
			return ExecuteScalar(connection, sql);
		}

		internal static object ExecuteScalar(DbConnection connection, string sql, params object[] values)
		{
			// A query that returns no row gives null from ExecuteScalar; it is turned into
			// DBNull.Value, so callers such as MidSearchItem.GetTable need to test for DBNull
			// only.
			using (DbCommand command = ConnectionFactory.CreateCommand(connection, sql, values))
				return command.ExecuteScalar() ?? DBNull.Value;
		}

		internal static int ExecuteNonQuery(DbConnection connection, string sql, params object[] values)
		{
			using (DbCommand command = ConnectionFactory.CreateCommand(connection, sql, values))
				return command.ExecuteNonQuery();
		}

		/// <summary>Reads a query into a new table of that name; every row is left unchanged.</summary>
		internal static DataTable Load(DbConnection connection, string tableName, string sql, params object[] values)
		{
			DataTable table = new DataTable(tableName);
			using (DbCommand command = ConnectionFactory.CreateCommand(connection, sql, values))
			using (DbDataReader reader = command.ExecuteReader())
			{
				for (int i = 0; i < reader.FieldCount; i++)
				{
					Type type = reader.GetFieldType(i);
					// A column whose type the provider cannot name (null or object) becomes a
					// string column, so SetValue turns its values into text with ToText.
					if (type == null || type == typeof(object)) type = typeof(string);
					// A repeated column name keeps only its first column, and the loop below
					// writes each same-named field into it, so the last value read wins.
					if (!table.Columns.Contains(reader.GetName(i))) table.Columns.Add(reader.GetName(i), type);
				}
				while (reader.Read())
				{
					DataRow row = table.NewRow();
					for (int i = 0; i < reader.FieldCount; i++)
						SetValue(row, reader.GetName(i), reader.IsDBNull(i) ? DBNull.Value : reader.GetValue(i));
					table.Rows.Add(row);
				}
			}
			// AcceptChanges marks the added rows Unchanged, so they read as loaded rows rather
			// than new ones.
			table.AcceptChanges();
			return table;
		}

		/// <summary>Sets a column from a value of any type; an empty string is NULL for a non-text column.</summary>
		internal static void SetValue(DataRow row, string column, object value)
		{
			Type type = row.Table.Columns[column].DataType;
			// For example, "  " becomes NULL in an Int32 column but is kept as it is in a string
			// column.
			if (value is string && type != typeof(string) && ((string)value).Trim() == string.Empty) value = DBNull.Value;
			// Byte-array columns are never converted, and a value already of the column's type
			// passes through unchanged.
			if (value != DBNull.Value && value != null && value.GetType() != type && type != typeof(byte[]))
				value = type == typeof(string) ? ToText(value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			row[column] = value ?? DBNull.Value;
		}

		internal static string ToText(object value)
		{
			if (value is DateTime)
			{
				DateTime date = (DateTime)value;
				// A DateTime with no time of day prints as a date only; any other prints with
				// seconds in 24-hour form.
				return date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			}
			// Binary content never appears as text, so it becomes an empty element in the XML.
			if (value is byte[]) return string.Empty;
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>Each row as &lt;TABLE&gt;&lt;COL&gt;value&lt;/COL&gt;...&lt;/TABLE&gt;, with no root element.</summary>
		public static string DataTablesToXml(DataTableCollection tables)
		{
			StringBuilder xml = new StringBuilder();
			foreach (DataTable table in tables)
				foreach (DataRow row in table.Rows)
				{
					// Deleted rows are skipped because their current values can no longer be read.
					if (row.RowState == DataRowState.Deleted) continue;
					xml.Append('<').Append(table.TableName).Append('>');
					foreach (DataColumn column in table.Columns)
						xml.AppendFormat("<{0}>{1}</{0}>", column.ColumnName, SecurityElement.Escape(ToText(row[column])));
					xml.Append("</").Append(table.TableName).Append('>');
				}
			return xml.ToString();
		}
	}

	public static class StringUtil
	{
		public static bool IsEmpty(string value)
		{
			return value == null || value.Trim().Length == 0;
		}
	}

	/// <summary>
	/// The lookups: each key's SQL (CODE_VALUE, CODE_NAME) is kept in SYS_MIDSEARCH, and its loaded
	/// rows are cached until CancelCache drops them.
	/// </summary>
	public static class MidSearchItem
	{
		/// <summary>
		/// The cache is shared by all requests, and GetTable hands out the same DataTable instance
		/// for a key until CancelCache removes it.
		/// </summary>
		private static readonly Dictionary<string, DataTable> cache = new Dictionary<string, DataTable>();

		public static void CancelCache(string key)
		{
			lock (cache) cache.Remove(key);
		}

		internal static DataTable GetTable(string key, DbConnection connection)
		{
			DataTable table;
			// The lock is released while the lookup SQL runs, so two requests missing the same key
			// may both load it, and the later table replaces the earlier one.
			lock (cache)
				if (cache.TryGetValue(key, out table)) return table;
			object sql = DataSetUtil.ExecuteScalar(connection, "SELECT MS_SQL FROM SYS_MIDSEARCH WHERE MS_KEY = @p0", key);
			// A key with no SYS_MIDSEARCH row caches an empty table with no columns; otherwise the
			// stored SQL runs without parameters into a table named MID_ followed by the key.
			table = sql == DBNull.Value ? new DataTable() : DataSetUtil.Load(connection, "MID_" + key, sql.ToString());
			lock (cache) cache[key] = table;
			return table;
		}
	}
}
