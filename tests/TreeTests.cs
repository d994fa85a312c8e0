/*
 * Exercises two tree-shaped tables, product categories and regions, through their web pages and
 * then checks the stored rows with direct SQL. Each test builds its own Site, creates nodes,
 * drives list, edit, delete, move or upload requests, and asserts on the replies and on the layer,
 * parent and leaf columns. Product categories are created through
 * FaultCodeFeeTests.NewRootCategory, which takes an optional parent ID. Regions are created
 * through the local Add helper. Names come from Site.Unique, so the tests can share one database
 * without colliding.
 */
using System.Text;
using Xunit;

namespace Elderel.Tests
{
	public class ProductCategoryTests
	{
		/// <summary>
		/// Form fields are posted with table-qualified names, so this prefix is joined to each
		/// column, as in "SYS_PRODUCT_CATEGORY.PC_ID".
		/// </summary>
		private const string T = "SYS_PRODUCT_CATEGORY.";

		/// <summary>
		/// Both helpers read one column by ID. After a delete, the test expects Layer to return
		/// null for the missing row.
		/// </summary>
		private static string Layer(string id) { return Site.Text("SELECT PC_LAYER FROM SYS_PRODUCT_CATEGORY WHERE PC_ID = @p0", id); }
		private static string Leaf(string id) { return Site.Text("SELECT PC_IS_LEAF FROM SYS_PRODUCT_CATEGORY WHERE PC_ID = @p0", id); }

		private static Reply Edit(Site site, string type, string id, string parent)
		{
			// The XML is built by plain concatenation, so id and parent go in verbatim. The
			// SaveType value also picks the stylesheet: "Update" selects
			// ProductCategory/PCUpdate.xslt.
			return site.PostXml("Library/WebPage.aspx?Source=ProductCategoryEditPage", "<Elderel><SYS_PRODUCT_CATEGORY><PC_ID>" + id + "</PC_ID><PC_PARENT_ID>" + parent +
				"</PC_PARENT_ID></SYS_PRODUCT_CATEGORY><OtherInfo><SaveType>" + type + "</SaveType><XslFile>ProductCategory/PC" + type + ".xslt</XslFile></OtherInfo></Elderel>");
		}

		[Fact]
		public void CategoriesAreAddedAsATreeListedAndExpanded()
		{
			Site site = new Site();
			string root = FaultCodeFeeTests.NewRootCategory(site), child = FaultCodeFeeTests.NewRootCategory(site, root);
			Assert.Equal("-1", Site.Text("SELECT PC_PARENT_ID FROM SYS_PRODUCT_CATEGORY WHERE PC_ID = @p0", root));
			// A root layer is three characters, and each child appends three more. If the root's
			// layer is "005", its first child's layer is "005001".
			Assert.Equal(3, Layer(root).Length);
			Assert.Equal(Layer(root) + "001", Layer(child));
			// Adding a child turns the parent's leaf flag to "0", while the new child is "1".
			Assert.Equal("0", Leaf(root));
			Assert.Equal("1", Leaf(child));
			string list = site.Get("Library/WebListPage.aspx?Source=ProductCategory").Body;
			Assert.Contains("PC_ID: '" + root + "'", list);
			// The list page shows the root but not the child. Children are fetched separately
			// through the SelectChildProduct XML request checked next.
			Assert.DoesNotContain("PC_ID: '" + child + "'", list);
			Assert.Contains("<PC_ID>" + child + "</PC_ID>", site.Get("Library/WebXmlPage.aspx?Source=SelectChildProduct&ID=" + root).Body);
			Assert.Contains("<SORT><CODE_VALUE>" + child + "</CODE_VALUE>", site.Get("Library/WebXmlPage.aspx?Source=SelectProductSort&ID=" + root).Body);
			Assert.Contains("<TYPE><CODE_VALUE>" + child + "</CODE_VALUE>", site.Get("Library/WebXmlPage.aspx?Source=SelectProductType&ID=" + root).Body);
			// An ID of -1 or a non-numeric ID must yield no CODE_VALUE entries at all.
			Assert.DoesNotContain("CODE_VALUE", site.Get("Library/WebXmlPage.aspx?Source=SelectProductSort&ID=-1").Body);
			Assert.DoesNotContain("CODE_VALUE", site.Get("Library/WebXmlPage.aspx?Source=SelectProductType&ID=x").Body);
		}

