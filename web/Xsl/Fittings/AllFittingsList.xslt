<?xml version="1.0" encoding="utf-8"?>
<!-- All fittings, common parts included: read only. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="../Generic/List.xslt"/>
  <xsl:template name="row-actions"/>
</xsl:stylesheet>
