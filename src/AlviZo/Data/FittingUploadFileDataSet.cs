/*
 * Stores an uploaded picture file against an existing fitting row in SYS_FITTINGS. There are two
 * paths. On the standard update page, OnUpdating hands the posted row to a FileHandler and keeps
 * its FT_ID so GetDefaultPage can link back to that fitting's detail page. UploadFile loads the
 * row itself by the form's FT_ID, fills the file columns, prepares the update command and commits.
 * Both paths map the same four file columns on the handler, and ftID is the state shared between
 * calls.
 */
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using Elderel.Library2.Data;
using Elderel.Library2.Security;
using Elderel.Library2.Core;
using Elderel.Library2.Web;
using Elderel.Library2.Utility;
using Elderel.Library2.Exceptions;
using Elderel.Organization.Inf;

namespace Elderel.AlviZo.Data
{	
	/// <summary>
	/// 配件图片上传,FittingUploadFile
	/// </summary>
	[DataSet("FittingUploadFile", Description= "配件图片上传" , Author = "devA", CreateDate = "2004-04-01")]
	public class FittingUploadFileDataSet : XmlDataSet
	{
		public FittingUploadFileDataSet()
		{
			//TableName		: 表名称
			//KeyFields		: 关键字，用逗号分隔
			//Fields		: 普通字段，用逗号分隔
			TableName = "SYS_FITTINGS";
			KeyFields = "FT_ID";	//KeyFields
			Fields = "FT_ID, FT_FILE_NAME, FT_FILE_CONTENT_TYPE, FT_FILE_SIZE";	
			
			//添加提交表,如不加入提交表，提交时不执行任何操作
			TableInfo.ResolveDataSet = this;    
			//设置不缓冲数据(默认缓冲数据)
			SupportCache = false;
		}
		
		public const string CLASS_ALIAS_NAME = "FittingUploadFile";
		private string ftID			= string.Empty;
		
		private string[] fFieldNames	= new string[]{"FT_ID"};
		//IE Xsl 文件 -- 必须重载
		private string[] IeXslFiles = new string[]
			{"", "", "Fittings/FTUploadFile.xslt", "", "", ""};

		#region new function
		/// <summary>
		/// After the base fill, the file name of the first loaded row is blanked, so the edit page
		/// starts without the stored name. This needs the base fill to have loaded at least one
		/// row.
		/// </summary>
		protected override void FillUpdateTables(object key, PageStyle style)
		{
			base.FillUpdateTables(key, style);
			this.Tables[this.TableName].Rows[0]["FT_FILE_NAME"]	   = "";
		}

		/// <summary>
		/// 提交数据过滤器：设置要提交的表的字段属性，最好在此添加提交表(用于数据检查)
		/// 当调用end()是由引擎调用,设置好控件字段属性，准备提交
		/// 提交方法为CommitData()
		/// </summary>
		protected override void FillUpdateTables(DataSet postDataSet)
		{
			base.FillUpdateTables(postDataSet);
		}

		/// <summary>
		/// OnUpdating事件，更新时要执行的程序
		/// </summary>
		/// <param name="e">UpdatingEventArgs</param>
		protected override void OnUpdating(Elderel.Library2.Data.UpdatingEventArgs e)
		{
			FileHandler fileHandler;
			switch (e.Status) 
			{
				case UpdateKind.Update:
					// Captured here so that GetDefaultPage, called after posting, can build the
					// return link for this fitting.
					ftID	= e.Row["FT_ID"].ToString();
					fileHandler = new FileHandler("SYS_FITTINGS");
					//指定文件标志字段
					fileHandler.FieldFileName = "FT_FILE_NAME";
					fileHandler.FieldFileContentType = "FT_FILE_CONTENT_TYPE";
					fileHandler.FieldFileSize = "FT_FILE_SIZE";
					fileHandler.FieldContent = "FT_FILE_CONTENT";

					// The handler receives the row and the current request, with the four column
					// names set above telling it where the file data goes.
					fileHandler.UploadFile(e.Row, Request);
					break;
			}			
		}
		

		/// <summary>
		/// With a single entry, every index returns FT_ID. An index below 1 falls to entry 0, and 1
		/// or more is already past the end.
		/// </summary>
		public override string GetOrderFieldName(int index)
		{
			if(index < 1 || index >= fFieldNames.Length)
				return fFieldNames[0];
			else
				return fFieldNames[index];
		}

		/// 根据Page参数，返回相应的XSL文件，不检查有效性
		public override string GetXslFile(PageStyle style, bool isIe)
		{
			// Only style value 2 has a stylesheet; the other values up to 5 give an empty string.
			return IeXslFiles[(int)style];
		}

		//获得缺省返回页面
		public override string GetDefaultPage(PageStyle style, bool isPost)
		{
			// On a post the link uses ftID as set by OnUpdating. Before any update row is
			// processed it is empty and the link ends with "ID=".
			if(isPost)
				return "../Library/WebDetailPage.aspx?Source=Fittings&ID=" + ftID ;
			else
				return base.GetDefaultPage(style, isPost);
		}
		
		public string UploadFile(System.Collections.Specialized.NameValueCollection form)
		{
			// FT_FILE_CONTENT is added to the field list here; the constructor's list leaves it
			// out.
			this.Fields="FT_ID,FT_FILE_NAME,FT_FILE_SIZE,FT_FILE_CONTENT_TYPE,FT_FILE_CONTENT";
			this.TableInfo.SetKeyValueAndFill(this.DbConnection, form["FT_ID"].ToString(), this);
			//是否有1条记录
			if(this.Tables[this.TableName].Rows.Count==0)
			{
				ErrorPageException e = new ErrorPageException();
				e.ErrorBody = "没有配件";
				e.ErrorTitle = "错误操作";
				throw e;
			}
			//上传文件
			FileHandler fileHandler = new FileHandler("SYS_FITTINGS");
			//指定文件标志字段
			fileHandler.FieldFileName = "FT_FILE_NAME";
			fileHandler.FieldFileContentType = "FT_FILE_CONTENT_TYPE";
			fileHandler.FieldFileSize = "FT_FILE_SIZE";
			fileHandler.FieldContent = "FT_FILE_CONTENT";

			fileHandler.UploadFile(this.Tables[this.TableName].Rows[0], Request);
			//更新文件
			this.TableInfo.SetCommands(AdapterCommand.Update, DbConnection);
			
			this.CommitData();
			
			// Returns the requested ID as posted, not a value read back from the database.
			return form["FT_ID"].ToString();
		}

		#endregion
	}
}
