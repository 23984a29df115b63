<?xml version="1.0" encoding="utf-8"?>
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:template match="/">
		<steps>
			<xsl:for-each select="processes/process/nodes/node">
				<step><xsl:value-of select="@text"/></step>
			</xsl:for-each>
		</steps>
	</xsl:template>
</xsl:stylesheet>
