/*
 * Backs a category picker. It lists root categories ordered by name, all on one page, and picks a
 * list stylesheet from the Type query value. It also registers a lookup for DEST_ID in
 * PRODUCT_CATEGORY_MOVE, the table ProductCategoryBaseDataSet fills for its move form.
 */
using System;
using Elderel.Library2.Data;
using Elderel.Library2.Utility;
using Elderel.Library2.Xml;
using Elderel.Library2.Web;
using Elderel.Library2.Exceptions;

namespace Elderel.ProductCategoryBase.Data
{
	    [DataSet("ProductCategorySearch", Description = "产品结构弹出页面",
        Author = "Developer1", CreateDate = "2004-02-02")
        ]
    public class ProductCategorySearchDataSet : XmlDataSet
    {
        public const string CLASS_ALIAS_NAME = "ProductCategorySearch";

        public ProductCategorySearchDataSet()
        {
            TableName = "SYS_PRODUCT_CATEGORY";
            KeyFields = "PC_ID";
            Fields = "PC_ID,PC_NAME,PC_CODE,PC_LAYER,PC_PARENT_ID,PC_IS_LEAF";
            ResourceFile = "";
            ResourceName = "";
            TableInfo.ResolveDataSet = this;
			this.MidSearchFields.Add("PRODUCT_CATEGORY_MOVE", "DEST_ID", "目标产品", "PRODUCT_CATEGORY");
        }

        /// <summary>
        /// Same root filter and single-page listing as ProductCategoryBaseDataSet: the condition
        /// gains PC_PARENT_ID = -1 and the page size becomes int.MaxValue.
        /// </summary>
        protected override void FillListTables(Library2.Data.SQLTableInfo viewInfo, string sqlCon, string order,  int pageNumber, int pageSize, bool isPost)
        {
            if (sqlCon == string.Empty) sqlCon = "WHERE PC_PARENT_ID = -1";
            else sqlCon = sqlCon + " AND PC_PARENT_ID = -1"; 
            base.FillListTables(viewInfo, sqlCon, order, pageNumber, int.MaxValue, isPost);
        }
        public override string GetXslFile(PageStyle style, bool isIe)
        {
            // Type=Leaf and Type=NotLeaf choose their own list stylesheets; any other value, or
            // none, gives the full list. Non-list styles get no stylesheet.
            if (style == PageStyle.List)
            {
                string type = Request.QueryString["Type"];
                if (type == "Leaf") return "ProductCategory/PCSearchLeaf.xslt";
                else if (type == "NotLeaf") return "ProductCategory/PCSearchNotLeaf.xslt";
                else return "ProductCategory/PCSearchAll.xslt";
            }
            else
                return "";
        }
        public override string CharOrderFieldName
        {
            get
            {
                return "PC_NAME";
            }
        }

        /// <summary>
        /// Ordering is always by name, whatever index is asked for.
        /// </summary>
        public override string GetOrderFieldName(int index)
        {
            return "PC_NAME";
        }
    }
}
