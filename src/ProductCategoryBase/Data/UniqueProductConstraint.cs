/*
 * Checks that a posted category's field value is unique among rows sharing its PC_PARENT_ID.
 * CheckError reads the first posted row, counts matching database rows, and passes only when the
 * matching row is the posted row itself, so an edit keeping its value is allowed. GetJavaScript
 * returns no script, and failures carry the display name followed by 不唯一！.
 */
using System;
using System.Data;
using Elderel.Library2.Data;
using Elderel.Library2.Utility;
using Elderel.Library2.Processor.Verification;

namespace Elderel.ProductCategoryBase.Data
{
	/// <summary>
	/// UniqueProductConstraint 属性检查类。
	/// </summary>
	public class UniqueProductConstraint : BaseConstraint
	{

		public UniqueProductConstraint(string tableName,string fieldName,string displayName):base(tableName,fieldName,displayName)
		{

		}		
		public override string GetJavaScript()
		{
			return string.Empty;
		}
		public override bool CheckError(string value, int position)
		{
			ProductCategoryBaseDataSet dataSet = this.DataSet as ProductCategoryBaseDataSet;
			// The check passes without querying when the attached data set is not a
			// ProductCategoryBaseDataSet.
			if (dataSet == null)
				return true;
			DataTable table = dataSet.PostDataSet.Tables[DataSet.TableName];
			// The value and position arguments are ignored; only the first posted row is checked.
			DataRow targetRow = table.Rows[0];//修改记录

			string pc_parent_id = targetRow["PC_PARENT_ID"].ToString().Replace("'", "''");
			string strValue = targetRow[FieldName].ToString().Replace("'", "''");

			string sql = string.Format("SELECT COUNT(*) FROM {0} WHERE PC_PARENT_ID ='{1}' AND {2} = '{3}'",
				TableName,pc_parent_id,FieldName,strValue);
			int iCount = Convert.ToInt32(DataSetUtil.ExecuteScalar(sql,this.DataSet.DbConnection).ToString());
			if (iCount > 0)
			{
				//需要检查的记录

				sql = string.Format("SELECT PC_ID FROM {0} WHERE PC_PARENT_ID ='{1}' AND {2} = '{3}'",
					TableName,pc_parent_id,FieldName,strValue);
				string pc_id = DataSetUtil.ExecuteScalar(sql,this.DataSet.DbConnection).ToString();
				// For example, if parent P1 already holds the value in row PC_ID 7, saving row 7
				// passes but a row with PC_ID 9 fails.
				if (pc_id != targetRow["PC_ID"].ToString())
					return false;
			}
			return true;
		}
		public override BaseErrorObject NewErrorObject(int position)
		{
			return new UniqueProductErrorObject(TableName,FieldName,DisplayName,position);
		}
		private class UniqueProductErrorObject :BaseErrorObject 
		{
			public UniqueProductErrorObject(string tableName, string fieldName, string displayName, int errorRowPosition )
				: base(tableName, fieldName, displayName + "不唯一！", errorRowPosition)
			{
			}
		}
	}
}
