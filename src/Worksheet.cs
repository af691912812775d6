namespace Ixnenex
{
    using System.Xml.Serialization;
    using System;

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main")]
    [System.Xml.Serialization.XmlRootAttribute("worksheet", Namespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main")]
    public class worksheet
    {
        /// <summary>
        /// [XmlArray] : sheet row elements  (lista sor-objektumok Row)
        /// </summary>
        [XmlArray("sheetData")]
        [XmlArrayItem("row")]
        public Row[] Rows;

        /// <summary>
        /// A tényleges oszlopszám (MaxColumn), melynek ismertében biztosítjuk hogy az üres cellák helyesen részévé váljanak a worksheet.Rows Row objektumainak.
        /// </summary>
        [XmlIgnore]
        public int NumberOfColumns;

        /// <summary>
        /// Static, so every worksheet instance shares one value; XmlSerializer never reads or
        /// writes it.
        /// </summary>
        public static int MaxColumnIndex = 0;

        /// <summary>
        /// A NumberOfColumns oszlopszám alapján biztosítja hogy az üres cellák helyesen részévé váljanak a worksheet.Rows Row objektumainak.
        /// </summary>
        public void ExpandRows()
        {
            // each row	 
            foreach (Row r in Rows)
            {
                // NumberOfColumns is XmlIgnore and starts at 0, so it must be set before this
                // runs. A null Rows array throws here.
                r.ExpandCells(NumberOfColumns);
            }
        }
    }
}
