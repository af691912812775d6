/*
 * XML serialization shapes: a mezok root holds repeated mezo elements, each carrying its eazon
 * attribute and its text as Value.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Ixnenex
{
    [XmlRoot("mezok")]
    public class mezok
    {
        [XmlElement("mezo")]
        public List<mezo> Mezok { get; set; }
    }

    [XmlRoot("mezo")]
    public class mezo
    {
        [XmlAttribute("eazon")]
        public string eazon { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
