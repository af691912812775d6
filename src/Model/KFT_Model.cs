/*
 * Defines Entity Framework entity classes, each mapped to a database table through its Table
 * attribute, with StringLength capping string columns and numeric column types for decimals.
 * Egyenleg holds amounts for one row of a balance listing, KapcsPartner holds a short name pair
 * and a one-character flag, and File_kockazat holds the widest record. File_kockazat repeats one
 * field pattern under five prefixes (Elof, Telj, Pont, Elhat, Bes): a description, two nullable
 * flags, two further texts and five byte scores. The classes carry no logic, so Entity Framework
 * reads these attributes to build the table layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex.Model
{
    #region Model

    /// <summary>
    /// The key is EgyenlegId, picked up by the Entity Framework naming rule of class name plus Id,
    /// as no Key attribute is set.
    /// </summary>
    [Table("Egyenleg")]
    public class Egyenleg
    {
        public int EgyenlegId { get; set; }

        [StringLength(12)]
        public string FkszSzam { get; set; }

        [StringLength(50)]
        public string Part { get; set; }

        [StringLength(300)]
        public string Nev { get; set; }

        [StringLength(200)]
        public string Email { get; set; }

        [StringLength(3)]
        public string Dn { get; set; }

        /// <summary>
        /// Nullable, so a missing amount is stored as NULL instead of 0; the same holds for every
        /// decimal? below.
        /// </summary>
        [Column(TypeName = "numeric")]
        public Decimal? Nyit { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? Tart { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? Kov { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? VisszIgOsszeg { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? MerlegigKifOsszeg { get; set; }

        /// <summary>
        /// A plain bool, so the column cannot hold NULL and a new instance starts as false.
        /// </summary>
        public bool Elment { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? DNyit { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? DTart { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? DKov { get; set; }

    }

   
    /// <summary>
    /// Each of the five prefixes carries the same set of fields, so a change to one group usually
    /// needs the same change in the other four.
    /// </summary>
    [Table("File_kockazat")]
    public class File_kockazat
    {
        /// <summary>
        /// The database assigns Id on insert, and the unique index adds a second uniqueness check
        /// beside the key.
        /// </summary>
        [Key, Column(Order = 0)]
        [Index(IsUnique = true), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [StringLength(20)]
        public string Mkod { get; set; }

        [StringLength(1000)]
        public string Elof_Leiras { get; set; }

        [StringLength(1000)]
        public string Telj_Leiras { get; set; }

        [StringLength(1000)]
        public string Pont_Leiras { get; set; }

        [StringLength(1000)]
        public string Elhat_Leiras { get; set; }

        [StringLength(1000)]
        public string Bes_Leiras { get; set; }

        /// <summary>
        /// Nullable, so null (not yet answered) stays distinct from false; a new instance starts at
        /// null.
        /// </summary>
        [DefaultValue(null)]
        public bool? Elof_csalas { get; set; }

        [DefaultValue(null)]
        public bool? Telj_csalas { get; set; }

        [DefaultValue(null)]
        public bool? Pont_csalas { get; set; }

        [DefaultValue(null)]
        public bool? Elhat_csalas { get; set; }

        [DefaultValue(null)]
        public bool? Bes_csalas { get; set; }


        [DefaultValue(null)]
        public bool? Elof_jelentos { get; set; }

        [DefaultValue(null)]
        public bool? Telj_jelentos { get; set; }

        [DefaultValue(null)]
        public bool? Pont_jelentos { get; set; }

        [DefaultValue(null)]
        public bool? Elhat_jelentos { get; set; }

        [DefaultValue(null)]
        public bool? Bes_jelentos { get; set; }

        [StringLength(1000)]
        public string Elof_Kont { get; set; }

        [StringLength(1000)]
        public string Telj_Kont { get; set; }

        [StringLength(1000)]
        public string Pont_Kont { get; set; }

        [StringLength(1000)]
        public string Elhat_Kont { get; set; }

        [StringLength(1000)]
        public string Bes_Kont { get; set; }
        [StringLength(1000)]
        public string Elof_Vizsg { get; set; }

        [StringLength(1000)]
        public string Telj_Vizsg { get; set; }

        [StringLength(1000)]
        public string Pont_Vizsg { get; set; }

        [StringLength(1000)]
        public string Elhat_Vizsg { get; set; }

        [StringLength(1000)]
        public string Bes_Vizsg { get; set; }

        /// <summary>
        /// Every byte score starts at 3 in a new instance, not 0; byte limits values to 0 through
        /// 255.
        /// </summary>
        public byte Elof_Valosz { get; set; } = 3;

        public byte Telj_Valosz { get; set; } = 3;

        public byte Pont_Valosz { get; set; } = 3;

        public byte Elhat_Valosz { get; set; } = 3;

        public byte Bes_Valosz { get; set; } = 3;

        public byte Elof_Nagys { get; set; } = 3;

        public byte Telj_Nagys { get; set; } = 3;

        public byte Pont_Nagys { get; set; } = 3;

        public byte Elhat_Nagys { get; set; } = 3;

        public byte Bes_Nagys { get; set; } = 3;

        public byte Elof_Ered { get; set; } = 3;

        public byte Telj_Ered { get; set; } = 3;

        public byte Pont_Ered { get; set; } = 3;

        public byte Elhat_Ered { get; set; } = 3;

        public byte Bes_Ered { get; set; } = 3;

        public byte Elof_Ellkock { get; set; } = 3;

        public byte Telj_Ellkock { get; set; } = 3;

        public byte Pont_Ellkock { get; set; } = 3;

        public byte Elhat_Ellkock { get; set; } = 3;

        public byte Bes_Ellkock { get; set; } = 3;

        public byte Elof_Lenyeg { get; set; } = 3;

        public byte Telj_Lenyeg { get; set; } = 3;

        public byte Pont_Lenyeg { get; set; } = 3;

        public byte Elhat_Lenyeg { get; set; } = 3;

        public byte Bes_Lenyeg { get; set; } = 3;

        /// <summary>"true" or "false": above materiality, and an identified risk.</summary>
        public string LenyegFeletti { get; set; }

        /// <summary>
        /// Has no StringLength, unlike the other texts, so its column length is not capped here.
        /// </summary>
        public string AzonKockazat { get; set; }

        /// <summary>
        /// Virtual navigation properties allow Entity Framework to load the related rows lazily
        /// through proxies.
        /// </summary>
        public virtual ICollection<MentettMerleg> MentettMerleg { get; set; }

        public virtual File_merleg File_merleg { get; set; }

        public virtual Segedado Segedado { get; set; }
    }

    /// <summary>
    /// Marks the key explicitly with Key, although the name would also match the naming rule.
    /// </summary>
    [Table("KapcsPartner")]
    public class KapcsPartner
    {
        [Key]
        public int KapcsPartnerId { get; set; }

        [StringLength(250)]
        public string nev1 { get; set; }

        [StringLength(30)]
        public string nev2 { get; set; }

        /// <summary>
        /// Holds at most one character.
        /// </summary>
        [StringLength(1)]
        public string flag { get; set; }

    }

    #endregion
}
