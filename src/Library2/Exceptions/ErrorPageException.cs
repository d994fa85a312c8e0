using System;

namespace Elderel.Library2.Exceptions
{
	/// <summary>An error the pages show to the user as an error page.</summary>
	public class ErrorPageException : Exception
	{
		public ErrorPageException() { PageTitle = ErrorTitle = "错误"; ErrorBody = ""; }
		public ErrorPageException(string title, string body) { PageTitle = ErrorTitle = title; ErrorBody = body; }
		public string ErrorTitle { get; set; }
		public string ErrorBody { get; set; }
		public string PageTitle { get; set; }
		public override string Message { get { return ErrorTitle + ": " + ErrorBody; } }
	}
}
