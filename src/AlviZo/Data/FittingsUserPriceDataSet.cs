/*
 * Edits the user price FT_PRICE3 of one fitting in SYS_FITTINGS. Both page-fill overrides first
 * check sub-function right "21"/"32". On submit the current database row is reloaded by the posted
 * FT_ID, and the constraints require a price of at least 0.0001. OnUpdating then stamps the
 * updating user and time, and the return link is built from the posted key.
 */
using System;
using System.Data;
using System.Web.UI;
using Elderel.Library2.Data;
using Elderel.Library2.Exceptions;
using Elderel.Library2.Utility;
using Elderel.Library2.Core;
using Elderel.Library2.Security;

namespace Elderel.AlviZo.Data
{	
	/// <summary>
	/// FittingsUpdate 的摘要说明。调用户价
	/// </summary>
	[DataSet("FittingsUserPrice" , Description= "调用户价" , Author = " devA ", CreateDate="2005-01-18")]	

	public class FittingsUserPriceDataSet : XmlDataSet
	{
		public FittingsUserPriceDataSet()
		{
			
			//TableName		: 表名称
			//KeyFields		: 关键字，用逗号分隔
			//Fields		: 普通字段，用逗号分隔
			TableName = "SYS_FITTINGS";
			KeyFields = "FT_ID";
			Fields = "FT_ID, FT_CODE,FT_PC_ID, FT_PC_CODE, FT_NAME, FT_SHORT_NAME, FT_DESC, FT_COLOR, FT_PRICE1, FT_PRICE2, FT_PRICE3,FT_CONTROL_TYPE, FT_UNIT, FT_TECH, FT_POSITION, FT_IS_STOP, FT_REPORT_CAT,FT_NOTE,FT_GUARANTEE_MONTH,FT_FILE_NAME,FT_CREATE_ID,FT_CREATE_DATE,FT_UPDATE_ID,FT_UPDATE_DATE";
			//添加提交表,如不加入提交表，提交时不执行任何操作
			TableInfo.ResolveDataSet = null; 
			ResourceFile="";
			ResourceName="Resx.Fittings";
			
			//check notempty
			Constraints.Add(new NotEmptyConstraint("SYS_FITTINGS", "FT_PRICE3", "用户价"));
		
			//check Range Between
			Constraints.Add(new DoubleRangeConstraint
				("SYS_FITTINGS", "FT_PRICE3",  "用户价" , 0.0001 ,double.MaxValue));
		}
		#region XslFile

		/// <summary>
		/// 定义索引类型名
		/// </summary>
		public const string CLASS_ALIAS_NAME = "FittingsUserPrice";
		/// <summary>
		/// IE Xsl 文件 -- 必须重载
		/// </summary>
		private string[] IeXslFiles = new string[]{"", "", "Fittings/UserPriceUpdate.xslt", "", "", ""};
	
		#endregion
		#region 事件过滤
		protected override void FillUpdateTables(object key, PageStyle style)
		{
			FunctionRight.CheckSubFunction("21","32");//检查更改权限
			base.FillUpdateTables(key, style);
		}

		/// <summary>
		/// 提交数据过滤器：设置要提交的表的字段属性，最好在此添加提交表(用于数据检查)
		/// 当调用end()是由引擎调用,设置好控件字段属性，准备提交
		/// 提交方法为CommitData()
		/// </summary>
		protected override void FillUpdateTables(DataSet updateSet)
		{
			FunctionRight.CheckSubFunction("21","32");//检查更改权限
			// The key comes from the first posted row of SYS_FITTINGS, so one fitting is handled
			// per submit.
			string key = PostDataSet.Tables["SYS_FITTINGS"]
				.Rows[0]["FT_ID"].ToString();
			// Single quotes in the key are doubled before going into the WHERE text, e.g. A'1
			// becomes 'A''1'. The base method is not called here.
			TableInfo.FillData(this, DbConnection, string.Format("WHERE {0} = '{1}'", "FT_ID",key.Replace("'", "''")));
		}

		/// <summary>
		/// OnUpdating事件，更新时要执行的程序
		/// </summary>
		/// <param name="e">UpdatingEventArgs</param>
		protected override void OnUpdating(UpdatingEventArgs e)
		{
			// Only updates of SYS_FITTINGS are stamped; inserts, deletes and other tables pass
			// unchanged.
			switch(e.TableName)
			{
				case "SYS_FITTINGS":
					switch (e.Status) 
					{
						case UpdateKind.Update:
							//添加,修改更改者和时间
							e.Row["FT_UPDATE_ID"]		= Info.UserID;
							e.Row["FT_UPDATE_DATE"]		= DateTime.Now;							
							break;
					}
					break;
			}
		}

		/// 根据Page参数，返回相应的XSL文件，不检查有效性
		public override string GetXslFile(PageStyle style, bool isIe)
		{
			return IeXslFiles[(int)style];
		}
        


		//获得缺省返回页面
		public override string GetDefaultPage(PageStyle style, bool isPost)
		{
			if(isPost)
				return "../Library/WebDetailPage.aspx?Source=Fittings&ID=" +
					PostDataSet.Tables[TableName].Rows[0][this.KeyFields].ToString();
			else
				return base.GetDefaultPage(style, isPost);
		}
		#endregion
	}
}
