using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace Ixnenex
{
    /// <summary>
    /// ÁFA bevallás: reads the VAT returns saved as ÁNYK XML into AfaBevallas (one row per field,
    /// eazon and value) and sets, for each return line of AfaBevallasSorok, the declared base and
    /// tax (EazonAlap, EazonAdo; in thousand forints, summed over the imported returns) against the
    /// ledger balance of the line's technical account (TechnFksz) in thousand forints.
    /// </summary>
    public partial class Lekerdezes_AfaBevallas : Window
    {
        /// <summary>
        /// The previous year's database, chosen in the ElozoEv window.
        /// </summary>
        public static string elozo_ev_database => ElozoEv.elozo_ev_database;

        public Model.ViewModel viewModel { get; set; }
        Context _context = new Context(Felvitel_Cegek.Connstring);
        List<AfaBevallasEgyeztetesSor> sorok;

        public Lekerdezes_AfaBevallas()
        {
            InitializeComponent();
            AblakSeged.Cimsor(this, windowsborder, windowtitle, MinimizeButton, MaximizeButton, MaxImage, CloseButton);
            DataContext = viewModel = new Model.ViewModel { FontSize = UserPreferences.BetuMeret };
        }

        /// <summary>
        /// Values that are not numbers become NULL and drop out of the sums. Fokonyv is the
        /// absolute net balance in thousands, rounded: t 1,234,600 and k 0 give 1235. Elteres
        /// compares the tax only, with a missing side counting as 0, so 1240 against 1235 gives 5.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tetelekDataGrid.ItemsSource = sorok = _context.Database.SqlQuery<AfaBevallasEgyeztetesSor>(@"
                SELECT *, ISNULL(BevallasAdo, 0) - ISNULL(Fokonyv, 0) Elteres FROM (
                    SELECT s.Sorszam, s.Bevsor, s.Megnevezes, s.AdoSzazalek, s.TechnFksz,
                        (SELECT SUM(TRY_CAST([Value] AS decimal(18,0))) FROM AfaBevallas WHERE Eazon = s.EazonAlap) BevallasAlap,
                        (SELECT SUM(TRY_CAST([Value] AS decimal(18,0))) FROM AfaBevallas WHERE Eazon = s.EazonAdo) BevallasAdo,
                        (SELECT ROUND(ABS(SUM(ISNULL(t, 0) - ISNULL(k, 0))) / 1000, 0) FROM adat WHERE fk = s.TechnFksz) Fokonyv
                    FROM AfaBevallasSorok s WHERE ISNULL(s.EazonAlap, '') <> '' OR ISNULL(s.EazonAdo, '') <> '') x
                ORDER BY Sorszam").ToList();
        }

        private void Beolvasas_click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog { Filter = "XML Files (*.xml)|*.xml|All files (*.*)|*.*" };
            if (openFileDialog.ShowDialog() != true)
            {
                return;
            }
            try
            {
                List<AfaBevallas> mezok = new List<AfaBevallas>();
                // Elements are matched by local name, so the file's namespace does not matter.
                // Each nyomtatvany is one return.
                foreach (XElement nyomtatvany in XDocument.Load(openFileDialog.FileName).Descendants().Where(x => x.Name.LocalName == "nyomtatvany"))
                {
                    string bevAzon = Ertek(nyomtatvany, "nyomtatvanyazonosito"), idoszak = Ertek(nyomtatvany, "tol"), partNev = Ertek(nyomtatvany, "nev");
                    mezok.AddRange(nyomtatvany.Descendants().Where(x => x.Name.LocalName == "mezo").Select(m => new AfaBevallas
                    {
                        BevAzon = bevAzon,
                        Idoszak = idoszak,
                        PartNev = partNev,
                        Eazon = (string)m.Attribute("eazon"),
                        Value = m.Value
                    }));
                }
                // A return read again replaces its earlier rows.
                foreach (var bevallas in mezok.Select(m => new { m.BevAzon, m.Idoszak }).Distinct().ToList())
                {
                    // This runs straight away, before the new rows are saved.
                    _context.Database.ExecuteSqlCommand("DELETE FROM AfaBevallas WHERE BevAzon = @p0 AND Idoszak = @p1", bevallas.BevAzon, bevallas.Idoszak);
                }
                _context.AfaBevallas.AddRange(mezok);
                _context.SaveChanges();
                CustomMessageBox.ShowOK(mezok.Count + " mező beolvasva.", "", "Rendben");
            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowOK(ex.Message, "", "Rendben");
            }
            // The grid is reloaded whether the import succeeded or not.
            Window_Loaded(sender, e);
        }

        /// <summary>
        /// Returns the first element of that name anywhere below the form, in document order, or
        /// null when there is none.
        /// </summary>
        private static string Ertek(XElement nyomtatvany, string nev)
        {
            return nyomtatvany.Descendants().FirstOrDefault(x => x.Name.LocalName == nev)?.Value;
        }

        private void Excel_export(object sender, RoutedEventArgs e)
        {
            AblakSeged.ExcelMentes("ÁFA bevallás", sorok);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            MainWindow.AfaOpen = false;
            _context.Dispose();
        }
    }

    /// <summary>
    /// Filled by column name. Elteres is non-nullable because the query's ISNULLs never leave it
    /// NULL.
    /// </summary>
    public class AfaBevallasEgyeztetesSor
    {
        public string Sorszam { get; set; }
        public string Bevsor { get; set; }
        public string Megnevezes { get; set; }
        public string AdoSzazalek { get; set; }
        public string TechnFksz { get; set; }
        public decimal? BevallasAlap { get; set; }
        public decimal? BevallasAdo { get; set; }
        public decimal? Fokonyv { get; set; }
        public decimal Elteres { get; set; }
    }
}
