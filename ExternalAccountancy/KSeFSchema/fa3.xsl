<?xml version="1.0" encoding="utf-8"?>
<!-- An FA(3) invoice as an HTML page: header, seller, buyer, lines and totals. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
    xmlns:fa="http://crd.gov.pl/wzor/2025/06/25/13775/" exclude-result-prefixes="fa">
  <xsl:output method="xml" omit-xml-declaration="yes" encoding="utf-8" indent="yes"/>

  <xsl:template match="/fa:Faktura">
    <html>
      <head>
        <meta charset="utf-8"/>
        <title>Faktura <xsl:value-of select="fa:Fa/fa:P_2"/></title>
        <style>body{font-family:sans-serif} table{border-collapse:collapse} td,th{border:1px solid #999;padding:3px 6px} td.n{text-align:right}</style>
      </head>
      <body>
        <h2>Faktura <xsl:value-of select="fa:Fa/fa:RodzajFaktury"/> nr <xsl:value-of select="fa:Fa/fa:P_2"/></h2>
        <p>Data wystawienia: <xsl:value-of select="fa:Fa/fa:P_1"/>
          <xsl:if test="fa:Fa/fa:P_6"><br/>Data dostawy: <xsl:value-of select="fa:Fa/fa:P_6"/></xsl:if>
          <br/>Waluta: <xsl:value-of select="fa:Fa/fa:KodWaluty"/></p>
        <table>
          <tr><th>Sprzedawca</th><th>Nabywca</th></tr>
          <tr><td><xsl:apply-templates select="fa:Podmiot1"/></td><td><xsl:apply-templates select="fa:Podmiot2"/></td></tr>
        </table>
        <h3>Pozycje</h3>
        <table>
          <tr><th>Lp</th><th>Nazwa</th><th>J.m.</th><th>Ilość</th><th>Cena netto</th><th>Cena brutto</th><th>Wartość netto</th><th>Wartość brutto</th><th>Stawka</th></tr>
          <xsl:for-each select="fa:Fa/fa:FaWiersz">
            <tr>
              <td><xsl:value-of select="fa:NrWierszaFa"/></td><td><xsl:value-of select="fa:P_7"/></td><td><xsl:value-of select="fa:P_8A"/></td>
              <td class="n"><xsl:value-of select="fa:P_8B"/></td><td class="n"><xsl:value-of select="fa:P_9A"/></td><td class="n"><xsl:value-of select="fa:P_9B"/></td>
              <td class="n"><xsl:value-of select="fa:P_11"/></td><td class="n"><xsl:value-of select="fa:P_11A"/></td><td><xsl:value-of select="fa:P_12"/></td>
            </tr>
          </xsl:for-each>
        </table>
        <h3>Podsumowanie</h3>
        <table>
          <tr><th>Pole</th><th>Kwota</th></tr>
          <xsl:for-each select="fa:Fa/*[starts-with(local-name(), 'P_13_') or starts-with(local-name(), 'P_14_')]">
            <tr><td><xsl:value-of select="local-name()"/><xsl:if test="starts-with(local-name(), 'P_13_')"> (netto)</xsl:if><xsl:if test="starts-with(local-name(), 'P_14_')"> (VAT)</xsl:if></td><td class="n"><xsl:value-of select="."/></td></tr>
          </xsl:for-each>
          <tr><th>Razem brutto (P_15)</th><th class="n"><xsl:value-of select="fa:Fa/fa:P_15"/></th></tr>
        </table>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="fa:Podmiot1|fa:Podmiot2">
    <b><xsl:value-of select="fa:DaneIdentyfikacyjne/fa:Nazwa"/></b><br/>
    <xsl:choose>
      <xsl:when test="fa:DaneIdentyfikacyjne/fa:NIP">NIP: <xsl:value-of select="fa:DaneIdentyfikacyjne/fa:NIP"/></xsl:when>
      <xsl:when test="fa:DaneIdentyfikacyjne/fa:NrVatUE">VAT UE: <xsl:value-of select="concat(fa:DaneIdentyfikacyjne/fa:KodUE, fa:DaneIdentyfikacyjne/fa:NrVatUE)"/></xsl:when>
      <xsl:when test="fa:DaneIdentyfikacyjne/fa:NrID">Identyfikator: <xsl:value-of select="fa:DaneIdentyfikacyjne/fa:NrID"/></xsl:when>
    </xsl:choose><br/>
    <xsl:value-of select="fa:Adres/fa:AdresL1"/><xsl:if test="fa:Adres/fa:AdresL2">, <xsl:value-of select="fa:Adres/fa:AdresL2"/></xsl:if>
  </xsl:template>
</xsl:stylesheet>
