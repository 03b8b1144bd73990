<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" />
  <xsl:template match="/UserAuth">
    <p class="user">user <span class="user_id"><xsl:value-of select="@user_id" /></span>: <span class="user_login"><xsl:value-of select="@user_login" /></span></p>
  </xsl:template>
</xsl:stylesheet>