		[Fact]
		public void EditPageAnswersTheFormsAndTheUpdateKeepsSiblingsUnique()
		{
			Site site = new Site();
			string root = FaultCodeFeeTests.NewRootCategory(site), first = FaultCodeFeeTests.NewRootCategory(site, root), second = FaultCodeFeeTests.NewRootCategory(site, root);
			string rootName = Site.Text("SELECT PC_NAME FROM SYS_PRODUCT_CATEGORY WHERE PC_ID = @p0", root);
			string firstName = Site.Text("SELECT PC_NAME FROM SYS_PRODUCT_CATEGORY WHERE PC_ID = @p0", first);
			Reply form = Edit(site, "Update", first, root);
			Assert.Contains("action=\"WebUpdatePage.aspx?Source=ProductCategory&amp;ID=" + first + "\"", form.Body);
			Assert.Contains(firstName, form.Body);
			Assert.Contains("<option value=\"" + root + "\" selected>" + rootName + "</option>", form.Body);
			Assert.Contains("中型", form.Body);
			Assert.Contains("action=\"WebInsertPage.aspx?Source=ProductCategory", Edit(site, "Insert", "", root).Body);
			// The same request sent through new Site(2) must be refused with status 403.
			Assert.Equal(403, Edit(new Site(2), "Update", first, root).Status);

			string update = "Library/WebUpdatePage.aspx?Source=ProductCategory&ID=" + second;
			// Posting the first sibling's name for the second sibling under the same parent must
			// be refused with a message instead of a redirect.
			Reply refused = site.Post(update, T + "PC_ID", second, T + "PC_PARENT_ID", root, T + "PC_NAME", firstName, T + "PC_CODE", "Z" + second);
			Assert.Contains("产品分类名称不唯一", refused.Body);
			Assert.Equal(302, site.Post(update, T + "PC_ID", second, T + "PC_PARENT_ID", root, T + "PC_NAME", "新名" + second, T + "PC_CODE", "Z" + second, T + "PC_VOLUME", "2").Status);
			Assert.Equal(302, site.Post(update, T + "PC_ID", second, T + "PC_PARENT_ID", root, T + "PC_NAME", "新名" + second, T + "PC_CODE", "Z" + second).Status);
			Assert.Equal("Z" + second, Site.Text("SELECT PC_CODE FROM SYS_PRODUCT_CATEGORY WHERE PC_ID = @p0", second));
			// An insert with an empty PC_CODE must return the validation message in the body.
			Assert.Contains("产品分类代码不能为空", site.Post("Library/WebInsertPage.aspx?Source=ProductCategory", T + "PC_PARENT_ID", root, T + "PC_NAME", "x", T + "PC_CODE", "").Body);
		}

		[Fact]
		public void DeleteIsRefusedWithChildrenAndLeavesTheParentALeaf()
		{
			Site site = new Site();
			string root = FaultCodeFeeTests.NewRootCategory(site), child = FaultCodeFeeTests.NewRootCategory(site, root);
			// Deleting a node that still has a child must fail with 403. Only after the child is
			// deleted does the parent become a leaf again.
			Reply refused = site.Get("Library/WebDeletePage.aspx?Source=ProductCategory&ID=" + root);
			Assert.Equal(403, refused.Status);
			Assert.Contains("该产品下还有子产品，要先删除子产品", refused.Body);
			Assert.Equal(302, site.Get("Library/WebDeletePage.aspx?Source=ProductCategory&ID=" + child).Status);
			Assert.Null(Layer(child));
			Assert.Equal("1", Leaf(root));
		}

