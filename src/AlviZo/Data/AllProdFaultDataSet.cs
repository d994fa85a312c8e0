/*
 * Lists fault records for one product together with those recorded against that product's parent
 * category. The product id comes from the PCID query value. When PCID is absent, it comes from the
 * session, so a request without PCID still filters by the last product chosen. FillListTables
 * builds the extra filter and hands it to the base listing. The other overrides pick the list
 * stylesheet and the ordering column.
 */
using System;
using Elderel.Library2.Data;
using Elderel.Library2.Exceptions;
using Elderel.Library2.Utility;

namespace Elderel.AlviZo.Data
{
    [DataSet("AllProdFault", Description = "根据产品查找所有与该产品相关故障",
        Author = "Developer2", CreateDate = "2004-11-9")]
    public class AllProdFaultDataSet : XmlDataSet
    {
        public const string CLASS_ALIAS_NAME = "AllProdFault";
        private const string CHAR_ORDER_FIELD_NAME = "PFR_ID";
        /// <summary>
        /// Indexed by the numeric value of the page style. Only the last slot names a stylesheet,
        /// so every other style gets an empty name.
        /// </summary>
        private string[] IeXslFiles = new string[] { "", "", "", "", "", "ProdFault/AllProdFaultList.xslt" };
        private string[] fFieldNames = new string[] { "PFR_ID", "PFR_PHENO" };

        public AllProdFaultDataSet()
        {
            this.TableName = "V_PROD_FAULT_REASON";
            this.KeyFields = CHAR_ORDER_FIELD_NAME;
            this.Fields = "*";
            this.TableInfo.ResolveDataSet = null;
            this.MidSearchFields.Add("V_PROD_FAULT_REASON", "FPD_PC_ID", "产品", "CPCODE");
            this.SupportFunction = true;
            this.FunctionKey = 221;
        }

        protected override void SetSubFunctionKey(PageStyle style, ref object subKey)
        {
            subKey = "09";
        }

        /// <summary>
        /// Throws an error page when neither the query string nor the session gives a product id.
        /// The parent lookup runs before the filter is built, so both ids go into one condition.
        /// </summary>
        protected override void FillListTables(SQLTableInfo viewInfo, string sqlCon, string order, int pageNumber, int pageSize, bool isPost)
        {
            //记住当前查询的产品
            if (!StringUtil.IsEmpty(this.QueryString["PCID"]))
                this.Session["FAULT_PC_ID"] = this.QueryString["PCID"];

            string productId = "";
            if (this.Session["FAULT_PC_ID"] != null)
                productId = this.Session["FAULT_PC_ID"].ToString();

            if (productId == "")
            {
                ErrorPageException error = new ErrorPageException();
                error.ErrorTitle = "错误操作";
                error.ErrorBody = "错误操作";
                throw error;
            }

            //同时列出上级产品的故障
            string safeProductId = productId.Replace("'", "''");
            string parentId = DataSetUtil.ExecuteScalar("SELECT PC_PARENT_ID FROM SYS_PRODUCT_CATEGORY WHERE PC_ID = '" + safeProductId + "'", this.DbConnection).ToString();
            string safeParentId = parentId.Replace("'", "''");

            // Example: product 12 with parent 3 and an empty sqlCon gives WHERE FPD_PC_ID = '12'
            // OR FPD_PC_ID = '3'. With an existing condition the pair is parenthesised so the OR
            // cannot widen that condition.
            if (sqlCon == "")
                sqlCon += string.Format(" WHERE FPD_PC_ID = '{0}' OR FPD_PC_ID = '{1}'", safeProductId, safeParentId);
            else
                sqlCon += string.Format(" AND (FPD_PC_ID = '{0}' OR FPD_PC_ID = '{1}')", safeProductId, safeParentId);

            base.FillListTables(viewInfo, sqlCon, order, pageNumber, pageSize, isPost);
        }

        public override string GetXslFile(PageStyle style, bool isIe)
        {
            return IeXslFiles[(int)style];
        }

        public override string CharOrderFieldName
        {
            get
            {
                return CHAR_ORDER_FIELD_NAME;
            }
        }

        public override string GetOrderFieldName(int index)
        {
            // Index 1 gives PFR_PHENO. Zero, negatives and anything past the end fall back to
            // PFR_ID.
            if (index < 1 || index >= fFieldNames.Length) return fFieldNames[0];
            else return fFieldNames[index];
        }
    }
}
