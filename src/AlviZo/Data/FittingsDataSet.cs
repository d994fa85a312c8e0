/*
 * Defines the data set behind the fitting pages: SYS_FITTINGS plus two child tables,
 * SYS_FITTINGS_COMMON and SYS_FITTINGS_REPLACE, each keyed by the fitting ID and one other ID. The
 * constructor sets the columns, the validation constraints and the lookup search fields. The
 * insert and update fill overrides load the current rows of all three tables, write the posted
 * FT_ID into each posted child row and add both child table infos to TableInfoCollection.
 * SetUpdateMode gives every table SelectAndDelete. OnUpdating clears the fitting search caches and
 * stamps audit columns on main rows.
 */
using System;
using System.Data;
using System.Collections.Specialized;
using Elderel.Library2.Data;
using Elderel.Library2.Utility;
using Elderel.Library2.Processor.Verification;
using Elderel.Organization.Inf;

namespace Elderel.AlviZo.Data
{
	/// <summary>
	/// FittingsDataSet 的摘要说明。
	/// </summary>
	[DataSet(CLASS_ALIAS_NAME, Description="配件资料", Author=" zhaolei ", CreateDate="2003-03-09")]
	public class FittingsDataSet:XmlDataSet
	{
		public const string CLASS_ALIAS_NAME = @"Fittings";
		/// <summary>
		/// FT_ID serves as the key, the default sort column and the insert-time unique check
		/// column.
		/// </summary>
		private const string CHAR_ORDER_FIELD_NAME = @"FT_ID";
		/// <summary>
		/// Table info for SYS_FITTINGS_COMMON, keyed on FC_FT_ID plus FC_PC_ID. It is filled and
		/// registered by the fill overrides alongside replaceInfo.
		/// </summary>
		private SQLTableInfo commonInfo;
		private SQLTableInfo replaceInfo;
        /// <summary>
        /// Indexed by the integer value of PageStyle in GetXslFile, so its order must match that
        /// enum; a style above 5 throws IndexOutOfRangeException.
        /// </summary>
        private string[] IeXslFiles = new string[] { "", "Fittings/FittingsInsert.xslt", "Fittings/FittingsUpdate.xslt", "", "Fittings/FittingsDetail.xslt", "Fittings/FittingsList.xslt" };
		/// <summary>
		/// Index 0 is the fallback for GetOrderFieldName. Indexes 1 and up are real sort columns,
		/// which is why FT_ID appears twice.
		/// </summary>
		private string[] fFieldNames = new string[] {
			"FT_ID", 
			"FT_ID", 
			"FT_PC_ID",
			"FT_NAME", 
			"FT_COLOR", 
			"FT_PRICE1",
			"FT_PRICE2", 
			"FT_PRICE3", 
			"FT_UNIT", 
			"FT_CONTROL_TYPE", 
			"FT_TECH",
			"FT_POSITION", 
			"FT_IS_STOP", 
			  };
	
