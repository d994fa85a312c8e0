/*
 * Describes a read-only TEST_CUSTOMER table keyed by CUT_ID for the Library pages. Insert, modify,
 * delete and copy are turned off, and only the detail page has its own view.
 */
using Elderel.Library2.Data;

namespace Elderel.DorleTro.Data
{
	/// <summary>
	/// 测试客户：the customer that CustProductDataSet sends the user back to.
	/// </summary>
	[DataSet(CLASS_ALIAS_NAME, Description = "测试客户", Author = "DevC", CreateDate = "2003-03-09")]
	public class TestCustDataSet : XmlDataSet
	{
		public const string CLASS_ALIAS_NAME = @"TestCust";
		private string[] IeXslFiles = new string[] { "", "", "", "", "CustProduct/TestCustDetail.xslt", "" };

		public TestCustDataSet()
		{
			TableName = "TEST_CUSTOMER";
			KeyFields = "CUT_ID";
			Fields = "*";
			DisablePage = DisableFunction.Insert | DisableFunction.Modify | DisableFunction.Delete | DisableFunction.Copy;
		}

		/// <summary>
		/// The array is indexed by the style's number, so Detail (4) gets
		/// CustProduct/TestCustDetail.xslt; isIe is not used.
		/// </summary>
		public override string GetXslFile(PageStyle style, bool isIe)
		{
			return IeXslFiles[(int)style];
		}
	}
}
