using System.Xml.Serialization;

namespace Ixnenex
{
    public class VedettString
    {
        [XmlElement("t")] 
        public string Elem { get; set; }

        public override string ToString() => Elem;
    }
    public class Row
    {
        [XmlElement("c")]
        public Cell[] FilledCells;

        [XmlIgnore]
        public Cell[] Cells;
        /// <summary>
        /// Places the sparse XML cells by ColumnIndex; a duplicate index keeps the later cell, and
        /// an index at or above NumberOfColumns throws.
        /// </summary>
        public void ExpandCells(int NumberOfColumns)
        {

            Cells = new Cell[NumberOfColumns];

            if (FilledCells != null)
            {
                foreach (Cell c in FilledCells)
                {
                    Cells[c.ColumnIndex] = c;
                }
                // Cleared, so a second call leaves every cell null.
                FilledCells = null;
            }
        }
    }
}
