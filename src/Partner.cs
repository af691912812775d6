using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex
{
    /// <summary>
    /// A Partner tábla leírása.
    /// </summary>
    [Table("Partner")]
    public class Partner
    {
        /// <summary>
        /// Referenced by Bizonylat.PartnerId when a bank voucher uses an account that needs a
        /// partner.
        /// </summary>
        [Key]
        public int PartnerId { get; set; }

        /// <summary>
        /// The nullable bools mean null and false are different values. Queries use != true so that
        /// null counts as not set.
        /// </summary>
        public bool? FixKontir { get; set; }
        [StringLength(250)]
        public string PartnerNev { get; set; }
        /// <summary>
        /// Törlés a nyilvántartásból.
        /// </summary>
        public bool? Torolt { get; set; }
        public bool? Kata { get; set; }
        public bool? Puafa { get; set; }
        /// <summary>
        /// Fordított AFÁs partner
        /// </summary>
        public bool? Pforditottafa { get; set; }
        /// <summary>
        /// Belföldön adóalany - Áfa mentes partner (Szállítás)
        /// </summary>
        public bool? Palanyiadoment { get; set; }
        public bool? Kulfadoalany { get; set; }

        /// <summary>
        /// Szállítói számla könyvelési fokszáma
        /// </summary>
        [StringLength(15)]
        public string PSfokszam { get; set; }
        ///<summary>
        /// Magyar szállítói számla könyvelési fokszáma
        ///</summary>
        [StringLength(15)]
        public string PMSfokszam { get; set; }
        ///<summary>
        /// Külföldi szállítói számla könyvelési fokszáma
        ///</summary>
        [StringLength(15)]
        public string PLSfokszam { get; set; }
        ///<summary>
        /// Vevői számla könyvelési fokszáma
        ///</summary>
        [StringLength(15)]
        public string PVfokszam { get; set; }
        ///<summary>
        /// Magyar vevői számla könyvelési fokszáma
        ///</summary>
        [StringLength(15)]
        public string PMVfokszam { get; set; }
        ///<summary>
        /// Külföldi vevői számla könyvelési fokszáma
        ///</summary>
        [StringLength(15)]
        public string PLVfokszam { get; set; }
        ///<summary>
        /// Pénztár könyvelési fokszáma
        ///</summary>
        [StringLength(30)]
        public string PPfokszam { get; set; }
        ///<summary>
        /// Adoszám (magyar)
        ///</summary>
        [StringLength(13)]
        public string Adoszam { get; set; }
        ///<summary>
        /// Közösségi adószám (külföldi)
        ///</summary>
        [StringLength(20)]
        public string Kadoszam { get; set; }
        ///<summary>
        /// Csoportos adószám
        ///</summary>
        [StringLength(20)]
        public string Csopadoszam { get; set; }
        ///<summary>
        /// Irányítószám
        ///</summary>
        [StringLength(15)]
        public string Iranyitoszam { get; set; }
        ///<summary>
        /// Helység
        ///</summary>
        [StringLength(30)]
        public string Helyiseg { get; set; }
        ///<summary>
        /// Cím
        ///</summary>
        [StringLength(250)]
        public string Cim { get; set; }
        ///<summary>
        /// Bankszámla szám
        ///</summary>
        [StringLength(35)]
        public string Bank { get; set; }
        ///<summary>
        /// Bankszámla szám 1
        ///</summary>
        [StringLength(200)]
        public string Bank1 { get; set; }
        ///<summary>
        /// Bankszámla szám 2
        ///</summary>
        [StringLength(35)]
        public string Bank2 { get; set; }
        ///<summary>
        /// IBAN azonosító
        ///</summary>
        [StringLength(35)]
        public string IBAN { get; set; }
        ///<summary>
        /// Rekord létrehozásának dátuma
        ///</summary>
        public DateTime? PCreateDate { get; set; }
        ///<summary>
        /// Rekord változtatási dátuma
        ///</summary>
        public DateTime? PEndDate { get; set; }
    }
}
