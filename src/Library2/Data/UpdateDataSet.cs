/*
 * Holds a set of table infos and writes posted rows through them. CommitData opens a transaction,
 * publishes it to ConnectionFactory, and runs Save on each queued info. Save matches each posted
 * row to a held unchanged row by key, copies the values in, raises OnUpdating and writes the row.
 * It then deletes or writes the rows that the chosen mode and the earlier held changes call for.
 * Subclasses hook in through CommittingData, SetUpdateMode and OnUpdating.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Elderel.Library2.Core;
using Elderel.Library2.Utility;

namespace Elderel.Library2.Data
{
	/// <summary>
	/// A data set that saves: the posted rows of each queued info are matched by key with the rows
	/// it holds, and written in one transaction.
	/// </summary>
	public class UpdateDataSet : System.Data.DataSet
	{
		private DbConnection connection;
		private readonly SQLTableInfoCollection tableInfoCollection = new SQLTableInfoCollection();
		private readonly SQLTableInfoCollection otherInfos = new SQLTableInfoCollection();
		private SQLTableInfo tableInfo;

		public UpdateDataSet()
		{
			// The main info starts with all fields and no table or key set; subclasses fill these
			// in.
			tableInfo = new SQLTableInfo("*", string.Empty, string.Empty);
			tableInfoCollection.Add(tableInfo);
		}

		public SQLTableInfo TableInfo { get { return tableInfo; } }
		public SQLTableInfoCollection TableInfoCollection { get { return tableInfoCollection; } }
		public SQLTableInfoCollection OtherInfos { get { return otherInfos; } }
		public System.Data.DataSet PostDataSet { get; set; }

		/// <summary>Opened on first use; the page closes it.</summary>
		public DbConnection DbConnection
		{
			get
			{
				// The connection is created and opened once, then reused by every fill and write
				// of this data set until CloseConnection runs.
				if (connection == null)
				{
					connection = ConnectionFactory.CreateConnection();
					connection.Open();
				}
				return connection;
			}
		}

		internal void CloseConnection()
		{
			if (connection != null) connection.Close();
			connection = null;
		}

		protected virtual void OnUpdating(UpdatingEventArgs e) { }

		internal void RaiseUpdating(UpdatingEventArgs e) { OnUpdating(e); }

		protected virtual void SetUpdateMode(SQLTableInfo info, ref UpdateMode mode) { }

		protected virtual void CommittingData() { }

		/// <summary>Writes every queued info in one transaction.</summary>
		public virtual void CommitData()
		{
			CommittingData();
			DbTransaction transaction = DbConnection.BeginTransaction();
			ConnectionFactory.CurrentTransaction = transaction;
			ConnectionFactory.TransactionConnection = DbConnection;
			try
			{
				// Distinct keeps an info that sits in both collections from being saved twice.
				// ToList takes the list before any save runs.
				foreach (SQLTableInfo info in TableInfoCollection.Concat(OtherInfos).Distinct().ToList())
					Save(info);
				transaction.Commit();
			}
			catch
			{
				transaction.Rollback();
				throw;
			}
			finally
			{
				// The per-thread fields are cleared even when the commit fails, so later commands
				// on this thread run outside the transaction.
				ConnectionFactory.CurrentTransaction = null;
				ConnectionFactory.TransactionConnection = null;
			}
		}

		private void Save(SQLTableInfo info)
		{
			UpdateMode mode = UpdateMode.Default;
			SetUpdateMode(info, ref mode);
			DataTable posted = PostDataSet == null ? null : PostDataSet.Tables[info.TableName];
			DataTable held = Tables[info.TableName];
			if (held == null)
			{
				if (posted == null) return;
				info.FillData(this, DbConnection, "WHERE 1 = 0");
				held = Tables[info.TableName];
			}
			// Rows that were already changed, such as ones a subclass edited or deleted, are set
			// apart here and written at the end. Unchanged rows are the stored ones that posted
			// rows can match.
			List<DataRow> own = held.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Unchanged).ToList();
			List<DataRow> stored = held.Rows.Cast<DataRow>().Where(r => r.RowState == DataRowState.Unchanged).ToList();
			HashSet<DataRow> matched = new HashSet<DataRow>();
			// Delete mode removes every stored row first, and each posted row is then inserted as
			// new.
			if (mode == UpdateMode.Delete)
				foreach (DataRow row in stored) Remove(info, row);
			if (posted != null)
				foreach (DataRow postedRow in posted.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).ToList())
				{
					DataRow target = mode == UpdateMode.Delete ? null : Find(stored, info.Keys, postedRow);
					UpdateKind kind = target == null ? UpdateKind.Insert : UpdateKind.Update;
					if (target == null)
					{
						target = held.NewRow();
						held.Rows.Add(target);
					}
					matched.Add(target);
					foreach (DataColumn column in posted.Columns)
						if (held.Columns.Contains(column.ColumnName) && !info.IsSysObtained(column.ColumnName))
							DataSetUtil.SetValue(target, column.ColumnName, postedRow[column]);
					(info.ResolveDataSet ?? this).RaiseUpdating(new UpdatingEventArgs(kind, target, info.TableName));
					// The handler runs before the write, so any values it sets on the row get
					// written. Write skips kinds that SetCommands did not prepare.
					info.Write(DbConnection, target, kind);
				}
			// Merge and SelectAndDelete delete the stored rows that no posted row matched; Default
			// keeps them.
			if (mode == UpdateMode.Merge || mode == UpdateMode.SelectAndDelete)
				foreach (DataRow row in stored.Where(r => !matched.Contains(r))) Remove(info, row);
			foreach (DataRow row in own)
			{
				if (row.RowState == DataRowState.Deleted)
					(info.ResolveDataSet ?? this).RaiseUpdating(new UpdatingEventArgs(UpdateKind.Delete, row, info.TableName));
				// Added rows are inserted, deleted rows are deleted by their original key values,
				// and the rest are updated.
				info.Write(DbConnection, row, row.RowState == DataRowState.Added ? UpdateKind.Insert : row.RowState == DataRowState.Deleted ? UpdateKind.Delete : UpdateKind.Update);
			}
		}

		/// <summary>Deletes a stored row; a blank row, all of whose keys are empty, was never stored.</summary>
		private void Remove(SQLTableInfo info, DataRow row)
		{
			// With no key fields, All is true, so nothing is removed.
			if (info.Keys.All(k => row[k] == DBNull.Value)) return;
			row.Delete();
			info.Write(DbConnection, row, UpdateKind.Delete);
		}

		private static DataRow Find(IEnumerable<DataRow> rows, string[] keys, DataRow postedRow)
		{
			// A posted row that lacks a key column or has an empty key value matches nothing, so
			// it is inserted.
			if (keys.Length == 0 || keys.Any(k => !postedRow.Table.Columns.Contains(k) || StringUtil.IsEmpty(postedRow[k].ToString())))
				return null;
			// Only the posted side is trimmed: posted " 42 " matches stored "42", but posted "42"
			// does not match stored "42 ".
			return rows.FirstOrDefault(r => keys.All(k => r[k].ToString() == postedRow[k].ToString().Trim()));
		}
	}
}
