<?xml version="1.0" encoding="utf-8"?>
<!-- The move dialog: the target is chosen in the category search popup. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="../Generic/Common.xslt"/>
  <xsl:template name="content">
    <xsl:variable name="move" select="/Elderel/PRODUCT_CATEGORY_MOVE"/>
    <form method="post" action="WebPage.aspx?Source=ProductCategoryMovePage&amp;RetURL=WebListPage.aspx%3FSource%3DProductCategory">
      移动 <xsl:value-of select="$move/PC_NAME"/> 到
      <input type="hidden" name="PRODUCT_CATEGORY_MOVE.PC_ID" value="{$move/PC_ID}"/>
      <input type="hidden" name="PRODUCT_CATEGORY_MOVE.hdDEST_ID" value="0"/>
      <input type="text" name="PRODUCT_CATEGORY_MOVE.DEST_ID" value="{$move/DEST_ID}" readonly="readonly"/>
      <button type="button" onclick="window.open('WebListPage.aspx?Source=ProductCategorySearch&amp;Type=All')">选择</button>
      <input type="submit" value="移动"/>
    </form>
  </xsl:template>
</xsl:stylesheet>
