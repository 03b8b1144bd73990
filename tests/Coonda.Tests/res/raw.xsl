<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/Content"><p><xsl:value-of select="." disable-output-escaping="yes" /></p></xsl:template>
</xsl:stylesheet>
