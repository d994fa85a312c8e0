/*
 * Checks the repair-fee rule pages. The car fee page is taken through insert, validation, listing,
 * paging and access rights. One theory takes the home-visit, move and service fee pages through
 * add, edit and show, then confirms they cannot delete. Rows are found again by distinctive fee
 * values, and ids are compared with the SYS_UNIID counter.
 */
using System;
using System.Linq;
using Xunit;

namespace Elderel.Tests
{
	public class RepairFeeTests
	{
		[Fact]
		public void CarFeeIsAddedWithItsIdAndStampsAndListed()
		{
			Site site = new Site();
			Assert.Contains("EB_REPAIR_FEE_CAR.RFC_PRICE", site.Get("Library/WebInsertPage.aspx?Source=RepairCarFee").Body);
			// The price 876.5 is distinctive enough to find the row again.
			Reply reply = site.Post("Library/WebInsertPage.aspx?Source=RepairCarFee", "EB_REPAIR_FEE_CAR.RFC_REPAIR_LEVEL", "3",
				"EB_REPAIR_FEE_CAR.RFC_PRICE", "876.5", "EB_REPAIR_FEE_CAR.RFC_QUOTIETY", "2");
			Assert.Equal(302, reply.Status);
			// A saved insert redirects to the list, not to a detail page.
			Assert.Equal("/Library/WebListPage.aspx?Source=RepairCarFee", reply.Location);
			string id = Site.Text("SELECT RFC_ID FROM EB_REPAIR_FEE_CAR WHERE RFC_PRICE = 876.5");
			Assert.Equal(Site.Text("SELECT UI_NEXT - 1 FROM SYS_UNIID WHERE UI_TABLE = 'EB_REPAIR_FEE_CAR'"), id);
			Assert.Equal("1", Site.Text("SELECT RFC_CREATE_ID FROM EB_REPAIR_FEE_CAR WHERE RFC_ID = @p0", id));
			// Insert also stamps the creator as user 1, sets an update date, and stores 0 for
			// RFC_IS_HAVE_CAR when it is not posted.
			Assert.NotNull(Site.Text("SELECT RFC_UPDATE_DATE FROM EB_REPAIR_FEE_CAR WHERE RFC_ID = @p0", id));
			Assert.Equal("0", Site.Text("SELECT RFC_IS_HAVE_CAR FROM EB_REPAIR_FEE_CAR WHERE RFC_ID = @p0", id));
			string list = site.Get("Library/WebListPage.aspx?Source=RepairCarFee&Order=4").Body;
			Assert.Contains("876.5", list);
			// The level is listed by its name, not by the code 3.
			Assert.Contains("三级", list);
		}

		[Fact]
		public void EmptyOrOutOfRangePriceIsRefusedWithItsName()
		{
			Site site = new Site();
			// An empty price and a coefficient of 555.25, outside the range 0 to 100, are both
			// refused in one reply.
			Reply reply = site.Post("Library/WebInsertPage.aspx?Source=RepairCarFee", "EB_REPAIR_FEE_CAR.RFC_PRICE", "", "EB_REPAIR_FEE_CAR.RFC_QUOTIETY", "555.25");
			// A refused form comes back as 200 with the entered value kept, and no row is written.
			Assert.Equal(200, reply.Status);
			Assert.Contains("车补价格不能为空", reply.Body);
			Assert.Contains("车补系数必须是0到100之间的数字", reply.Body);
			Assert.Contains("555.25", reply.Body);
			Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM EB_REPAIR_FEE_CAR WHERE RFC_QUOTIETY = 555.25"));
		}

		[Fact]
		public void PagesAreRefusedWithoutRightOrSignIn()
		{
			Reply noRight = new Site(2).Get("Library/WebListPage.aspx?Source=RepairCarFee");
			Assert.Equal(403, noRight.Status);
			Assert.Contains("没有权限", noRight.Body);
			// Site(null) skips signing in; every page type is refused for this source, and so is
			// user 99.
			Site anonymous = new Site(null);
			foreach (string page in new[] { "WebListPage", "WebDetailPage", "WebInsertPage", "WebUpdatePage", "WebDeletePage", "WebPage", "WebXmlPage" })
				Assert.Equal(403, anonymous.Get("Library/" + page + ".aspx?Source=RepairCarFee&ID=1").Status);
			Assert.Equal(403, new Site(99).Get("Library/WebListPage.aspx?Source=RepairCarFee").Status);
		}
	}
}

