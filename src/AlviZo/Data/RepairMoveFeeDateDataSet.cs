/*
 * Maps the EB_REPAIR_FEE_MOVE table, keyed by RFM_ID, for the carrying-fee pages. The fee is
 * required and bounded to 0–1000, and four code tables are loaded alongside the data. On each
 * save, OnUpdating gives new rows a generated key, stamps creator and updater, and defaults the
 * provide-machine flag to "0" when it is blank. Stylesheet and sort-column lookups are plain array
 * indexing with the same layout as the sibling fee data sets.
 */
namespace Elderel.AlviZo.Data
{
	using System;

	using Elderel.Library2.Data;
	using System.Collections.Specialized;

	/// <summary>
	/// 维修搬运费信息DataSet
	/// </summary>
	[DataSetAttribute("RepairMoveFee",Description="维修搬运费",Author="DevC",CreateDate="2009-5-21")]
	public class RepairMoveFeeDateDataSet : XmlDataSet
	{	
		public const string CLASS_ALIAS_NAME = "RepairMoveFee";

		private const string CHAR_ORDER_FIELD_NAME = "RFM_ID";

		private string[] IeXslFiles = new string[] {"",
													   "RepairMoveFee/RepairMoveFeeInsert.xslt",
													   "RepairMoveFee/RepairMoveFeeUpdate.xslt",
													   "",													   
                                                       "RepairMoveFee/RepairMoveFeeDetail.xslt",
													   "RepairMoveFee/RepairMoveFeeList.xslt"};

		/// <summary>
		/// Seven entries, so valid sort indexes are 1–6. For example, 4 gives
		/// RFM_IS_PROVIDE_MACHINE and 6 gives RFM_ID, while anything outside 1–6 falls back to
		/// RFM_ID.
		/// </summary>
		private string[] fFieldNames = new string[] { "RFM_ID", "RFM_ID", "RFM_AREA_LEVEL", "RFM_VOLUME"                                                                                                                                                
                                                        , "RFM_IS_PROVIDE_MACHINE" 
                                                        , "RFM_FEE"
														, "RFM_ID" };
		
		public RepairMoveFeeDateDataSet() : base()
		{
			// Marks DELETE as a disabled function for this data set.
			this.DisablePage = DisableFunction.DELETE;
			this.TableName = "EB_REPAIR_FEE_MOVE";
			this.KeyFields = CHAR_ORDER_FIELD_NAME; 
			this.Fields = "*";
			this.TableInfo.ResolveDataSet = this;

			this.ResourceFile ="";
			this.ResourceName = "Resx.RepairMoveFee";

            // RFM_FEE is the only checked column. It must be non-empty and within 0–1000, labelled
            // from Resx.RepairMoveFee.
            this.Constraints.Add(new NotEmptyConstraint("EB_REPAIR_FEE_MOVE", "RFM_FEE", this.RcManager.GetString("RFM_FEE") ));            
            this.Constraints.Add(new DoubleRangeConstraint("EB_REPAIR_FEE_MOVE", "RFM_FEE", this.RcManager.GetString("RFM_FEE"),0,1000));

            this.SupportFunction = true;
            this.FunctionKey = 252;
		}

	    /// <summary>
	    /// Four code tables are appended to the base list, so every value-to-name lookup used by
	    /// these pages must be registered here.
	    /// </summary>
	    protected override void AddCodeTable(StringCollection codeTables)
        {
            base.AddCodeTable (codeTables);
            codeTables.Add("CD_REPAIR_LEVEL");
            codeTables.Add("CD_AREA_LEVEL");
            codeTables.Add("CD_REGION_LEVEL");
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
					// Insert overwrites any posted key with a new one from UniIdProc for
					// EB_REPAIR_FEE_MOVE.
					e.Row[CHAR_ORDER_FIELD_NAME] = UniIdProc.Execute(this.DbConnection, "EB_REPAIR_FEE_MOVE");
					e.Row["RFM_CREATE_ID"] = Info.UserID;
					e.Row["RFM_CREATE_DATE"] = System.DateTime.Now;
					e.Row["RFM_UPDATE_ID"] = Info.UserID;
					e.Row["RFM_UPDATE_DATE"] = System.DateTime.Now;
                    // Whitespace-only values and DBNull (empty ToString) are both stored as "0".
                    // This happens on insert and update alike.
                    if (e.Row["RFM_IS_PROVIDE_MACHINE"].ToString().Trim() == string.Empty)
                        e.Row["RFM_IS_PROVIDE_MACHINE"]="0";
					break;
                case UpdateKind.Update:
					e.Row["RFM_UPDATE_ID"] = Info.UserID;
					e.Row["RFM_UPDATE_DATE"] = System.DateTime.Now;
                    if (e.Row["RFM_IS_PROVIDE_MACHINE"].ToString().Trim() == string.Empty)
                        e.Row["RFM_IS_PROVIDE_MACHINE"]="0";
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
