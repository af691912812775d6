/*
 * Holds one record as a mutable set of auto-properties, with no validation or calculation of its
 * own; callers fill and read the values directly.
 */
using System;
using System.Windows.Forms;

namespace Ixnenex
{
    public class TargyiEszkS
    {
        /// <summary>
        /// Nullable, so an absent value stays null rather than 0.
        /// </summary>
        public int? TargyiEszkId { get; set; }
        public int? BeoSzamlakTetelId { get; set; }
        public string TeTipus { get; set; }
        public string TeNeve { get; set; }
        public string TeLeltszam { get; set; }
        public string TeMuSzam { get; set; }
        /// <summary>
        /// Not nullable, so an unset value reads as 0.
        /// </summary>
        public int TeMennyiseg { get; set; }
        public string TeMegyseg { get; set; }
        public string TeBizszam { get; set; }
        public decimal? Bekertek { get; set; }
        /// <summary>
        /// Unlike Aktivalasdt and Nyitodt, this cannot be null; if never set it holds
        /// DateTime.MinValue.
        /// </summary>
        public DateTime Bekdt { get; set; }
        public DateTime? Aktivalasdt { get; set; }
        public DateTime? Nyitodt { get; set; }
        public decimal? Nyitoecs { get; set; }
        /// <summary>
        /// A double defaulting to 0.0, while Bekertek and Nyitoecs are nullable decimals.
        /// </summary>
        public double Sztv_ecsszazalek { get; set; }
        public int? Sztv_evekszama { get; set; }
        public int? Maradvanyertek { get; set; }
        public double Ado_ecsszazalek { get; set; }
        public int? Ado_evekszama { get; set; }
        public int? Fejltartalek { get; set; }
        public string Eszkszla { get; set; }
        public string Ecsszla { get; set; }
        public string Ecsktgszla { get; set; }
        public string Tfecsszla { get; set; }
        public string Gyakorisag { get; set; }
    }
}
