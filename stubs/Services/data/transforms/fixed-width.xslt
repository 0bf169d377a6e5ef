<?xml version="1.0" encoding="utf-8"?>
<!-- One fixed-width text file an order: line number, ERP order number, date with week and day, SKU, quantity. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:common="urn:common-helper" xmlns:erp="urn:visma-business" exclude-result-prefixes="common erp">
	<xsl:template match="/Orders">
		<Files>
			<xsl:for-each select="Order">
				<xsl:variable name="ordNo" select="erp:FetchOrderNumber(string(Id), 'OrderNumbers', 'erp', 'secret', '1', '0')" />
				<File name="{Id}.txt">
					<xsl:if test="erp:SaveOrderNumber(number(Id), $ordNo)" />
					<xsl:for-each select="Line">
						<xsl:value-of select="common:PadRight(string(common:GetIncreasedIndex()), 4)" />
						<xsl:value-of select="common:PadRight($ordNo, 10)" />
						<xsl:value-of select="common:FormatDate(string(../Date), 'yyyyMMdd {WW} {D} ')" />
						<xsl:value-of select="common:PadRight(Sku, 10)" />
						<xsl:value-of select="concat(common:PadRight(Quantity, 4), '&#10;')" />
					</xsl:for-each>
				</File>
			</xsl:for-each>
		</Files>
	</xsl:template>
</xsl:stylesheet>
