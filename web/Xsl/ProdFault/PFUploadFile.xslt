<?xml version="1.0" encoding="utf-8"?>
<!-- The upload form of one attachment of a fault reason. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="../Generic/Common.xslt"/>
  <xsl:template name="content">
    <form method="post" enctype="multipart/form-data" action="WebPage.aspx?Source=PFUploadFilePage">
      <input type="hidden" name="PFR_ID" value="{$rows[1]/PFR_ID}"/>
      <input type="hidden" name="F_ID" value="{/Elderel/FILE_ID/F_ID}"/>
      附件<xsl:value-of select="/Elderel/FILE_ID/F_ID"/>: <input type="file" name="File1"/> <input type="submit" value="上传"/>
    </form>
  </xsl:template>
</xsl:stylesheet>
