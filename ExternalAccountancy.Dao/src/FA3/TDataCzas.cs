/*
 * Wraps a DateTime written as an XML dateTime, which keeps the time of day, unlike the date-only
 * wrappers beside it.
 */
using System;
using System.Xml.Serialization;

namespace ExternalAccountancy.Dao.FA3
{
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class TDataCzas
    {
        [System.Xml.Serialization.XmlTextAttribute(DataType = "dateTime")]
        public DateTime Value { get; set; }
    }
}
