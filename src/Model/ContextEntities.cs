/*
 * Declares the entity classes the data context maps, each bound to its table by the Table
 * attribute. Three classes act as owners of other rows. Segedado, keyed by the string Adozo_kod,
 * holds collections of the File_, Egyseg_Nyugta_Arizs, Honapzaras_Nyugta_Adatok, Java_Felhasznalok
 * and Kulfold_mert_Dolg rows and one Mutatok. TOL_Jelentes_fejlec and TOL_Bevallas_Kiegeszito,
 * both keyed by the string Adoszam_Android, hold the Tolt_ and TOL_ report rows. Each dependent
 * points back through a single reference, so a loaded relationship can be walked from either end.
 * Classes that declare only Id map just their key, so the rest of those tables' columns are
 * neither read nor written through the context.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixnenex.Model
{
    // The entities of Model.Context: keys, the relationships and precisions its OnModelCreating names.
    [Table("Egyseg_Nyugta_Arizs")]
    public class Egyseg_Nyugta_Arizs
    {
        /// <summary>
        /// The name Id makes this the key by convention, and an int key is by convention
        /// database-generated. A new row therefore carries 0 here until it is saved, and only then
        /// holds the value the database assigned.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Spelled Adozo_Kod with a capital K, while most tables below use Adozo_kod. C# property
        /// names are case-sensitive, so a LINQ query written against one spelling does not compile
        /// against the other.
        /// </summary>
        public string Adozo_Kod { get; set; }
        /// <summary>
        /// Virtual so that a lazy-loading proxy can override it. On a newly created object it is
        /// null until assigned, so code that reads the owner must allow for null.
        /// </summary>
        public virtual Segedado Segedado { get; set; }
    }
    [Table("Egyseg_Temeto")]
    public class Egyseg_Temeto
    {
        /// <summary>
        /// Only the key is mapped. Any other column of this table is invisible to the context, so
        /// it cannot be filtered on, and inserts leave it to the database's defaults.
        /// </summary>
        public int Id { get; set; }
    }
    [Table("File_adatszolg")]
    public class File_adatszolg
    {
        public int Id { get; set; }
        /// <summary>
        /// Fajlkod is just a string column in this class. Nothing here ties its value to the
        /// Segedado reference below; which column joins to Segedado.Adozo_kod comes from the
        /// context's relationship setup.
        /// </summary>
        public string Fajlkod { get; set; }
        /// <summary>
        /// This reference and Segedado.File_adatszolg are the two ends of one relationship. Once
        /// the context tracks both objects, pointing this row at an owner also places it in that
        /// owner's collection.
        /// </summary>
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_adoazon_helyettesito")]
    public class File_adoazon_helyettesito
    {
        public int Id { get; set; }
        public string Fajlkod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_aszp_szakkert")]
    public class File_aszp_szakkert
    {
        public int Id { get; set; }
        public string Fajlkod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_ber")]
    public class File_ber
    {
        public int Id { get; set; }
        public string Fajlkod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_berjanuarrol")]
    public class File_berjanuarrol
    {
        public int Id { get; set; }
        public string Fajlkod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_bfizkepesseg")]
    public class File_bfizkepesseg
    {
        public int Id { get; set; }
        public string Fajlkod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_cegalapadatok")]
    public class File_cegalapadatok
    {
        public int Id { get; set; }
        /// <summary>
        /// Here the owner code is spelled Adozo_kod, as in File_honapzaras, File_konyvvitel_adatok
        /// and several others. Egyseg_Nyugta_Arizs and Honapzaras_Nyugta_Adatok use Adozo_Kod
        /// instead.
        /// </summary>
        public string Adozo_kod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_ceg_adatok")]
    public class File_ceg_adatok
    {
        public int Id { get; set; }
        public string Fajlkod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_formtervblokkok")]
    public class File_formtervblokkok
    {
        public int Id { get; set; }
        public string Fajlkod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_honapzaras")]
    public class File_honapzaras
    {
        public int Id { get; set; }
        public string Adozo_kod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_java_Dok_tart")]
    public class File_java_Dok_tart
    {
        public int Id { get; set; }
    }
    [Table("File_java_Feladat")]
    public class File_java_Feladat
    {
        public int Id { get; set; }
    }
    [Table("File_java_ki0020085")]
    public class File_java_ki0020085
    {
        public int Id { get; set; }
    }
    [Table("File_java_ki0020085_dok")]
    public class File_java_ki0020085_dok
    {
        public int Id { get; set; }
    }
    [Table("File_java_kitoltes_allapot")]
    public class File_java_kitoltes_allapot
    {
        public int Id { get; set; }
    }
    [Table("File_java_per_terv")]
    public class File_java_per_terv
    {
        public int Id { get; set; }
    }
    [Table("File_java_terv")]
    public class File_java_terv
    {
        public int Id { get; set; }
    }
    [Table("File_java_terv_otthon")]
    public class File_java_terv_otthon
    {
        public int Id { get; set; }
    }
    [Table("File_kockmerleg")]
    public class File_kockmerleg
    {
        public int Id { get; set; }
        /// <summary>
        /// The MM month fields are strings, so they compare and sort as text. For example, "10"
        /// sorts before "9" unless the values are zero-padded.
        /// </summary>
        public string MMhavfordulonap { get; set; }
        public string MMhavleiras { get; set; }
        public string MMhavnev { get; set; }
        /// <summary>
        /// Nullable, so a NULL column reads as null rather than 0. Summing these in memory with
        /// LINQ's Sum over decimal? skips the nulls and gives 0 for an empty set.
        /// </summary>
        public decimal? MMOsszeg { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_korened")]
    public class File_korened
    {
        public int Id { get; set; }
    }
    [Table("File_korened1125")]
    public class File_korened1125
    {
        public int Id { get; set; }
    }
    [Table("File_konyvelok_adatai")]
    public class File_konyvelok_adatai
    {
        public int Id { get; set; }
        public string Fajlkod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_konyvvitel_adatok")]
    public class File_konyvvitel_adatok
    {
        public int Id { get; set; }
        /// <summary>
        /// The L2xx and L3xx properties come in pairs that share their last two digits (L208 with
        /// L308, L214 with L314, and so on up to L202 with L302). They are declared out of numeric
        /// order, and each is a separate nullable column.
        /// </summary>
        public decimal? L308 { get; set; }
        public decimal? L208 { get; set; }
        public decimal? L214 { get; set; }
        public decimal? L314 { get; set; }
        public decimal? L215 { get; set; }
        public decimal? L315 { get; set; }
        public decimal? L216 { get; set; }
        public decimal? L316 { get; set; }
        public decimal? L206 { get; set; }
        public decimal? L306 { get; set; }
        public decimal? L210 { get; set; }
        public decimal? L310 { get; set; }
        public decimal? L211 { get; set; }
        public decimal? L311 { get; set; }
        public decimal? L212 { get; set; }
        public decimal? L312 { get; set; }
        public decimal? L302 { get; set; }
        public decimal? L202 { get; set; }
        /// <summary>
        /// The owner code sits after the amounts here. Its position in the class has no effect on
        /// the column order or on the mapping.
        /// </summary>
        public string Adozo_kod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_merleg")]
    public class File_merleg
    {
        public int Id { get; set; }
        /// <summary>
        /// The 2021 property below is a separate column and is not computed from this one; each is
        /// read and written on its own.
        /// </summary>
        public decimal? Havilistak_Alapjan { get; set; }
        public decimal? Havilistak_Alapjan2021 { get; set; }
        /// <summary>
        /// Merlegkod is a plain string column. The link to the owner goes through the Segedado
        /// reference, not through this value.
        /// </summary>
        public string Merlegkod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_mlt")]
    public class File_mlt
    {
        public int Id { get; set; }
        /// <summary>
        /// Szaml_Egyenleg and Szaml_Egyenleg2021 are independent nullable columns. A null in one
        /// says nothing about the other.
        /// </summary>
        public decimal? Szaml_Egyenleg { get; set; }
        public decimal? Szaml_Egyenleg2021 { get; set; }
        public string Adozo_kod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_mltosszegek")]
    public class File_mltosszegek
    {
        public int Id { get; set; }
        /// <summary>
        /// Both values are nullable, so arithmetic between them in C# yields null whenever either
        /// one is null. For example, 5 + null gives null, not 5.
        /// </summary>
        public decimal? Ertek1 { get; set; }
        public decimal? Ertek2 { get; set; }
        public string Adozo_kod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_muveltek")]
    public class File_muveltek
    {
        public int Id { get; set; }
    }
    [Table("File_mutatok")]
    public class File_mutatok
    {
        public int Id { get; set; }
        /// <summary>
        /// The 2021 variant is again its own column. Code comparing the two periods has to handle
        /// either side being null.
        /// </summary>
        public decimal? Eredmenytart_Utolso_Egy_Honap { get; set; }
        public decimal? Eredmenytart_Utolso_Egy_Honap2021 { get; set; }
        public string Adozo_kod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_nepper_stat_adatai")]
    public class File_nepper_stat_adatai
    {
        public int Id { get; set; }
    }
    [Table("File_orak")]
    public class File_orak
    {
        public int Id { get; set; }
        public string Fajlkod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_osszesito")]
    public class File_osszesito
    {
        public int Id { get; set; }
        public string Fajlkod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_oszlopok1125")]
    public class File_oszlopok1125
    {
        public int Id { get; set; }
    }
    [Table("File_per_taroskonyv_adatok")]
    public class File_per_taroskonyv_adatok
    {
        public int Id { get; set; }
        public string Adozo_kod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_rizikotart")]
    public class File_rizikotart
    {
        public int Id { get; set; }
    }
    [Table("File_rovszamok1125")]
    public class File_rovszamok1125
    {
        public int Id { get; set; }
    }
    [Table("File_szabszoveg")]
    public class File_szabszoveg
    {
        public int Id { get; set; }
        public string Fajlkod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_tamogatottsagi_nyilatkozat")]
    public class File_tamogatottsagi_nyilatkozat
    {
        public int Id { get; set; }
    }
    [Table("File_tgvelv")]
    public class File_tgvelv
    {
        public int Id { get; set; }
        public string Fajlkod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_tgvelvmarad")]
    public class File_tgvelvmarad
    {
        public int Id { get; set; }
    }
    [Table("File_tiotukor")]
    public class File_tiotukor
    {
        public int Id { get; set; }
        public string Adozo_kod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("File_vallozassz")]
    public class File_vallozassz
    {
        public int Id { get; set; }
        public string Fajlkod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("Helyi_adatok")]
    public class Helyi_adatok
    {
        /// <summary>
        /// Helyi_adatok has no reference to Segedado and is not in any owner's collection, so its
        /// rows can only be reached by querying this set directly.
        /// </summary>
        public int Id { get; set; }
        public decimal? Win_Szemely_evi_anyag_nyilv { get; set; }
        public decimal? Win_Htav_Annualis_szamitas { get; set; }
    }
    [Table("Honapzaras_Nyugta_Adatok")]
    public class Honapzaras_Nyugta_Adatok
    {
        public int Id { get; set; }
        public string Adozo_Kod { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("Java_Felhasznalok")]
    public class Java_Felhasznalok
    {
        public int Id { get; set; }
        /// <summary>
        /// Java_Felhasznalok spells its owner column Adoszam, a third naming next to Adozo_kod and
        /// Adozo_Kod, even though it belongs to Segedado like the File_ rows.
        /// </summary>
        public string Adoszam { get; set; }
        public virtual Segedado Segedado { get; set; }
    }
    [Table("Java_Jogok")]
    public class Java_Jogok
    {
        public int Id { get; set; }
    }
    [Table("Java_Szerepkor")]
    public class Java_Szerepkor
    {
        public int Id { get; set; }
    }
    [Table("Jelentes_munkavallalok_szama")]
    public class Jelentes_munkavallalok_szama
    {
        public int Id { get; set; }
    }
    [Table("KKR_ASZP_COPY")]
    public class KKR_ASZP_COPY
    {
        public int Id { get; set; }
    }
    [Table("Kockazati_merleg")]
    public class Kockazati_merleg
    {
        public int Id { get; set; }
        /// <summary>
        /// Kockazati_merleg has no owner reference. Its ten nullable amounts come in E and U pairs
        /// (MEgyenlegE with MEgyenlegU, MKovME with MKovMU), which the code keeps as unrelated
        /// columns.
        /// </summary>
        public decimal? MEgyenlegE { get; set; }
        public decimal? MEgyenlegU { get; set; }
        public decimal? MKezdoegyenlegU { get; set; }
        public decimal? MKezdoegyenlegE { get; set; }
        public decimal? MZarokezdoegyenlegE { get; set; }
        public decimal? MZarokezdoegyenlegU { get; set; }
        public decimal? MHibakEgyenleg { get; set; }
        public decimal? MTevekEgyenleg { get; set; }
        public decimal? MKovME { get; set; }
        public decimal? MKovMU { get; set; }
    }
    [Table("Kulfold_mert_Dolg")]
    public class Kulfold_mert_Dolg
    {
        public int Id { get; set; }
        /// <summary>
        /// Only the reference is declared, with no string column beside it. The column that joins
        /// to Segedado.Adozo_kod therefore exists only in the mapping, not on this class.
        /// </summary>
        public virtual Segedado Segedado { get; set; }
    }
    [Table("Merleg")]
    public class Merleg
    {
        public int Id { get; set; }
        /// <summary>
        /// Merleg has no owner reference either. The _1 and _2 amounts are separate nullable
        /// columns, and nothing here derives one from another.
        /// </summary>
        public decimal? Egyenleg_1 { get; set; }
        public decimal? Egyenleg_2 { get; set; }
        public decimal? Zaro_1 { get; set; }
        public decimal? Zaro_2 { get; set; }
    }
    [Table("Segedado")]
    public class Segedado
    {
        /// <summary>
        /// The string key is not generated, so it must be set before the object is added. Adding a
        /// second Segedado with an Adozo_kod already in use fails at the latest when saving, as a
        /// primary-key clash.
        /// </summary>
        [Key] public string Adozo_kod { get; set; }
        /// <summary>
        /// No collection here is created by the class itself, so on a new Segedado each is null.
        /// Code that adds a child through the owner must create the collection first.
        /// </summary>
        public virtual ICollection<Egyseg_Nyugta_Arizs> Egyseg_Nyugta_Arizs { get; set; }
        public virtual ICollection<File_adatszolg> File_adatszolg { get; set; }
        public virtual ICollection<File_adoazon_helyettesito> File_adoazon_helyettesito { get; set; }
        public virtual ICollection<File_aszp_szakkert> File_aszp_szakkert { get; set; }
        public virtual ICollection<File_ber> File_ber { get; set; }
        public virtual ICollection<File_berjanuarrol> File_berjanuarrol { get; set; }
        public virtual ICollection<File_bfizkepesseg> File_bfizkepesseg { get; set; }
        public virtual ICollection<File_ceg_adatok> File_ceg_adatok { get; set; }
        public virtual ICollection<File_formtervblokkok> File_formtervblokkok { get; set; }
        public virtual ICollection<File_honapzaras> File_honapzaras { get; set; }
        public virtual ICollection<File_kockazat> File_kockazat { get; set; }
        public virtual ICollection<File_kockmerleg> File_kockmerleg { get; set; }
        public virtual ICollection<File_konyvelok_adatai> File_konyvelok_adatai { get; set; }
        public virtual ICollection<File_konyvvitel_adatok> File_konyvvitel_adatok { get; set; }
        public virtual ICollection<File_merleg> File_merleg { get; set; }
        public virtual ICollection<File_mlt> File_mlt { get; set; }
        public virtual ICollection<File_mltosszegek> File_mltosszegek { get; set; }
        public virtual ICollection<File_mutatok> File_mutatok { get; set; }
        public virtual ICollection<File_orak> File_orak { get; set; }
        public virtual ICollection<File_osszesito> File_osszesito { get; set; }
        public virtual ICollection<File_per_taroskonyv_adatok> File_per_taroskonyv_adatok { get; set; }
        public virtual ICollection<File_szabszoveg> File_szabszoveg { get; set; }
        public virtual ICollection<File_tgvelv> File_tgvelv { get; set; }
        public virtual ICollection<File_tiotukor> File_tiotukor { get; set; }
        public virtual ICollection<File_vallozassz> File_vallozassz { get; set; }
        public virtual ICollection<File_cegalapadatok> File_cegalapadatok { get; set; }
        public virtual ICollection<Honapzaras_Nyugta_Adatok> Honapzaras_Nyugta_Adatok { get; set; }
        public virtual ICollection<Java_Felhasznalok> Java_Felhasznalok { get; set; }
        public virtual ICollection<Kulfold_mert_Dolg> Kulfold_mert_Dolg { get; set; }
        /// <summary>
        /// A single reference rather than a collection: Mutatok uses this owner's Adozo_kod as its
        /// own key, so each Segedado has at most one Mutatok.
        /// </summary>
        public virtual Mutatok Mutatok { get; set; }
    }
    [Table("Szamlak")]
    public class Szamlak
    {
        public int Id { get; set; }
    }
    [Table("sysdiagrams")]
    public class sysdiagrams
    {
        public int Id { get; set; }
    }
    [Table("tmp_Kockazati_merleg_tipus")]
    public class tmp_Kockazati_merleg_tipus
    {
        public int Id { get; set; }
    }
    [Table("Tolt_Jelentes_Osszesitett")]
    public class Tolt_Jelentes_Osszesitett
    {
        public int Id { get; set; }
    }
    [Table("Tolt_Nepper_Stat")]
    public class Tolt_Nepper_Stat
    {
        public int Id { get; set; }
        /// <summary>
        /// The Tolt_ rows carry Adoszam_Android, the same name as the key of TOL_Jelentes_fejlec,
        /// which the reference below points to.
        /// </summary>
        public string Adoszam_Android { get; set; }
        /// <summary>
        /// Virtual for the same reason as the Segedado references. It is null on a new object until
        /// a header is assigned.
        /// </summary>
        public virtual TOL_Jelentes_fejlec TOL_Jelentes_fejlec { get; set; }
    }
    [Table("Tolt_Nepper_Stat_Dolgozo")]
    public class Tolt_Nepper_Stat_Dolgozo
    {
        public int Id { get; set; }
        public string Adoszam_Android { get; set; }
        public virtual TOL_Jelentes_fejlec TOL_Jelentes_fejlec { get; set; }
    }
    [Table("Tolt_Online_Information_Errors")]
    public class Tolt_Online_Information_Errors
    {
        public int Id { get; set; }
        public string Adoszam_Android { get; set; }
        public virtual TOL_Jelentes_fejlec TOL_Jelentes_fejlec { get; set; }
    }
    [Table("Tolt_Online_Information_Errors2")]
    public class Tolt_Online_Information_Errors2
    {
        public int Id { get; set; }
        public string Adoszam_Android { get; set; }
        public virtual TOL_Jelentes_fejlec TOL_Jelentes_fejlec { get; set; }
    }
    [Table("Tolt_Osszesitett_Bevallas")]
    public class Tolt_Osszesitett_Bevallas
    {
        public int Id { get; set; }
        public string Adoszam_Android { get; set; }
        /// <summary>
        /// This row has two parents, a TOL_Bevallas_Kiegeszito and a TOL_Jelentes_fejlec. Both are
        /// keyed by an Adoszam_Android string, so one value can name a parent of each kind.
        /// </summary>
        public virtual TOL_Bevallas_Kiegeszito TOL_Bevallas_Kiegeszito { get; set; }
        public virtual TOL_Jelentes_fejlec TOL_Jelentes_fejlec { get; set; }
    }
    [Table("Tolt_Osszesitett_Bevallas_Header")]
    public class Tolt_Osszesitett_Bevallas_Header
    {
        public int Id { get; set; }
        public string Adoszam_Android { get; set; }
        public virtual TOL_Jelentes_fejlec TOL_Jelentes_fejlec { get; set; }
    }
    [Table("TOL_Bevallas_Kiegeszito")]
    public class TOL_Bevallas_Kiegeszito
    {
        /// <summary>
        /// A string key that is set by the caller, not generated. A duplicate value clashes on the
        /// primary key, as with Segedado.
        /// </summary>
        [Key] public string Adoszam_Android { get; set; }
        public virtual ICollection<Tolt_Osszesitett_Bevallas> Tolt_Osszesitett_Bevallas { get; set; }
        /// <summary>
        /// The same row type also appears in TOL_Jelentes_fejlec's collection, so one
        /// TOL_Munkaido_EveEleji_Statusz_FoglalkStatusKodHatarozoja row can be reached from both
        /// parents.
        /// </summary>
        public virtual ICollection<TOL_Munkaido_EveEleji_Statusz_FoglalkStatusKodHatarozoja> TOL_Munkaido_EveEleji_Statusz_FoglalkStatusKodHatarozoja { get; set; }
    }
    [Table("TOL_Export_tipusok_FEOR")]
    public class TOL_Export_tipusok_FEOR
    {
        public int Id { get; set; }
    }
    [Table("TOL_Export_tipusok_NEFMI")]
    public class TOL_Export_tipusok_NEFMI
    {
        public int Id { get; set; }
    }
    [Table("TOL_FEOR")]
    public class TOL_FEOR
    {
        public int Id { get; set; }
    }
    [Table("TOL_FEOR2")]
    public class TOL_FEOR2
    {
        public int Id { get; set; }
    }
    [Table("TOL_Jelentes_fejlec")]
    public class TOL_Jelentes_fejlec
    {
        /// <summary>
        /// Keyed by Adoszam_Android like TOL_Bevallas_Kiegeszito, so the two header tables can hold
        /// rows with equal key strings, each in its own table.
        /// </summary>
        [Key] public string Adoszam_Android { get; set; }
        /// <summary>
        /// As with Segedado, these collections are null on a new object until created or filled by
        /// loading.
        /// </summary>
        public virtual ICollection<Tolt_Nepper_Stat> Tolt_Nepper_Stat { get; set; }
        public virtual ICollection<Tolt_Nepper_Stat_Dolgozo> Tolt_Nepper_Stat_Dolgozo { get; set; }
        public virtual ICollection<Tolt_Online_Information_Errors> Tolt_Online_Information_Errors { get; set; }
        public virtual ICollection<Tolt_Online_Information_Errors2> Tolt_Online_Information_Errors2 { get; set; }
        public virtual ICollection<Tolt_Osszesitett_Bevallas> Tolt_Osszesitett_Bevallas { get; set; }
        public virtual ICollection<Tolt_Osszesitett_Bevallas_Header> Tolt_Osszesitett_Bevallas_Header { get; set; }
        /// <summary>
        /// The property is named Tolt_Ugyfelszolgalatok_Osszesitett while its element type is
        /// TOL_Ugyfelszolgalatok_Osszesitett. Code must use this property name when it navigates
        /// from the header.
        /// </summary>
        public virtual ICollection<TOL_Ugyfelszolgalatok_Osszesitett> Tolt_Ugyfelszolgalatok_Osszesitett { get; set; }
        public virtual ICollection<TOL_Munkaido_EveEleji_Statusz_FoglalkStatusKodHatarozoja> TOL_Munkaido_EveEleji_Statusz_FoglalkStatusKodHatarozoja { get; set; }
    }
    [Table("TOL_KIDOLGOZO_SZAMA_00005")]
    public class TOL_KIDOLGOZO_SZAMA_00005
    {
        public int Id { get; set; }
    }
    [Table("TOL_Lehetseges_ervenyes_fajlok")]
    public class TOL_Lehetseges_ervenyes_fajlok
    {
        public int Id { get; set; }
    }
    [Table("TOL_Munkaido_EveEleji_Statusz_FoglalkStatusKodHatarozoja")]
    public class TOL_Munkaido_EveEleji_Statusz_FoglalkStatusKodHatarozoja
    {
        public int Id { get; set; }
        /// <summary>
        /// Adoszam_Android is a plain string here. Which column feeds each of the two references
        /// below comes from the context's mapping.
        /// </summary>
        public string Adoszam_Android { get; set; }
        /// <summary>
        /// One of two parent references on this row, and the counterpart of
        /// TOL_Bevallas_Kiegeszito's collection of these rows.
        /// </summary>
        public virtual TOL_Bevallas_Kiegeszito TOL_Bevallas_Kiegeszito { get; set; }
        /// <summary>
        /// The second parent reference, the counterpart of TOL_Jelentes_fejlec's collection of
        /// these rows.
        /// </summary>
        public virtual TOL_Jelentes_fejlec TOL_Jelentes_fejlec { get; set; }
    }
    [Table("TOL_STAK_HA_kodtabla")]
    public class TOL_STAK_HA_kodtabla
    {
        public int Id { get; set; }
    }
    [Table("TOL_STAK_HA_megyek")]
    public class TOL_STAK_HA_megyek
    {
        public int Id { get; set; }
    }
    [Table("TOL_STAK_HA_varosok")]
    public class TOL_STAK_HA_varosok
    {
        public int Id { get; set; }
    }
    [Table("TOL_Tamogatottsag_Tartalmak")]
    public class TOL_Tamogatottsag_Tartalmak
    {
        public int Id { get; set; }
    }
    [Table("TOL_Tartalmak")]
    public class TOL_Tartalmak
    {
        public int Id { get; set; }
    }
    [Table("TOL_Temeto")]
    public class TOL_Temeto
    {
        public int Id { get; set; }
    }
    [Table("TOL_Ugyfelszolgalatok_Osszesitett")]
    public class TOL_Ugyfelszolgalatok_Osszesitett
    {
        public int Id { get; set; }
        public string Adoszam_Android { get; set; }
        /// <summary>
        /// This is the row type held in TOL_Jelentes_fejlec's Tolt_Ugyfelszolgalatok_Osszesitett
        /// collection.
        /// </summary>
        public virtual TOL_Jelentes_fejlec TOL_Jelentes_fejlec { get; set; }
    }
    [Table("TOL_USERS")]
    public class TOL_USERS
    {
        public int Id { get; set; }
    }
    [Table("Mutatok")]
    public class Mutatok
    {
        /// <summary>
        /// Id is both this table's key and the foreign key to Segedado, which makes the
        /// relationship one-to-one by a shared key. For example, the Mutatok of the Segedado whose
        /// Adozo_kod is "A1" must have Id "A1", and there cannot be a second one for it.
        /// </summary>
        [Key, ForeignKey("Segedado")] public string Id { get; set; }
        /// <summary>
        /// The owner named in the ForeignKey attribute on Id. A Mutatok whose Id matches no
        /// Segedado cannot be saved while the database enforces the foreign key.
        /// </summary>
        public virtual Segedado Segedado { get; set; }
    }
}
