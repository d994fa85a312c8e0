/*
 * Covers fittings with their common-product and replacement rows, the separate user-price page,
 * the read-only list of all fittings, and fault reasons with their product rows. It also covers
 * file upload and download for both. Categories come from FaultCodeFeeTests.NewRootCategory and
 * fitting ids from Site.Unique, so each test works on its own rows. The Add helpers post forms the
 * way the pages lay them out, repeating field names for detail rows, and the tests then check the
 * stored rows with Site.Text and Site.Scalar.
 */
using System.Text;
using Xunit;

namespace Elderel.Tests
{
	public class FittingTests
	{
		private const string T = "SYS_FITTINGS.", C = "SYS_FITTINGS_COMMON.", R = "SYS_FITTINGS_REPLACE.";

		/// <summary>Posts the insert form of a fitting as the page shows it, with the given common product and replacement.</summary>
		public static Reply Add(Site site, string id, string product, string common, string replace, string userPrice = "30")
		{
			// The second common row has an empty product id, and the tests expect that blank row
			// not to be stored; FT_PC_CODE is posted empty.
			return site.Post("Library/WebInsertPage.aspx?Source=Fittings", T + "FT_ID", id, T + "FT_PC_ID", product, T + "FT_PC_CODE", "", T + "FT_NAME", "压缩机" + id,
				T + "FT_SHORT_NAME", "YSJ", T + "FT_PRICE1", "10", T + "FT_PRICE2", "20", T + "FT_PRICE3", userPrice,
				C + "FC_FT_ID", "", C + "FC_PC_ID", common, C + "FC_FT_ID", "", C + "FC_PC_ID", "", R + "FR_FT_ID", "", R + "FR_RP_ID", replace);
		}

		[Fact]
		public void FittingIsAddedWithItsListsAndEditedAsASet()
		{
			Site site = new Site();
			string product = FaultCodeFeeTests.NewRootCategory(site), other = FaultCodeFeeTests.NewRootCategory(site);
			// old is added first so the second fitting can name it as its replacement.
			string old = Site.Unique("FT"), id = Site.Unique("FT");
			Assert.Equal(302, Add(site, old, product, "", "").Status);
			Assert.Equal(302, Add(site, id, product, other, old).Status);
			// FT_PC_CODE was posted empty, yet it is stored as the chosen category's id.
			Assert.Equal(product, Site.Text("SELECT FT_PC_CODE FROM SYS_FITTINGS WHERE FT_ID = @p0", id));
			Assert.Equal("1", Site.Text("SELECT FT_CREATE_ID FROM SYS_FITTINGS WHERE FT_ID = @p0", id));
			// group_concat joins all matching rows, so an exact match with one id shows the blank
			// second row was not saved.
			Assert.Equal(other, Site.Text("SELECT group_concat(FC_PC_ID) FROM SYS_FITTINGS_COMMON WHERE FC_FT_ID = @p0", id));
			Assert.Equal(old, Site.Text("SELECT group_concat(FR_RP_ID) FROM SYS_FITTINGS_REPLACE WHERE FR_FT_ID = @p0", id));
			string detail = site.Get("Library/WebDetailPage.aspx?Source=Fittings&ID=" + id).Body;
			Assert.Contains("压缩机" + old, detail);
			Assert.Contains(Site.Text("SELECT PC_NAME FROM SYS_PRODUCT_CATEGORY WHERE PC_ID = @p0", other), detail);

			// Reusing an id is refused, an empty user price is refused, and 0 falls below the
			// minimum of 0.0001.
			Assert.Contains("配件编号不唯一", Add(site, id, product, "", "").Body);
			Assert.Contains("用户价不能为空", Add(site, Site.Unique("FT"), product, "", "", "").Body);
			Assert.Contains("用户价必须是不小于0.0001的数字", Add(site, Site.Unique("FT"), product, "", "", "0").Body);

			string page = "Library/WebUpdatePage.aspx?Source=Fittings&ID=" + id;
			// Moves the fitting to the other category, posts one common row and no replacement
			// rows, and leaves the user price empty, which this page accepts.
			System.Func<string, Reply> update = common => site.Post(page, T + "FT_ID", id, T + "FT_PC_ID", other, T + "FT_PC_CODE", "", T + "FT_SHORT_NAME", "YSJ",
				T + "FT_PRICE1", "10", T + "FT_PRICE2", "20", T + "FT_PRICE3", "", C + "FC_FT_ID", id, C + "FC_PC_ID", common);
			Assert.Equal(302, update("").Status);
			// After the second post only product remains as a common row, and the unposted
			// replacement rows are gone, so both lists are replaced by what is posted.
			Assert.Equal(302, update(product).Status);
			Assert.Equal(other, Site.Text("SELECT FT_PC_CODE FROM SYS_FITTINGS WHERE FT_ID = @p0", id));
			Assert.Equal(1L, Site.Scalar("SELECT COUNT(*) FROM SYS_FITTINGS_COMMON WHERE FC_FT_ID = @p0", id));
			Assert.Equal(product, Site.Text("SELECT group_concat(FC_PC_ID) FROM SYS_FITTINGS_COMMON WHERE FC_FT_ID = @p0", id));
			Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM SYS_FITTINGS_REPLACE WHERE FR_FT_ID = @p0", id));
			// The update form still renders the replacement block when the fitting has none.
			Assert.Contains("id=\"row_SYS_FITTINGS_REPLACE\"", site.Get(page).Body);
			Assert.Contains(id, site.Get("Library/WebListPage.aspx?Source=Fittings&Order=3").Body);
			Assert.Equal(403, new Site(2).Get("Library/WebListPage.aspx?Source=Fittings").Status);
			site.Get("Library/WebDeletePage.aspx?Source=Fittings&ID=" + old);
			Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM SYS_FITTINGS WHERE FT_ID = @p0", old));
		}

