using System.Collections.Generic;
using System.Data;
using System.Linq;
using Elderel.Library2.Utility;

namespace Elderel.Library2.Data
{
	/// <summary>
	/// A table kept as a tree: a node's layer is its parent's layer plus a three-digit number
	/// (roots, parent -1, have three digits), and its leaf flag is 1 while it has no children.
	/// </summary>
	public class TreeDataSet : XmlDataSet
	{
		private readonly string keyField, parentField, layerField, leafField;

		public TreeDataSet(string keyField, string parentField, string layerField, string leafField)
		{
			this.keyField = keyField; this.parentField = parentField; this.layerField = layerField; this.leafField = leafField;
		}

		private static bool IsRoot(string parent)
		{
			return StringUtil.IsEmpty(parent) || parent.Trim() == "-1";
		}

		private string NextLayer(string parent)
		{
			string prefix = IsRoot(parent) ? string.Empty
				: DataSetUtil.ExecuteScalar(DbConnection, "SELECT " + layerField + " FROM " + TableName + " WHERE " + keyField + " = @p0", parent).ToString();
			int max = 0, number;
			DataTable siblings = DataSetUtil.Load(DbConnection, "SIBLINGS", "SELECT " + layerField + " FROM " + TableName + " WHERE " + parentField + " = @p0", IsRoot(parent) ? "-1" : parent);
			foreach (DataRow row in siblings.Rows)
			{
				string layer = row[0].ToString();
				if (layer.Length >= 3 && int.TryParse(layer.Substring(layer.Length - 3), out number) && number > max) max = number;
			}
			return prefix + (max + 1).ToString("000");
		}

		private void FixLeaf(string parent)
		{
			if (IsRoot(parent)) return;
			object children = DataSetUtil.ExecuteScalar(DbConnection, "SELECT COUNT(*) FROM " + TableName + " WHERE " + parentField + " = @p0", parent);
			DataSetUtil.ExecuteNonQuery(DbConnection, "UPDATE " + TableName + " SET " + leafField + " = @p0 WHERE " + keyField + " = @p1", System.Convert.ToInt64(children) == 0 ? 1 : 0, parent);
		}

		/// <summary>Sets a new row's layer and leaf flag, and clears its parent's leaf flag.</summary>
		protected void SetAddedRow(DataRow row)
		{
			string parent = row[parentField].ToString();
			DataSetUtil.SetValue(row, layerField, NextLayer(parent));
			DataSetUtil.SetValue(row, leafField, 1);
			if (!IsRoot(parent))
				DataSetUtil.ExecuteNonQuery(DbConnection, "UPDATE " + TableName + " SET " + leafField + " = 0 WHERE " + keyField + " = @p0", parent);
		}

		/// <summary>Deletes the node now, and sets its parent's leaf flag if it was the last child.</summary>
		public void Delete(string key)
		{
			string parent = DataSetUtil.ExecuteScalar(DbConnection, "SELECT " + parentField + " FROM " + TableName + " WHERE " + keyField + " = @p0", key).ToString();
			DataSetUtil.ExecuteNonQuery(DbConnection, "DELETE FROM " + TableName + " WHERE " + keyField + " = @p0", key);
			FixLeaf(parent);
		}

		/// <summary>Puts the node under destId and rewrites the layers of its subtree and both parents' leaf flags; CommitData writes them.</summary>
		public void MoveTree(string id, string destId)
		{
			DataRow node = TableInfo.SetKeyValueAndFill(DbConnection, id, new System.Data.DataSet());
			if (node == null) return;
			string oldParent = node[parentField].ToString(), oldLayer = node[layerField].ToString();
			string newLayer = NextLayer(destId);
			TableInfo.FillData(this, DbConnection, "WHERE " + layerField + " LIKE @p0 OR " + keyField + " = @p1 OR " + keyField + " = @p2", oldLayer + "%", oldParent, IsRoot(destId) ? "-1" : destId);
			foreach (DataRow row in Tables[TableName].Rows)
			{
				string key = row[keyField].ToString(), layer = row[layerField].ToString();
				if (key == id) DataSetUtil.SetValue(row, parentField, IsRoot(destId) ? "-1" : destId);
				if (layer.StartsWith(oldLayer)) DataSetUtil.SetValue(row, layerField, newLayer + layer.Substring(oldLayer.Length));
				else if (key == destId) DataSetUtil.SetValue(row, leafField, 0);
				else if (key == oldParent)
				{
					object others = DataSetUtil.ExecuteScalar(DbConnection, "SELECT COUNT(*) FROM " + TableName + " WHERE " + parentField + " = @p0 AND " + keyField + " <> @p1", oldParent, id);
					DataSetUtil.SetValue(row, leafField, System.Convert.ToInt64(others) == 0 ? 1 : 0);
				}
			}
			TableInfo.SetCommands(AdapterCommand.Update, DbConnection);
		}

		/// <summary>Nodes deleted through the commit leave their parents' leaf flags right.</summary>
		public override void CommitData()
		{
			DataTable table = Tables[TableName];
			List<string> parents = table == null ? new List<string>() : table.Rows.Cast<DataRow>()
				.Where(r => r.RowState == DataRowState.Deleted).Select(r => r[parentField, DataRowVersion.Original].ToString()).ToList();
			base.CommitData();
			foreach (string parent in parents.Distinct()) FixLeaf(parent);
		}
	}

	/// <summary>Answers a list of items for the request's ID (the condition) as XML.</summary>
	public abstract class SelectItemsBaseDataSet : XmlDataSet
	{
		public abstract void SetData(string condition);
	}

	/// <summary>A data set with no tables, for pages that need none.</summary>
	public class EmptyXmlDataSet : XmlDataSet
	{
	}
}
