/*
 * Maps the EB_REPAIR_FEE_CAR table into an XML data set for the car-subsidy fee pages. The
 * constructor binds the table, key, resource labels and field checks. GetXslFile and
 * GetOrderFieldName turn page styles and sort indexes into stylesheet paths and column names.
 * XmlDataSet calls OnUpdating for each row it saves, and that method stamps the key and audit
 * columns.
 */
namespace Elderel.AlviZo.Data
{
	using System;

	using Elderel.Library2.Data;
	using System.Collections.Specialized;

	/// <summary>
	/// 维修车补信息DataSet
	/// </summary>
	[DataSetAttribute("RepairCarFee",Description="维修车补",Author="DevC",CreateDate="2009-5-21")]
	public class RepairCarFeeDateDataSet : XmlDataSet
	{	
		public const string CLASS_ALIAS_NAME = "RepairCarFee";

		private const string CHAR_ORDER_FIELD_NAME = "RFC_ID";

		/// <summary>
		/// Indexed by the integer value of PageStyle, so the six entries must stay in enum order;
		/// slots 0 and 3 have no stylesheet.
		/// </summary>
		private string[] IeXslFiles = new string[] {"",
													   "RepairCarFee/RepairCarFeeInsert.xslt",
													   "RepairCarFee/RepairCarFeeUpdate.xslt",
													   "",													   
                                                       "RepairCarFee/RepairCarFeeDetail.xslt",
													   "RepairCarFee/RepairCarFeeList.xslt"};

		/// <summary>
		/// Sort columns by list index. Slot 0 is the fallback and slot 1 repeats it, so index 1 and
		/// any invalid index both sort by RFC_ID.
		/// </summary>
		private string[] fFieldNames = new string[] { "RFC_ID", "RFC_ID", "RFC_REPAIR_LEVEL"
														, "RFC_IS_HAVE_CAR"
														, "RFC_PRICE"
														, "RFC_QUOTIETY" };
		
		public RepairCarFeeDateDataSet() : base()
		{
			// Marks DELETE as a disabled function for this data set.
			this.DisablePage = DisableFunction.DELETE;
			this.TableName = "EB_REPAIR_FEE_CAR";
			this.KeyFields = CHAR_ORDER_FIELD_NAME; 
			this.Fields = "*";
			this.TableInfo.ResolveDataSet = this;

			this.ResourceFile ="";
			this.ResourceName = "Resx.RepairCarFee";

			// Price and coefficient must both be filled. The range checks below bound price to
			// 0–1000 and coefficient to 0–100, and all error labels come from Resx.RepairCarFee.
			this.Constraints.Add(new NotEmptyConstraint("EB_REPAIR_FEE_CAR", "RFC_PRICE", this.RcManager.GetString("RFC_PRICE") ));
            this.Constraints.Add(new NotEmptyConstraint("EB_REPAIR_FEE_CAR", "RFC_QUOTIETY", this.RcManager.GetString("RFC_QUOTIETY") ));
            this.Constraints.Add(new DoubleRangeConstraint("EB_REPAIR_FEE_CAR", "RFC_PRICE", this.RcManager.GetString("RFC_PRICE"),0,1000));
            this.Constraints.Add(new DoubleRangeConstraint("EB_REPAIR_FEE_CAR", "RFC_QUOTIETY", this.RcManager.GetString("RFC_QUOTIETY"),0,100));

            this.SupportFunction = true;
            this.FunctionKey = 255;
		}

	    protected override void AddCodeTable(StringCollection codeTables)
        {
            base.AddCodeTable (codeTables);
            codeTables.Add("CD_REPAIR_LEVEL");
        }

		public override string GetXslFile(PageStyle style,bool isIe)
		{
			return IeXslFiles[(int)style];
		}

        protected override void OnUpdating(UpdatingEventArgs e)
        {		
			switch (e.Status)
			{			
                case UpdateKind.Insert:
					// The key comes from UniIdProc for this table, so any RFC_ID posted with a new
					// row is overwritten.
					e.Row[CHAR_ORDER_FIELD_NAME] = UniIdProc.Execute(this.DbConnection, "EB_REPAIR_FEE_CAR");
					e.Row["RFC_CREATE_ID"] = Info.UserID;
					e.Row["RFC_CREATE_DATE"] = System.DateTime.Now;
					e.Row["RFC_UPDATE_ID"] = Info.UserID;
					e.Row["RFC_UPDATE_DATE"] = System.DateTime.Now;
                    // A blank or whitespace-only flag is saved as "0". DBNull also ends up as "0"
                    // because its ToString is empty.
                    if (e.Row["RFC_IS_HAVE_CAR"].ToString().Trim() == string.Empty)
                        e.Row["RFC_IS_HAVE_CAR"]="0";
					break;
                case UpdateKind.Update:
					e.Row["RFC_UPDATE_ID"] = Info.UserID;
					e.Row["RFC_UPDATE_DATE"] = System.DateTime.Now;
                    if (e.Row["RFC_IS_HAVE_CAR"].ToString().Trim() == string.Empty)
                        e.Row["RFC_IS_HAVE_CAR"]="0";
					break;
                default:
					break;
			}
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
			// Example: index 3 returns RFC_IS_HAVE_CAR, while 0, -1 or 6 return RFC_ID.
			if (index < 1 || index >= fFieldNames.Length)
				return fFieldNames[0];

			return fFieldNames[index];
		}		
	}
}
