/*
 * Replaces one numbered attachment on a fault record. FillUpdateTables prepares the upload form
 * for the slot named by the type request value and records that slot number in a FILE_ID table. On
 * post, UploadFile reads the slot back as F_ID, loads the record, has FileHandler write the
 * uploaded file into that slot's columns, and commits. A slot value that is not all digits is
 * replaced by an empty string before it is formatted into column names.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Text.RegularExpressions;
using Elderel.Library2.Data;
using Elderel.Library2.Exceptions;
using Elderel.Organization.Inf;

namespace Elderel.AlviZo.Data
{
    [DataSet("PFUploadFile", Description = "故障维修详情上传",
        Author = "Developer2", CreateDate = "2004-11-8")]
    public class PFUploadFileDataSet : XmlDataSet
    {
        public const string CLASS_ALIAS_NAME = "PFUploadFile";
        private string fFileID = string.Empty;
        private string faultID = string.Empty;
        private string[] fFieldNames = new string[] { "PFR_ID" };
        /// <summary>
        /// Indexed by the numeric page style. Only index 2 names a stylesheet.
        /// </summary>
        private string[] IeXslFiles = new string[] { "", "", "ProdFault/PFUploadFile.xslt", "", "", "" };

        public PFUploadFileDataSet()
        {
            this.TableName = "SYS_PROD_FAULT_REASON";
            this.KeyFields = "PFR_ID";
            this.Fields = "PFR_ID,PFR_PHENO,PFR_TEST,PFR_FIX,PFR_CREATE_ID,PFR_CREATE_DATE,PFR_UPDATE_ID,PFR_UPDATE_DATE,PFR_FILE_NAME1";
            this.TableInfo.ResolveDataSet = this;
            this.SupportCache = false;
        }

        protected override void FillUpdateTables(object key, PageStyle style)
        {
            // Checks sub-function 02 of function 222 before anything is loaded. 222 is also the
            // FunctionKey of ProdFaultDataSet.
            this.FunctionRight.CheckSubFunction("02", "222");

            //type 为附件的序号
            fFileID = this.Request["type"];
            if (fFileID != null && !Regex.IsMatch(fFileID, "^[0-9]*$")) fFileID = string.Empty;
            // Narrows the loaded columns to the chosen slot; type=3 gives PFR_FILE_NAME3,
            // PFR_FILE_CONTENT_TYPE3 and PFR_FILE_SIZE3. A missing type formats as nothing and
            // selects the unsuffixed columns.
            this.Fields = string.Format("PFR_ID,PFR_FILE_NAME{0},PFR_FILE_CONTENT_TYPE{0}, PFR_FILE_SIZE{0}", fFileID);
            base.FillUpdateTables(key, style);
            // Runs after the base fill and blanks the stored file name for this slot in the first
            // loaded row.
            this.Tables[this.TableName].Rows[0][string.Format("PFR_FILE_NAME{0}", fFileID)] = "";

            // A one-row table carrying the slot number under F_ID, the same name UploadFile reads
            // from the posted form.
            DataTable fileIdTable = new DataTable("FILE_ID");
            fileIdTable.Columns.Add("F_ID", typeof(string));
            DataRow fileIdRow = fileIdTable.NewRow();
            fileIdRow["F_ID"] = fFileID;
            fileIdTable.Rows.Add(fileIdRow);
            this.Tables.Add(fileIdTable);
        }

        protected override void FillUpdateTables(DataSet postDataSet)
        {
            base.FillUpdateTables(postDataSet);
        }

        public override string GetOrderFieldName(int index)
        {
            if (index < 1 || index >= fFieldNames.Length) return fFieldNames[0];
            else return fFieldNames[index];
        }

        public override string GetXslFile(PageStyle style, bool isIe)
        {
            return IeXslFiles[(int)style];
        }

        public override string GetDefaultPage(PageStyle style, bool isPost)
        {
            // Returns to the fault detail page for the record named by the ID query value.
            return "../Library/WebDetailPage.aspx?Source=ProdFault&ID=" + this.Request.QueryString["ID"];
        }

        public string UploadFile(NameValueCollection form)
        {
            fFileID = form["F_ID"];
            if (fFileID != null && !Regex.IsMatch(fFileID, "^[0-9]*$")) fFileID = string.Empty;
            faultID = form["PFR_ID"];

            SQLTableInfo fileInfo = new SQLTableInfo(
                string.Format("PFR_ID,PFR_FILE_NAME{0},PFR_FILE_CONTENT{0},PFR_FILE_CONTENT_TYPE{0}, PFR_FILE_SIZE{0}", fFileID),
                "PFR_ID", "SYS_PROD_FAULT_REASON", this);
            // A missing PFR_ID in the form is queried as an empty id, with quotes doubled as in
            // the other queries.
            fileInfo.FillData(this, this.DbConnection, string.Format(" where PFR_ID = '{0}'", (faultID ?? string.Empty).Replace("'", "''")));

            // Stops with an error page when no row was loaded for the posted id, before any file
            // is read.
            if (this.Tables[this.TableName].Rows.Count == 0)
            {
                ErrorPageException error = new ErrorPageException();
                error.ErrorBody = "没有产品";
                error.ErrorTitle = "错误操作";
                throw error;
            }

            //保存上传的文件到对应的附件字段
            FileHandler handler = new FileHandler("SYS_PROD_FAULT_REASON");
            handler.FieldFileName = string.Format("PFR_FILE_NAME{0}", fFileID);
            handler.FieldFileContentType = string.Format("PFR_FILE_CONTENT_TYPE{0}", fFileID);
            handler.FieldFileSize = string.Format("PFR_FILE_SIZE{0}", fFileID);
            handler.FieldContent = string.Format("PFR_FILE_CONTENT{0}", fFileID);
            // Writes the uploaded file's name, content type, size and content into the first
            // loaded row, under the slot columns set just above.
            handler.UploadFile(this.Tables[this.TableName].Rows[0], this.Request);

            // Update commands are set, and the table list is cleared and refilled with this info
            // alone, so CommitData works only from these slot columns.
            fileInfo.SetCommands(AdapterCommand.Update, this.DbConnection);
            this.TableInfoCollection.Clear();
            this.TableInfoCollection.Add(fileInfo);
            this.CommitData();
            // The returned id is what PFUploadFilePage redirects to.
            return faultID;
        }
    }
}
