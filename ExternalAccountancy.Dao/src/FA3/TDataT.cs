/*
 * Wraps a DateTime serialized with the date data type; a time component set in code does not
 * survive a write and a read.
 */
using System;
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao.FA3
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class TDataT
    {
        [System.Xml.Serialization.XmlTextAttribute(DataType = "date")]
        public DateTime Value { get; set; }
    }
}
