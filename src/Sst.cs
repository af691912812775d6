/*
 * XmlSerializer types for a spreadsheetml shared-string part. uniqueCount and count stay strings,
 * so they are not parsed. Each si gives one SharedString.
 */
using System;
using System.Xml.Serialization;

namespace Ixnenex
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main")]
    [XmlRoot("sst", Namespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main")]
    public class sst
    {
        [XmlAttribute]
        public string uniqueCount;
        [XmlAttribute]
        public string count;
        [XmlElement("si")]
        public SharedString[] si;
    }
    public class SharedString
    {
        /// <summary>
        /// Only a plain t child is read. An si made of rich-text runs has no direct t, so t stays
        /// null.
        /// </summary>
        public string t;
    }
}
