/*
 * Maps the EB_REPAIR_FEE table, keyed by RF_ID, for the repair service-fee pages. The fault code
 * and fee are required, the fee is bounded to 0–1000, and the fault code is also offered as a
 * search field. GetXslFile and GetOrderFieldName translate page styles and sort indexes by array
 * position. OnUpdating stamps a generated key and audit columns on each saved row.
 */
namespace Elderel.AlviZo.Data
{
	using System;

	using Elderel.Library2.Data;
	using System.Collections.Specialized;

	/// <summary>
	/// 维修服务费信息DataSet
	/// </summary>
	[DataSetAttribute("RepairSerivceFee",Description="维修服务费",Author="DevC",CreateDate="2009-5-21")]
	public class RepairSerivceFeeDateDataSet : XmlDataSet
	{	
		public const string CLASS_ALIAS_NAME = "RepairSerivceFee";

		private const string CHAR_ORDER_FIELD_NAME = "RF_ID";

		private string[] IeXslFiles = new string[] {"",
													   "RepairSerivceFee/RepairSerivceFeeInsert.xslt",
													   "RepairSerivceFee/RepairSerivceFeeUpdate.xslt",
													   "",													   
                                                       "RepairSerivceFee/RepairSerivceFeeDetail.xslt",
													   "RepairSerivceFee/RepairSerivceFeeList.xslt"};

		/// <summary>
		/// Valid indexes are 1–6. For example, 2 gives RF_FAULT_CODE and 5 gives RF_FEE, while 0 or
		/// 7 fall back to RF_ID.
		/// </summary>
		private string[] fFieldNames = new string[] { "RF_ID", "RF_ID", "RF_FAULT_CODE", "RF_AREA_LEVEL"
														, "RF_VOLUME"
														, "RF_FEE"
														, "RF_ID" };
		
		public RepairSerivceFeeDateDataSet() : base()
		{
			this.DisablePage = DisableFunction.DELETE;
			this.TableName = "EB_REPAIR_FEE";
			this.KeyFields = CHAR_ORDER_FIELD_NAME; 
			this.Fields = "*";
			this.TableInfo.ResolveDataSet = this;

			this.ResourceFile ="";
			this.ResourceName = "Resx.RepairSerivceFee";

			// Labels for both required fields and the fee range come from Resx.RepairSerivceFee.
			this.Constraints.Add(new NotEmptyConstraint("EB_REPAIR_FEE", "RF_FAULT_CODE", this.RcManager.GetString("RF_FAULT_CODE") ));
            this.Constraints.Add(new NotEmptyConstraint("EB_REPAIR_FEE", "RF_FEE", this.RcManager.GetString("RF_FEE") ));
            this.Constraints.Add(new DoubleRangeConstraint("EB_REPAIR_FEE", "RF_FEE", this.RcManager.GetString("RF_FEE"),0,1000));

            // Registers RF_FAULT_CODE as a search field under the key "Fault", with its label read
            // from resources.
            this.MidSearchFields.Add("EB_REPAIR_FEE", "RF_FAULT_CODE", this.RcManager.GetString("RF_FAULT_CODE"), "Fault");

            this.SupportFunction = true;
            this.FunctionKey = 254;
		}


	    /// <summary>
	    /// Adds the area-level and product-volume code tables to the base set.
	    /// </summary>
	    protected override void AddCodeTable(StringCollection codeTables)
        {
            base.AddCodeTable (codeTables);
            codeTables.Add("CD_AREA_LEVEL");
            codeTables.Add("CD_PRODUCT_VOLUME");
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
					// The generated key replaces any posted RF_ID. Insert fills both audit pairs,
					// while update touches only RF_UPDATE_ID and RF_UPDATE_DATE.
					e.Row[CHAR_ORDER_FIELD_NAME] = UniIdProc.Execute(this.DbConnection, "EB_REPAIR_FEE");
					e.Row["RF_CREATE_ID"] = Info.UserID;
					e.Row["RF_CREATE_DATE"] = System.DateTime.Now;
					e.Row["RF_UPDATE_ID"] = Info.UserID;
					e.Row["RF_UPDATE_DATE"] = System.DateTime.Now;
					break;
                case UpdateKind.Update:
					e.Row["RF_UPDATE_ID"] = Info.UserID;
					e.Row["RF_UPDATE_DATE"] = System.DateTime.Now;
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
			if (index < 1 || index >= fFieldNames.Length)
				return fFieldNames[0];

			return fFieldNames[index];
		}		
	}
}
