/*
 * A mutable data holder made only of auto-properties, with no checks or links between fields;
 * callers fill and read it.
 */
using System;

namespace Ixnenex
{
    public class SegedKeszlet
    {
        /// <summary>
        /// Nullable, so an unset id reads null.
        /// </summary>
        public int? BeolvSzamlakId { get; set; }
        public string VSzJelzes { get; set; }
        public string Termeknev { get; set; }
        /// <summary>
        /// Not nullable, so an unset quantity reads 0, not null.
        /// </summary>
        public decimal Menny { get; set; }
        public string Mertekegys { get; set; }
        /// <summary>
        /// Kept as text, unlike the decimal amounts below, so nothing parses or validates it here.
        /// </summary>
        public string Nettoegysar { get; set; }
        public decimal? Nettoarhuf { get; set; }
        public decimal? Adoertekhuf { get; set; }
        public decimal? Bruttoarhuf { get; set; }
        public string DiscountDesc { get; set; }
        public string DiscountValue { get; set; }
        public string Adokulcs { get; set; }
        public int? Elolegjel { get; set; }
        public string EladoNev { get; set; }
        public string Szlasorszam { get; set; }
        public DateTime? Szladatum { get; set; }
        public string Fiz_mod { get; set; }
        public string Maping { get; set; }
        /// <summary>
        /// Reads false until set.
        /// </summary>
        public bool MapChk { get; set; }
        public string BizCimke { get; set; }
    }
}
