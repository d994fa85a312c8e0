/*
 * Defines the data set for customer products in TEST_CUSTOMER_PRODUCT, keyed by CP_PROD_ID but
 * sorted by CP_PROD_CODE. The constructor sets the columns, a product-code search, a purchase-date
 * range search, and the checks on machine code and invoice. The detail page also loads the owning
 * customer from TEST_CUSTOMER, and the modify page loads the product's category as the CD_PRODUCT
 * choices. OnUpdating assigns new IDs and audit columns, and a posted insert or modify returns to
 * the owning customer's detail page.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Elderel.Library2.Data;
using Elderel.Library2.Utility;
using Elderel.Library2.Processor.Verification;

namespace Elderel.DorleTro.Data
{
	/// <summary>
	/// CustProductDataSet 的摘要说明。
	/// </summary>
	[DataSet(CLASS_ALIAS_NAME, Description="客户产品资料", Author=" 陈明 ", CreateDate="2003-03-09")]
	public class CustProductDataSet:XmlDataSet
	{
		public const string CLASS_ALIAS_NAME = @"CustProduct";
		/// <summary>
		/// The sort column differs from the key column CP_PROD_ID.
		/// </summary>
		private const string CHAR_ORDER_FIELD_NAME = @"CP_PROD_CODE";
        private string[] IeXslFiles = new string[] { "", "CustProduct/CustProductInsert.xslt", "CustProduct/CustProductUpdate.xslt", "", "CustProduct/CustProductDetail.xslt", "CustProduct/CustProductList.xslt" };
        /// <summary>
        /// Index 0 duplicates the default CP_PROD_CODE so out-of-range sort indexes fall back to it.
        /// </summary>
        private string[] fFieldNames = new string[] {
			"CP_PROD_CODE", 
			"CP_PROD_CODE", 
			"CP_PROD_BUY_DATE",
			"CP_PROD_MACHINE_CODE", 
			"CP_PROD_BUY_IVOICE", 
			"CP_CREATE_DATE"  };
	
		public CustProductDataSet()
			: base()
		{
			// Copy is the only page function turned off here.
			DisablePage = DisableFunction.Copy;

			TableName = "TEST_CUSTOMER_PRODUCT";
			KeyFields = "CP_PROD_ID";
            Fields = "CP_PROD_ID, CP_CUS_ID, CP_PROD_CODE, CP_PROD_BUY_DATE, CP_PROD_MACHINE_CODE, CP_PROD_BUY_IVOICE, CP_PROD_IS_STOP,CP_PROD_NOTE, CP_CREATE_ID, CP_CREATE_DATE, CP_UPDATE_ID, CP_UPDATE_DATE, CP_OWNER_ID";
			TableInfo.ResolveDataSet = this;
			ResourceFile = "";
			ResourceName = "Resx.CustProduct";
			
			MidSearchFields.Add("TEST_CUSTOMER_PRODUCT", "CP_PROD_CODE", RcManager.GetString("CP_PROD_CODE"), "PD");
			
			// Adds a date-range search on the purchase date.
			DateSpanSearch.Add(MidSearches, "CP_PROD_BUY_DATE");
			Constraints.Add(new NotEmptyConstraint("TEST_CUSTOMER_PRODUCT", "CP_PROD_MACHINE_CODE", RcManager.GetString("CP_PROD_MACHINE_CODE")));
            Constraints.Add(new NotEmptyConstraint("TEST_CUSTOMER_PRODUCT", "CP_PROD_BUY_DATE", RcManager.GetString("CP_PROD_BUY_DATE")));

			// The machine code must be non-empty, parse as an integer and be at most 50
			// characters. The invoice has only the length limit, so it may be empty.
			Constraints.Add(new IntConstraint("TEST_CUSTOMER_PRODUCT", "CP_PROD_MACHINE_CODE", RcManager.GetString("CP_PROD_MACHINE_CODE")));
            Constraints.Add(new StringLengthConstraint("TEST_CUSTOMER_PRODUCT", "CP_PROD_MACHINE_CODE", RcManager.GetString("CP_PROD_MACHINE_CODE"), 50));
            Constraints.Add(new StringLengthConstraint("TEST_CUSTOMER_PRODUCT", "CP_PROD_BUY_IVOICE", RcManager.GetString("CP_PROD_BUY_IVOICE"), 50));
		}

		protected override void AddCodeTable(System.Collections.Specialized.StringCollection codeTables)
		{
			base.AddCodeTable (codeTables);
			codeTables.Add("CD_SEX");
			codeTables.Add("CD_CUSTOMER_CATEGORY");
			codeTables.Add("CD_PROVINCE");
			codeTables.Add("CD_CON_TYPE");
			codeTables.Add("CD_PLAN_TYPE");
			codeTables.Add("CD_APPEAL_SOURCE");
			codeTables.Add("CD_APPEAL_TYPE");
			codeTables.Add("CD_REPAIR_SOURCE");
			codeTables.Add("CD_BACK_CHANGE");
			codeTables.Add("CD_JUDGE_LEVEL");
		}

		/// <summary>
		/// The base fill runs first; the extra queries then add related tables for detail and
		/// modify styles.
		/// </summary>
		protected override void FillUpdateTables(object key, PageStyle style)
		{
			base.FillUpdateTables(key, style);
			if (style == PageStyle.Detail)
			{
                // The first query looks up the product's customer ID; the second loads that
                // customer's row into a TEST_CUSTOMER table through BrowseInfo.ChangeSql.
                string custID = DataSetUtil.ExecuteScalar(string.Format("SELECT CP_CUS_ID FROM TEST_CUSTOMER_PRODUCT WHERE CP_PROD_ID = '{0}'", Convert.ToString(key).Replace("'", "''")), this.DbConnection).ToString();
				string sql = string.Format(" SELECT CUT_ID,CUT_NAME,CUT_ENNAME,CUT_SEX,CUT_PHONE,CUT_FAX,CUT_HOME_PHONE,CUT_OFFICE_PHONE,CUT_ADDRESS,CUT_POST,CUT_EMAIL,CUT_CREATE_ID,CUT_CREATE_DATE FROM TEST_CUSTOMER WHERE CUT_ID = '{0}'", custID.Replace("'", "''"));
				BrowseInfo.ChangeSql(sql, "TEST_CUSTOMER", DbConnection, this);
			}
            if (style == PageStyle.Modify)
            {
                // Columns are aliased CODE_VALUE and CODE_NAME and the table is named CD_PRODUCT.
                // The modify page's product list holds only the category matching this product's
                // code.
                string sql = string.Format("SELECT DISTINCT CODE_PROD_ID CODE_VALUE,CODE_NAME FROM SYS_PRODUCT_CATEGORY WHERE CODE_PROD_ID IN (SELECT  DISTINCT CP_PROD_CODE FROM TEST_CUSTOMER_PRODUCT WHERE CP_PROD_ID = '{0}')", Convert.ToString(key).Replace("'", "''"));
                BrowseInfo.ChangeSql(sql, "CD_PRODUCT", DbConnection, this);
            }
		}

		protected override void OnUpdating(UpdatingEventArgs e)
		{
			switch (e.Status)
			{
				case UpdateKind.Insert:
					// New rows take their key from UniIdProc for this table rather than from the
					// posted data.
					e.Row["CP_PROD_ID"] = UniIdProc.Execute(DbConnection,"TEST_CUSTOMER_PRODUCT");
					e.Row["CP_CREATE_ID"] = Info.UserID;
					e.Row["CP_CREATE_DATE"] = DateTime.Now;
					e.Row["CP_UPDATE_ID"] = Info.UserID;
					e.Row["CP_UPDATE_DATE"] = DateTime.Now;				
					e.Row["CP_OWNER_ID"] = Info.UserID;
					break;
				case UpdateKind.Update:
					e.Row["CP_UPDATE_ID"] = Info.UserID;
                    e.Row["CP_UPDATE_DATE"] = DateTime.Now;
					// Each update reassigns the owner to the current user, not only inserts.
					e.Row["CP_OWNER_ID"] = Info.UserID;
					break;
			}
		}


		public override string GetDefaultPage(PageStyle style, bool isPost)
		{
            // A posted insert or modify needs a posted main row and returns to the customer's
            // page. For example, CP_CUS_ID 42 gives WebDetailPage.aspx?Source=TestCust&ID=42; all
            // other cases use the base page.
            if (isPost)
                if (style == PageStyle.Modify || style == PageStyle.Insert)
                    return "../Library/WebDetailPage.aspx?Source=TestCust&ID=" + PostDataSet.Tables["TEST_CUSTOMER_PRODUCT"].Rows[0]["CP_CUS_ID"].ToString();
            return base.GetDefaultPage(style, isPost);
		}
        public override string GetXslFile(PageStyle style, bool isIe)
        {
            return IeXslFiles[(int)style];
        }
        public override string CharOrderFieldName
        {
            get { return CHAR_ORDER_FIELD_NAME; }
        }
        public override string GetOrderFieldName(int index)
        {
            // For example, index 2 gives CP_PROD_BUY_DATE, while 6 is past the six entries and
            // gives CP_PROD_CODE.
            if (index < 1 || index >= fFieldNames.Length) return fFieldNames[0];
            return fFieldNames[index];
        }
	}
}
