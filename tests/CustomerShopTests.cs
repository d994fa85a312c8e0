/*
 * Drives the customer-product pages and the region-to-shop distance pages through a signed-in
 * Site. Each test checks both the HTML the pages return and the rows they write, reading those
 * rows straight from the database with Site.Text. Each test makes its own data with machine codes
 * or unique names, then follows it through insert, detail, list, update and validation.
 */
using Xunit;

namespace Elderel.Tests
{
	public class CustomerProductTests
	{
		/// <summary>
		/// Form fields are named table-dot-column, so T is put in front of every posted column
		/// name.
		/// </summary>
		private const string T = "TEST_CUSTOMER_PRODUCT.";

		/// <summary>
		/// Customer 2 and product code KT are fixed, so callers vary only the row id (empty on
		/// insert, the row's id on update), the machine code, the buy date and the invoice.
		/// </summary>
		private static Reply Post(Site site, string page, string id, string machine, string buyDate, string invoice)
		{
			return site.Post(page, T + "CP_PROD_ID", id, T + "CP_CUS_ID", "2", T + "CP_PROD_CODE", "KT", T + "CP_PROD_BUY_DATE", buyDate,
				T + "CP_PROD_MACHINE_CODE", machine, T + "CP_PROD_BUY_IVOICE", invoice);
		}

		[Fact]
		public void ProductIsAddedForItsCustomerShownWithHimAndFoundByBuyDate()
		{
			Site site = new Site();
			// The machine code must be an integer, and later lookups find the row by it. Cutting
			// the first 8 digits off the 18-digit tick count leaves 10 digits that change from run
			// to run.
			string machine = System.DateTime.Now.Ticks.ToString().Substring(8);
			Assert.Contains("<option value=\"KT\">空调</option>", site.Get("Library/WebInsertPage.aspx?Source=CustProduct").Body);
			Reply added = Post(site, "Library/WebInsertPage.aspx?Source=CustProduct", "", machine, "2021-06-15", "INV");
			// A saved insert redirects to the detail page of customer 2, not to the new product.
			Assert.Equal("/Library/WebDetailPage.aspx?Source=TestCust&ID=2", added.Location);
			Assert.Contains("李四", site.Get(added.Location).Body);
			string id = Site.Text("SELECT CP_PROD_ID FROM TEST_CUSTOMER_PRODUCT WHERE CP_PROD_MACHINE_CODE = @p0", machine);
			// Ids come from the SYS_UNIID counter, which is left one past the id just handed out.
			Assert.Equal(Site.Text("SELECT UI_NEXT - 1 FROM SYS_UNIID WHERE UI_TABLE = 'TEST_CUSTOMER_PRODUCT'"), id);
			// The owner is stamped as user 1, the user a default Site signs in as.
			Assert.Equal("1", Site.Text("SELECT CP_OWNER_ID FROM TEST_CUSTOMER_PRODUCT WHERE CP_PROD_ID = @p0", id));

			string detail = site.Get("Library/WebDetailPage.aspx?Source=CustProduct&ID=" + id).Body;
			Assert.Contains("李四", detail);
			Assert.Contains("上海市浦东新区", detail);
			// The buy-date filter includes both ends. A From and To of the same day finds the row,
			// while a From one day later drops it.
			Assert.Contains(machine, site.Get("Library/WebListPage.aspx?Source=CustProduct&CP_PROD_BUY_DATE_From=2021-06-15&CP_PROD_BUY_DATE_To=2021-06-15").Body);
			Assert.DoesNotContain(machine, site.Get("Library/WebListPage.aspx?Source=CustProduct&CP_PROD_BUY_DATE_From=2021-06-16").Body);
			Assert.Contains(machine, site.Get("Library/WebListPage.aspx?Source=CustProduct&Order=3").Body);

			Assert.Contains("<option value=\"KT\" selected>空调</option>", site.Get("Library/WebUpdatePage.aspx?Source=CustProduct&ID=" + id).Body);
			Assert.Equal(302, Post(site, "Library/WebUpdatePage.aspx?Source=CustProduct&ID=" + id, id, machine, "2021-06-16", "INV2").Status);
			Assert.Equal("INV2", Site.Text("SELECT CP_PROD_BUY_IVOICE FROM TEST_CUSTOMER_PRODUCT WHERE CP_PROD_ID = @p0", id));
			// Only the first 10 characters, the date part, are compared.
			Assert.Equal("2021-06-16", Site.Text("SELECT substr(CP_PROD_BUY_DATE, 1, 10) FROM TEST_CUSTOMER_PRODUCT WHERE CP_PROD_ID = @p0", id));
		}