		[Fact]
		public void UserPriceIsChangedOnlyWithItsRight()
		{
			Site site = new Site();
			string id = Site.Unique("FT");
			Add(site, id, FaultCodeFeeTests.NewRootCategory(site), "", "");
			string page = "Library/WebUpdatePage.aspx?Source=FittingsUserPrice&ID=" + id;
			// The user-price page has its own FT_PRICE3 field, and saving it redirects to the
			// fitting's detail page.
			Assert.Contains("name=\"SYS_FITTINGS.FT_PRICE3\"", site.Get(page).Body);
			Reply saved = site.Post(page, T + "FT_ID", id, T + "FT_PRICE3", "45");
			Assert.Equal("/Library/WebDetailPage.aspx?Source=Fittings&ID=" + id, saved.Location);
			// FT_PRICE3 is read back as a real, hence the comparison with 45.0.
			Assert.Equal(45.0, Site.Scalar("SELECT FT_PRICE3 FROM SYS_FITTINGS WHERE FT_ID = @p0", id));
			Assert.Contains("用户价不能为空", site.Post(page, T + "FT_ID", id, T + "FT_PRICE3", "").Body);
			// User 2 gets 403 on both reading and posting, and the price stays 45.
			Site noRight = new Site(2);
			Assert.Equal(403, noRight.Get(page).Status);
			Assert.Equal(403, noRight.Post(page, T + "FT_ID", id, T + "FT_PRICE3", "1").Status);
			Assert.Equal(45.0, Site.Scalar("SELECT FT_PRICE3 FROM SYS_FITTINGS WHERE FT_ID = @p0", id));
		}

		[Fact]
		public void AllFittingsListsCommonPartsUnderTheirProducts()
		{
			Site site = new Site();
			string product = FaultCodeFeeTests.NewRootCategory(site), common = FaultCodeFeeTests.NewRootCategory(site), id = Site.Unique("FT");
			Add(site, id, product, common, "");
			string list = site.Get("Library/WebListPage.aspx?Source=AllFittings&Order=1").Body;
			Assert.Contains(Site.Text("SELECT PC_NAME FROM SYS_PRODUCT_CATEGORY WHERE PC_ID = @p0", common), list);
			// No update links appear, so this list is read-only.
			Assert.DoesNotContain("WebUpdatePage", list);
		}

