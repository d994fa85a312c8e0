/*
 * Loads the direct children of one category as CODE_VALUE and CODE_NAME pairs into a SORT table
 * for an item picker.
 */
using System;
using Elderel.Library2.Data;

namespace Elderel.ProductCategoryBase.Data
{
    [DataSet("SelectProductSort", Description = "选择产品类别",
        Author = "Developer1", CreateDate = "2004-3-4")]
    public class SelectProductSortDataSet : SelectItemsBaseDataSet
    {
        public const string CLASS_ALIAS_NAME = "SelectProductSort";

        public SelectProductSortDataSet()
        {
        }

        /// <summary>
        /// A condition of -1 loads nothing, and a null condition is queried as an empty parent id.
        /// Example: 5 loads the categories whose PC_PARENT_ID is 5.
        /// </summary>
        public override void SetData(string condition)
        {
            //condition是初始的查询条件
            if (condition == "-1") return;

            SQLTableInfo info = new SQLTableInfo();
            string sql = string.Format("SELECT PC_ID AS CODE_VALUE ,PC_NAME AS CODE_NAME  FROM SYS_PRODUCT_CATEGORY WHERE PC_PARENT_ID = '{0}'", (condition ?? string.Empty).Replace("'", "''"));

            info.ChangeSql(sql, "SORT", DbConnection, this);

        }

    }
}
