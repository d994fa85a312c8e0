<?xml version="1.0" encoding="utf-8"?>
<!-- The faults of a product and of its parent; each leads to the fault's detail. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="../Generic/List.xslt"/>
  <xsl:template name="row-actions">
    <a href="WebDetailPage.aspx?Source=ProdFault&amp;ID={PFR_ID}">详细</a>
  </xsl:template>
</xsl:stylesheet>
