<?xml version="1.0" encoding="utf-8"?>
<!-- The category search popup: choosing a category fills the move dialog's target. $choosable
     says which nodes may be chosen (all here; leaves or the others in the two siblings). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="../Generic/List.xslt"/>
  <xsl:variable name="choosable" select="'v.PC_IS_LEAF != null'"/>
  <xsl:template name="content">
    <script>
function node(v) {
  var html = (v.PC_IS_LEAF == '1' ? '' : '&lt;a href="#" onclick="expand(this, \'SelectChildProduct\', \'' + v.PC_ID + '\', node); return false"&gt;+&lt;/a&gt; ') + v.PC_NAME;
  if (<xsl:value-of select="$choosable"/>) html += ' &lt;a href="#" onclick="return choose(\'' + v.PC_ID + '\', \'' + v.PC_NAME + '\')"&gt;选择&lt;/a&gt;';
  return html;
}
function choose(id, name) {
  opener.document.getElementsByName('PRODUCT_CATEGORY_MOVE.hdDEST_ID')[0].value = id;
  opener.document.getElementsByName('PRODUCT_CATEGORY_MOVE.DEST_ID')[0].value = name;
  window.close();
  return false;
}
    </script>
    <ul>
      <xsl:for-each select="$rows">
        <li><script>document.write(node({PC_ID: '<xsl:value-of select="PC_ID"/>', PC_NAME: '<xsl:value-of select="translate(PC_NAME, &quot;'&quot;, '')"/>', PC_IS_LEAF: '<xsl:value-of select="PC_IS_LEAF"/>'}));</script></li>
      </xsl:for-each>
    </ul>
  </xsl:template>
</xsl:stylesheet>
