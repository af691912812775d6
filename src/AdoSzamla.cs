/*
 * Maps an XML export onto objects for XmlSerializer. The adoszamlaTeteles root holds one tablazat,
 * which holds header data and an adonemek list. Each adonem carries two attributes and its
 * repeated tetel items. Every element is bound to the adoszamlaafr:export namespace, so input that
 * uses another namespace or none will not fill these properties. Dates stay plain strings, while
 * amounts are decimals that the serializer parses.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Xml.Serialization;

namespace Ixnenex
{
    [XmlRoot(ElementName = "adoszamlaTeteles", Namespace = "adoszamlaafr:export")]
    [XmlType(Namespace = "adoszamlaafr:export")]
    public class AdoSzamla
    {
        [XmlElement("tablazat", Namespace = "adoszamlaafr:export")]
        public Tablazat Tablazat { get; set; }
    }

    [XmlType(Namespace = "adoszamlaafr:export")]
    public class Tablazat
    {
        [XmlElement("fejlecAdatok", Namespace = "adoszamlaafr:export")]
        public FejlecAdatok FejlecAdatok { get; set; }

        /// <summary>
        /// The list has a wrapper: one adonemek element contains the adonem children. The tetel
        /// items have no wrapper and sit directly inside adonem.
        /// </summary>
        [XmlArray("adonemek", Namespace = "adoszamlaafr:export")]
        [XmlArrayItem("adonem", Namespace = "adoszamlaafr:export")]
        public List<Adonem> Adonemek { get; set; }
    }

    [XmlType(Namespace = "adoszamlaafr:export")]
    public class FejlecAdatok
    {
        [XmlElement("f1", Namespace = "adoszamlaafr:export")]
        public string F1 { get; set; }
    }

    [XmlType(Namespace = "adoszamlaafr:export")]
    public class Adonem
    {
        // ==================== ATTRIBÚTUMOK ====================

        [XmlAttribute("megnevezes")]
        public string Megnevezes { get; set; }

        /// <summary>
        /// Like megnevezes, this attribute is declared without a namespace, so it is matched
        /// unqualified.
        /// </summary>
        [XmlAttribute("szamlaszam")]
        public string Szamlaszam { get; set; }

        // ==================== ELEMEK ====================
        [XmlElement("tetel", Namespace = "adoszamlaafr:export")]
        public List<Tetelx> Tetelek { get; set; }
    }

    [XmlType(Namespace = "adoszamlaafr:export")]
    public class Tetelx
    {
        // ==================== KÖTELEZETTSÉG ====================
        [XmlElement("kotelezettsegDatum", Namespace = "adoszamlaafr:export")]
        public string KotelezettsegDatum { get; set; }

        [XmlElement("kotelezettsegMegnevezes", Namespace = "adoszamlaafr:export")]
        public string KotelezettsegMegnevezes { get; set; }

        /// <summary>
        /// Non-nullable decimal: a missing element leaves 0, but an empty element cannot be parsed
        /// as a decimal and makes deserialization fail. penzforgalomBefizetes behaves the same way.
        /// </summary>
        [XmlElement("kotelezettsegEloiras", Namespace = "adoszamlaafr:export")]
        public decimal KotelezettsegEloiras { get; set; }

        // ==================== PÉNZFORGALOM ====================
        [XmlElement("penzforgalomTeljesites", Namespace = "adoszamlaafr:export")]
        public string PenzforgalomTeljesites { get; set; }

        [XmlElement("penzforgalomTetelTipus", Namespace = "adoszamlaafr:export")]
        public string PenzforgalomTetelTipus { get; set; }

        [XmlElement("penzforgalomElszamolasiSzamlajelzo", Namespace = "adoszamlaafr:export")]
        public string PenzforgalomElszamolasiSzamlajelzo { get; set; }

        [XmlElement("penzforgalomBefizetes", Namespace = "adoszamlaafr:export")]
        public decimal PenzforgalomBefizetes { get; set; }
    }

}
