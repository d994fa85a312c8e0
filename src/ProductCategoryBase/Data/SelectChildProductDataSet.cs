/*
 * Configures the child-picker base for product categories: the table, the columns to load, and
 * PC_PARENT_ID as the column linking a child to its parent.
 */
using Elderel.Organization.Inf;
using Elderel.Library2.Data;

namespace Elderel.ProductCategoryBase.Data
{
    [DataSet("SelectChildProduct", Description = "选择下级产品",
        Author = "Developer1", CreateDate = "2004-01-30")]
    public class SelectChildProductDataSet : SelectChildCateBaseDataSet
    {
        public const string CLASS_ALIAS_NAME = "SelectChildProduct";

        public SelectChildProductDataSet()
        {
            TableName = "SYS_PRODUCT_CATEGORY";
			FieldNames = "PC_ID,PC_NAME,PC_CODE,PC_LAYER,PC_PARENT_ID,PC_IS_LEAF";
            ParentIDField = "PC_PARENT_ID";
        }
    }
}
