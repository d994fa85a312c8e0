<?xml version="1.0" encoding="utf-8"?>
<!-- The regions: the roots, each region's children loaded over XmlHttp (SelectChildPCR). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="../Generic/List.xslt"/>
  <xsl:template name="row-actions">
    <xsl:call-template name="row-links"/>
    <a href="#" onclick="expand(this, 'SelectChildPCR', '{PCR_ID}', region); return false"> 下级</a>
    <xsl:if test="position()=1">
      <script><![CDATA[
function region(v) {
  var id = v.PCR_ID;
  return v.PCR_NAME + ' <a href="WebDetailPage.aspx?Source=PcrDataSet&ID=' + id + '">详细</a> <a href="WebUpdatePage.aspx?Source=PcrDataSet&ID=' + id +
    '">修改</a> <a href="WebDeletePage.aspx?Source=PcrDataSet&ID=' + id + '" onclick="return confirm(\'删除？\')">删除</a>' +
    (v.PCR_IS_LEAF == '1' ? '' : ' <a href="#" onclick="expand(this, \'SelectChildPCR\', \'' + id + '\', region); return false">下级</a>');
}
]]></script>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
