<?xml version="1.0" encoding="utf-8"?>
<!-- What the generic views share: the page frame, the errors, and a column's value or input,
     with codes shown by name (a MIDFIELD lookup, a code table named as the column, or CD_<name>). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="no"/>
  <xsl:variable name="page" select="/Elderel/PAGE"/>
  <xsl:variable name="source" select="$page/@Source"/>
  <xsl:variable name="table" select="$page/@Table"/>
  <xsl:variable name="key" select="$page/@Key"/>
  <xsl:variable name="rows" select="/Elderel/*[name()=$table]"/>
  <xsl:variable name="title" select="$source"/>

  <xsl:template match="/">
    <html>
      <head>
        <meta charset="utf-8"/>
        <title><xsl:value-of select="$title"/></title>
        <script src="../Xsl/site.js"></script>
      </head>
      <body>
        <h2><xsl:value-of select="$title"/></h2>
        <xsl:for-each select="/Elderel/ERROR">
          <p class="error"><xsl:value-of select="."/></p>
        </xsl:for-each>
        <xsl:call-template name="content"/>
      </body>
    </html>
  </xsl:template>

  <xsl:template name="content"/>

  <!-- Back to the source's list, or, where it offers none, to the page before. -->
  <xsl:template name="back">
    <xsl:choose>
      <xsl:when test="$page/@List=1"><a href="WebListPage.aspx?Source={$source}">返回</a></xsl:when>
      <xsl:otherwise><a href="javascript:history.back()">返回</a></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- The name of the table that holds the codes of a column, or nothing. -->
  <xsl:template name="codeof">
    <xsl:param name="tab"/>
    <xsl:param name="col"/>
    <xsl:call-template name="codeof-default">
      <xsl:with-param name="tab" select="$tab"/>
      <xsl:with-param name="col" select="$col"/>
    </xsl:call-template>
  </xsl:template>

  <xsl:template name="codeof-default">
    <xsl:param name="tab"/>
    <xsl:param name="col"/>
    <xsl:variable name="mid" select="/Elderel/MIDFIELD[@Table=$tab and @Field=$col]/@Key"/>
    <xsl:variable name="rest" select="substring-after($col, '_')"/>
    <xsl:choose>
      <xsl:when test="$mid"><xsl:value-of select="concat('MID_', $mid)"/></xsl:when>
      <xsl:when test="/Elderel/*[name()=$col][CODE_VALUE]"><xsl:value-of select="$col"/></xsl:when>
      <xsl:when test="$rest!=''">
        <xsl:for-each select="/Elderel/*[starts-with(name(), 'CD_') and CODE_VALUE and (name()=concat('CD_', $rest) or substring(name(), string-length(name()) - string-length($rest)) = concat('_', $rest))][1]">
          <xsl:value-of select="name()"/>
        </xsl:for-each>
      </xsl:when>
    </xsl:choose>
  </xsl:template>

  <!-- Columns a form does not offer: stamps, files and the tree's own columns. -->
  <xsl:template name="hidden">
    <xsl:param name="col"/>
    <xsl:if test="contains($col, '_CREATE_') or contains($col, '_UPDATE_') or contains($col, '_FILE_') or contains($col, '_OWNER_')
      or substring($col, string-length($col) - 5) = '_LAYER' or substring($col, string-length($col) - 7) = '_IS_LEAF'">y</xsl:if>
  </xsl:template>

  <xsl:template name="value">
    <xsl:param name="tab" select="name(..)"/>
    <xsl:param name="col" select="name()"/>
    <xsl:param name="val" select="string(.)"/>
    <xsl:variable name="cd"><xsl:call-template name="codeof"><xsl:with-param name="tab" select="$tab"/><xsl:with-param name="col" select="$col"/></xsl:call-template></xsl:variable>
    <xsl:variable name="name" select="/Elderel/*[name()=$cd][CODE_VALUE=$val]/CODE_NAME"/>
    <xsl:choose>
      <xsl:when test="$cd!='' and $name"><xsl:value-of select="$name"/></xsl:when>
      <xsl:otherwise><xsl:value-of select="$val"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="input">
    <xsl:param name="tab" select="name(..)"/>
    <xsl:param name="col" select="name()"/>
    <xsl:param name="val" select="string(.)"/>
    <xsl:variable name="cd"><xsl:call-template name="codeof"><xsl:with-param name="tab" select="$tab"/><xsl:with-param name="col" select="$col"/></xsl:call-template></xsl:variable>
    <xsl:choose>
      <xsl:when test="$cd!=''">
        <select name="{$tab}.{$col}">
          <option value=""></option>
          <xsl:for-each select="/Elderel/*[name()=$cd]">
            <option value="{CODE_VALUE}">
              <xsl:if test="string(CODE_VALUE)=$val"><xsl:attribute name="selected">selected</xsl:attribute></xsl:if>
              <xsl:value-of select="CODE_NAME"/>
            </option>
          </xsl:for-each>
        </select>
      </xsl:when>
      <xsl:otherwise><input type="text" name="{$tab}.{$col}" value="{$val}"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- The tables besides the main one that are neither code tables nor the page's own parts, by their SCHEMA. -->
  <xsl:variable name="others" select="/Elderel/SCHEMA[@Table!=$table and not(CODE_VALUE) and @Table!='FILE_ID']"/>

  <!-- The rows of a table as a grid, its columns from its SCHEMA; editable, they post TABLE.COLUMN
       fields, can be taken out, and can be added to from a blank row kept in a template. -->
  <xsl:template name="grid">
    <xsl:param name="tab"/>
    <xsl:param name="edit" select="false()"/>
    <xsl:variable name="columns" select="/Elderel/SCHEMA[@Table=$tab]/*"/>
    <h3><xsl:value-of select="$tab"/></h3>
    <table border="1" class="grid" id="grid_{$tab}">
      <tr><xsl:for-each select="$columns"><th><xsl:value-of select="name()"/></th></xsl:for-each><xsl:if test="$edit"><th></th></xsl:if></tr>
      <xsl:for-each select="/Elderel/*[name()=$tab]">
        <xsl:call-template name="grid-row"><xsl:with-param name="tab" select="$tab"/><xsl:with-param name="edit" select="$edit"/></xsl:call-template>
      </xsl:for-each>
    </table>
    <xsl:if test="$edit">
      <template id="row_{$tab}">
        <xsl:for-each select="/Elderel/SCHEMA[@Table=$tab]">
          <xsl:call-template name="grid-row"><xsl:with-param name="tab" select="$tab"/><xsl:with-param name="edit" select="$edit"/></xsl:call-template>
        </xsl:for-each>
      </template>
      <button type="button" onclick="addRow('{$tab}')">增加一行</button>
    </xsl:if>
  </xsl:template>

  <xsl:template name="grid-row">
    <xsl:param name="tab"/>
    <xsl:param name="edit"/>
    <tr>
      <xsl:for-each select="*">
        <xsl:variable name="cd"><xsl:call-template name="codeof"><xsl:with-param name="tab" select="$tab"/><xsl:with-param name="col" select="name()"/></xsl:call-template></xsl:variable>
        <td>
          <xsl:choose>
            <xsl:when test="$edit and $cd='' and substring(name(), string-length(name()) - 2) = '_ID'">
              <input type="hidden" name="{$tab}.{name()}" value="{.}"/><xsl:value-of select="."/>
            </xsl:when>
            <xsl:when test="$edit"><xsl:call-template name="input"><xsl:with-param name="tab" select="$tab"/></xsl:call-template></xsl:when>
            <xsl:otherwise><xsl:call-template name="value"><xsl:with-param name="tab" select="$tab"/></xsl:call-template></xsl:otherwise>
          </xsl:choose>
        </td>
      </xsl:for-each>
      <xsl:if test="$edit"><td><button type="button" onclick="removeRow(this)">删除</button></td></xsl:if>
    </tr>
  </xsl:template>
</xsl:stylesheet>
