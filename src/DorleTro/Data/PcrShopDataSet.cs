/*
 * Maintains service-station distances for regions in SYS_PCR_SHOP. Each row names a province,
 * city, county and village from SYS_PCR, a shop and a distance. On edit and detail pages, GetArea
 * reads the row again and loads matching SYS_PCR entries into CD_PROVINCE, CD_CITY, CD_COUNT and
 * CD_VILLAGE. FillUpdateTables then loads the shop's organization name into CD_PS_SHOP. The insert
 * page loads only the province list. List pages register the four region columns as lookups, and
 * inserts take a new PS_ID from UniIdProc.
 */
using System.Collections.Specialized;
using System.Data;
using System.Web.UI;
using Elderel.Library2.Data;
using Elderel.Library2.Core;
using Elderel.Library2.Security;
using Elderel.Library2.Utility;

namespace Elderel.DorleTro.Data
{	
	/// <summary>
	/// PcrShopDataSet dataset of SYS_PCR_SHOP 区域服务站里程
	/// </summary>
	[DataSet("PcrShopDataSet", Description= "地区维修站里程" , Author = " devC ", CreateDate = "2003-05-25")]
	public class PcrShopDataSet : XmlDataSet
	{
		public PcrShopDataSet()
		{
			//TableName		: 表名称
			//KeyFields		: 关键字，用逗号分隔
			//Fields		: 普通字段，用逗号分隔
			TableName = "SYS_PCR_SHOP";
			// PS_ID serves as both key field and character order field through the same constant.
			KeyFields = CHAR_ORDER_FIELD_NAME;			
			Fields = "PS_ID,PS_PRV,PS_CITY,PS_COUNT,PS_VILLAGE,PS_SHOP_ID,PS_DISTANCE";
			//添加提交表,如不加入提交表，提交时不执行任何操作
			TableInfo.ResolveDataSet = this;
			ResourceFile="";
			ResourceName="Resx.PcrShop";
			
			Constraints.Add(new NotEmptyConstraint(TableName, "PS_SHOP_ID", RcManager.GetString("PS_SHOP_ID")));

			MidSearchFields.Add(TableName, "PS_SHOP_ID", RcManager.GetString("PS_SHOP_ID"), "SHOP");

			//添加功能节点
			this.SupportFunction = true;		//设置此DATASET是否与功能节点有联系
			this.FunctionKey = 45;
						
		}

		protected override void FillListTables(SQLTableInfo viewInfo, string sqlCon, string order, int pageNumber, int pageSize , bool isPost)
		{
			// These four lookups are added on each list fill rather than in the constructor.
			MidSearchFields.Add(TableName, "PS_PRV", RcManager.GetString("PS_PRV"), "Prov");
			MidSearchFields.Add(TableName, "PS_CITY", RcManager.GetString("PS_CITY"), "City");
			MidSearchFields.Add(TableName, "PS_COUNT", RcManager.GetString("PS_COUNT"), "County");
			MidSearchFields.Add(TableName, "PS_VILLAGE", RcManager.GetString("PS_VILLAGE"), "Village");
			base.FillListTables(viewInfo, sqlCon, order, pageNumber, pageSize, isPost);
		}
		#region 定义接口常量
		/// <summary>
		/// 定义索引类型名
		/// </summary>
		public const string CLASS_ALIAS_NAME = "PcrShopDataSet";
		/// <summary>
		/// 定义索引生成的字段名(非数据库中提供的字段, 此字段需要添加MIDITEM中)
		/// </summary>
		private const string CHAR_ORDER_FIELD_NAME = "PS_ID";
		#endregion

		#region 覆盖方法

		protected override void AddCodeTable(StringCollection codeTables)
		{
			base.AddCodeTable(codeTables);
		}