		public FittingsDataSet()
			: base()
		{
			TableName = "SYS_FITTINGS";
			KeyFields = CHAR_ORDER_FIELD_NAME; 
			Fields = "FT_ID, FT_CODE,FT_PC_ID, FT_PC_CODE, FT_NAME, FT_SHORT_NAME, FT_DESC, FT_COLOR, FT_PRICE1, FT_PRICE2, FT_PRICE3,FT_CONTROL_TYPE, FT_UNIT, FT_TECH, FT_POSITION, FT_IS_STOP, FT_REPORT_CAT,FT_NOTE,FT_GUARANTEE_MONTH,FT_FILE_NAME,FT_CREATE_ID,FT_CREATE_DATE,FT_UPDATE_ID,FT_UPDATE_DATE";
			TableInfo.ResolveDataSet = null;
			commonInfo = new SQLTableInfo("FC_FT_ID, FC_PC_ID,FC_NOTE", "FC_FT_ID,FC_PC_ID", "SYS_FITTINGS_COMMON");
			replaceInfo = new SQLTableInfo("FR_FT_ID, FR_RP_ID,FR_IS_ABSOLUTE,FR_NOTE", "FR_FT_ID,FR_RP_ID", "SYS_FITTINGS_REPLACE");
			ResourceFile = "";
			ResourceName = "Resx.Fittings";
            SupportFunction = true;
            FunctionKey = 32;
			
			// These constraints apply on every save. The range checks reject any price below
			// 0.0001; for example, a cost price of 0 fails even though it is not empty.
			Constraints.Add(new NotEmptyConstraint("SYS_FITTINGS", "FT_PC_ID", "基本型号"));
			Constraints.Add(new NotEmptyConstraint("SYS_FITTINGS", "FT_SHORT_NAME", "简称"));
			Constraints.Add(new NotEmptyConstraint("SYS_FITTINGS", "FT_PRICE1", "成本价"));
			Constraints.Add(new NotEmptyConstraint("SYS_FITTINGS", "FT_PRICE2", "网点价"));
			Constraints.Add(new DoubleRangeConstraint("SYS_FITTINGS", "FT_PRICE1", "成本价", 0.0001, double.MaxValue));
			Constraints.Add(new DoubleRangeConstraint("SYS_FITTINGS", "FT_PRICE2", "网点价", 0.0001, double.MaxValue));
			Constraints.Add(new DoubleRangeConstraint("SYS_FITTINGS", "FT_PRICE3", "用户价", 0.0001, double.MaxValue));

			// Registers ID columns of the main table and both child tables. FillUpdateTables runs
			// MidSearchFields.FillDataSet on these after loading detail and modify rows.
			MidSearchFields.Add("SYS_FITTINGS", "FT_PC_ID", RcManager.GetString("FT_PC_ID"), "CPCODE");
			MidSearchFields.Add("SYS_FITTINGS_COMMON", "FC_PC_ID", RcManager.GetString("FC_PC_ID"), "CPCODE");
			MidSearchFields.Add("SYS_FITTINGS_REPLACE", "FR_RP_ID", RcManager.GetString("FR_RP_ID"), "FTCODE");

			// The creator and updater columns written by OnUpdating, registered with no display
			// label.
			MidSearchFields.Add("SYS_FITTINGS", "FT_CREATE_ID", "", "UR");
			MidSearchFields.Add("SYS_FITTINGS", "FT_UPDATE_ID", "", "UR");
		}
		
		/// <summary>
		/// Only inserts get the extra checks. As a result, FT_PRICE3 must be non-empty and FT_ID
		/// must be present and pass CheckOneCodeConstraint only when a fitting is created.
		/// </summary>
		protected override void SettingConstraints(UpdateKind status)
		{
			base.SettingConstraints (status);

			if (status == UpdateKind.Insert)
			{
				Constraints.Add(new NotEmptyConstraint("SYS_FITTINGS", CHAR_ORDER_FIELD_NAME, "编号"));
				Constraints.Add(new NotEmptyConstraint("SYS_FITTINGS", "FT_PRICE3", "用户价"));
				Constraints.Add(new CheckOneCodeConstraint("SYS_FITTINGS", CHAR_ORDER_FIELD_NAME, RcManager.GetString(CHAR_ORDER_FIELD_NAME)));
			}
		}
		protected override void AddCodeTable(System.Collections.Specialized.StringCollection codeTables)
		{
			base.AddCodeTable (codeTables);
			codeTables.Add("CD_CONTROL_TYPE");
			codeTables.Add("CD_FITTINGS_COLOR");
			codeTables.Add("CD_FITTINGS_POSITION");
			codeTables.Add("CD_FITTINGS_UNIT");
			codeTables.Add("CD_FITTING_REPORT_CAT");
		}

