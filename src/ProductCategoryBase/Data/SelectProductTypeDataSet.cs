/*
 * Loads the child categories of one product category as code/name pairs for a selection list.
 */
namespace Elderel.ProductCategoryBase.Data 
{
	using Elderel.Library2.Data;

	/// <summary>
	/// 选择产品类型
	/// </summary>
	[DataSetAttribute(SelectProductTypeDataSet.CLASS_ALIAS_NAME,Description="选择产品型号",Author="DevA", CreateDate = "2004-3-4")]
	public class SelectProductTypeDataSet : SelectItemsBaseDataSet
	{
		public const string CLASS_ALIAS_NAME = "SelectProductType";

		public SelectProductTypeDataSet():base()
		{
		}

		public override void SetData(string condition)
		{
			// "-1" and non-numeric conditions leave the data empty. For example, "12" loads rows
			// with PC_PARENT_ID = 12 into table TYPE; because parentID is a parsed long, only
			// digits reach the SQL text.
			if (condition == "-1") return;
			long parentID;
			if (!long.TryParse(condition, out parentID)) return;
			SQLTableInfo tableInfo =new SQLTableInfo();
			string sql = string.Format("SELECT PC_ID AS CODE_VALUE ,PC_NAME AS CODE_NAME  FROM SYS_PRODUCT_CATEGORY WHERE PC_PARENT_ID = {0}",parentID);
			tableInfo.ChangeSql(sql,"TYPE",this.DbConnection,this);
		}

	}
}
