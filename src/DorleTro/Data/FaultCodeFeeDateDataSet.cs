/*
 * Defines the data set for SYS_FAULTCODE_FEE, loading all columns and keyed and sorted by FF_CODE.
 * An insert must supply a non-empty FF_CODE that passes the one-code check. Each update first
 * clears the Fault search cache and the fault-code cache kept by AlvizoUtil.ShopPropUtil. Page
 * stylesheets come from an array indexed by page style.
 */
using System.Data;
using System.Data.SqlClient;
using Elderel.Library2.Data;
using Elderel.Library2.Utility;
using Elderel.Library2.Processor.Verification;

namespace Elderel.DorleTro.Data
{
	/// <summary>
	/// FaultCodeFeeDateDataSet 的摘要说明。
	/// </summary>
	[DataSet(CLASS_ALIAS_NAME, Description="故障代码、报修年限、结算标准设置", Author="lqm", CreateDate="2004-5-21")]
	public class FaultCodeFeeDateDataSet:XmlDataSet
	{
		public const string CLASS_ALIAS_NAME = @"FaultCodeFee";
		private const string CHAR_ORDER_FIELD_NAME = @"FF_CODE";
        private string[] IeXslFiles = new string[] { "", "FaultCodeFee/FaultCodeFeeInsert.xslt", "FaultCodeFee/FaultCodeFeeUpdate.xslt", "", "FaultCodeFee/FaultCodeFeeDetail.xslt", "FaultCodeFee/FaultCodeFeeList.xslt" };
        /// <summary>
        /// Index 0 is the fallback sort column and repeats FF_CODE.
        /// </summary>
        private string[] fFieldNames = new string[] { "FF_CODE", "FF_CODE", "FF_CONTENT", "FF_PRODUCT", "FF_CATEGORY", "FF_LIMIT", "FF_FEE", "FF_IS_GIVE_MOVE" };
		public FaultCodeFeeDateDataSet():base()
		{
			TableName = "SYS_FAULTCODE_FEE";
			KeyFields = CHAR_ORDER_FIELD_NAME;
			Fields = "*";
			TableInfo.ResolveDataSet = this;
			ResourceFile = "";
			ResourceName = "";
            SupportFunction = true;
            FunctionKey = 41;
		}
		
		protected override void SettingConstraints(UpdateKind status)
		{
			base.SettingConstraints (status);
			// The code checks are added only for inserts, so updates keep just the base
			// constraints.
			if (status == UpdateKind.Insert)
			{

				Constraints.Add(new NotEmptyConstraint("SYS_FAULTCODE_FEE", CHAR_ORDER_FIELD_NAME, "故障代码"));
				Constraints.Add(new CheckOneCodeConstraint("SYS_FAULTCODE_FEE", CHAR_ORDER_FIELD_NAME, "故障代码"));
			}
		}
		protected override void AddCodeTable(System.Collections.Specialized.StringCollection codeTables)
		{
			base.AddCodeTable (codeTables);
			codeTables.Add("CD_REPAIR_LEVEL");
            codeTables.Add("CD_YESNO");            
            // An entry may be a query returning CODE_VALUE and CODE_NAME. This one lists only
            // categories whose PC_LAYER value is exactly three characters long.
            codeTables.Add("SELECT PC_ID CODE_VALUE,PC_NAME CODE_NAME FROM SYS_PRODUCT_CATEGORY WHERE LEN(PC_LAYER)=3");
		}

		protected override void FillUpdateTables(object key, PageStyle style)
		{
            base.FillUpdateTables(key, style);
		}

        public override string GetXslFile(PageStyle style, bool isIe)
        {
            // isIe is ignored. Styles 0 and 3 map to empty entries, and a style above 5 throws.
            return IeXslFiles[(int)style];
        }

        /// <summary>
        /// 修改时刷新本地缓存
        /// </summary>
        /// <param name="e"></param>
        protected override void OnUpdating(UpdatingEventArgs e)
        {
            MidSearchItem.CancelCache("Fault");//取消缓存;
            AlvizoUtil.ShopPropUtil.CancelFaultCodeCache();
            switch (e.Status)
            {
                case UpdateKind.Insert:
                    break;
                case UpdateKind.Update:
                    break;
            }
        }




        public override string CharOrderFieldName
        {
            get { return CHAR_ORDER_FIELD_NAME; }
        }
        public override string GetOrderFieldName(int index)
        {
            // For example, 7 gives FF_IS_GIVE_MOVE, while 8 is past the eight entries and gives
            // FF_CODE.
            if (index < 1 || index >= fFieldNames.Length) return fFieldNames[0];
            return fFieldNames[index];
        }
    }
}
