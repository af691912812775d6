/*
 * Entity Framework entity for table TargyiEszkEcsadatok. Each row belongs to one TargyiEszk
 * through TargyiEszkId and the TargyiEszk navigation property, and carries a type byte, count,
 * name, date, period text, nullable int amounts and an Elszamolva flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace Ixnenex.Model
{
    [Table("TargyiEszkEcsadatok")]
    public class TargyiEszkEcsadatok
    {
        public int? TargyiEszkEcsadatokId { get; set; }
        public byte Ecs_Tipus { get; set; }
        public int Darab { get; set; }
        public string TetelNev { get; set; }
        public DateTime? Datum { get; set; }

        [StringLength(100)]
        public string Idoszak { get; set; }

        public int? Brutto_ertek_nov { get; set; }

        public int? Brutto_ertek_csok { get; set; }

        public double? Ecs_kulcs { get; set; }

        public int Napok_szama { get; set; }

        public int? Ecs_nov { get; set; }

        public int? Ecs_csok { get; set; }

        public int? Halm_Ecs { get; set; }

        public int? Netto_ertek { get; set; }

        /// <summary>
        /// The flag holds Elszamolvatype2 values as a raw nullable byte, so comparisons need a cast
        /// such as (byte)Elszamolvatype2.USER. Null matches neither value.
        /// </summary>
        public byte? Elszamolva { get; set; }
        /// <summary>
        /// Values of Elszamolva: USER (1) is a row still to be posted, SYSTEM (2) one already
        /// posted with a voucher.
        /// </summary>
        public enum Elszamolvatype2 : byte { USER = 1, SYSTEM = 2 }
        /// <summary>
        /// By name this pairs with the TargyiEszk navigation property below as its foreign key.
        /// </summary>
        public int? TargyiEszkId { get; set; }
        public int? Bizonylat_Id { get; set; }



        public virtual TargyiEszk TargyiEszk { get; set; }
    }
}
