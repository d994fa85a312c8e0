/*
 * Keeps the area codes assigned to one maintenance center in SYS_CENTER_REGION_SET. Rows are
 * loaded by the center's ID rather than by row ID. The edit page loads all of a center's rows plus
 * its company row from V_COMPANY, adding a blank row with CRS_ID -1 when there are none. On submit
 * the center's rows are reloaded with all adapter commands and comID is stored; OnUpdating writes
 * comID into each inserted or updated row. SetUpdateMode always returns UpdateMode.Delete. Each
 * region code must be non-empty, parse as an Int32 and meet a length limit of 10.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Data.SqlClient;
using Elderel.Library2.Data;
using Elderel.Library2.Utility;
using Elderel.Library2.Exceptions;
using Elderel.Library2.Core;
using Elderel.Library2.Security;
using Elderel.Library2.Web;
using Elderel.Organization.Inf;

namespace Elderel.DorleTro.Data
{
	/// <summary>
	/// MaintenanceCenterDateDataSet 的摘要说明。，维修中心区号
	/// </summary>
	[DataSet("MaintenanceCenter", Description= "维修中心区号维护" , Author = "devB", CreateDate = "2002-12-10")]

	public class MaintenanceCenterDateDataSet : XmlDataSet
	{
		public MaintenanceCenterDateDataSet()
		{
			
			//TableName		: 表名称
			//KeyFields		: 关键字，用逗号分隔
			//Fields		: 普通字段，用逗号分隔
			TableName = "SYS_CENTER_REGION_SET";
			KeyFields = "CRS_ID";
			Fields = "CRS_ID,CRS_CENTER_ID,CRS_REGION_CODE,CRS_NOTE";
			//添加提交表,如不加入提交表，提交时不执行任何操作
			TableInfo.ResolveDataSet = null;
			
			//提交时调用SetTableFieldInfo设置字段属性
			TableInfo.SetFieldInfo += new FieldInfoEventHandler(SetTableFieldInfo);  
			
			ResourceFile="";
			ResourceName="Resx.MaintenanceCenter";
			Constraints.Add(new NotEmptyConstraint("SYS_CENTER_REGION_SET", "CRS_REGION_CODE", this.RcManager.GetString("CRS_REGION_CODE")));
			// Alongside the length limit of 10, a 10-digit code such as 9999999999 is still
			// refused. It exceeds Int32.MaxValue (2147483647) and so fails the number check.
			Constraints.Add(new CheckNumberConstraint("SYS_CENTER_REGION_SET", "CRS_REGION_CODE", this.RcManager.GetString("CRS_REGION_CODE")));
			Constraints.Add(new StringLengthConstraint("SYS_CENTER_REGION_SET", "CRS_REGION_CODE", this.RcManager.GetString("CRS_REGION_CODE"),10));

		}
		#region XslFile
		public const string CLASS_ALIAS_NAME = "MaintenanceCenter";
		/// <summary>
		/// Set only in the posted FillUpdateTables and read by OnUpdating, so it is empty unless
		/// that fill ran first.
		/// </summary>
		private string comID="";
		//IE Xsl 文件 -- 必须重载
		private string[] IeXslFiles = new string[]
		{"", "MaintainCenter/MaintainCenterInsert.xslt", "MaintainCenter/MaintainCenterUpdate.xslt", "", "MaintainCenter/MaintainCenterDetail.xslt", "MaintainCenter/MaintainCenterList.xslt"};

		#endregion
		#region 事件过滤
		private void SetTableFieldInfo(object sender, FieldInfoEventArgs e)
		{			
			// Only CRS_ID gets SysObtain; all other fields keep their default flags.
			if(e.Info.FieldName == "CRS_ID")
				e.Info.Flags = ProviderFlag.SysObtain;
		}

		protected override void FillUpdateTables(object key, PageStyle style)
		{
			if(style==PageStyle.Update)
			{
				//取的维修中心里程			
				TableInfo.FillData(this, DbConnection, string.Format("WHERE CRS_CENTER_ID = '{0}'",Convert.ToString(key).Replace("'", "''")));				

				// The company row is loaded into the V_COMPANY table, matching the same key
				// against ORG_ID.
				BrowseInfo.ChangeSql(string.Format("SELECT * FROM V_COMPANY WHERE ORG_ID='{0}'",Convert.ToString(key).Replace("'", "''")),"V_COMPANY",DbConnection, this);

				if(Tables[TableName].Rows.Count==0)
				{
					TableInfo.InsertData(this, DbConnection);
					// -1 marks the single blank row as one to be inserted.
					Tables["SYS_CENTER_REGION_SET"].Rows[0]["CRS_ID"]=-1;//设置为插入
				}
			}
			else
				base.FillUpdateTables(key, style);
		}

		public override void SetErrorData(UpdateKind kind)
		{
			base.SetErrorData(kind);
			// After an error, the company row is reloaded from the ID in the query string, as on
			// the update page.
			this.BrowseInfo.ChangeSql(string.Format("SELECT * FROM V_COMPANY WHERE ORG_ID='{0}'",this.QueryString["ID"].ToString().Replace("'", "''")),"V_COMPANY",DbConnection, this);
		}
		
		protected override void SetUpdateMode(SQLTableInfo info, ref UpdateMode mode)
		{
			// Every table gets UpdateMode.Delete, whatever info is passed in.
			mode=UpdateMode.Delete;
		}
		
		protected override void FillUpdateTables(DataSet postDataSet)
		{			
			TableInfo.SetCommands(AdapterCommand.All, DbConnection);
			// QueryString["ID"] must be present; its value becomes comID for OnUpdating.
			comID=QueryString["ID"].ToString();
			TableInfo.FillData(this, DbConnection, "WHERE CRS_CENTER_ID = '" + comID.Replace("'", "''") + "'");			
		}
		/// 根据Page参数，返回相应的XSL文件，不检查有效性
		public override string GetXslFile(PageStyle style, bool isIe)
		{
			return IeXslFiles[(int)style];
			
		}


		protected override void OnUpdating(UpdatingEventArgs e)
		{
			switch (e.Status) 
			{
				case UpdateKind.Insert:
					// Both inserted and updated rows take the center ID from comID, tying each one
					// to the center being edited.
					e.Row["CRS_CENTER_ID"] = comID;	//插入
					break;
				case UpdateKind.Update:
					e.Row["CRS_CENTER_ID"] = comID;
					break;
			}
		}
        #region CheckIsNumberErrorObject
		/// <summary>
		/// The message is the field's display text followed by "必须为数字".
		/// </summary>
		public class CheckIsNumberErrorObject: BaseErrorObject
		{
			public CheckIsNumberErrorObject(string tableName, string fieldName, string description, int position)
				:base(tableName, fieldName, description +"必须为数字", position)
			{
			}
		}
		#endregion

		#region CheckNumberConstraint
		/// <summary>
		/// 检查检查项是否为数字.
		/// </summary>
		public class CheckNumberConstraint: BaseConstraint
		{
			public CheckNumberConstraint(string tableName, string fieldName, string description)
				: base(tableName, fieldName, description)
			{
			}

			public override BaseErrorObject NewErrorObject(int position)
			{
				return new MaintenanceCenterDateDataSet.CheckIsNumberErrorObject(TableName, FieldName, DisplayName, position);
			}

			/// <summary>
			/// 检查检查项是否为数字.
			/// </summary>
			/// <param name="value"></param>
			/// <param name="position"></param>
			/// <returns></returns>
			public override bool CheckError(string value, int position)
			{
				try
				{
					// Any parse failure, whether format or overflow, is caught and returns false.
					// For example, "0571" passes, while "12a" and "3.5" fail.
					int.Parse(value);
				}
				catch
				{
					return false;
				}
				return true;
			}

			public override string GetJavaScript()
			{
				// An empty string means this constraint adds no client-side script.
				return string.Empty;
			}
		}
		#endregion


		#endregion
	}
}