		/// <summary>
		/// Detail and Modify load the fitting row and both child row sets for the one key; other
		/// styles defer to the base.
		/// </summary>
		protected override void FillUpdateTables(object key, PageStyle style)
		{
			if (style == PageStyle.Detail || style == PageStyle.Modify)
			{
				// Single quotes are doubled before the key goes into the filter, so a key O'A
				// becomes WHERE FT_ID = 'O''A'.
				TableInfo.FillData(this, DbConnection, string.Format("WHERE FT_ID = '{0}'",key.ToString().Replace("'", "''")));
				commonInfo.FillData(this, DbConnection, string.Format("WHERE FC_FT_ID = '{0}'",key.ToString().Replace("'", "''")));
				replaceInfo.FillData(this, DbConnection, string.Format("WHERE FR_FT_ID = '{0}'",key.ToString().Replace("'", "''")));
				MidSearchFields.FillDataSet(this);
			}
			else
				base.FillUpdateTables(key, style);
		}
		protected override void FillInsertTables(bool isPost)
		{
			base.FillInsertTables (isPost);

			// Runs after the base fill, before the posted rows are processed.
			commonInfo.InsertData(this,DbConnection);
			replaceInfo.InsertData(this,DbConnection);
			
            
			if (isPost)
			{
				// Requires at least one posted SYS_FITTINGS row; otherwise Rows[0] throws. The key
				// from this row is written into every kept child row below.
				string key = PostDataSet.Tables["SYS_FITTINGS"].Rows[0][CHAR_ORDER_FIELD_NAME].ToString();
				// FT_PC_CODE always mirrors FT_PC_ID on insert and update.
				PostDataSet.Tables["SYS_FITTINGS"].Rows[0]["FT_PC_CODE"] = PostDataSet.Tables["SYS_FITTINGS"].Rows[0]["FT_PC_ID"];
				TableInfo.FillData(this, DbConnection, string.Format("WHERE FT_ID = '{0}'",key.Replace("'", "''")));
				if (PostDataSet.Tables["SYS_FITTINGS_COMMON"] == null)
				{
					// WHERE 1 = 0 matches no rows, so these calls only give PostDataSet empty
					// child tables with the right columns. Only the common table is tested, yet
					// both tables are created.
					commonInfo.FillData(PostDataSet, DbConnection, "WHERE 1 = 0");
					replaceInfo.FillData(PostDataSet, DbConnection, "WHERE 1 = 0");
				}
				if (PostDataSet.Tables["SYS_FITTINGS_COMMON"] != null)
				{
					// Rows with an empty FC_PC_ID are deleted, and i is stepped back so the same
					// slot is read again; this relies on Delete removing the row from Rows. For
					// example, posted product IDs A, empty, B leave A and B, both pointing at the
					// new fitting.
					for (int i = 0; i < PostDataSet.Tables["SYS_FITTINGS_COMMON"].Rows.Count; i ++)
						if (PostDataSet.Tables["SYS_FITTINGS_COMMON"].Rows[i]["FC_PC_ID"].ToString() == "")
							PostDataSet.Tables["SYS_FITTINGS_COMMON"].Rows[i--].Delete ();
						else
							PostDataSet.Tables["SYS_FITTINGS_COMMON"].Rows[i]["FC_FT_ID"] = key;
					// AcceptChanges drops the deleted rows and marks the kept rows Unchanged
					// before the table info is registered.
					this.PostDataSet.Tables["SYS_FITTINGS_COMMON"].AcceptChanges();
					TableInfoCollection.Add(commonInfo);
				}
				if (PostDataSet.Tables["SYS_FITTINGS_REPLACE"] != null)
				{
					// Same pass as for the common table, keyed on FR_RP_ID.
					for (int i = 0; i < PostDataSet.Tables["SYS_FITTINGS_REPLACE"].Rows.Count; i ++)
						if (PostDataSet.Tables["SYS_FITTINGS_REPLACE"].Rows[i]["FR_RP_ID"].ToString() == "")
							PostDataSet.Tables["SYS_FITTINGS_REPLACE"].Rows[i--].Delete ();
						else
							PostDataSet.Tables["SYS_FITTINGS_REPLACE"].Rows[i]["FR_FT_ID"] = key;
					TableInfoCollection.Add(replaceInfo);
					this.PostDataSet.Tables["SYS_FITTINGS_REPLACE"].AcceptChanges();
				}
				// Empties this data set's own copies of both child tables after the posted rows
				// are prepared.
				Tables[commonInfo.TableName].Clear();
				Tables[replaceInfo.TableName].Clear();
			}
		}

