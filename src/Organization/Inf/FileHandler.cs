using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Web;
using Elderel.Library2.Core;
using Elderel.Library2.Utility;

namespace Elderel.Organization.Inf
{
	/// <summary>Stores an uploaded file into a row's name, type, size and content columns, and sends it back.</summary>
	public class FileHandler
	{
		private readonly string tableName, keyField;

		public FileHandler(string tableName) { this.tableName = tableName; }

		public FileHandler(string tableName, string keyField, string fieldFileName, string fieldFileContentType, string fieldFileSize, string fieldContent)
		{
			this.tableName = tableName; this.keyField = keyField;
			FieldFileName = fieldFileName; FieldFileContentType = fieldFileContentType; FieldFileSize = fieldFileSize; FieldContent = fieldContent;
		}

		public string FieldFileName { get; set; }
		public string FieldFileContentType { get; set; }
		public string FieldFileSize { get; set; }
		public string FieldContent { get; set; }

		/// <summary>Puts the request's first posted file into the row; with no file the row is left as it is.</summary>
		public void UploadFile(DataRow row, HttpRequest request)
		{
			if (request.Files.Count == 0 || request.Files[0].ContentLength == 0) return;
			HttpPostedFile file = request.Files[0];
			byte[] content = new byte[file.ContentLength];
			file.InputStream.Read(content, 0, content.Length);
			DataSetUtil.SetValue(row, FieldFileName, Path.GetFileName(file.FileName));
			DataSetUtil.SetValue(row, FieldFileContentType, file.ContentType);
			DataSetUtil.SetValue(row, FieldFileSize, content.Length);
			row[FieldContent] = content;
		}

		/// <summary>Sends the stored file of that key with its name and type; nothing when none is stored.</summary>
		public void DownloadFile(HttpResponse response, string key)
		{
			using (DbConnection connection = ConnectionFactory.CreateConnection())
			{
				DataTable table = DataSetUtil.Load(connection, tableName, string.Format("SELECT {0}, {1}, {2} FROM {3} WHERE {4} = @p0",
					FieldFileName, FieldFileContentType, FieldContent, tableName, keyField), key);
				if (table.Rows.Count == 0 || !(table.Rows[0][2] is byte[])) return;
				response.Clear();
				response.ContentType = table.Rows[0][1].ToString();
				response.AddHeader("Content-Disposition", "attachment; filename=\"" + HttpUtility.UrlPathEncode(table.Rows[0][0].ToString()) + "\"");
				response.BinaryWrite((byte[])table.Rows[0][2]);
			}
		}
	}
}
