<?xml version="1.0" encoding="utf-8"?>
<!-- A shop distance's areas: the province list is CD_PROVINCE (the roots of SYS_PCR); each chosen
     level loads the next one's list from SelectChildPCR. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template name="codeof">
    <xsl:param name="tab"/>
    <xsl:param name="col"/>
    <xsl:choose>
      <xsl:when test="$col='PS_PRV'">CD_PROVINCE</xsl:when>
      <xsl:when test="$col='PS_CITY' or $col='PS_COUNT' or $col='PS_VILLAGE'"><xsl:value-of select="concat('CD_', substring-after($col, 'PS_'))"/></xsl:when>
      <xsl:otherwise><xsl:call-template name="codeof-default"><xsl:with-param name="tab" select="$tab"/><xsl:with-param name="col" select="$col"/></xsl:call-template></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="content">
    <form method="post" action="{$action}">
      <xsl:call-template name="fields"/>
      <p><input type="submit" value="保存"/> <xsl:call-template name="back"/></p>
    </form>
    <span id="posted" data-areas="{concat($rows[1]/PS_PRV, ',', $rows[1]/PS_CITY, ',', $rows[1]/PS_COUNT, ',', $rows[1]/PS_VILLAGE)}"></span>
    <script><![CDATA[
var levels = ['PS_PRV', 'PS_CITY', 'PS_COUNT', 'PS_VILLAGE'];
function area(level) { return document.getElementsByName('SYS_PCR_SHOP.' + levels[level])[0]; }
function load(level, parent, chosen) {
  loadXml('WebXmlPage.aspx?Source=SelectChildPCR&ID=' + parent, function (rows) {
    for (var r = 0; r < rows.length; r++) {
      var option = document.createElement('option');
      option.value = rows[r].getElementsByTagName('PCR_ID')[0].textContent;
      option.textContent = rows[r].getElementsByTagName('PCR_NAME')[0].textContent;
      area(level).appendChild(option);
    }
    area(level).value = chosen;
  });
}
for (var i = 0; i < 3; i++) (function (level) {
  area(level).onchange = function () {
    for (var next = level + 1; next < 4; next++) area(next).innerHTML = '<option value=""></option>';
    if (this.value) load(level + 1, this.value, '');
  };
})(i);
// A refused form comes back without its lists: the provinces and the children of each posted level are loaded again.
if (area(0).options.length < 2) {
  var posted = document.getElementById('posted').getAttribute('data-areas').split(',');
  load(0, '-1', posted[0]);
  for (var level = 1; level < 4; level++) if (posted[level - 1]) load(level, posted[level - 1], posted[level]);
}
]]></script>
  </xsl:template>
</xsl:stylesheet>