		private void GetArea(object key,PageStyle style)
		{
			string strSql="";
			DataSet ds = new DataSet();
			// The stored row is read into a separate DataSet, ds, and the code-table queries below
			// use its values.
			DataRow dr = TableInfo.SetKeyValueAndFill(DbConnection, key, ds);
						
			if(style == PageStyle.Update)
			{
				// The province list holds every top-level region, those with parent -1, whatever
				// the row contains.
				strSql = "SELECT CODE_VALUE=PCR_ID,CODE_NAME=PCR_NAME FROM SYS_PCR WHERE PCR_PARENT = '-1'";
				BrowseInfo.ChangeSql(strSql, "CD_PROVINCE", DbConnection, this);

				if(dr["PS_PRV"].ToString() != null && dr["PS_PRV"].ToString() != "")
				{
					// Each lower list holds the children of the level above whose PCR_LAYER has
					// the given length: 6 for cities, 9 for counties and 12 for villages.
					strSql = "SELECT CODE_VALUE=PCR_ID,CODE_NAME=PCR_NAME FROM SYS_PCR WHERE LEN(PCR_LAYER) = 6 AND PCR_PARENT = '" + dr["PS_PRV"].ToString().Replace("'", "''") + "'";
					BrowseInfo.ChangeSql(strSql, "CD_CITY", DbConnection, this);
				}

				// With no city stored, CD_COUNT is not loaded, and likewise CD_VILLAGE without a
				// county. PS_VILLAGE itself needs no list of children.
				if(dr["PS_CITY"].ToString() != null && dr["PS_CITY"].ToString() != "")
				{
					strSql = "SELECT CODE_VALUE=PCR_ID,CODE_NAME=PCR_NAME FROM SYS_PCR WHERE LEN(PCR_LAYER) = 9 AND PCR_PARENT = '" + dr["PS_CITY"].ToString().Replace("'", "''") + "'";
					BrowseInfo.ChangeSql(strSql, "CD_COUNT", DbConnection, this);
				}

				if(dr["PS_COUNT"].ToString() != null && dr["PS_COUNT"].ToString() != "")
				{
					strSql = "SELECT CODE_VALUE=PCR_ID,CODE_NAME=PCR_NAME FROM SYS_PCR WHERE LEN(PCR_LAYER) = 12 AND PCR_PARENT = '" + dr["PS_COUNT"].ToString().Replace("'", "''") + "'";
					BrowseInfo.ChangeSql(strSql, "CD_VILLAGE", DbConnection, this);
				}
			}
			else if(style == PageStyle.Detail)
			{
				// Detail pages get just the one selected region per code table; empty values and
				// -1 are skipped.
				if(dr["PS_PRV"].ToString() != null && dr["PS_PRV"].ToString() != "" && dr["PS_PRV"].ToString() != "-1")
				{
					strSql = "SELECT CODE_VALUE=PCR_ID,CODE_NAME=PCR_NAME FROM SYS_PCR WHERE  PCR_ID = '" + dr["PS_PRV"].ToString().Replace("'", "''") + "'";
					BrowseInfo.ChangeSql(strSql, "CD_PROVINCE", DbConnection, this);
				}

				if(dr["PS_CITY"].ToString() != null && dr["PS_CITY"].ToString() != "" && dr["PS_CITY"].ToString() != "-1")
				{
					strSql = "SELECT CODE_VALUE=PCR_ID,CODE_NAME=PCR_NAME FROM SYS_PCR WHERE PCR_ID = '" + dr["PS_CITY"].ToString().Replace("'", "''") + "'";
					BrowseInfo.ChangeSql(strSql, "CD_CITY", DbConnection, this);
				}

				if(dr["PS_COUNT"].ToString() != null && dr["PS_COUNT"].ToString() != "" && dr["PS_COUNT"].ToString() != "-1")
				{
					strSql = "SELECT CODE_VALUE=PCR_ID,CODE_NAME=PCR_NAME FROM SYS_PCR WHERE PCR_ID = '" + dr["PS_COUNT"].ToString().Replace("'", "''") + "'";
					BrowseInfo.ChangeSql(strSql, "CD_COUNT", DbConnection, this);
				}
		
				if(dr["PS_VILLAGE"].ToString() != null && dr["PS_VILLAGE"].ToString() != "" && dr["PS_VILLAGE"].ToString() != "-1")
				{
					strSql = "SELECT CODE_VALUE=PCR_ID,CODE_NAME=PCR_NAME FROM SYS_PCR WHERE PCR_ID = '" + dr["PS_VILLAGE"].ToString().Replace("'", "''") + "'";
					BrowseInfo.ChangeSql(strSql, "CD_VILLAGE", DbConnection, this);
				}
			}
		}

