<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="../Generic/Detail.xslt"/>
  <xsl:template name="back"><a href="WebListPage.aspx?Source=CustProduct">返回</a></xsl:template>
</xsl:stylesheet>