namespace Elderel.Tests
{
	public class RepairFeeRuleTests
	{
		[Theory]
		[InlineData("RepairGohomeFee", "EB_REPAIR_FEE_GOHOME", "RG", "RG_AREA_LEVEL", "2", "郊区")]
		[InlineData("RepairMoveFee", "EB_REPAIR_FEE_MOVE", "RFM", "RFM_VOLUME", "3", "大型")]
		[InlineData("RepairSerivceFee", "EB_REPAIR_FEE", "RF", "RF_AREA_LEVEL", "1", "市区")]
		public void FeeIsAddedEditedAndShownButNotDeleted(string source, string table, string prefix, string codeField, string code, string codeName)
		{
			Site site = new Site();
			// The fee column is the prefix plus _FEE, so RG gives RG_FEE.
			string fee = prefix == "RFM" ? "RFM_FEE" : prefix + "_FEE";
			string[] fields = { table + "." + codeField, code, table + "." + fee, "321.75" };
			// Service fee rows also post a fault code, X9.
			if (prefix == "RF") fields = new[] { fields[0], fields[1], fields[2], fields[3], table + ".RF_FAULT_CODE", "X9" };
			Assert.Equal(302, site.Post("Library/WebInsertPage.aspx?Source=" + source, fields).Status);
			string id = Site.Text("SELECT " + prefix + "_ID FROM " + table + " WHERE " + fee + " = 321.75");
			Assert.Equal(Site.Text("SELECT UI_NEXT - 1 FROM SYS_UNIID WHERE UI_TABLE = @p0", table), id);
			if (prefix == "RFM") Assert.Equal("0", Site.Text("SELECT RFM_IS_PROVIDE_MACHINE FROM EB_REPAIR_FEE_MOVE WHERE RFM_ID = @p0", id));
			Assert.Contains(codeName, site.Get("Library/WebDetailPage.aspx?Source=" + source + "&ID=" + id).Body);

			// Index 3 holds the fee value; the update reposts the same fields with the row id
			// appended.
			fields[3] = "12";
			Assert.Equal(302, site.Post("Library/WebUpdatePage.aspx?Source=" + source + "&ID=" + id, fields.Concat(new[] { table + "." + prefix + "_ID", id }).ToArray()).Status);
			Assert.Equal(12.0, Convert.ToDouble(Site.Scalar("SELECT " + fee + " FROM " + table + " WHERE " + prefix + "_ID = @p0", id)));
			Assert.Equal("1", Site.Text("SELECT " + prefix + "_CREATE_ID FROM " + table + " WHERE " + prefix + "_ID = @p0", id));
			// Posting only the id and a fee of 1001, without the code field, must come back as a
			// page that still shows 1001.
			Assert.Contains("1001", site.Post("Library/WebUpdatePage.aspx?Source=" + source + "&ID=" + id, table + "." + prefix + "_ID", id, table + "." + fee, "1001").Body);

			string list = site.Get("Library/WebListPage.aspx?Source=" + source).Body;
			// Rows can be edited but not deleted: the list has no delete links, the delete page
			// answers 403, and the row count stays 1.
			Assert.Contains("WebUpdatePage.aspx?Source=" + source, list);
			Assert.DoesNotContain("WebDeletePage.aspx", list);
			Assert.Equal(403, site.Get("Library/WebDeletePage.aspx?Source=" + source + "&ID=" + id).Status);
			Assert.Equal("1", Site.Text("SELECT COUNT(*) FROM " + table + " WHERE " + prefix + "_ID = @p0", id));
		}

		[Theory]
		[InlineData("RepairGohomeFee", "EB_REPAIR_FEE_GOHOME", "RG_AREA_LEVEL", "RG_FEE")]
		[InlineData("RepairSerivceFee", "EB_REPAIR_FEE", "RF_FAULT_CODE", "RF_FEE")]
		public void FirstOrderSortsById(string source, string table, string secondField, string fee)
		{
			Site site = new Site();
			// The second field is 3 for 41.5 and 1 for 42.5, so sorting by it would put 42.5
			// first. Order=1 must instead keep id order, 41.5 before 42.5.
			site.Post("Library/WebInsertPage.aspx?Source=" + source, table + "." + secondField, "3", table + "." + fee, "41.5");
			site.Post("Library/WebInsertPage.aspx?Source=" + source, table + "." + secondField, "1", table + "." + fee, "42.5");
			string byId = site.Get("Library/WebListPage.aspx?Source=" + source + "&Order=1").Body;
			Assert.True(byId.IndexOf(">41.5<") >= 0 && byId.IndexOf(">41.5<") < byId.IndexOf(">42.5<"));
		}

		[Fact]
		public void ListSortsByOrderAndPages()
		{
			Site site = new Site();
			for (int i = 0; i < 21; i++)
				site.Post("Library/WebInsertPage.aspx?Source=RepairCarFee", "EB_REPAIR_FEE_CAR.RFC_PRICE", (900 + i).ToString(), "EB_REPAIR_FEE_CAR.RFC_QUOTIETY", "1");
			string byPrice = site.Get("Library/WebListPage.aspx?Source=RepairCarFee&Order=4").Body;
			Assert.True(byPrice.IndexOf(">900.0<") < 0 || byPrice.IndexOf(">900<") < byPrice.IndexOf(">901<"));
			// Of the 21 rows priced 900 to 920, page 2 of the price order must hold 920 but not
			// 900, and it must offer a link to the previous page.
			string last = site.Get("Library/WebListPage.aspx?Source=RepairCarFee&Order=4&Page=2").Body;
			Assert.Contains(">920<", last);
			Assert.DoesNotContain(">900<", last);
			Assert.Contains("上一页", last);
		}

		[Fact]
		public void ServiceFeeFaultCodeIsChosenFromTheFaultLookup()
		{
			Site site = new Site();
			string code = Site.Unique("F");
			site.Get("Library/WebInsertPage.aspx?Source=RepairSerivceFee");
			// A fault code added through its own page becomes an option in the service fee form,
			// and an empty fault code is refused there.
			Assert.Equal(302, site.Post("Library/WebInsertPage.aspx?Source=FaultCodeFee", "SYS_FAULTCODE_FEE.FF_CODE", code, "SYS_FAULTCODE_FEE.FF_CONTENT", "漏水" + code).Status);
			Assert.Contains("<option value=\"" + code + "\">漏水" + code + "</option>", site.Get("Library/WebInsertPage.aspx?Source=RepairSerivceFee").Body);
			Assert.Contains("故障代码不能为空", site.Post("Library/WebInsertPage.aspx?Source=RepairSerivceFee", "EB_REPAIR_FEE.RF_FEE", "1").Body);
		}
	}
}