		[Fact]
		public void MoveRewritesTheSubtreeAndBothParents()
		{
			Site site = new Site();
			string from = FaultCodeFeeTests.NewRootCategory(site), to = FaultCodeFeeTests.NewRootCategory(site);
			string node = FaultCodeFeeTests.NewRootCategory(site, from), below = FaultCodeFeeTests.NewRootCategory(site, node);
			Reply dialog = site.PostXml("Library/WebPage.aspx?Source=ProductCategoryMovePage",
				"<Elderel><SYS_PRODUCT_CATEGORY><PC_ID>" + node + "</PC_ID></SYS_PRODUCT_CATEGORY><OtherInfo><XslFile>ProductCategory/PCMove.xslt</XslFile></OtherInfo></Elderel>");
			Assert.Contains("name=\"PRODUCT_CATEGORY_MOVE.hdDEST_ID\"", dialog.Body);
			// The move dialog must carry the moved node's ID in a field, next to the hidden
			// destination field.
			Assert.Contains("value=\"" + node + "\"", dialog.Body);

			const string move = "Library/WebPage.aspx?Source=ProductCategoryMovePage&RetURL=WebListPage.aspx%3FSource%3DProductCategory";
			// A destination of "0" must be refused with a message, and the tree must stay
			// unchanged.
			Reply refused = site.Post(move, "PRODUCT_CATEGORY_MOVE.PC_ID", node, "PRODUCT_CATEGORY_MOVE.hdDEST_ID", "0");
			Assert.Contains("上级产品类别不存在", refused.Body);
			Reply moved = site.Post(move, "PRODUCT_CATEGORY_MOVE.PC_ID", node, "PRODUCT_CATEGORY_MOVE.hdDEST_ID", to);
			// After a move, the reply redirects to the decoded RetURL, with a leading slash added.
			Assert.Equal("/Library/WebListPage.aspx?Source=ProductCategory", moved.Location);
			Assert.Equal(to, Site.Text("SELECT PC_PARENT_ID FROM SYS_PRODUCT_CATEGORY WHERE PC_ID = @p0", node));
			// The whole subtree is relaid under the new parent. If to's layer is "007", node
			// becomes "007001" and below becomes "007001001".
			Assert.Equal(Layer(to) + "001", Layer(node));
			Assert.Equal(Layer(node) + "001", Layer(below));
			// The old parent loses its only child and becomes a leaf, while the new parent stops
			// being one.
			Assert.Equal("1", Leaf(from));
			Assert.Equal("0", Leaf(to));
		}

		[Fact]
		public void SearchPopupOffersTheKindOfCategoryAsked()
		{
			Site site = new Site();
			FaultCodeFeeTests.NewRootCategory(site);
			// The Type parameter changes the client-side filter. Leaf and NotLeaf test PC_IS_LEAF
			// against '1'. Without Type, any non-null flag passes, and the page targets the move
			// dialog's destination field.
			Assert.Contains("if (v.PC_IS_LEAF == '1')", site.Get("Library/WebListPage.aspx?Source=ProductCategorySearch&Type=Leaf").Body);
			Assert.Contains("if (v.PC_IS_LEAF != '1')", site.Get("Library/WebListPage.aspx?Source=ProductCategorySearch&Type=NotLeaf").Body);
			string all = site.Get("Library/WebListPage.aspx?Source=ProductCategorySearch").Body;
			Assert.Contains("PRODUCT_CATEGORY_MOVE.hdDEST_ID", all);
			Assert.Contains("if (v.PC_IS_LEAF != null)", all);
		}

		[Fact]
		public void AttachmentIsStoredInItsSlotAndSentBack()
		{
			Site site = new Site();
			string id = FaultCodeFeeTests.NewRootCategory(site);
			Reply form = site.Get("Library/WebUpdatePage.aspx?Source=PCUploadFile&ID=" + id + "&type=4");
			Assert.Contains("action=\"WebPage.aspx?Source=PCUploadFilePage\"", form.Body);
			// The type query value is echoed as the F_ID slot number the upload posts back.
			Assert.Contains("name=\"F_ID\" value=\"4\"", form.Body);
			Reply upload = site.PostFile("Library/WebPage.aspx?Source=PCUploadFilePage", "说明.pdf", "application/pdf", Encoding.UTF8.GetBytes("%PDF-1"), "PC_ID", id, "F_ID", "4");
			Assert.Equal(302, upload.Status);
			// "%PDF-1" is six bytes in UTF-8, so slot 4 records a size of "6" in PC_FILE_SIZE4.
			Assert.Equal("6", Site.Text("SELECT PC_FILE_SIZE4 FROM SYS_PRODUCT_CATEGORY WHERE PC_ID = @p0", id));
			Reply download = site.Get("Library/WebPage.aspx?Source=PCDownPage&ID=" + id + "&type=4");
			Assert.Equal("application/pdf", download.ContentType);
			Assert.Equal("%PDF-1", Encoding.UTF8.GetString(download.Bytes));
			// A type value that is not a plain slot number, such as "1 or 1" or "1;", must produce
			// the attachment-type error on both the upload and the download pages.
			Assert.Contains("附件类型错误", site.Get("Library/WebUpdatePage.aspx?Source=PCUploadFile&ID=" + id + "&type=1%20or%201").Body);
			Assert.Contains("附件类型错误", site.Get("Library/WebPage.aspx?Source=PCDownPage&ID=" + id + "&type=1;").Body);
		}
	}

