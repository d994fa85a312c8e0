<?xml version="1.0" encoding="utf-8"?>
<!-- A shop distance with the names of its areas and of its shop. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="../Generic/Detail.xslt"/>
  <xsl:template name="codeof">
    <xsl:param name="tab"/>
    <xsl:param name="col"/>
    <xsl:choose>
      <xsl:when test="$col='PS_PRV'">CD_PROVINCE</xsl:when>
      <xsl:when test="$col='PS_SHOP_ID'">CD_PS_SHOP</xsl:when>
      <xsl:otherwise><xsl:call-template name="codeof-default"><xsl:with-param name="tab" select="$tab"/><xsl:with-param name="col" select="$col"/></xsl:call-template></xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
