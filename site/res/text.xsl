<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" />
  <xsl:template match="/Content">
    <p class="text"><xsl:value-of select="." /></p>
  </xsl:template>
  <xsl:template match="text()" />
</xsl:stylesheet>
