/*
 * Defines entities for the BeolvSzamlak, BeolvSzamlakTetel and BeolvSzlaTetelKieg tables. A
 * BeolvSzamlak owns a collection of BeolvSzamlakTetel rows. Each of those rows carries a nullable
 * BeolvSzamlakId, which Entity Framework's naming convention takes as the foreign key behind its
 * BeolvSzamlak navigation, so the two sides form one optional relationship. BeolvSzlaTetelKieg
 * repeats most item columns and also points to BeolvSzamlak, but BeolvSzamlak has no collection
 * for it, so that link is navigated only from the BeolvSzlaTetelKieg side.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex.Model
{
    [Table("BeolvSzamlak")]
    public class BeolvSzamlak
    {
        /// <summary>
        /// Objects built in code start with BizonylatId 0, not null. When Entity Framework loads a
        /// row, it sets the stored value afterwards, NULL included.
        /// </summary>
        public BeolvSzamlak()
        {
            this.BizonylatId = 0;
        }
        [Key]
        public int BeolvSzamlakId { get; set; }
        [StringLength(1)]
        public string VevoSzallJelzes { get; set; }
        /// <summary>
        /// BlokkoltAfa, KivetelJel and EgyediKonyveles are non-nullable bool columns, so a row
        /// always holds true or false and a new object starts with false.
        /// </summary>
        public bool BlokkoltAfa { get; set; }
        public bool KivetelJel { get; set; }
        public bool EgyediKonyveles { get; set; }
        [StringLength(30)]
        public string Szlasorszam { get; set; }
        /// <summary>
        /// The dates are nullable, so a missing one saves as NULL. A plain DateTime would save
        /// DateTime.MinValue instead, which the default SQL Server datetime type rejects.
        /// </summary>
        public DateTime? Szladatum { get; set; }
        [StringLength(50)]
        public string EredetiSzlaszam { get; set; }
        [StringLength(30)]
        public string RendszerezettSzlaszam { get; set; }
        [StringLength(40)]
        public string EladoAdoszama { get; set; }
        [StringLength(250)]
        public string EladoNev { get; set; }
        [StringLength(34)]
        public string EladoBankszamla { get; set; }
        [StringLength(34)]
        public string Szlatipus { get; set; }
        public DateTime? Teljdatum { get; set; }
        public DateTime? Esedekesseg { get; set; }
        public DateTime? Kezhezvetel { get; set; }
        /// <summary>
        /// This is kept as text of up to ten characters rather than as a date, so nothing checks
        /// its format on save.
        /// </summary>
        [StringLength(10)]
        public string Teljidoszaktol { get; set; }
        [StringLength(10)]
        public string Teljidoszakig { get; set; }
        [StringLength(10)]
        public string SzamviteliTelj { get; set; }
        [StringLength(6)]
        public string IdoszakosElszJelzes { get; set; }
        [StringLength(10)]
        public string DatumJelzes { get; set; }
        [StringLength(5)]
        public string EladoAlanyiAdomentes { get; set; }
        /// <summary>
        /// Nullable&lt;bool&gt; is the same as bool?, so unlike the flags above this column can
        /// also be NULL.
        /// </summary>
        public Nullable<bool> PenzugyiAfa { get; set; }
        [StringLength(3)]
        public string Penznem { get; set; }
        /// <summary>
        /// Arfolyam is text, and this class computes nothing from it, because Vegosszeg and
        /// Vegosszeghuf are separate numeric columns that are each set on their own.
        /// </summary>
        [StringLength(25)]
        public string Arfolyam { get; set; }
        [StringLength(30)]
        public string Fiz_mod { get; set; }
        [StringLength(10)]
        public string Fiz_hatarido { get; set; }
        public bool Onrev { get; set; }
        /// <summary>
        /// This is a nullable numeric amount, where NULL means no value and is not the same as
        /// zero.
        /// </summary>
        [Column(TypeName = "numeric")]
        public decimal? Vegosszeg { get; set; }
        [Column(TypeName = "numeric")]
        public decimal? Vegosszeghuf { get; set; }
        public DateTime? AfaBevDatum { get; set; }
        public DateTime? LekDatum { get; set; }
        [StringLength(50)]
        public string BizCimke { get; set; }
        /// <summary>
        /// This property has no setter. The list is created once per object in the field below, so
        /// callers add or remove items rather than assign a new list, and Entity Framework fills
        /// this same instance when loading. Being virtual lets Entity Framework proxies override
        /// it.
        /// </summary>
        public virtual ObservableListSource<BeolvSzamlakTetel> BeolvTetels
        {
            get { return _beolvtetels; }
        }
        /// <summary>
        /// readonly fixes the reference after construction, so BeolvTetels always returns the same
        /// list object.
        /// </summary>
        private readonly ObservableListSource<BeolvSzamlakTetel> _beolvtetels = new ObservableListSource<BeolvSzamlakTetel>();
        /// <summary>
        /// This column is nullable in the database, though new objects get 0 from the constructor.
        /// </summary>
        public int? BizonylatId { get; set; }       

        /// <summary>
        /// Filled only by the older outbound download copy (Beolvasas_Szamlak_Jel.kimenoszamlakbeolvasasa_gomb_click), which no button starts.
        /// </summary>
        public int? AllapotSorszam { get; set; }
        /// <summary>
        /// From here on the properties carry no attributes. The integers are nullable columns, and
        /// the strings map to nvarchar(max), so no length limit applies to them.
        /// </summary>
        public int? NemAfas { get; set; }
        public int? AlanyiMentesid { get; set; }
        public int? Kuldes { get; set; }
        public int? Elolegszamla { get; set; }
        public int? HibasOsszeg { get; set; }
        public string EnseErtek { get; set; }
        public string OsaAfa { get; set; }
        public string NemAfaIndoklas { get; set; }
        public string Csoptag { get; set; }
        public string CsopSajatNev { get; set; }
        public string CsopSzlaNumer { get; set; }
        public string CsopAdo { get; set; }
        public string LeAdoZt { get; set; }
        public string LeBtcsopadoazon { get; set; }
        public string LeCim { get; set; }
        public string LeCsopTko { get; set; }
        public string KoadErtek { get; set; }
        public string SzamlaXml { get; set; }
        public string SzamlaFile { get; set; }
        public string RovidLeirasTetelExtra { get; set; }
        public string OSA_HuntaxExtra { get; set; }
        public string Szlaosszeg { get; set; }
        public string Afakulcs { get; set; }
        public string FKCsopbeiras { get; set; }
    }

    [Table("BeolvSzamlakTetel")]
    public class BeolvSzamlakTetel
    {
        /// <summary>
        /// This is the primary key by the ClassName-plus-Id convention, with no Key attribute
        /// needed.
        /// </summary>
        public int BeolvSzamlakTetelId { get; set; }
        public bool KimaradJel { get; set; }
        [StringLength(1)]
        public string VSzJelzes { get; set; }
        [StringLength(50)]
        public string Adokulcs { get; set; }
        [StringLength(5)]
        public string AdoKod { get; set; }
        [StringLength(50)]
        public string TudFokszam { get; set; }
        [StringLength(10)]
        public string Konyveles { get; set; }
        public bool MapChk { get; set; }
        [StringLength(512)]
        public string Maping { get; set; }
        public Nullable<int> Elolegjel { get; set; }
        /// <summary>
        /// Being nullable lets an item row exist without an invoice. By naming convention it is the
        /// foreign key for the BeolvSzamlak navigation at the end of the class, so setting either
        /// the id or the navigation links the item.
        /// </summary>
        public Nullable<int> BeolvSzamlakId { get; set; }
        [StringLength(512)]
        public string Termeknev { get; set; }
        [StringLength(20)]
        public string Menny { get; set; }
        [StringLength(50)]
        public string Mertekegys { get; set; }
        [StringLength(10)]
        public string TermKodKat { get; set; }
        [StringLength(255)]
        public string TermKodErt { get; set; }
        [StringLength(255)]
        public string SajatTermKodErt { get; set; }
        /// <summary>
        /// This value is text of up to twenty characters, while the amounts below are numeric
        /// columns, and this class derives none of them from it.
        /// </summary>
        [StringLength(20)]
        public string Nettoegysar { get; set; }
        /// <summary>
        /// The amounts come in pairs, a plain one and its huf-suffixed twin, all nullable numeric,
        /// and this class keeps no relation between the two.
        /// </summary>
        [Column(TypeName = "numeric")]
        public Nullable<decimal> Nettoar { get; set; }
        [Column(TypeName = "numeric")]
        public Nullable<decimal> Nettoarhuf { get; set; }
        [Column(TypeName = "numeric")]
        public Nullable<decimal> Adoertek { get; set; }
        [Column(TypeName = "numeric")]
        public Nullable<decimal> Adoertekhuf { get; set; }
        [Column(TypeName = "numeric")]
        public Nullable<decimal> Bruttoar { get; set; }
        [Column(TypeName = "numeric")]
        public Nullable<decimal> Bruttoarhuf { get; set; }
        [StringLength(512)]
        public string DiscountDesc { get; set; }
        [StringLength(20)]
        public string DiscountValue { get; set; }
        [StringLength(20)]
        public string Status { get; set; }
        /// <summary>
        /// The Er prefix marks a second set of the same six amounts, which is again nullable
        /// numeric and separate from the first.
        /// </summary>
        [Column(TypeName = "numeric")]
        public Nullable<decimal> ErNettoar { get; set; }
        [Column(TypeName = "numeric")]
        public Nullable<decimal> ErNettoarhuf { get; set; }
        [Column(TypeName = "numeric")]
        public Nullable<decimal> ErAdoertek { get; set; }
        [Column(TypeName = "numeric")]
        public Nullable<decimal> ErAdoertekhuf { get; set; }
        [Column(TypeName = "numeric")]
        public Nullable<decimal> ErBruttoar { get; set; }
        [Column(TypeName = "numeric")]
        public Nullable<decimal> ErBruttoarhuf { get; set; }
        /// <summary>
        /// Filled by the outbound download: line number, the invoice's net total, and the VAT
        /// difference as text.
        /// </summary>
        public string TetelSzama { get; set; }
        [Column(TypeName = "numeric")]
        public Nullable<decimal> UnitPrice { get; set; }
        [Column(TypeName = "numeric")]
        public Nullable<decimal> Homlvalue { get; set; }
        public string Vastag { get; set; }

        /// <summary>
        /// virtual lets a lazy-loading proxy fetch the owning invoice on first access when lazy
        /// loading is on. The property is null when BeolvSzamlakId is null.
        /// </summary>
        public virtual BeolvSzamlak BeolvSzamlak { get; set; }


    }

    [Table("BeolvSzlaTetelKieg")]
    public class BeolvSzlaTetelKieg
    {
        /// <summary>
        /// This is the primary key by the ClassName-plus-Id convention.
        /// </summary>
        public int BeolvSzlaTetelKiegId { get; set; }
        public bool KimaradJel { get; set; }
        [StringLength(1)]
        public string VSzJelzes { get; set; }
        [StringLength(50)]
        public string Adokulcs { get; set; }
        [StringLength(5)]
        public string AdoKod { get; set; }
        [StringLength(50)]
        public string TudFokszam { get; set; }
        [StringLength(10)]
        public string Konyveles { get; set; }
        public Nullable<int> Elolegjel { get; set; }
        /// <summary>
        /// This is the same nullable link as in BeolvSzamlakTetel. Because BeolvSzamlak has no
        /// collection of these rows, this id and the navigation below form a relationship separate
        /// from the item one.
        /// </summary>
        public Nullable<int> BeolvSzamlakId { get; set; }
        [StringLength(512)]
        public string Termeknev { get; set; }
        [StringLength(20)]
        public string Menny { get; set; }
        [StringLength(50)]
        public string Mertekegys { get; set; }
        [StringLength(10)]
        public string TermKodKat { get; set; }
        [StringLength(255)]
        public string TermKodErt { get; set; }
        [StringLength(255)]
        public string SajatTermKodErt { get; set; }
        [StringLength(20)]
        public string Nettoegysar { get; set; }
        [Column(TypeName = "numeric")]
        public Nullable<decimal> Nettoar { get; set; }
        [Column(TypeName = "numeric")]
        public Nullable<decimal> Nettoarhuf { get; set; }
        [Column(TypeName = "numeric")]
        public Nullable<decimal> Adoertek { get; set; }
        [Column(TypeName = "numeric")]
        public Nullable<decimal> Adoertekhuf { get; set; }
        [Column(TypeName = "numeric")]
        public Nullable<decimal> Bruttoar { get; set; }
        [Column(TypeName = "numeric")]
        public Nullable<decimal> Bruttoarhuf { get; set; }
        [StringLength(512)]
        public string DiscountDesc { get; set; }
        [StringLength(20)]
        public string DiscountValue { get; set; }
        [StringLength(20)]
        public string Status { get; set; }
        public virtual BeolvSzamlak BeolvSzamlak { get; set; }


    }
}
