/*
 * A data holder for one record: identifiers, a date, text fields and nullable decimal amounts,
 * with no logic of its own.
 */
using System;

namespace Ixnenex
{
    public class SegedBizEll
    {
        public int BeolvSzamlakId { get; set; }
        public string Jel { get; set; }
        public string VevoSzallJelzes { get; set; }
        public string Szlasorszam { get; set; }
        public string EredetiSzlaszam { get; set; }
        /// <summary>
        /// Not nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime Szladatum { get; set; }
        public string EladoNev { get; set; }
        public string Penznem { get; set; }
        /// <summary>
        /// Nullable amounts keep a missing value apart from a real zero.
        /// </summary>
        public decimal? Vegosszeghuf { get; set; }
        public int? A { get; set; }
        public string az { get; set; }
        public string Dt { get; set; }
        public string Pk { get; set; }
        public string Bs { get; set; }
        public string Sz { get; set; }
        public decimal? Konyvosszeg { get; set; }
        public string PartEgyezik { get; set; }
        public string OsszEgyezik { get; set; }
        public decimal? Vegosszegdev { get; set; }
        public decimal? Eer { get; set; }
        public decimal? Der { get; set; }
    }
}
