/*
 * Uploads an attachment into one suffixed set of file columns on SYS_PRODUCT_CATEGORY. When the
 * form is shown, FillUpdateTables reads the attachment type from the request, loads only that
 * slot's metadata, and adds a FILE_ID table so the form can post the type back. On post,
 * PCUploadFilePage calls UploadFile, which reloads the row with the suffixed columns and has
 * FileHandler copy the uploaded file into it. It then commits through that single table info and
 * redirects to the category list. fFileID and pcID are shared between these calls on the same
 * instance.
 */
namespace Elderel.ProductCategoryBase
{
	using System.Collections.Specialized;
	using System.Data;
	using Elderel.Library2.Data;
	using Elderel.Organization.Inf;
	using Elderel.Library2.Web;
	using Elderel.Library2.Exceptions;
	using System.Resources;
	using System.Web;
	/// <summary>
	/// 产品型号上传附件的图片,说明
	/// </summary>
	[DataSetAttribute(PCUploadFileDataSet.CLASS_ALIAS_NAME,Description="产品图片上传",Author="DevB", CreateDate = "2004-11-8")]
	public class PCUploadFileDataSet:XmlDataSet
	{

		public const string CLASS_ALIAS_NAME = "PCUploadFile";

		private string fFileID = string.Empty;
		private string pcID = string.Empty;
		/// <summary>
		/// There is only one entry, so GetOrderFieldName returns PC_ID for every index.
		/// </summary>
		private string[]	fFieldNames	= new string[] {"PC_ID"};

		/// <summary>
		/// Only the slot at index 2 has a stylesheet; every other style maps to an empty path.
		/// </summary>
		private string[]	IeXslFiles	= new string[] {"",
															  "",
															  "ProductCategory/PCUploadFile.xslt",
															  "",
															  "",
															  ""};
		public PCUploadFileDataSet():base()
		{

			this.TableName = "SYS_PRODUCT_CATEGORY";
			this.KeyFields = "PC_ID";
			this.Fields = "PC_ID";

			this.TableInfo.ResolveDataSet = this;
			this.SupportCache = false;

		}


		protected override void FillUpdateTables(object key, PageStyle style)
		{


			fFileID = CheckFileID(Request["type"]);
			// Example: type "3" selects PC_ID, PC_FILE_NAME3, PC_FILE_CONTENT_TYPE3 and
			// PC_FILE_SIZE3, leaving the content column out.
			this.Fields = string.Format("PC_ID,PC_FILE_NAME{0},PC_FILE_CONTENT_TYPE{0}, PC_FILE_SIZE{0}", fFileID);			
			base.FillUpdateTables(key, style);
			// Expects the base fill to have loaded at least one row, and blanks the file name in
			// that row before rendering.
			this.Tables[TableName].Rows[0][string.Format("PC_FILE_NAME{0}", fFileID)] = "";			
			// FILE_ID carries the checked suffix as F_ID, which UploadFile later reads back from
			// the posted form.
			DataTable table = new DataTable("FILE_ID");
			table.Columns.Add("F_ID", typeof(string));
			DataRow row = table.NewRow();
			row["F_ID"] = fFileID;
			table.Rows.Add(row);			
			this.Tables.Add(table);	
		}

		protected override void FillUpdateTables(DataSet postDataSet)
		{
			base.FillUpdateTables(postDataSet);
		}		
		/// <summary>
		/// 修改时上传附件
		/// </summary>
		/// <param name="e">引发该事件的数据</param>
		protected override void OnUpdating(UpdatingEventArgs e)
		{
			switch (e.Status)
			{
				case UpdateKind.Insert:

					break;
				case UpdateKind.Update:
					// Update uploads into the row being saved using the unsuffixed columns; insert
					// does nothing.
					pcID = e.Row["PC_ID"].ToString();
					FileHandler fileHandler = new FileHandler("SYS_PRODUCT_CATEGORY");
					fileHandler.FieldFileName = "PC_FILE_NAME";
					fileHandler.FieldFileContentType = "PC_FILE_CONTENT_TYPE";
					fileHandler.FieldFileSize = "PC_FILE_SIZE";
					fileHandler.FieldContent = "PC_FILE_CONTENT";

					fileHandler.UploadFile(e.Row, Request);
					break;
				default:
					break;
			}
		}

