/*
 * Exercises several single-table pages and SysConfig. These are fault codes keyed by their own
 * code, shop service templates with counter ids, and service centres whose region codes are edited
 * as a set. They also include product images keyed by customer id and the site URL built from the
 * current request. FaultCodeFeeTests also provides NewRootCategory, which other test classes use
 * to get fresh product categories.
 */
using System;
using System.IO;
using System.Web;
using Xunit;

namespace Elderel.Tests
{
	public class FaultCodeFeeTests
	{
		[Fact]
		public void FaultCodeIsAddedOnceEditedShownAndDeleted()
		{
			Site site = new Site();
			// The category is made first so the fault code can point at it and the detail page can
			// be checked for its name.
			string code = Site.Unique("C"), product = NewRootCategory(site), productName = Site.Text("SELECT PC_NAME FROM SYS_PRODUCT_CATEGORY WHERE PC_ID = @p0", product);
			const string T = "SYS_FAULTCODE_FEE.";
			Assert.Contains("<option value=\"" + product + "\">", site.Get("Library/WebInsertPage.aspx?Source=FaultCodeFee").Body);
			Assert.Equal(302, site.Post("Library/WebInsertPage.aspx?Source=FaultCodeFee", T + "FF_CODE", code, T + "FF_CONTENT", "噪音", T + "FF_PRODUCT", product, T + "FF_IS_GIVE_MOVE", "1").Status);
			// The code is the key: posting it a second time is refused, and so is an empty code.
			Assert.Contains("故障代码不唯一", site.Post("Library/WebInsertPage.aspx?Source=FaultCodeFee", T + "FF_CODE", code, T + "FF_CONTENT", "x").Body);
			Assert.Contains("故障代码不能为空", site.Post("Library/WebInsertPage.aspx?Source=FaultCodeFee", T + "FF_CODE", "", T + "FF_CONTENT", "x").Body);

			// Update and detail address the row by its code, and an FF_IS_GIVE_MOVE of 0 shows on
			// the detail page as the no label.
			Assert.Equal(302, site.Post("Library/WebUpdatePage.aspx?Source=FaultCodeFee&ID=" + code, T + "FF_CODE", code, T + "FF_CONTENT", "噪音大", T + "FF_PRODUCT", product, T + "FF_IS_GIVE_MOVE", "0").Status);
			string detail = site.Get("Library/WebDetailPage.aspx?Source=FaultCodeFee&ID=" + code).Body;
			Assert.Contains("噪音大", detail);
			Assert.Contains(productName, detail);
			Assert.Contains(">否<", detail);
			// The link is HTML-encoded, so & appears as &amp; in the page.
			Assert.Contains("WebDeletePage.aspx?Source=FaultCodeFee&amp;ID=" + code, site.Get("Library/WebListPage.aspx?Source=FaultCodeFee").Body);

			// The code appears as an option in the service fee form until it is deleted.
			Assert.Contains("<option value=\"" + code + "\">", site.Get("Library/WebInsertPage.aspx?Source=RepairSerivceFee").Body);
			Assert.Equal(302, site.Get("Library/WebDeletePage.aspx?Source=FaultCodeFee&ID=" + code).Status);
			Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM SYS_FAULTCODE_FEE WHERE FF_CODE = @p0", code));
			Assert.DoesNotContain("<option value=\"" + code + "\">", site.Get("Library/WebInsertPage.aspx?Source=RepairSerivceFee").Body);
		}

		/// <summary>Adds a top-level product category through its insert page and returns its id.</summary>
		public static string NewRootCategory(Site site, string parent = "")
		{
			// An empty parent makes a top-level category and a parent id makes a child. The unique
			// name doubles as the code and is used to find the new id.
			string name = Site.Unique("类别");
			site.Post("Library/WebInsertPage.aspx?Source=ProductCategory", "SYS_PRODUCT_CATEGORY.PC_ID", "", "SYS_PRODUCT_CATEGORY.PC_PARENT_ID", parent,
				"SYS_PRODUCT_CATEGORY.PC_NAME", name, "SYS_PRODUCT_CATEGORY.PC_CODE", name);
			return Site.Text("SELECT PC_ID FROM SYS_PRODUCT_CATEGORY WHERE PC_NAME = @p0", name);
		}
	}

	public class ShopServiceTmplTests
	{
		[Fact]
		public void TemplateIsAddedWithItsIdEditedAndDeleted()
		{
			Site site = new Site();
			string name = Site.Unique("模板");
			const string T = "EB_SHOP_SERVICE_TEMPL.";
			// An empty name is refused; a saved template takes its id from the SYS_UNIID counter.
			Assert.Contains("模板名称不能为空", site.Post("Library/WebInsertPage.aspx?Source=ShopServiceTmpl", T + "ST_NAME", "", T + "ST_MAX_DIS", "1").Body);
			Assert.Equal(302, site.Post("Library/WebInsertPage.aspx?Source=ShopServiceTmpl", T + "ST_NAME", name, T + "ST_MAX_DIS", "30").Status);
			string id = Site.Text("SELECT ST_ID FROM EB_SHOP_SERVICE_TEMPL WHERE ST_NAME = @p0", name);
			Assert.Equal(Site.Text("SELECT UI_NEXT - 1 FROM SYS_UNIID WHERE UI_TABLE = 'EB_SHOP_SERVICE_TEMPL'"), id);
			Assert.Equal(302, site.Post("Library/WebUpdatePage.aspx?Source=ShopServiceTmpl&ID=" + id, T + "ST_ID", id, T + "ST_NAME", name, T + "ST_MAX_DIS", "45").Status);
			Assert.Contains("45", site.Get("Library/WebDetailPage.aspx?Source=ShopServiceTmpl&ID=" + id).Body);
			Assert.Contains(name, site.Get("Library/WebListPage.aspx?Source=ShopServiceTmpl").Body);
			site.Get("Library/WebDeletePage.aspx?Source=ShopServiceTmpl&ID=" + id);
			Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM EB_SHOP_SERVICE_TEMPL WHERE ST_ID = @p0", id));
		}
	}

