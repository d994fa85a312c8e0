<?xml version="1.0" encoding="utf-8"?>
<!-- The category form; ProductCategoryEditPage answers it over XmlHttp, with the parent's name. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="../Generic/Form.xslt"/>
  <xsl:variable name="source" select="'ProductCategory'"/>
  <xsl:variable name="table" select="'SYS_PRODUCT_CATEGORY'"/>
  <xsl:variable name="key" select="'PC_ID'"/>
  <xsl:variable name="style" select="'Insert'"/>
  <xsl:variable name="action">WebInsertPage.aspx?Source=ProductCategory&amp;ID=<xsl:value-of select="$rows[1]/PC_ID"/></xsl:variable>
</xsl:stylesheet>
