<?xml version="1.0" encoding="utf-8"?>
<!-- The code tables of the fault code columns: the product (top-level categories), the repair
     level and the yes/no flag. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template name="codeof">
    <xsl:param name="tab"/>
    <xsl:param name="col"/>
    <xsl:choose>
      <xsl:when test="$col='FF_PRODUCT'">CODE2</xsl:when>
      <xsl:when test="$col='FF_CATEGORY'">CD_REPAIR_LEVEL</xsl:when>
      <xsl:when test="$col='FF_IS_GIVE_MOVE'">CD_YESNO</xsl:when>
      <xsl:otherwise>
        <xsl:call-template name="codeof-default"><xsl:with-param name="tab" select="$tab"/><xsl:with-param name="col" select="$col"/></xsl:call-template>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
