using Elderel.Library2.Data;
using Elderel.Library2.Utility;

namespace Elderel.Organization.Inf
{
	/// <summary>The children (FieldNames of TableName whose ParentIDField is the request's ID) as XML.</summary>
	public class SelectChildCateBaseDataSet : XmlDataSet
	{
		public string FieldNames { get; set; }
		public string ParentIDField { get; set; }

		public void FillChildren(string parentId)
		{
			Tables.Add(DataSetUtil.Load(DbConnection, TableName, "SELECT " + FieldNames + " FROM " + TableName + " WHERE " + ParentIDField + " = @p0", parentId ?? string.Empty));
		}
	}
}
