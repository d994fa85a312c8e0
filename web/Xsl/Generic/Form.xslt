<?xml version="1.0" encoding="utf-8"?>
<!-- The generic add and edit form: the main row's fields and the other tables as editable grids;
     it posts TABLE.COLUMN fields to the insert or update page. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="Common.xslt"/>
  <xsl:variable name="style" select="$page/@Style"/>
  <xsl:variable name="action">
    <xsl:choose>
      <xsl:when test="$style='Insert'">WebInsertPage.aspx?Source=<xsl:value-of select="$source"/></xsl:when>
      <xsl:otherwise>WebUpdatePage.aspx?Source=<xsl:value-of select="$source"/>&amp;ID=<xsl:value-of select="$page/@ID"/></xsl:otherwise>
    </xsl:choose>
  </xsl:variable>

  <xsl:template name="content">
    <form method="post" action="{$action}">
      <xsl:call-template name="fields"/>
      <xsl:for-each select="$others">
        <xsl:call-template name="grid"><xsl:with-param name="tab" select="@Table"/><xsl:with-param name="edit" select="true()"/></xsl:call-template>
      </xsl:for-each>
      <p><input type="submit" value="保存"/> <xsl:call-template name="back"/></p>
    </form>
  </xsl:template>

  <xsl:template name="fields">
    <table class="form">
      <xsl:for-each select="$rows[1]/*">
        <xsl:variable name="hidden"><xsl:call-template name="hidden"><xsl:with-param name="col" select="name()"/></xsl:call-template></xsl:variable>
        <xsl:choose>
          <xsl:when test="name()=$key and $style!='Insert'"><input type="hidden" name="{$table}.{name()}" value="{.}"/></xsl:when>
          <xsl:when test="$hidden='y'"/>
          <xsl:otherwise><tr><th><xsl:value-of select="name()"/></th><td><xsl:call-template name="input"/></td></tr></xsl:otherwise>
        </xsl:choose>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
