<?xml version="1.0" encoding="utf-8"?>
<!-- The generic list: the search items, the rows of the page with their actions, and the paging. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="Common.xslt"/>
  <!-- The page's address with its order and search values, for the paging links. -->
  <xsl:variable name="query">
    <xsl:value-of select="concat('WebListPage.aspx?Source=', $source, substring('&amp;Order=', 1, 7 * ($page/@Order!='')), $page/@Order)"/>
    <xsl:for-each select="/Elderel/SEARCH"><xsl:value-of select="concat('&amp;', @Field, '_From=', @From, '&amp;', @Field, '_To=', @To)"/></xsl:for-each>
  </xsl:variable>

  <xsl:template name="content">
    <xsl:call-template name="insert"/>
    <xsl:if test="/Elderel/SEARCH">
      <form method="get" action="WebListPage.aspx">
        <input type="hidden" name="Source" value="{$source}"/>
        <xsl:for-each select="/Elderel/SEARCH">
          <xsl:value-of select="@Field"/>:
          <input type="text" name="{@Field}_From" value="{@From}"/> - <input type="text" name="{@Field}_To" value="{@To}"/>
        </xsl:for-each>
        <input type="submit" value="查询"/>
      </form>
    </xsl:if>
    <table border="1" class="list">
      <tr>
        <xsl:for-each select="$rows[1]/*"><th><xsl:value-of select="name()"/></th></xsl:for-each>
        <th></th>
      </tr>
      <xsl:for-each select="$rows">
        <tr class="row">
          <xsl:for-each select="*"><td><xsl:call-template name="value"/></td></xsl:for-each>
          <td><xsl:call-template name="row-actions"/></td>
        </tr>
      </xsl:for-each>
    </table>
    <p class="paging">
      <xsl:if test="$page/@PageNo &gt; 1"><a href="{$query}&amp;Page={$page/@PageNo - 1}">上一页</a> </xsl:if>
      第<xsl:value-of select="$page/@PageNo"/>/<xsl:value-of select="$page/@PageCount"/>页
      <xsl:if test="$page/@PageNo &lt; $page/@PageCount"> <a href="{$query}&amp;Page={$page/@PageNo + 1}">下一页</a></xsl:if>
    </p>
  </xsl:template>

  <xsl:template name="insert">
    <xsl:if test="$page/@Insert=1"><p><a class="insert" href="WebInsertPage.aspx?Source={$source}">新增</a></p></xsl:if>
  </xsl:template>

  <xsl:template name="row-actions">
    <xsl:call-template name="row-links"/>
  </xsl:template>

  <xsl:template name="row-links">
    <xsl:variable name="id" select="*[name()=$key]"/>
    <a href="WebDetailPage.aspx?Source={$source}&amp;ID={$id}">详细</a>
    <xsl:if test="$page/@Modify=1"> <a href="WebUpdatePage.aspx?Source={$source}&amp;ID={$id}">修改</a></xsl:if>
    <xsl:if test="$page/@Delete=1"> <a href="WebDeletePage.aspx?Source={$source}&amp;ID={$id}" onclick="return confirm('删除？')">删除</a></xsl:if>
  </xsl:template>
</xsl:stylesheet>
