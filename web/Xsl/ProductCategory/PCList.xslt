<?xml version="1.0" encoding="utf-8"?>
<!-- The category tree: the roots, each node's children loaded over XmlHttp, and from each node
     edit, add a child, move, delete and its attachments. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="../Generic/List.xslt"/>
  <xsl:template name="content">
    <script><![CDATA[
function node(v) {
  var id = v.PC_ID, html = (v.PC_IS_LEAF == '1' ? '' : '<a href="#" onclick="expand(this, \'SelectChildProduct\', \'' + id + '\', node); return false">+</a> ') + v.PC_NAME +
    ' <a href="#" onclick="return edit(\'Update\', \'' + id + '\', \'' + v.PC_PARENT_ID + '\')">修改</a> <a href="#" onclick="return edit(\'Insert\', \'\', \'' + id + '\')">增加下级</a>' +
    ' <a href="#" onclick="return move(\'' + id + '\')">移动</a> <a href="WebDeletePage.aspx?Source=ProductCategory&ID=' + id + '" onclick="return confirm(\'删除？\')">删除</a> 附件:';
  for (var i = 1; i <= 7; i++) html += ' <a href="WebUpdatePage.aspx?Source=PCUploadFile&ID=' + id + '&type=' + i + '">' + i + '</a>(<a href="WebPage.aspx?Source=PCDownPage&ID=' + id + '&type=' + i + '">下载</a>)';
  return html;
}
function post(page, xml) {
  var request = new XMLHttpRequest();
  request.open('POST', 'WebPage.aspx?Source=' + page);
  request.setRequestHeader('Content-Type', 'text/xml');
  request.onload = function () { document.getElementById('editor').innerHTML = request.responseText; };
  request.send('<Elderel>' + xml + '</Elderel>');
  return false;
}
function edit(type, id, parent) {
  return post('ProductCategoryEditPage', '<SYS_PRODUCT_CATEGORY><PC_ID>' + id + '</PC_ID><PC_PARENT_ID>' + parent + '</PC_PARENT_ID></SYS_PRODUCT_CATEGORY>' +
    '<OtherInfo><SaveType>' + type + '</SaveType><XslFile>ProductCategory/PC' + type + '.xslt</XslFile></OtherInfo>');
}
function move(id) {
  return post('ProductCategoryMovePage', '<SYS_PRODUCT_CATEGORY><PC_ID>' + id + '</PC_ID></SYS_PRODUCT_CATEGORY><OtherInfo><XslFile>ProductCategory/PCMove.xslt</XslFile></OtherInfo>');
}
]]></script>
    <p><a href="#" onclick="return edit('Insert', '', '-1')">新增根类别</a></p>
    <ul id="tree">
      <xsl:for-each select="$rows">
        <li><script>document.write(node({PC_ID: '<xsl:value-of select="PC_ID"/>', PC_NAME: '<xsl:value-of select="translate(PC_NAME, &quot;'&quot;, '')"/>', PC_IS_LEAF: '<xsl:value-of select="PC_IS_LEAF"/>', PC_PARENT_ID: '<xsl:value-of select="PC_PARENT_ID"/>'}));</script></li>
      </xsl:for-each>
    </ul>
    <div id="editor"></div>
  </xsl:template>
</xsl:stylesheet>
