<?xml version="1.0" encoding="utf-8"?>
<!-- The generic detail: the row, its actions, and the other tables loaded with it. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="Common.xslt"/>

  <xsl:template name="content">
    <table border="1" class="detail">
      <xsl:for-each select="$rows[1]/*[not(contains(name(), '_FILE_CONTENT'))]">
        <tr><th><xsl:value-of select="name()"/></th><td class="{name()}"><xsl:call-template name="value"/></td></tr>
      </xsl:for-each>
    </table>
    <p>
      <xsl:if test="$page/@Modify=1"><a href="WebUpdatePage.aspx?Source={$source}&amp;ID={$page/@ID}">修改</a> </xsl:if>
      <xsl:if test="$page/@Delete=1"><a href="WebDeletePage.aspx?Source={$source}&amp;ID={$page/@ID}" onclick="return confirm('删除？')">删除</a> </xsl:if>
      <xsl:call-template name="back"/>
    </p>
    <xsl:for-each select="$others">
      <xsl:call-template name="grid"><xsl:with-param name="tab" select="@Table"/></xsl:call-template>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