		[Fact]
		public void PictureIsUploadedAndSentBack()
		{
			Site site = new Site();
			string id = Site.Unique("FT");
			Add(site, id, FaultCodeFeeTests.NewRootCategory(site), "", "");
			Assert.Contains("name=\"FT_ID\" value=\"" + id + "\"", site.Get("Library/WebUpdatePage.aspx?Source=FittingUploadFile&ID=" + id).Body);
			// PostFile sends the file as File1 next to the FT_ID field. The stored name is the
			// uploaded file name, and the download page returns the same bytes and content type.
			Reply upload = site.PostFile("Library/WebPage.aspx?Source=FittingUploadFilePage", "a.png", "image/png", Encoding.ASCII.GetBytes("PNG1"), "FT_ID", id);
			Assert.Equal("/Library/WebDetailPage.aspx?Source=Fittings&ID=" + id, upload.Location);
			Assert.Equal("a.png", Site.Text("SELECT FT_FILE_NAME FROM SYS_FITTINGS WHERE FT_ID = @p0", id));
			Reply picture = site.Get("Library/WebPage.aspx?Source=FittingDownPage&ID=" + id);
			Assert.Equal("image/png", picture.ContentType);
			Assert.Equal("PNG1", Encoding.ASCII.GetString(picture.Bytes));
		}
	}

	public class FaultReasonTests
	{
		private const string T = "SYS_PROD_FAULT_REASON.", D = "SYS_FAULT_PROD_DETAIL.";

		/// <summary>
		/// Adds a fault with a unique phenomenon and two product rows, the second blank, then finds
		/// the new id again by that phenomenon.
		/// </summary>
		private static string Add(Site site, string product)
		{
			string pheno = Site.Unique("不制冷");
			site.Post("Library/WebInsertPage.aspx?Source=ProdFault", T + "PFR_ID", "", T + "PFR_PHENO", pheno, T + "PFR_FIX", "加氟",
				D + "FPD_ID", "", D + "FPD_PFR_ID", "", D + "FPD_PC_ID", product, D + "FPD_ID", "", D + "FPD_PFR_ID", "", D + "FPD_PC_ID", "");
			return Site.Text("SELECT PFR_ID FROM SYS_PROD_FAULT_REASON WHERE PFR_PHENO = @p0", pheno);
		}

		[Fact]
		public void FaultIsAddedMergedOnEditAndDeletedWithItsProducts()
		{
			Site site = new Site();
			string first = FaultCodeFeeTests.NewRootCategory(site), second = FaultCodeFeeTests.NewRootCategory(site);
			string id = Add(site, first);
			Assert.Equal("1", Site.Text("SELECT PFR_CREATE_ID FROM SYS_PROD_FAULT_REASON WHERE PFR_ID = @p0", id));
			// The product row takes its own id from the SYS_UNIID counter, which is left one past
			// the last id given.
			string detailId = Site.Text("SELECT FPD_ID FROM SYS_FAULT_PROD_DETAIL WHERE FPD_PFR_ID = @p0", id);
			Assert.Equal(Site.Text("SELECT UI_NEXT - 1 FROM SYS_UNIID WHERE UI_TABLE = 'SYS_FAULT_PROD_DETAIL'"), detailId);
			Assert.Contains(Site.Text("SELECT PC_NAME FROM SYS_PRODUCT_CATEGORY WHERE PC_ID = @p0", first), site.Get("Library/WebDetailPage.aspx?Source=ProdFault&ID=" + id).Body);

			Reply refused = site.Post("Library/WebInsertPage.aspx?Source=ProdFault", T + "PFR_PHENO", "", T + "PFR_FIX", "");
			Assert.Contains("故障现象不能为空", refused.Body);
			Assert.Contains("维修方法不能为空", refused.Body);

			string page = "Library/WebUpdatePage.aspx?Source=ProdFault&ID=" + id;
			// The update posts one new row for the second category. Afterwards only that row is
			// linked, so the product rows are replaced by what is posted, and the update is
			// stamped with user 1.
			Assert.Equal(302, site.Post(page, T + "PFR_ID", id, T + "PFR_PHENO", "漏水" + id, T + "PFR_FIX", "换管", D + "FPD_ID", "", D + "FPD_PFR_ID", id, D + "FPD_PC_ID", second).Status);
			Assert.Equal(second, Site.Text("SELECT group_concat(FPD_PC_ID) FROM SYS_FAULT_PROD_DETAIL WHERE FPD_PFR_ID = @p0", id));
			Assert.Equal("1", Site.Text("SELECT PFR_UPDATE_ID FROM SYS_PROD_FAULT_REASON WHERE PFR_ID = @p0", id));
			Assert.Contains("产品编码不能为空", site.Post(page, T + "PFR_ID", id, T + "PFR_PHENO", "x", T + "PFR_FIX", "x", D + "FPD_ID", "", D + "FPD_PFR_ID", id, D + "FPD_PC_ID", "").Body);
			Assert.Contains("漏水" + id, site.Get("Library/WebListPage.aspx?Source=ProdFault&Order=1").Body);

			// Deleting a fault redirects and removes its product rows along with it.
			Assert.Equal(302, site.Get("Library/WebDeletePage.aspx?Source=ProdFault&ID=" + id).Status);
			Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM SYS_FAULT_PROD_DETAIL WHERE FPD_PFR_ID = @p0", id));
			Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM SYS_PROD_FAULT_REASON WHERE PFR_ID = @p0", id));
		}

