<?xml version="1.0" encoding="utf-8"?>
<!-- The edit form of a customer's product: the product is chosen from CD_PRODUCT, the stored code's list. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="../Generic/Form.xslt"/>
  <xsl:template name="codeof">
    <xsl:param name="tab"/>
    <xsl:param name="col"/>
    <xsl:choose>
      <xsl:when test="$col='CP_PROD_CODE'">CD_PRODUCT</xsl:when>
      <xsl:otherwise><xsl:call-template name="codeof-default"><xsl:with-param name="tab" select="$tab"/><xsl:with-param name="col" select="$col"/></xsl:call-template></xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
