/*
 * Describes the database to Entity Framework 6: which entity types map to tables, how some decimal
 * columns are sized and how the tables relate. Callers build a Context from a connection string,
 * read or change entities through its DbSet properties and call SaveChanges. OnModelCreating sets
 * the shape of the model that all of these share. Most relationships hang off Segedado, the
 * required principal of many tables, each joined through its own foreign-key property. A second
 * group ties report tables to TOL_Jelentes_fejlec and TOL_Bevallas_Kiegeszito through
 * Adoszam_Android, and every one-to-many link configured here has cascade delete turned off.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Windows.Markup;

namespace Ixnenex.Model
{
    public partial class Context : DbContext
    {
        /// <summary>
        /// The string is passed unchanged to DbContext, which accepts either a full connection
        /// string or a name to look up in the configuration file. Constructing the context opens no
        /// connection; Entity Framework opens one when a query or SaveChanges first needs it. The
        /// risk view model creates one instance per load or save and disposes it in a using block,
        /// so no entity stays tracked between those calls.
        /// </summary>
        public Context(string connStr)
            : base(connStr)
        {

        }
        /// <summary>
        /// DbContext fills every public DbSet property that has a setter when the context is
        /// constructed, so none of these needs assigning by hand. Each generic argument becomes
        /// part of the model, together with entity types reached through their navigation
        /// properties. Because the properties are virtual, a derived class can override them, for
        /// example to supply an in-memory set.
        /// </summary>
        public virtual DbSet<Egyseg_Nyugta_Arizs> Egyseg_Nyugta_Arizs { get; set; }
        public virtual DbSet<Egyseg_Temeto> Egyseg_Temeto { get; set; }
        public virtual DbSet<File_adatszolg> File_adatszolg { get; set; }
        public virtual DbSet<File_adoazon_helyettesito> File_adoazon_helyettesito { get; set; }
        public virtual DbSet<File_aszp_szakkert> File_aszp_szakkert { get; set; }
        public virtual DbSet<File_ber> File_ber { get; set; }
        public virtual DbSet<File_berjanuarrol> File_berjanuarrol { get; set; }
        public virtual DbSet<File_bfizkepesseg> File_bfizkepesseg { get; set; }
        public virtual DbSet<File_cegalapadatok> File_cegalapadatok { get; set; }
        public virtual DbSet<File_ceg_adatok> File_ceg_adatok { get; set; }
        public virtual DbSet<File_formtervblokkok> File_formtervblokkok { get; set; }
        public virtual DbSet<File_honapzaras> File_honapzaras { get; set; }
        public virtual DbSet<File_java_Dok_tart> File_java_Dok_tart { get; set; }
        public virtual DbSet<File_java_Feladat> File_java_Feladat { get; set; }
        public virtual DbSet<File_java_ki0020085> File_java_ki0020085 { get; set; }
        public virtual DbSet<File_java_ki0020085_dok> File_java_ki0020085_dok { get; set; }
        public virtual DbSet<File_java_kitoltes_allapot> File_java_kitoltes_allapot { get; set; }
        public virtual DbSet<File_java_per_terv> File_java_per_terv { get; set; }
        public virtual DbSet<File_java_terv> File_java_terv { get; set; }
        public virtual DbSet<File_java_terv_otthon> File_java_terv_otthon { get; set; }
        public virtual DbSet<File_kockazat> File_kockazat { get; set; }
        public virtual DbSet<File_kockmerleg> File_kockmerleg { get; set; }
        public virtual DbSet<File_korened> File_korened { get; set; }
        public virtual DbSet<File_korened1125> File_korened1125 { get; set; }
        public virtual DbSet<File_konyvelok_adatai> File_konyvelok_adatai { get; set; }
        public virtual DbSet<File_konyvvitel_adatok> File_konyvvitel_adatok { get; set; }
        public virtual DbSet<File_merleg> File_merleg { get; set; }
        public virtual DbSet<File_mlt> File_mlt { get; set; }
        public virtual DbSet<File_mltosszegek> File_mltosszegek { get; set; }
        public virtual DbSet<File_muveltek> File_muveltek { get; set; }
        public virtual DbSet<File_mutatok> File_mutatok { get; set; }
        public virtual DbSet<File_nepper_stat_adatai> File_nepper_stat_adatai { get; set; }
        public virtual DbSet<File_orak> File_orak { get; set; }
        public virtual DbSet<File_osszesito> File_osszesito { get; set; }
        public virtual DbSet<File_oszlopok1125> File_oszlopok1125 { get; set; }
        public virtual DbSet<File_per_taroskonyv_adatok> File_per_taroskonyv_adatok { get; set; }
        public virtual DbSet<File_rizikotart> File_rizikotart { get; set; }
        public virtual DbSet<File_rovszamok1125> File_rovszamok1125 { get; set; }
        public virtual DbSet<File_szabszoveg> File_szabszoveg { get; set; }
        public virtual DbSet<File_tamogatottsagi_nyilatkozat> File_tamogatottsagi_nyilatkozat { get; set; }
        public virtual DbSet<File_tgvelv> File_tgvelv { get; set; }
        public virtual DbSet<File_tgvelvmarad> File_tgvelvmarad { get; set; }
        public virtual DbSet<File_tiotukor> File_tiotukor { get; set; }
        public virtual DbSet<File_vallozassz> File_vallozassz { get; set; }
        public virtual DbSet<Helyi_adatok> Helyi_adatok { get; set; }
        public virtual DbSet<Honapzaras_Nyugta_Adatok> Honapzaras_Nyugta_Adatok { get; set; }
        public virtual DbSet<Java_Felhasznalok> Java_Felhasznalok { get; set; }
        public virtual DbSet<Java_Jogok> Java_Jogok { get; set; }
        public virtual DbSet<Java_Szerepkor> Java_Szerepkor { get; set; }
        public virtual DbSet<Jelentes_munkavallalok_szama> Jelentes_munkavallalok_szama { get; set; }
        public virtual DbSet<KKR_ASZP_COPY> KKR_ASZP_COPY { get; set; }
        public virtual DbSet<Kockazati_merleg> Kockazati_merleg { get; set; }
        public virtual DbSet<Kulfold_mert_Dolg> Kulfold_mert_Dolg { get; set; }
        public virtual DbSet<Merleg> Merleg { get; set; }
        public virtual DbSet<Segedado> Segedado { get; set; }
        public virtual DbSet<Szamlak> Szamlak { get; set; }
        public virtual DbSet<sysdiagrams> sysdiagrams { get; set; }
        public virtual DbSet<tmp_Kockazati_merleg_tipus> tmp_Kockazati_merleg_tipus { get; set; }
        public virtual DbSet<Tolt_Jelentes_Osszesitett> Tolt_Jelentes_Osszesitett { get; set; }
        public virtual DbSet<Tolt_Nepper_Stat> Tolt_Nepper_Stat { get; set; }
        public virtual DbSet<Tolt_Nepper_Stat_Dolgozo> Tolt_Nepper_Stat_Dolgozo { get; set; }
        public virtual DbSet<Tolt_Online_Information_Errors> Tolt_Online_Information_Errors { get; set; }
        public virtual DbSet<Tolt_Online_Information_Errors2> Tolt_Online_Information_Errors2 { get; set; }
        public virtual DbSet<Tolt_Osszesitett_Bevallas> Tolt_Osszesitett_Bevallas { get; set; }
        public virtual DbSet<Tolt_Osszesitett_Bevallas_Header> Tolt_Osszesitett_Bevallas_Header { get; set; }
        public virtual DbSet<TOL_Bevallas_Kiegeszito> TOL_Bevallas_Kiegeszito { get; set; }
        public virtual DbSet<TOL_Export_tipusok_FEOR> TOL_Export_tipusok_FEOR { get; set; }
        public virtual DbSet<TOL_Export_tipusok_NEFMI> TOL_Export_tipusok_NEFMI { get; set; }
        public virtual DbSet<TOL_FEOR> TOL_FEOR { get; set; }
        public virtual DbSet<TOL_FEOR2> TOL_FEOR2 { get; set; }
        public virtual DbSet<TOL_Jelentes_fejlec> TOL_Jelentes_fejlec { get; set; }
        public virtual DbSet<TOL_KIDOLGOZO_SZAMA_00005> TOL_KIDOLGOZO_SZAMA_00005 { get; set; }
        public virtual DbSet<TOL_Lehetseges_ervenyes_fajlok> TOL_Lehetseges_ervenyes_fajlok { get; set; }
        public virtual DbSet<TOL_Munkaido_EveEleji_Statusz_FoglalkStatusKodHatarozoja> TOL_Munkaido_EveEleji_Statusz_FoglalkStatusKodHatarozoja { get; set; }
        public virtual DbSet<TOL_STAK_HA_kodtabla> TOL_STAK_HA_kodtabla { get; set; }
        public virtual DbSet<TOL_STAK_HA_megyek> TOL_STAK_HA_megyek { get; set; }
        public virtual DbSet<TOL_STAK_HA_varosok> TOL_STAK_HA_varosok { get; set; }
        public virtual DbSet<TOL_Tamogatottsag_Tartalmak> TOL_Tamogatottsag_Tartalmak { get; set; }
        public virtual DbSet<TOL_Tartalmak> TOL_Tartalmak { get; set; }
        public virtual DbSet<TOL_Temeto> TOL_Temeto { get; set; }
        public virtual DbSet<TOL_Ugyfelszolgalatok_Osszesitett> TOL_Ugyfelszolgalatok_Osszesitett { get; set; }
        public virtual DbSet<TOL_USERS> TOL_USERS { get; set; }

        /// <summary>
        /// Entity Framework calls this once, when the model for this context type is first needed,
        /// and caches the result for the rest of the process. A change here shows only after a
        /// restart, and every Context instance shares the same model whatever connection string it
        /// was given. Settings made here take precedence over the conventions and over any
        /// attributes on the entity classes.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without an explicit precision, Entity Framework maps decimal properties to
            // decimal(18,2). Precision 38 with scale 8 leaves 30 digits before the point and 8
            // after it, so an amount such as 123456.12345678 keeps every digit, while a ninth
            // decimal place is not stored. These eighteen calls cover the L2xx and L3xx amounts
            // one at a time. A new decimal property on this entity needs its own line, or it falls
            // back to the default.
            modelBuilder.Entity<File_konyvvitel_adatok>().Property(e => e.L308).HasPrecision(38, 8);
            modelBuilder.Entity<File_konyvvitel_adatok>().Property(e => e.L208).HasPrecision(38, 8);
            modelBuilder.Entity<File_konyvvitel_adatok>().Property(e => e.L214).HasPrecision(38, 8);
            modelBuilder.Entity<File_konyvvitel_adatok>().Property(e => e.L314).HasPrecision(38, 8);
            modelBuilder.Entity<File_konyvvitel_adatok>().Property(e => e.L215).HasPrecision(38, 8);
            modelBuilder.Entity<File_konyvvitel_adatok>().Property(e => e.L315).HasPrecision(38, 8);
            modelBuilder.Entity<File_konyvvitel_adatok>().Property(e => e.L216).HasPrecision(38, 8);
            modelBuilder.Entity<File_konyvvitel_adatok>().Property(e => e.L316).HasPrecision(38, 8);
            modelBuilder.Entity<File_konyvvitel_adatok>().Property(e => e.L206).HasPrecision(38, 8);
            modelBuilder.Entity<File_konyvvitel_adatok>().Property(e => e.L306).HasPrecision(38, 8);
            modelBuilder.Entity<File_konyvvitel_adatok>().Property(e => e.L210).HasPrecision(38, 8);
            modelBuilder.Entity<File_konyvvitel_adatok>().Property(e => e.L310).HasPrecision(38, 8);
            modelBuilder.Entity<File_konyvvitel_adatok>().Property(e => e.L211).HasPrecision(38, 8);
            modelBuilder.Entity<File_konyvvitel_adatok>().Property(e => e.L311).HasPrecision(38, 8);
            modelBuilder.Entity<File_konyvvitel_adatok>().Property(e => e.L212).HasPrecision(38, 8);
            modelBuilder.Entity<File_konyvvitel_adatok>().Property(e => e.L312).HasPrecision(38, 8);
            modelBuilder.Entity<File_konyvvitel_adatok>().Property(e => e.L302).HasPrecision(38, 8);
            modelBuilder.Entity<File_konyvvitel_adatok>().Property(e => e.L202).HasPrecision(38, 8);

            // The two Havilistak_Alapjan amounts get the same 38,8 sizing. Values sent to the
            // database are shaped to this precision and scale, so the setting has to agree with
            // the column as it exists in the database.
            modelBuilder.Entity<File_merleg>()
                .Property(e => e.Havilistak_Alapjan)
                .HasPrecision(38, 8);

            modelBuilder.Entity<File_merleg>()
                .Property(e => e.Havilistak_Alapjan2021)
                .HasPrecision(38, 8);

            // The plain property and its 2021 counterpart are configured in separate blocks, here
            // and in the pairs below. A further yearly property needs a block of its own.
            modelBuilder.Entity<File_mlt>()
                .Property(e => e.Szaml_Egyenleg)
                .HasPrecision(38, 8);

            modelBuilder.Entity<File_mlt>()
                .Property(e => e.Szaml_Egyenleg2021)
                .HasPrecision(38, 8);

            // Both File_mltosszegek values use the same 38,8 sizing as the other totals.
            modelBuilder.Entity<File_mltosszegek>()
                .Property(e => e.Ertek1)
                .HasPrecision(38, 8);

            modelBuilder.Entity<File_mltosszegek>()
                .Property(e => e.Ertek2)
                .HasPrecision(38, 8);

            // Eredmenytart_Utolso_Egy_Honap and its 2021 twin are sized separately; changing one
            // does not change the other.
            modelBuilder.Entity<File_mutatok>()
                .Property(e => e.Eredmenytart_Utolso_Egy_Honap)
                .HasPrecision(38, 8);

            modelBuilder.Entity<File_mutatok>()
                .Property(e => e.Eredmenytart_Utolso_Egy_Honap2021)
                .HasPrecision(38, 8);

            // Helyi_adatok holds two decimal settings that get the 38,8 sizing; its other
            // properties follow the conventions.
            modelBuilder.Entity<Helyi_adatok>()
                .Property(e => e.Win_Szemely_evi_anyag_nyilv)
                .HasPrecision(38, 8);

            modelBuilder.Entity<Helyi_adatok>()
                .Property(e => e.Win_Htav_Annualis_szamitas)
                .HasPrecision(38, 8);

            // Ten Kockazati_merleg amounts, MEgyenlegE through MKovMU, are all sized 38,8. Most
            // come as an E property and a U twin in separate blocks, so both have to be kept in
            // step when one of them changes.
            modelBuilder.Entity<Kockazati_merleg>()
                .Property(e => e.MEgyenlegE)
                .HasPrecision(38, 8);

            modelBuilder.Entity<Kockazati_merleg>()
                .Property(e => e.MEgyenlegU)
                .HasPrecision(38, 8);

            modelBuilder.Entity<Kockazati_merleg>()
                .Property(e => e.MKezdoegyenlegU)
                .HasPrecision(38, 8);

            modelBuilder.Entity<Kockazati_merleg>()
                .Property(e => e.MKezdoegyenlegE)
                .HasPrecision(38, 8);

            modelBuilder.Entity<Kockazati_merleg>()
                .Property(e => e.MZarokezdoegyenlegE)
                .HasPrecision(38, 8);

            modelBuilder.Entity<Kockazati_merleg>()
                .Property(e => e.MZarokezdoegyenlegU)
                .HasPrecision(38, 8);

            modelBuilder.Entity<Kockazati_merleg>()
                .Property(e => e.MHibakEgyenleg)
                .HasPrecision(38, 8);

            modelBuilder.Entity<Kockazati_merleg>()
                .Property(e => e.MTevekEgyenleg)
                .HasPrecision(38, 8);

            modelBuilder.Entity<Kockazati_merleg>()
                .Property(e => e.MKovME)
                .HasPrecision(38, 8);

            modelBuilder.Entity<Kockazati_merleg>()
                .Property(e => e.MKovMU)
                .HasPrecision(38, 8);

            // Merleg uses scale 2 rather than 8, so its four balances keep 36 digits before the
            // point and two after it. A value such as 1500.456 cannot keep its third decimal
            // place.
            modelBuilder.Entity<Merleg>()
                .Property(e => e.Egyenleg_1)
                .HasPrecision(38, 2);

            modelBuilder.Entity<Merleg>()
                .Property(e => e.Egyenleg_2)
                .HasPrecision(38, 2);

            modelBuilder.Entity<Merleg>()
                .Property(e => e.Zaro_1)
                .HasPrecision(38, 2);

            modelBuilder.Entity<Merleg>()
                .Property(e => e.Zaro_2)
                .HasPrecision(38, 2);

            // Most blocks below share this shape. Segedado owns a collection, and WithRequired
            // makes each dependent point at exactly one Segedado, so its foreign key is
            // non-nullable. HasForeignKey names the property that holds that key, and cascade
            // delete is off. With cascade off, deleting a Segedado while dependent rows still
            // reference it fails at SaveChanges; the dependents must be removed or pointed
            // elsewhere first. The key property's type has to match Segedado's key.
            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.Egyseg_Nyugta_Arizs)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Adozo_Kod)
                .WillCascadeOnDelete(false);

            // Foreign-key property names differ across dependents. Many use Fajlkod, and others
            // use Adozo_Kod, Adozo_kod, Mkod, MMhavfordulonap, Merlegkod or Adoszam. Renaming one
            // of these on an entity means changing its block here as well.
            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_adatszolg)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Fajlkod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_adoazon_helyettesito)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Fajlkod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_aszp_szakkert)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Fajlkod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_ber)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Fajlkod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_berjanuarrol)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Fajlkod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_bfizkepesseg)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Fajlkod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_ceg_adatok)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Fajlkod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_formtervblokkok)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Fajlkod)
                .WillCascadeOnDelete(false);

            // Adozo_kod here differs in case from Adozo_Kod on Egyseg_Nyugta_Arizs. Each lambda
            // must use the exact property name of its own class.
            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_honapzaras)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Adozo_kod)
                .WillCascadeOnDelete(false);

            // File_kockazat rows reach their Segedado through Mkod, the same value the risk view
            // model copies into its own row type.
            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_kockazat)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Mkod)
                .WillCascadeOnDelete(false);

            // File_kockmerleg is tied to Segedado through MMhavfordulonap. The risk view model
            // matches File_kockmerleg rows by MMhavleiras instead, so that lookup does not follow
            // this relationship.
            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_kockmerleg)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.MMhavfordulonap)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_konyvelok_adatai)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Fajlkod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_konyvvitel_adatok)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Adozo_kod)
                .WillCascadeOnDelete(false);

            // File_merleg links to Segedado through Merlegkod. The risk view model compares this
            // same Merlegkod with File_kockmerleg.MMhavleiras to find the balance lines of each
            // risk.
            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_merleg)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Merlegkod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_mlt)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Adozo_kod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_mltosszegek)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Adozo_kod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_mutatok)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Adozo_kod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_orak)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Fajlkod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_osszesito)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Fajlkod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_per_taroskonyv_adatok)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Adozo_kod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_szabszoveg)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Fajlkod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_tgvelv)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Fajlkod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_tiotukor)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Adozo_kod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_vallozassz)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Fajlkod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.File_cegalapadatok)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Adozo_kod)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.Honapzaras_Nyugta_Adatok)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Adozo_Kod)
                .WillCascadeOnDelete(false);

            // Java_Felhasznalok use Adoszam as their key to Segedado, so every user row has to
            // carry an Adoszam that is the key of an existing Segedado.
            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.Java_Felhasznalok)
                .WithRequired(e => e.Segedado)
                .HasForeignKey(e => e.Adoszam)
                .WillCascadeOnDelete(false);

            // No foreign-key property is named for Kulfold_mert_Dolg, so Entity Framework's
            // conventions decide which column holds the Segedado key. The relationship is still
            // required and still has no cascade delete.
            modelBuilder.Entity<Segedado>()
                .HasMany(e => e.Kulfold_mert_Dolg)
                .WithRequired(e => e.Segedado)
                .WillCascadeOnDelete(false);

            // This is a one-to-zero-or-one link: a Segedado may have no Mutatok, but a Mutatok
            // cannot exist without its Segedado. In Entity Framework 6 the dependent of such a
            // link shares the principal's primary key, so the Mutatok row's key is also its
            // foreign key and equals its Segedado's key. Cascade delete is not set here, so the
            // conventions decide it.
            modelBuilder.Entity<Segedado>()
                .HasOptional(e => e.Mutatok)
                .WithRequired(e => e.Segedado);

            // Tolt_Osszesitett_Bevallas and the TOL_Munkaido table each depend on two principals,
            // this one and TOL_Jelentes_fejlec, through the single property Adoszam_Android. One
            // value therefore has to be a key in both tables. For example, a row whose
            // Adoszam_Android is X is valid only when both TOL_Bevallas_Kiegeszito and
            // TOL_Jelentes_fejlec hold a row keyed X.
            modelBuilder.Entity<TOL_Bevallas_Kiegeszito>()
                .HasMany(e => e.Tolt_Osszesitett_Bevallas)
                .WithRequired(e => e.TOL_Bevallas_Kiegeszito)
                .HasForeignKey(e => e.Adoszam_Android)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TOL_Bevallas_Kiegeszito>()
                .HasMany(e => e.TOL_Munkaido_EveEleji_Statusz_FoglalkStatusKodHatarozoja)
                .WithRequired(e => e.TOL_Bevallas_Kiegeszito)
                .HasForeignKey(e => e.Adoszam_Android)
                .WillCascadeOnDelete(false);

            // Every TOL_Jelentes_fejlec relationship below uses Adoszam_Android as the dependent's
            // foreign key. Each is required and has no cascade delete, so a header cannot be
            // deleted while rows that name it remain.
            modelBuilder.Entity<TOL_Jelentes_fejlec>()
                .HasMany(e => e.Tolt_Nepper_Stat)
                .WithRequired(e => e.TOL_Jelentes_fejlec)
                .HasForeignKey(e => e.Adoszam_Android)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TOL_Jelentes_fejlec>()
                .HasMany(e => e.Tolt_Nepper_Stat_Dolgozo)
                .WithRequired(e => e.TOL_Jelentes_fejlec)
                .HasForeignKey(e => e.Adoszam_Android)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TOL_Jelentes_fejlec>()
                .HasMany(e => e.Tolt_Online_Information_Errors)
                .WithRequired(e => e.TOL_Jelentes_fejlec)
                .HasForeignKey(e => e.Adoszam_Android)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TOL_Jelentes_fejlec>()
                .HasMany(e => e.Tolt_Online_Information_Errors2)
                .WithRequired(e => e.TOL_Jelentes_fejlec)
                .HasForeignKey(e => e.Adoszam_Android)
                .WillCascadeOnDelete(false);

            // This is the second principal of Tolt_Osszesitett_Bevallas, sharing the
            // Adoszam_Android column with the TOL_Bevallas_Kiegeszito link.
            modelBuilder.Entity<TOL_Jelentes_fejlec>()
                .HasMany(e => e.Tolt_Osszesitett_Bevallas)
                .WithRequired(e => e.TOL_Jelentes_fejlec)
                .HasForeignKey(e => e.Adoszam_Android)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TOL_Jelentes_fejlec>()
                .HasMany(e => e.Tolt_Osszesitett_Bevallas_Header)
                .WithRequired(e => e.TOL_Jelentes_fejlec)
                .HasForeignKey(e => e.Adoszam_Android)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TOL_Jelentes_fejlec>()
                .HasMany(e => e.Tolt_Ugyfelszolgalatok_Osszesitett)
                .WithRequired(e => e.TOL_Jelentes_fejlec)
                .HasForeignKey(e => e.Adoszam_Android)
                .WillCascadeOnDelete(false);

            // This completes the shared-key pair for the TOL_Munkaido table. Deleting either of
            // its principals is refused while such rows exist.
            modelBuilder.Entity<TOL_Jelentes_fejlec>()
                .HasMany(e => e.TOL_Munkaido_EveEleji_Statusz_FoglalkStatusKodHatarozoja)
                .WithRequired(e => e.TOL_Jelentes_fejlec)
                .HasForeignKey(e => e.Adoszam_Android)
                .WillCascadeOnDelete(false);
        }
    }
}
