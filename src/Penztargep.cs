/*
 * Maps the Penztargep table, keyed by PenztargepId, with identifying strings, a required Kelt date
 * and nullable numeric totals.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex
{
    [Table("Penztargep")]
    public class Penztargep
    {
        /// <summary>
        /// With no Key attribute, this is the key by Entity Framework convention because its name
        /// is the class name plus Id.
        /// </summary>
        public int PenztargepId { get; set; }

        /// <summary>
        /// Kimarad is a non-nullable bool, so it defaults to false and always has a stored value.
        /// </summary>
        public bool Kimarad { get; set; }

        [StringLength(13)]
        public string Adoszam { get; set; }

        [StringLength(9)]
        public string APNumber { get; set; }

        [StringLength(100)]
        public string TelephelyNev { get; set; }

        [StringLength(4)]
        public string ZarasSorszam { get; set; }

        /// <summary>
        /// Kelt is non-nullable, so a row that never sets it carries DateTime.MinValue.
        /// </summary>
        public DateTime Kelt { get; set; }

        /// <summary>
        /// Each amount maps to a numeric column and may be null.
        /// </summary>
        [Column(TypeName = "numeric")]
        public decimal? A_ado_ossz { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? B_ado_ossz { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? C_ado_ossz { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? D_ado_ossz { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? E_ado_ossz { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? Keszpenz { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? Bankkartya { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? Utalvany { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? NapiForgalom { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? GongyForgalom { get; set; }
    }
}