		public override string GetOrderFieldName(int index)
		{
			if (index < 1 || index >= fFieldNames.Length)
				return fFieldNames[0];

			return fFieldNames[index];

		}

		public override string GetXslFile(PageStyle style, bool isIe)
		{


			return IeXslFiles[(int)style];
		}	

		public override string GetDefaultPage(PageStyle style,bool isPost)
		{
			return "../Library/WebListPage.aspx?Source=ProductCategory";
		}

		/// <summary>
		/// Returns the value unchanged after checking each character. Null and empty pass, while
		/// any character other than a letter, digit or underscore raises the error page.
		/// </summary>
		private static string CheckFileID(string fileID)
		{
			if (fileID != null)
			{
				foreach (char c in fileID)
				{
					if (!char.IsLetterOrDigit(c) && c != '_')
					{
						ErrorPageException ee = new ErrorPageException();
						ee.ErrorBody = "附件类型错误";
						ee.ErrorTitle = "错误操作";
						throw ee;
					}
				}
			}
			return fileID;
		}

		public string UploadFile(NameValueCollection form)
		{
			
			fFileID = CheckFileID(form["F_ID"]);
			pcID = form["PC_ID"];
	
			SQLTableInfo	tableInfo	= new SQLTableInfo(string.Format("PC_ID,PC_FILE_NAME{0},PC_FILE_CONTENT{0},PC_FILE_CONTENT_TYPE{0}, PC_FILE_SIZE{0}", fFileID),
				"PC_ID", "SYS_PRODUCT_CATEGORY", this);
			
			long pcNumber;
			// If PC_ID does not parse, pcNumber stays 0 and the query filters on PC_ID = 0.
			long.TryParse(pcID, out pcNumber);
			tableInfo.FillData(this, DbConnection, " where PC_ID = " + pcNumber);


			// When no row matches, an error page is raised before anything is uploaded.
			if (this.Tables[TableName].Rows.Count == 0)
			{
				ErrorPageException ee=new ErrorPageException();
				ee.ErrorBody="没有产品";
				ee.ErrorTitle="错误操作";
				throw ee;
			}

			FileHandler handle	= new FileHandler("SYS_PRODUCT_CATEGORY");
			handle.FieldFileName			= string.Format("PC_FILE_NAME{0}", fFileID);
			handle.FieldFileContentType	= string.Format("PC_FILE_CONTENT_TYPE{0}", fFileID);
			handle.FieldFileSize			= string.Format("PC_FILE_SIZE{0}", fFileID);
			handle.FieldContent			= string.Format("PC_FILE_CONTENT{0}", fFileID);

			handle.UploadFile(this.Tables[this.TableName].Rows[0], Request);

			// UPDATE commands are built for the suffixed column list. The collection is then
			// cleared and refilled so CommitData writes only through this table info.
			tableInfo.SetCommands(AdapterCommand.UPDATE, this.DbConnection);
			
			TableInfoCollection.Clear();
			TableInfoCollection.Add(tableInfo);
			this.CommitData();
	
			// Returns the raw posted PC_ID, which the page uses for its redirect.
			return pcID;
		}
	}

	/// <summary>
	/// 上传文件的Page类
	/// </summary>
	[WebPage(PCUploadFilePage.ALIAS_NAME,
		Description="产品图片上传",Author="DevB",CreateDate="2004-11-8"	)]
	public class PCUploadFilePage :WebBaseXmlPage
	{
		public const string ALIAS_NAME = "PCUploadFilePage";
		public PCUploadFilePage(System.Web.UI.Page webPage):base(webPage)
		{
			this.Source = new PCUploadFileDataSet();
		}

		protected override void InitializeData()
		{
			base.InitializeData ();
		}

		protected override void SetData() {}

		protected override void ProcessPostPage()
		{
			// Base post handling runs first and the upload second. Redirect with true ends the
			// response, so nothing after it runs.
			base.ProcessPostPage ();
			string pcID = ((PCUploadFileDataSet)this.Source).UploadFile(this.Request.Form);
			Response.Redirect("../Library/WebListPage.aspx?Source=ProductCategory&ID="+pcID,true);
		}
	}
}
