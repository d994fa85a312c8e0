<?xml version="1.0" encoding="utf-8"?>
<!-- The upload form of a fitting's picture. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="../Generic/Common.xslt"/>
  <xsl:template name="content">
    <form method="post" enctype="multipart/form-data" action="WebPage.aspx?Source=FittingUploadFilePage">
      <input type="hidden" name="FT_ID" value="{$rows[1]/FT_ID}"/>
      <xsl:value-of select="$rows[1]/FT_ID"/>: <input type="file" name="File1"/> <input type="submit" value="上传"/>
    </form>
  </xsl:template>
</xsl:stylesheet>