		[Fact]
		public void MachineCodeBuyDateAndInvoiceAreChecked()
		{
			Site site = new Site();
			// One refused post reports every failing field together: a non-integer machine code,
			// an empty buy date and a 51-character invoice, one over the limit of 50.
			Reply refused = Post(site, "Library/WebInsertPage.aspx?Source=CustProduct", "", "12a", "", new string('x', 51));
			Assert.Contains("机器编码必须为整数", refused.Body);
			Assert.Contains("购买日期不能为空", refused.Body);
			Assert.Contains("购买发票长度不能超过50", refused.Body);
			Assert.Contains("机器编码不能为空", Post(site, "Library/WebInsertPage.aspx?Source=CustProduct", "", "", "2021-01-01", "").Body);
			Assert.Contains("机器编码长度不能超过50", Post(site, "Library/WebInsertPage.aspx?Source=CustProduct", "", new string('1', 51), "2021-01-01", "").Body);
		}
	}

	public class ShopDistanceTests
	{
		private const string T = "SYS_PCR_SHOP.", P = "SYS_PCR.";

		/// <summary>
		/// Adds a region under parent through the insert page and finds its id again by its unique
		/// name; an empty parent makes a top-level region.
		/// </summary>
		private static string Region(Site site, string parent)
		{
			string name = Site.Unique("区");
			site.Post("Library/WebInsertPage.aspx?Source=PcrDataSet", P + "PCR_ID", "", P + "PCR_PARENT", parent, P + "PCR_NAME", name);
			return Site.Text("SELECT PCR_ID FROM SYS_PCR WHERE PCR_NAME = @p0", name);
		}

		private static string Name(string id) { return Site.Text("SELECT PCR_NAME FROM SYS_PCR WHERE PCR_ID = @p0", id); }

		[Fact]
		public void DistanceIsAddedWithItsAreasAndShownByName()
		{
			Site site = new Site();
			// Builds a three-level chain in which each region is the child of the one before.
			string province = Region(site, ""), city = Region(site, province), county = Region(site, city);
			string form = site.Get("Library/WebInsertPage.aspx?Source=PcrShopDataSet").Body;
			Assert.Contains("<option value=\"" + province + "\">", form);
			// The insert form lists the top-level region as an option but not the city below it.
			Assert.DoesNotContain(Name(city), form);
			Assert.Contains("维修站不能为空", site.Post("Library/WebInsertPage.aspx?Source=PcrShopDataSet", T + "PS_SHOP_ID", "").Body);
			Assert.Equal(302, site.Post("Library/WebInsertPage.aspx?Source=PcrShopDataSet", T + "PS_ID", "", T + "PS_PRV", province, T + "PS_CITY", city,
				T + "PS_COUNT", county, T + "PS_VILLAGE", "", T + "PS_SHOP_ID", "3", T + "PS_DISTANCE", "12.5").Status);
			// Shop 3 is fixed, while the county is unique to this run, so the county identifies
			// the new row.
			string id = Site.Text("SELECT PS_ID FROM SYS_PCR_SHOP WHERE PS_COUNT = @p0", county);
			Assert.Equal(Site.Text("SELECT UI_NEXT - 1 FROM SYS_UNIID WHERE UI_TABLE = 'SYS_PCR_SHOP'"), id);

			string edit = site.Get("Library/WebUpdatePage.aspx?Source=PcrShopDataSet&ID=" + id).Body;
			// The update form shows the stored city and county as selected options, each with its
			// name.
			Assert.Contains("<option value=\"" + city + "\" selected>" + Name(city) + "</option>", edit);
			Assert.Contains("<option value=\"" + county + "\" selected>" + Name(county) + "</option>", edit);
			string detail = site.Get("Library/WebDetailPage.aspx?Source=PcrShopDataSet&ID=" + id).Body;
			Assert.Contains(Name(province), detail);
			Assert.Contains("海淀服务站", detail);
			string list = site.Get("Library/WebListPage.aspx?Source=PcrShopDataSet&Order=6").Body;
			Assert.Contains(Name(county), list);
			// User 2 lacks the right to this list and gets 403.
			Assert.Equal(403, new Site(2).Get("Library/WebListPage.aspx?Source=PcrShopDataSet").Status);
		}
	}
}
