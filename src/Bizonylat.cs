/*
 * Maps the Bizonylat table, whose rows hold nullable dates, codes, an optional PartnerId and an
 * Arfolyam, plus a list of Tetel items exposed through Tetels. The list is created with the object
 * and never replaced, so all code works on the same instance.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;

namespace Ixnenex
{
    [Table("Bizonylat")]
    public class Bizonylat
    {
        /// <summary>
        /// The list is made once per instance and is readonly, and Tetels has no setter, so adding
        /// or removing Tetel items always changes this same list.
        /// </summary>
        private readonly ObservableListSource<Tetel> _tetels = new ObservableListSource<Tetel>();

        public int? BizonylatId { get; set; }

        [StringLength(1)]
        public string NaploTipus { get; set; }

        [StringLength(30)]
        public string BizonylatSzam { get; set; }

        [StringLength(30)]
        public string IktatoSzam { get; set; }

        public int EgyediMegjeloles { get; set; }

        public DateTime? Kelt { get; set; }

        public DateTime? TeljKelt { get; set; }

        public DateTime? AfaEsedekesseg { get; set; }

        public DateTime? SzamviteliTelj { get; set; }

        public DateTime? FizHatarIdo { get; set; }

        public DateTime? Kezhezvetel { get; set; }

        [StringLength(30)]
        public string FizMod { get; set; }

        public int? PartnerId { get; set; }

        [StringLength(200)]
        public string TetelMegnevezese { get; set; }

        [StringLength(200)]
        public string Kapcs { get; set; }

        public bool KapcsLezar { get; set; }

        [StringLength(3)]
        public string Devizanem { get; set; }

        /// <summary>
        /// Arfolyam is stored in a numeric column instead of the default decimal mapping.
        /// </summary>
        [Column(TypeName = "numeric")]
        public decimal? Arfolyam { get; set; }

        public bool Mszbontas { get; set; }

        [StringLength(20)]
        public string Rogzito { get; set; }

        public DateTime? RogzitesDatum { get; set; }

        public virtual ObservableListSource<Tetel> Tetels => _tetels;
    }
}
