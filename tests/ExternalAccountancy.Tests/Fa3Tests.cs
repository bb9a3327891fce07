/*
 * Checks that the Faktura classes read a sample invoice file completely. XmlSerializer, fed
 * through TrimmingXmlReader, records every element or attribute it can't map, and the test
 * requires that there be none. It then checks values from the header, the lines, the payment and
 * the attachment table.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;
using ExternalAccountancy.Dao;
using ExternalAccountancy.Dao.FA3;
using Xunit;

namespace ExternalAccountancy.Tests
{
    public class Fa3Tests
    {
        [Fact]
        public void ReadsInvoiceWithNoUnknownNodes()
        {
            // CodeBase, not Location: the runner may shadow-copy the assembly without its Data folder.
            string dir = Path.GetDirectoryName(new System.Uri(typeof(Fa3Tests).Assembly.CodeBase).LocalPath);
            string xml = File.ReadAllText(Path.Combine(dir, "Data", "fa3-invoice.xml"), Encoding.UTF8);
            var serializer = new XmlSerializer(typeof(Faktura));
            var unknown = new StringBuilder();
            // Names of unmapped nodes are collected rather than silently skipped.
            serializer.UnknownNode += (s, e) => unknown.Append(e.Name).Append(' ');

            Faktura faktura;
            using (var reader = new TrimmingXmlReader(new StringReader(xml)))
                faktura = (Faktura)serializer.Deserialize(reader);

            Assert.Equal("", unknown.ToString());
            Assert.Equal("5261040828", faktura.Podmiot1.DaneIdentyfikacyjne.NIP);
            // P_6Specified is the serializer's flag that the optional P_6 element was present.
            Assert.True(faktura.Fa.P_6Specified);
            Assert.Equal(184.50m, faktura.Fa.P_15.Value);
            Assert.Equal(2, faktura.Fa.FaWiersz.Length);
            Assert.Equal("Usługa serwisowa", faktura.Fa.FaWiersz[0].P_7.Value);
            Assert.Equal(TStawkaPodatku._23, faktura.Fa.FaWiersz[0].P_12);
            Assert.Equal(TFormaPlatnosci.Przelew, faktura.Fa.Platnosc.FormaPlatnosci);
            // The attachment table's second column header reads as the dec type.
            Assert.Equal(ZalacznikTypeBlokDanychTabelaTNaglowekKolTyp.dec, faktura.Zalacznik.BlokDanych[0].Tabela[0].TNaglowek.Kol[1].Typ);
        }
    }
}
