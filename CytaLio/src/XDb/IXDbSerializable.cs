/*
 * Contract for Guid-identified items backed by an XmlNode and saved through Save.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace CytaLio.XDb
{
    public interface IXDbSerializable
    {
        System.Guid Guid { get; set; }
        void Save(bool persistData);
        XmlNode XmlNode { get; set; }
    }
}
