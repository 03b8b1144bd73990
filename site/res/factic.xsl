<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:factic="http://factic.example#" exclude-result-prefixes="factic">
  <xsl:output method="xml" omit-xml-declaration="yes" />
  <xsl:template match="/factic:response">
    <div class="factic">
      <div class="facets"><xsl:apply-templates select="factic:facets/factic:facet" /></div>
      <div class="query"><xsl:apply-templates select="factic:query/factic:selectedFacet" /></div>
      <ol class="results"><xsl:apply-templates select="factic:results/factic:result" /></ol>
    </div>
  </xsl:template>
  <xsl:template match="factic:facet">
    <div class="facet">
      <h3><xsl:value-of select="@label" /></h3>
      <ul><xsl:apply-templates select="factic:restrictions/factic:restriction" /></ul>
    </div>
  </xsl:template>
  <xsl:template match="factic:restriction">
    <li class="restriction"><a href="index.aspx?www=facticpage&amp;{factic:event/@parameters}"><xsl:value-of select="@label" /></a> <span class="count">(<xsl:value-of select="@count" />)</span></li>
  </xsl:template>
  <xsl:template match="factic:selectedFacet">
    <p class="selected"><xsl:value-of select="@label" />: <xsl:for-each select="factic:selectedRestriction"><span class="restriction"><xsl:value-of select="@label" /></span> </xsl:for-each></p>
  </xsl:template>
  <xsl:template match="factic:result">
    <li class="result"><xsl:value-of select="@label" /></li>
  </xsl:template>
</xsl:stylesheet>