	public class ServiceCentreTests
	{
		[Fact]
		public void CentresAreListedReadOnlyAndLeadToTheirRegionCodes()
		{
			Site site = new Site();
			string list = site.Get("Library/WebListPage.aspx?Source=ShowBaseCenter").Body;
			Assert.Contains("北京维修中心", list);
			// The centre list is read-only: it links to the region-code form of centre 2 and has
			// no insert link, and the insert page itself answers 403.
			Assert.Contains("WebUpdatePage.aspx?Source=MaintenanceCenter&amp;ID=2", list);
			Assert.DoesNotContain("WebInsertPage", list);
			Assert.Equal(403, site.Get("Library/WebInsertPage.aspx?Source=ShowBaseCenter").Status);
		}

		[Fact]
		public void RegionCodesAreReplacedAsASetAndChecked()
		{
			Site site = new Site();
			const string U = "Library/WebUpdatePage.aspx?Source=MaintenanceCenter&ID=2", T = "SYS_CENTER_REGION_SET.";
			string form = site.Get(U).Body;
			Assert.Contains("上海维修中心", form);
			Assert.Contains("name=\"SYS_CENTER_REGION_SET.CRS_REGION_CODE\"", form);
			// Two rows go in, then a post with only 0513 leaves 0513 as the sole code of centre 2.
			// The post therefore replaces the whole set, and the new row still gets an id.
			Assert.Equal(302, site.Post(U, T + "CRS_ID", "-1", T + "CRS_REGION_CODE", "021", T + "CRS_ID", "", T + "CRS_REGION_CODE", "0512").Status);
			Assert.Equal(302, site.Post(U, T + "CRS_ID", "", T + "CRS_REGION_CODE", "0513").Status);
			Assert.Equal("0513", Site.Text("SELECT group_concat(CRS_REGION_CODE) FROM SYS_CENTER_REGION_SET WHERE CRS_CENTER_ID = 2"));
			Assert.NotNull(Site.Text("SELECT CRS_ID FROM SYS_CENTER_REGION_SET WHERE CRS_REGION_CODE = '0513'"));

			// One post with an 11-digit code and an empty code returns all three messages with the
			// centre name still shown, and the stored set stays unchanged.
			Reply refused = site.Post(U, T + "CRS_ID", "", T + "CRS_REGION_CODE", "12345678901", T + "CRS_ID", "", T + "CRS_REGION_CODE", "");
			Assert.Contains("区号必须为数字", refused.Body);
			Assert.Contains("区号长度不能超过10", refused.Body);
			Assert.Contains("区号不能为空", refused.Body);
			Assert.Contains("上海维修中心", refused.Body);
			Assert.Equal("0513", Site.Text("SELECT group_concat(CRS_REGION_CODE) FROM SYS_CENTER_REGION_SET WHERE CRS_CENTER_ID = 2"));
		}
	}

	public class ProductImageTests
	{
		[Fact]
		public void ImagesAreListedNewestFirstAddedAndDeleted()
		{
			Site site = new Site();
			site.Post("Library/WebInsertPage.aspx?Source=ProductImage", "SYS_PRODUCT_IMAGE.CUS_ID", "71");
			site.Post("Library/WebInsertPage.aspx?Source=ProductImage", "SYS_PRODUCT_IMAGE.CUS_ID", "72");
			string list = site.Get("Library/WebListPage.aspx?Source=ProductImage").Body;
			// Rows are listed newest first, so 72, added last, comes before 71.
			Assert.True(list.IndexOf(">72<") < list.IndexOf(">71<"));
			Assert.Contains(">71<", site.Get("Library/WebDetailPage.aspx?Source=ProductImage&ID=71").Body);
			site.Get("Library/WebDeletePage.aspx?Source=ProductImage&ID=71");
			Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM SYS_PRODUCT_IMAGE WHERE CUS_ID = 71"));
		}
	}

	public class SysConfigTests
	{
		[Fact]
		public void UrlIsTheRequestsHostAndPortAndVirtualIsTheSetting()
		{
			Assert.Equal("/aftersales", SysConfig.SysConfig.Virtual);
			// GetURL reads the current HttpContext, so the test sets one for each case. The result
			// keeps the scheme, host and port and drops the path.
			HttpContext.Current = new HttpContext(new HttpRequest("a.aspx", "http://site.example:8080/app/a.aspx", ""), new HttpResponse(TextWriter.Null));
			Assert.Equal("http://site.example:8080/", SysConfig.SysConfig.GetURL());
			HttpContext.Current = new HttpContext(new HttpRequest("a.aspx", "https://site.example:8443/app/a.aspx", ""), new HttpResponse(TextWriter.Null));
			Assert.Equal("https://site.example:8443/", SysConfig.SysConfig.GetURL());
		}
	}
}
