/*
 * Strips leading and trailing whitespace from element content, but only through
 * ReadElementContentAsString; other read methods return text unchanged, and inner whitespace is
 * kept.
 */
using System.IO;
using System.Xml;

namespace ExternalAccountancy.Dao
{
    public class TrimmingXmlReader : XmlTextReader
    {
        public TrimmingXmlReader(TextReader reader) : base(reader)
        {
        }

        public override string ReadElementContentAsString()
        {
            return base.ReadElementContentAsString().Trim();
        }
    }
}