		protected override void FillUpdateTables(object key, PageStyle style)
		{
			base.FillUpdateTables(key, style);
			// GetArea runs only for the Update and Detail styles; other styles still load the shop
			// name below.
			if(style == PageStyle.Update || style == PageStyle.Detail)
				GetArea(key, style);
			// Reads the first row of this set's table, so the base fill must have loaded at least
			// one row.
			DataRow dr = Tables[TableName].Rows[0];

			string strSql = "SELECT CODE_VALUE = ORG_ID,CODE_NAME = ORG_NAME FROM SYS_ORGANIZATION WHERE ORG_ID = '" + dr["PS_SHOP_ID"].ToString().Replace("'", "''") + "'";
			// CD_PS_SHOP gets the organization row whose ORG_ID equals the stored PS_SHOP_ID.
			BrowseInfo.ChangeSql(strSql, "CD_PS_SHOP", DbConnection, this);
		}
	
		
		protected override void FillInsertTables(bool isPost)
		{
			// The province list is loaded only on first display, not when the insert form is
			// posted back.
			if(!isPost)
			{
				string strSql = "SELECT CODE_VALUE=PCR_ID,CODE_NAME=PCR_NAME FROM SYS_PCR WHERE PCR_PARENT = '-1'";
				BrowseInfo.ChangeSql(strSql, "CD_PROVINCE", DbConnection, this);
			}

			base.FillInsertTables(isPost);
		}

		protected override void FillUpdateTables(DataSet updateSet)
		{
			base.FillUpdateTables(updateSet);
		}

		/// <summary>
		/// OnUpdating事件，更新时要执行的程序
		/// </summary>
		/// <param name="e">UpdatingEventArgs</param>
		protected override void OnUpdating(UpdatingEventArgs e)
		{
			switch (e.Status) 
			{
				case UpdateKind.Insert:
					//onlyid
					e.Row[this.KeyFields] = UniIdProc.Execute(this.DbConnection, "SYS_PCR_SHOP");
					break;
				case UpdateKind.Update:
					break;
			}
		}
		#endregion
		#region XslFile

		/// <summary>
		/// IE Xsl 文件 -- 必须重载
		/// </summary>
		private string[] IeXslFiles = new string[]
		{
			"", 
			"PcrShop/PcrShopInsert.xslt", 
			"PcrShop/PcrShopUpdate.xslt", 
			"", 
			"PcrShop/PcrShopDetail.xslt", 
			"PcrShop/PcrShopList.xslt"
		};

		/// <summary>
		/// 根据Style，返回对应的DataTable建立Where条件的字段名
		/// </summary>
		public override string CharOrderFieldName
		{
			get{return CHAR_ORDER_FIELD_NAME;}	//返回字符
		}

		/// <summary>
		/// 根据index返回字符,必须是[0，39]之间的整数，其他情况将返回第一个字段名
		/// 表在排序时使用此方法
		/// </summary>
		private string[] fFieldNames	= new string[]{"PS_PRV", "PS_PRV", "PS_CITY", "PS_COUNT", "PS_VILLAGE", "PS_SHOP_ID", "PS_DISTANCE"};
		public override string GetOrderFieldName(int index)
		{
			// Indexes 1 to 6 map directly, e.g. 5 gives PS_SHOP_ID and 6 gives PS_DISTANCE. Any
			// other index gives PS_PRV.
			if(index < 1 || index >= fFieldNames.Length)
				return fFieldNames[0];
			else
				return fFieldNames[index];
		}

		/// 根据Page参数，返回相应的XSL文件，不检查有效性
		public override string GetXslFile(PageStyle style, bool isIe)
		{
			// Style values 1, 2, 4 and 5 have stylesheets; 0 and 3 give an empty string, and
			// values above 5 throw IndexOutOfRangeException.
			return IeXslFiles[(int)style];
		}
		#endregion	
	}

}