	public class RegionTests
	{
		private const string T = "SYS_PCR.";

		private static string Add(Site site, string parent)
		{
			string name = Site.Unique("地区");
			// An empty PCR_ID asks for an insert, and an empty parent makes a root, which is
			// stored with parent "-1". The new ID is read back by name, so this relies on the
			// unique name matching one row.
			site.Post("Library/WebInsertPage.aspx?Source=PcrDataSet", T + "PCR_ID", "", T + "PCR_PARENT", parent, T + "PCR_NAME", name, T + "PCR_CODE", "1");
			return Site.Text("SELECT PCR_ID FROM SYS_PCR WHERE PCR_NAME = @p0", name);
		}

		[Fact]
		public void RegionsFormATreeAndAreDeletedLeafFirst()
		{
			Site site = new Site();
			string root = Add(site, ""), child = Add(site, root);
			Assert.Equal("-1", Site.Text("SELECT PCR_PARENT FROM SYS_PCR WHERE PCR_ID = @p0", root));
			Assert.Equal(Site.Text("SELECT PCR_LAYER FROM SYS_PCR WHERE PCR_ID = @p0", root) + "001", Site.Text("SELECT PCR_LAYER FROM SYS_PCR WHERE PCR_ID = @p0", child));
			// The insert form's parent drop-down must offer the child as well as roots.
			Assert.Contains("<option value=\"" + child + "\">", site.Get("Library/WebInsertPage.aspx?Source=PcrDataSet").Body);
			string rootName = Site.Text("SELECT PCR_NAME FROM SYS_PCR WHERE PCR_ID = @p0", root);
			// The child's detail page must show its parent's name.
			Assert.Contains(">" + rootName + "<", site.Get("Library/WebDetailPage.aspx?Source=PcrDataSet&ID=" + child).Body);
			string list = site.Get("Library/WebListPage.aspx?Source=PcrDataSet").Body;
			Assert.Contains(rootName, list);
			Assert.DoesNotContain(Site.Text("SELECT PCR_NAME FROM SYS_PCR WHERE PCR_ID = @p0", child), list);
			Assert.Contains("<PCR_ID>" + child + "</PCR_ID>", site.Get("Library/WebXmlPage.aspx?Source=SelectChildPCR&ID=" + root).Body);

			Assert.Equal(302, site.Post("Library/WebUpdatePage.aspx?Source=PcrDataSet&ID=" + child, T + "PCR_ID", child, T + "PCR_PARENT", root, T + "PCR_NAME", "改名" + child).Status);
			// An update that sends an empty name and no parent must be refused with the
			// name-required message.
			Assert.Contains("名称不能为空", site.Post("Library/WebUpdatePage.aspx?Source=PcrDataSet&ID=" + child, T + "PCR_ID", child, T + "PCR_NAME", "").Body);
			// Deleting a region that still has children is refused. Deleting the leaf removes its
			// row and makes the parent a leaf again.
			Assert.Contains("该地区下仍然有子地区存在", site.Get("Library/WebDeletePage.aspx?Source=PcrDataSet&ID=" + root).Body);
			Assert.Equal(302, site.Get("Library/WebDeletePage.aspx?Source=PcrDataSet&ID=" + child).Status);
			Assert.Equal(0L, Site.Scalar("SELECT COUNT(*) FROM SYS_PCR WHERE PCR_ID = @p0", child));
			Assert.Equal("1", Site.Text("SELECT PCR_IS_LEAF FROM SYS_PCR WHERE PCR_ID = @p0", root));
		}
	}
}
