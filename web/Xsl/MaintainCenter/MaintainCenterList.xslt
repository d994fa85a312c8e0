<?xml version="1.0" encoding="utf-8"?>
<!-- The service centres (or, after a save, region codes); each leads to its centre's region codes, and none is added here. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="../Generic/List.xslt"/>
  <xsl:template name="insert"/>
  <xsl:template name="row-actions">
    <a href="WebUpdatePage.aspx?Source=MaintenanceCenter&amp;ID={concat(ORG_ID, CRS_CENTER_ID)}">区号</a>
  </xsl:template>
</xsl:stylesheet>
