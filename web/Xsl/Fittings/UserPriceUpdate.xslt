<?xml version="1.0" encoding="utf-8"?>
<!-- The user price of a fitting: the fitting shown, only FT_PRICE3 posted. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="../Generic/Form.xslt"/>
  <xsl:template name="fields">
    <table class="form">
      <xsl:for-each select="$rows[1]/*[not(contains(name(), '_FILE_') or name()='FT_PRICE3')]">
        <tr><th><xsl:value-of select="name()"/></th><td><xsl:call-template name="value"/></td></tr>
      </xsl:for-each>
      <tr><th>FT_PRICE3</th><td><xsl:for-each select="$rows[1]/FT_PRICE3"><xsl:call-template name="input"/></xsl:for-each></td></tr>
    </table>
    <input type="hidden" name="SYS_FITTINGS.FT_ID" value="{$rows[1]/FT_ID}"/>
  </xsl:template>
  <xsl:template name="back"><a href="WebDetailPage.aspx?Source=Fittings&amp;ID={$rows[1]/FT_ID}">返回</a></xsl:template>
</xsl:stylesheet>
