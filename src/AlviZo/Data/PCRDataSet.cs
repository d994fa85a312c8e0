/*
 * Maintains the region tree in SYS_PCR through TreeDataSet, whose constructor receives the ID,
 * parent, layer and leaf column names. Deletes go through FillUpdateTables: a region with children
 * is refused with a private error page. Otherwise the base delete runs and the table info is taken
 * out of the collection, and CommittingData adds it back before a commit. Inserts get a new ID,
 * and a missing parent becomes -1, the value the list filter uses for top-level regions.
 * SelectChildPCRDataSet reads the same table for picking child regions by PCR_PARENT.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Web.UI;
using System.ComponentModel;
using Elderel.Library2.Data;
using Elderel.Library2.Core;
using Elderel.Library2.Security;
using Elderel.Library2.Web;
using Elderel.Library2.Utility;
using Elderel.Library2.Exceptions;
using Elderel.Organization.Inf;

namespace  Elderel.AlviZo.Data
{    
    #region PcrDataSet
	/// <summary>
	/// PcrDataSet 维护地区代码
	/// </summary>
    [DataSet("PcrDataSet",Description="地区维护",Author="devC",CreateDate="2004-5-24")] 
    public class PCRDataSet : TreeDataSet
    {
        private string[] IeXslFiles = new string[]
		{
			"", 
			"PcrDataSet/PcrDataSetInsert.xslt", 
			"PcrDataSet/PcrDataSetUpdate.xslt", 
			"", 
			"PcrDataSet/PcrDataSetDetail.xslt", 
			"PcrDataSet/PcrDataSetList.xslt"
		};
		/// <summary>
		/// Entry 0 is the fallback used by GetOrderFieldName and the value returned by
		/// CharOrderFieldName.
		/// </summary>
		private string[] fFieldNames	= new string[]
			{
				"PCR_NAME",	//0,default
				"PCR_NAME",	//1
				"PCR_LEVEL"		//2
			};
		
		#region constructor
        /// <summary>
        /// The four names tell the tree base which columns hold the node ID, parent ID, layer and
        /// leaf flag.
        /// </summary>
        public PCRDataSet() : base("PCR_ID","PCR_PARENT","PCR_LAYER","PCR_IS_LEAF")
		{
			
			//TableName		: 表名称
			//KeyFields		: 关键字，用逗号分隔
			//Fields		: 普通字段，用逗号分隔
			TableName = "SYS_PCR";
			KeyFields = "PCR_ID";
			Fields = "PCR_ID,PCR_NAME,PCR_LAYER,PCR_PARENT,PCR_IS_LEAF,PCR_CODE";
			//添加提交表,如不加入提交表，提交时不执行任何操作
			TableInfo.ResolveDataSet = this;
			ResourceFile="";
			ResourceName="";
		
			Constraints.Add(new NotEmptyConstraint("SYS_PCR", "PCR_NAME", "名称"));
			// PCR_PARENT is registered as a lookup against "SSXX", one of the caches cleared in
			// OnUpdating.
			MidSearchFields.Add("SYS_PCR", "PCR_PARENT", "上级地区", "SSXX");

			SupportFunction = true;
			this.FunctionKey = 44;
			
		}
		#endregion
		
		#region 定义接口常量
        /// <summary>
        /// 定义索引类型名
        /// </summary>
        public const string CLASS_ALIAS_NAME ="PcrDataSet";
		#endregion

		#region 覆盖方法

        /// <summary>
		/// 增加自身的代码表
		/// 继承此方法，可增加代码表，调用
		/// 此方法将调用代码类型字典BaseCodeDictionary
		/// BaseCodeDictionary是抽象类，必须实现GetDataSet()
		/// 如果继承此方法，要首先调用父方法
		/// </summary>
        protected override void AddCodeTable(System.Collections.Specialized.StringCollection codeTables)
        {
			base.AddCodeTable(codeTables);
        }

      #region Event

		/// <summary>
		/// 初始化数据要添加到DataSet的表,如有多个将依次被调用
		/// 参数是外部传进来的，由Provider决定如何解释key
		/// 适用于直接连接数据源的情况
		/// </summary>
		/// <param name="key">参数序列</param>
		protected override void FillUpdateTables(object key, PageStyle style)
		{
			if(style == PageStyle.Delete)
			{
				// Counts the direct children of the region by comparing PCR_PARENT with the key,
				// with single quotes doubled.
				string cmdStr = string.Format("SELECT COUNT(*) AS COUNTS FROM SYS_PCR WHERE (PCR_PARENT = '{0}')",key.ToString().Replace("'", "''"));
				int counts = int.Parse(DataSetUtil.ExecuteScalar(cmdStr, base.DbConnection).ToString());

				// A single child, i.e. a count of 1, is enough to throw DeleteErrorException
				// before anything is deleted.
				if(counts >0)
					throw new DeleteErrorException();

				base.Delete(key.ToString());

				// Removed after the delete; CommittingData adds the same TableInfo back.
				this.TableInfoCollection.Remove(TableInfo); //remove the delete table
			}
			else base.FillUpdateTables(key, style);
		}
		
		

		
		/// <summary>
		/// 提交数据以前所作的事情，对DataSet中各个表的修改，对表的添加等，
		/// 子类应继承过本方法，以确提交不会出现异常
		/// 父类做的事：凡是Row.RowState == System.Data.DataRowState.Deleted的表，均不校验
		/// </summary>
		protected override void CommittingData()
		{
			// Puts back the TableInfo that the delete branch of FillUpdateTables removed from the
			// collection.
			this.TableInfoCollection.Add(TableInfo);
		}

		protected override void FillListTables(SQLTableInfo viewInfo,
											   string sqlCon,
											   string order, 
											   int pageNumber, int pageSize , 
											   bool isPost)
		{
			// The filter is appended to whatever condition text came in, limiting the list to
			// regions whose parent is -1.
			sqlCon += "WHERE PCR_PARENT = '-1'";
			// int.MaxValue replaces the requested page size, so all top-level regions come back on
			// one page.
			base.FillListTables(viewInfo, sqlCon, order, pageNumber ,int.MaxValue,isPost);
		}
		
		protected override void AddDetailListTable(StringCollection detailTables, StringCollection detailCodeTables, object key)
		{
			base.AddDetailListTable(detailTables, detailCodeTables, key);
		}
		
		/// <summary>
		/// OnUpdating事件，更新时要执行的程序
		/// </summary>
		/// <param name="e">UpdatingEventArgs</param>
		protected override void OnUpdating(UpdatingEventArgs e)
		{
			// The five caches are cleared before the switch, so this happens for every status,
			// including deletes.
			MidSearchItem.CancelCache("Prov");
			MidSearchItem.CancelCache("City");
			MidSearchItem.CancelCache("County");
			MidSearchItem.CancelCache("Village");
			MidSearchItem.CancelCache("SSXX");
            
			switch (e.Status) 
			{
				
				case UpdateKind.Insert:
					// The new ID comes from UniIdProc for table SYS_PCR and overwrites any posted
					// PCR_ID.
					e.Row["PCR_ID"]	  = UniIdProc.Execute(this.DbConnection, "SYS_PCR");
					if(StringUtil.IsEmpty(e.Row["PCR_PARENT"].ToString()))
						e.Row["PCR_PARENT"] = -1;
					//let inherited dataset process add dataset structly
					//inherited dataset'OnUpdating must smaller than this ,and can't use e.Handled = true;
					SetAddedRow(e.Row);
					break;
				case UpdateKind.Update:
                    break;
            }
        }

		#endregion

		#region XslFile
		/// <summary>
		/// 根据Page参数，返回相应的XSL文件，不检查有效性
		/// </summary>
		public override string GetXslFile(PageStyle style, bool isIe)
		{
			return IeXslFiles[(int)style];
		}
		
		public override string CharOrderFieldName
		{
			get{return fFieldNames[0];}	//由于默认的地区代码太无规律，改成按名称排序
		}

		public override string GetOrderFieldName(int index)
		{
			// Only index 2 selects PCR_LEVEL; every other index gives PCR_NAME.
			if(index < 1 || index >= fFieldNames.Length)
				return fFieldNames[0];
			else
				return fFieldNames[index];
		}
        #endregion
        #endregion

		#region exception
		/// <summary>
		/// 删除地区出错，必须先删除其下级地区
		/// </summary>
		private class DeleteErrorException : ErrorPageException
		{
			public DeleteErrorException():base()
			{
				base.ErrorBody = "该地区下仍然有子地区存在，不能删除。请先删除其所有子地区再执行此操作";
				// ErrorTitle and PageTitle both get the same heading.
				base.ErrorTitle =base.PageTitle ="删除错误！";
			}
		}
		#endregion
    }
    #endregion

    #region SelectChildPCR
	/// <summary>
	/// PcrDatSet 根据上线地区 选择地区
	/// </summary>
    [DataSet("SelectChildPCR",Description="选择下级SX",Author="devC",CreateDate="2003-11-3")]
    public class SelectChildPCRDataSet : SelectChildCateBaseDataSet
    {
		/// <summary>
		/// Only the table, displayed fields and parent column are set here; the selection itself
		/// comes from SelectChildCateBaseDataSet.
		/// </summary>
		public SelectChildPCRDataSet()
		{			
			TableName		= "SYS_PCR";
			//设置要显示的字段
			FieldNames = "PCR_ID,PCR_NAME,PCR_LAYER,PCR_PARENT,PCR_IS_LEAF,PCR_CODE";
			//设置父ID列
			ParentIDField	= "PCR_PARENT";
		}
		
		/// 定义索引类型名
		public const string CLASS_ALIAS_NAME = "SelectChildPCR";
    }
    #endregion
}