		/// <summary>
		/// Post-side fill for a modify. Every posted child row is re-pointed at the posted fitting
		/// key, then the stored rows of all three tables are loaded by that key and both child
		/// infos are registered.
		/// </summary>
		protected override void FillUpdateTables(DataSet updateSet)
		{
			// Same precondition as on insert: at least one posted SYS_FITTINGS row must exist.
			string key = PostDataSet.Tables["SYS_FITTINGS"].Rows[0][CHAR_ORDER_FIELD_NAME].ToString();
			PostDataSet.Tables["SYS_FITTINGS"].Rows[0]["FT_PC_CODE"] = PostDataSet.Tables["SYS_FITTINGS"].Rows[0]["FT_PC_ID"];
			TableInfo.FillData(this, DbConnection, string.Format("WHERE FT_ID = '{0}'",key.Replace("'", "''")));
			if (PostDataSet.Tables["SYS_FITTINGS_COMMON"] != null)
			{
				foreach (DataRow row in PostDataSet.Tables["SYS_FITTINGS_COMMON"].Rows)
					row["FC_FT_ID"] = key;
			}
			if (PostDataSet.Tables["SYS_FITTINGS_REPLACE"] != null)
			{
				foreach (DataRow row in PostDataSet.Tables["SYS_FITTINGS_REPLACE"].Rows)
					row["FR_FT_ID"] = key;
			}
			commonInfo.FillData(this, DbConnection, string.Format("WHERE FC_FT_ID = '{0}'",key.Replace("'", "''")));
			replaceInfo.FillData(this, DbConnection, string.Format("WHERE FR_FT_ID = '{0}'",key.Replace("'", "''")));
			
			
			TableInfoCollection.Add(commonInfo);
			TableInfoCollection.Add(replaceInfo);
		}
		/// <summary>
		/// Ignores info, so the main table and both child tables all use SelectAndDelete.
		/// </summary>
		protected override void SetUpdateMode(SQLTableInfo info, ref UpdateMode mode)
		{
			mode = UpdateMode.SelectAndDelete;
		}
		protected override void AddDetailListTable(System.Collections.Specialized.StringCollection detailTables, System.Collections.Specialized.StringCollection detailCodeTables, object key)
		{
			base.AddDetailListTable(detailTables, detailCodeTables, key);
		}

        protected override void OnUpdating(UpdatingEventArgs e)
        {
            // Both caches are cancelled for each updated row of any table, before the table is
            // checked.
            MidSearchItem.CancelCache("Ft");//取消缓存;
            MidSearchItem.CancelCache("FTCODE");//取消缓存;
            switch (e.TableName)
            {
                case "SYS_FITTINGS":
                    switch (e.Status)
                    {
                        // An insert sets creator and updater to the same user and time; an update
                        // touches only the updater fields.
                        case UpdateKind.Insert:
                            e.Row["FT_CREATE_ID"] = Info.UserID;
                            e.Row["FT_CREATE_DATE"] = DateTime.Now;
                            e.Row["FT_UPDATE_ID"] = Info.UserID;
                            e.Row["FT_UPDATE_DATE"] = DateTime.Now;
                            break;
                        case UpdateKind.Update:
                            e.Row["FT_UPDATE_ID"] = Info.UserID;
                            e.Row["FT_UPDATE_DATE"] = DateTime.Now;
                            break;
                    }
                    break;
                // No columns are changed for common-table rows in either case.
                case "SYS_FITTINGS_COMMON":
                    switch (e.Status)
                    {
                        case UpdateKind.Insert:
                            break;
                        case UpdateKind.Update:
                            break;
                    }
                    break;
            }
        }


   
        public override string GetXslFile(PageStyle style, bool isIe)
        {
            // isIe is ignored; the same file serves every browser.
            return IeXslFiles[(int)style];
        }
        public override string CharOrderFieldName
        {
            get { return CHAR_ORDER_FIELD_NAME; }
        }
        public override string GetOrderFieldName(int index)
        {
            // Index 0, negatives and anything past the end all give FT_ID. For example, 3 gives
            // FT_NAME and 13 gives FT_ID, because the array holds 13 entries.
            if (index < 1 || index >= fFieldNames.Length) return fFieldNames[0];
            return fFieldNames[index];
        }
        public override string GetDefaultPage(PageStyle style, bool isPost)
        {
            // Every style, posted or not, returns to the fitting list.
            return "../Library/WebListPage.aspx?Source=Fittings";
        }
	}
}
