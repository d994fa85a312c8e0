using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Elderel.Library2.Utility;

namespace Elderel.Library2.Data
{
	/// <summary>One table of a data set: how it is read (fields, key, table) and how it is saved.</summary>
	public class SQLTableInfo
	{
		private readonly HashSet<string> sysObtained = new HashSet<string>();

		public SQLTableInfo() : this("*", string.Empty, string.Empty, null) { }

		public SQLTableInfo(string fields, string keyFields, string tableName) : this(fields, keyFields, tableName, null) { }

		public SQLTableInfo(string fields, string keyFields, string tableName, UpdateDataSet resolveDataSet)
		{
			Fields = fields; KeyFields = keyFields; TableName = tableName; ResolveDataSet = resolveDataSet;
		}

		public string Fields { get; set; }
		public string KeyFields { get; set; }
		public string TableName { get; set; }
		/// <summary>The data set whose OnUpdating sees this table's posted rows; null means the committing one.</summary>
		public UpdateDataSet ResolveDataSet { get; set; }
		public event FieldInfoEventHandler SetFieldInfo;
		internal AdapterCommand Commands { get; private set; }

		internal string[] Keys
		{
			get { return KeyFields.Split(',').Select(k => k.Trim()).Where(k => k.Length > 0).ToArray(); }
		}

		public void FillData(DataSet ds, DbConnection connection, string where)
		{
			FillData(ds, connection, where, new object[0]);
		}

		/// <summary>Adds the rows to the table of that name in ds, as a data adapter's Fill does.</summary>
		internal void FillData(DataSet ds, DbConnection connection, string where, params object[] values)
		{
			DataTable loaded = DataSetUtil.Load(connection, TableName, "SELECT " + Fields + " FROM " + TableName + " " + where, values);
			DataTable table = ds.Tables[TableName];
			if (table == null)
			{
				ds.Tables.Add(loaded);
				return;
			}
			foreach (DataColumn column in loaded.Columns)
				if (!table.Columns.Contains(column.ColumnName)) table.Columns.Add(column.ColumnName, column.DataType);
			table.Merge(loaded, true, MissingSchemaAction.Ignore);
		}

		internal static void Put(DataSet ds, DataTable table)
		{
			if (ds.Tables.Contains(table.TableName)) ds.Tables.Remove(table.TableName);
			ds.Tables.Add(table);
		}

		/// <summary>Fills the row of that key into ds and returns it, or null when there is none.</summary>
		public DataRow SetKeyValueAndFill(DbConnection connection, object key, DataSet ds)
		{
			string[] keys = Keys;
			object[] values = keys.Length > 1 ? key.ToString().Split(',') : new object[] { System.Convert.ToString(key) };
			FillData(ds, connection, "WHERE " + string.Join(" AND ", keys.Select((k, i) => k + " = @p" + i)), values);
			return ds.Tables[TableName].Rows.Cast<DataRow>().LastOrDefault(r => r.RowState != DataRowState.Deleted && keys.Select((k, i) => r[k].ToString() == values[i].ToString()).All(b => b));
		}

		/// <summary>Adds one blank, unchanged row to the table in ds.</summary>
		public void InsertData(DataSet ds, DbConnection connection)
		{
			if (!ds.Tables.Contains(TableName)) FillData(ds, connection, "WHERE 1 = 0");
			DataRow row = ds.Tables[TableName].NewRow();
			ds.Tables[TableName].Rows.Add(row);
			row.AcceptChanges();
		}

		/// <summary>Makes sql this info's query and loads it into ds as tableName.</summary>
		public void ChangeSql(string sql, string tableName, DbConnection connection, DataSet ds)
		{
			TableName = tableName;
			Put(ds, DataSetUtil.Load(connection, tableName, sql));
		}

		/// <summary>Prepares the kinds of statement this info may write; SetFieldInfo is raised once per column.</summary>
		public void SetCommands(AdapterCommand kind, DbConnection connection)
		{
			Commands |= kind;
			sysObtained.Clear();
			IEnumerable<string> columns = Fields.Trim() == "*"
				? DataSetUtil.Load(connection, TableName, "SELECT * FROM " + TableName + " WHERE 1 = 0").Columns.Cast<DataColumn>().Select(c => c.ColumnName)
				: Fields.Split(',').Select(f => f.Trim());
			foreach (string column in columns)
			{
				SQLFieldInfo info = new SQLFieldInfo(column);
				if (SetFieldInfo != null) SetFieldInfo(this, new FieldInfoEventArgs(info));
				if (info.Flags == ProviderFlag.SysObtain) sysObtained.Add(column);
			}
		}

		internal bool IsSysObtained(string column)
		{
			return sysObtained.Contains(column);
		}

		/// <summary>Writes one row as the given kind, if that kind was prepared; values go as parameters.</summary>
		internal void Write(DbConnection connection, DataRow row, UpdateKind kind)
		{
			AdapterCommand needed = kind == UpdateKind.Insert ? AdapterCommand.Insert : kind == UpdateKind.Update ? AdapterCommand.Update : AdapterCommand.Delete;
			if ((Commands & needed) == 0) return;
			string[] keys = Keys;
			DataRowVersion version = row.HasVersion(DataRowVersion.Original) ? DataRowVersion.Original : DataRowVersion.Current;
			List<object> values = new List<object>();
			Func<object, string> param = value => { values.Add(value); return "@p" + (values.Count - 1); };
			Func<string> where = () => string.Join(" AND ", keys.Select(k => row[k, version] == DBNull.Value ? k + " IS NULL" : k + " = " + param(row[k, version])));
			List<string> columns = row.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(c => !IsSysObtained(c)).ToList();
			string sql;
			if (kind == UpdateKind.Delete)
				sql = "DELETE FROM " + TableName + " WHERE " + where();
			else if (kind == UpdateKind.Update)
			{
				string set = string.Join(", ", columns.Where(c => !keys.Contains(c)).Select(c => c + " = " + param(row[c])));
				if (set.Length == 0) return;
				sql = "UPDATE " + TableName + " SET " + set + " WHERE " + where();
			}
			else
				sql = "INSERT INTO " + TableName + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", columns.Select(c => param(row[c]))) + ")";
			DataSetUtil.ExecuteNonQuery(connection, sql, values.ToArray());
		}
	}

	/// <summary>The infos a data set saves; TableInfo is in it from the start.</summary>
	public class SQLTableInfoCollection : List<SQLTableInfo>
	{
		public new void Add(SQLTableInfo info)
		{
			if (!Contains(info)) base.Add(info);
		}
	}
}
