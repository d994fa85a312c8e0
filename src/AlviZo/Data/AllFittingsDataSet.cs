/*
 * Describes the fittings view V_FITTINGS as an XmlDataSet. The constructor names the view, key and
 * columns, ties the set to function node 193 and registers two lookup fields. The overrides add
 * code tables, give the stylesheet for each page style and give the sort columns. Only the list
 * page style has a stylesheet; every other style maps to an empty name.
 */
using System.Collections.Specialized;
using System.Data;
using System.Web.UI;
using Elderel.Library2.Data;
using Elderel.Library2.Core;
using Elderel.Library2.Security;
using Elderel.Library2.Web;
using Elderel.Library2.Utility;
using Elderel.Library2.Exceptions;
using Elderel.Organization.Inf;

namespace Elderel.AlviZo.Data
{	
	/// <summary>
	/// 所有配件资料,包括通用件 , AllFittings
	/// </summary>
	[DataSet("AllFittings", Description = "所有配件资料，包括通用件" , Author = " devA ", CreateDate = "2004-08-30")]
	public class AllFittingsDataSet : XmlDataSet
	{
		public AllFittingsDataSet()
		{
			//TableName		: 表名称
			//KeyFields		: 关键字，用逗号分隔
			//Fields		: 普通字段，用逗号分隔
			TableName = "V_FITTINGS";
			KeyFields = "FT_ID";	//KeyFields
			
			Fields = "*";
			
			//添加提交表,如不加入提交表，提交时不执行任何操作
			TableInfo.ResolveDataSet = null;    
		    
			SupportFunction = true;		//设置此DATASET是否与功能节点有联系

			this.FunctionKey = 193;		//会检查此功能点的权限，并产生ButtonPanel
			
			// Both product-code columns, FT_PC_ID and MAIN_PC_ID, are registered against the same
			// "CPCODE" lookup with an empty display name.
			MidSearchFields.Add("V_FITTINGS", "FT_PC_ID", "", "CPCODE");

			MidSearchFields.Add("V_FITTINGS", "MAIN_PC_ID", "", "CPCODE");
		}
		
		#region 定义接口常量
		/// <summary>
		/// 定义索引类型名
		/// </summary>
		public const string CLASS_ALIAS_NAME = "AllFittings";
		#endregion
		
		#region 覆盖方法

		/// <summary>
		/// 增加自身的代码表
		/// 继承此方法，可增加代码表，调用
		/// 此方法将调用代码类型字典BaseCodeDictionary
		/// BaseCodeDictionary是抽象类，必须实现GetDataSet()
		/// 如果继承此方法，要首先调用父方法
		/// </summary>
		protected override void AddCodeTable(StringCollection codeTables)
		{
			// The base tables are added first, so the five fittings code tables are appended after
			// them.
			base.AddCodeTable(codeTables);
			codeTables.Add("CD_CONTROL_TYPE");
			codeTables.Add("CD_FITTINGS_COLOR");
			codeTables.Add("CD_FITTINGS_POSITION");
			codeTables.Add("CD_FITTINGS_UNIT");
			codeTables.Add("CD_FITTING_REPORT_CAT");
		}

		/// <summary>
		/// //IE Xsl 文件 -- 必须重载
		/// </summary>
		private string[] IeXslFiles = new string[]
			{"", "", "", "", "", "Fittings/AllFittingsList.xslt"};

		/// 根据Page参数，返回相应的XSL文件，不检查有效性
		public override string GetXslFile(PageStyle style, bool isIe)
		{
			// The style is used as a raw array index. Style value 5 yields the list stylesheet,
			// values 0 to 4 yield an empty string, and a value above 5 throws
			// IndexOutOfRangeException.
			return this.IeXslFiles[(int)style];
		}

		/// <summary>
		/// 根据Style，返回对应的DataTable建立Where条件的字段名
		/// </summary>
		private const string CHAR_ORDER_FIELD_NAME = "FT_ID";
		/// <summary>
		/// Character ordering uses the key column FT_ID.
		/// </summary>
		public override string CharOrderFieldName
		{
			get{return CHAR_ORDER_FIELD_NAME;}	//返回字符
		}

		/// <summary>
		/// 根据index返回字符,必须是[0，39]之间的整数，其他情况将返回第一个字段名
		/// 表在排序时使用此方法
		/// </summary>
		private string[] fFieldNames	= new string[]
			{"FT_ID","FT_ID", "FT_PC_ID","MAIN_PC_ID","FT_FULL_NAME","FT_COLOR",
			 "FT_PRICE1", "FT_PRICE2", "FT_PRICE3", "FT_UNIT", "FT_IS_STOP"};
		public override string GetOrderFieldName(int index)
		{
			// Indexes 1 to 10 pick the matching column, e.g. 4 gives FT_FULL_NAME and 10 gives
			// FT_IS_STOP. Index 0, negatives and 11 or more fall back to FT_ID, which is also
			// entry 1.
			if(index < 1 || index >= fFieldNames.Length)
				return fFieldNames[0];
			else
				return fFieldNames[index];
		}
		#endregion	
	}

}
