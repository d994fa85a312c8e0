<?xml version="1.0" encoding="utf-8"?>
<!-- A centre and its region codes, posted back as a set. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="../Generic/Form.xslt"/>
  <xsl:template name="content">
    <xsl:call-template name="grid"><xsl:with-param name="tab" select="'V_COMPANY'"/></xsl:call-template>
    <form method="post" action="{$action}">
      <xsl:call-template name="grid"><xsl:with-param name="tab" select="$table"/><xsl:with-param name="edit" select="true()"/></xsl:call-template>
      <p><input type="submit" value="保存"/> <a href="WebListPage.aspx?Source=ShowBaseCenter">返回</a></p>
    </form>
  </xsl:template>
</xsl:stylesheet>
