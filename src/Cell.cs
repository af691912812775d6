/*
 * Holds spreadsheet XML read with XmlSerializer. A Row reads its c elements into FilledCells, and
 * ExpandCells then places them in Cells by each Cell's ColumnIndex, which the setter for the r
 * attribute computes.
 */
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
        /// Call this once after deserializing: it clears FilledCells, so a second call leaves every
        /// entry in Cells null. Gaps stay null, a later cell with the same index overwrites an
        /// earlier one, and an index outside 0..NumberOfColumns-1 throws.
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
                FilledCells = null;
            }
        }
    }
    /// <summary>
    /// One sheet cell (c): its reference (r, e.g. "C7") gives the zero-based column index.
    /// </summary>
    public class Cell
    {
        [XmlIgnore]
        public int ColumnIndex;

        [XmlAttribute("r")]
        public string Hivatkozas
        {
            get { return hivatkozas; }
            set
            {
                hivatkozas = value;
                int index = 0;
                foreach (char ch in value)
                {
                    if (!char.IsLetter(ch))
                        break;
                    // Letters count as base-26 digits with A=1, so "AB12" gives 1*26+2=28 and
                    // ColumnIndex becomes 27. A reference with no leading letter gives -1.
                    index = index * 26 + (char.ToUpperInvariant(ch) - 'A' + 1);
                }
                ColumnIndex = index - 1;
            }
        }
        private string hivatkozas;

        [XmlElement("v")]
        public string Text;
    }
}