		[Fact]
		public void FaultsOfAProductAndItsParentAreListedAndTheProductIsKept()
		{
			Site site = new Site();
			string parent = FaultCodeFeeTests.NewRootCategory(site), child = FaultCodeFeeTests.NewRootCategory(site, parent), other = FaultCodeFeeTests.NewRootCategory(site);
			string ofParent = Add(site, parent), ofChild = Add(site, child), ofOther = Add(site, other);
			// User 2 is refused with a message in the body. A signed-in user who has never sent a
			// PCID gets an error message instead of a list.
			Assert.Contains("没有权限", new Site(2).Get("Library/WebListPage.aspx?Source=AllProdFault&PCID=" + child).Body);
			Assert.Contains("错误操作", site.Get("Library/WebListPage.aspx?Source=AllProdFault").Body);
			string list = site.Get("Library/WebListPage.aspx?Source=AllProdFault&PCID=" + child).Body;
			// The child's list includes the parent's fault as well as its own but not the
			// unrelated one, matched by the faults' detail links.
			Assert.Contains("ID=" + ofParent + "\"", list);
			Assert.Contains("ID=" + ofChild + "\"", list);
			Assert.DoesNotContain("ID=" + ofOther + "\"", list);
			// A later request without PCID still lists the child's fault, so the product chosen
			// before is kept between requests of this Site.
			Assert.Contains("ID=" + ofChild + "\"", site.Get("Library/WebListPage.aspx?Source=AllProdFault").Body);
		}

		[Fact]
		public void AttachmentIsStoredInItsSlotAndSentBack()
		{
			Site site = new Site();
			string id = Add(site, FaultCodeFeeTests.NewRootCategory(site));
			// type picks the attachment slot, and the form echoes it back as F_ID.
			Assert.Contains("name=\"F_ID\" value=\"2\"", site.Get("Library/WebUpdatePage.aspx?Source=PFUploadFile&ID=" + id + "&type=2").Body);
			Assert.Equal(403, new Site(2).Get("Library/WebUpdatePage.aspx?Source=PFUploadFile&ID=" + id + "&type=2").Status);
			Reply upload = site.PostFile("Library/WebPage.aspx?Source=PFUploadFilePage", "f.txt", "text/plain", Encoding.ASCII.GetBytes("fix"), "PFR_ID", id, "F_ID", "2");
			Assert.Equal("/Library/WebDetailPage.aspx?Source=ProdFault&ID=" + id, upload.Location);
			Reply file = site.Get("Library/WebPage.aspx?Source=PFDownPage&ID=" + id + "&type=2");
			Assert.Equal("fix", file.Body);
			// A type with a trailing space, sent as %20, returns an empty body.
			Assert.Equal("", site.Get("Library/WebPage.aspx?Source=PFDownPage&ID=" + id + "&type=2%20").Body);
		}
	}
}
