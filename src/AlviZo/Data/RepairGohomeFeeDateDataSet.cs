/*
 * Backs the home-visit fee pages with the EB_REPAIR_FEE_GOHOME table, keyed by RG_ID. Each fee
 * must be present and within 0–1000, and rows are shown against the area-level and mileage-level
 * code tables. XmlDataSet calls GetXslFile for the page stylesheet and GetOrderFieldName for sort
 * columns. It calls OnUpdating for each row being saved, and that method fills in the key and
 * audit columns.
 */
namespace Elderel.AlviZo.Data
{
	using System;

	using Elderel.Library2.Data;
	using System.Collections.Specialized;

	/// <summary>
	/// 维修上门费信息DataSet
	/// </summary>
	[DataSetAttribute("RepairGohomeFee",Description="维修上门费",Author="DevC",CreateDate="2009-5-21")]
	public class RepairGohomeFeeDateDataSet : XmlDataSet
	{	
		public const string CLASS_ALIAS_NAME = "RepairGohomeFee";

		private const string CHAR_ORDER_FIELD_NAME = "RG_ID";

		private string[] IeXslFiles = new string[] {"",
													   "RepairGohomeFee/RepairGohomeFeeInsert.xslt",
													   "RepairGohomeFee/RepairGohomeFeeUpdate.xslt",
													   "",													   
                                                       "RepairGohomeFee/RepairGohomeFeeDetail.xslt",
													   "RepairGohomeFee/RepairGohomeFeeList.xslt"};

		/// <summary>
		/// Indexes 1 to 5 are valid sort choices. Index 0 and out-of-range values fall back to
		/// RG_ID, and index 5 also sorts by RG_ID.
		/// </summary>
		private string[] fFieldNames = new string[] { "RG_ID", "RG_ID", "RG_AREA_LEVEL", "RG_MILE_LEVEL"                                                        
														, "RG_FEE"
														, "RG_ID" };
		
		public RepairGohomeFeeDateDataSet() : base()
		{
			this.DisablePage = DisableFunction.DELETE;
			this.TableName = "EB_REPAIR_FEE_GOHOME";
			this.KeyFields = CHAR_ORDER_FIELD_NAME; 
			this.Fields = "*";
			this.TableInfo.ResolveDataSet = this;

			this.ResourceFile ="";
			this.ResourceName = "Resx.RepairGohomeFee";

            this.Constraints.Add(new NotEmptyConstraint("EB_REPAIR_FEE_GOHOME", "RG_FEE", this.RcManager.GetString("RG_FEE") ));            
            this.Constraints.Add(new DoubleRangeConstraint("EB_REPAIR_FEE_GOHOME", "RG_FEE", this.RcManager.GetString("RG_FEE"),0,1000));

            this.SupportFunction = true;
            this.FunctionKey = 253;
		}


	    /// <summary>
	    /// Adds the two level code tables after whatever the base class registers.
	    /// </summary>
	    protected override void AddCodeTable(StringCollection codeTables)
        {
            base.AddCodeTable (codeTables);
            codeTables.Add("CD_AREA_LEVEL");
            codeTables.Add("CD_MILE_LEVEL");
        }

		public override string GetXslFile(PageStyle style,bool isIe)
		{
			// isIe does not affect the result; the style's integer value must lie in 0–5.
			return IeXslFiles[(int)style];
		}

        protected override void OnUpdating(UpdatingEventArgs e)
        {		
			switch (e.Status)
			{			
                case UpdateKind.Insert:
					// Insert takes its key from UniIdProc and sets both creator and updater to the
					// current user and time. Update refreshes only the updater pair, so creation
					// data is kept.
					e.Row[CHAR_ORDER_FIELD_NAME] = UniIdProc.Execute(this.DbConnection, "EB_REPAIR_FEE_GOHOME");
					e.Row["RG_CREATE_ID"] = Info.UserID;
					e.Row["RG_CREATE_DATE"] = System.DateTime.Now;
					e.Row["RG_UPDATE_ID"] = Info.UserID;
					e.Row["RG_UPDATE_DATE"] = System.DateTime.Now;
					break;
                case UpdateKind.Update:
					e.Row["RG_UPDATE_ID"] = Info.UserID;
					e.Row["RG_UPDATE_DATE"] = System.DateTime.Now;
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
