/*
 * Reports UTF-8 as its encoding, so an XmlWriter writing into it declares encoding utf-8 instead
 * of the utf-16 that StringWriter reports by default.
 */
using System.IO;
using System.Text;

namespace ExternalAccountancy.Dao;

public class StringWriterUtf8 : StringWriter
{
    public override Encoding Encoding => Encoding.UTF8;
}
