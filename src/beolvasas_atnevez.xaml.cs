/*
 * A window that loads the invoices whose seller name is "MAGÁNSZEMÉLY" into a grid and lets the
 * user replace that name with real buyer names taken from a chosen XML file. Each buyer that
 * matches an invoice is also saved as a new Partner row. There are two import paths. The visible
 * button reads namespaced szamla elements inline. A second button, shown or hidden with Alt+Q,
 * reads SZLA_ADAT records through BeolvasPartnerek. Both paths match on invoice number, keeping it
 * for a while in Partner.Bank1 and using Bank as a match marker, then clear both, drop duplicate
 * names and save. All of this goes through a single context that lives as long as the window and
 * is disposed in OnClosed.
 */
using Microsoft.Win32;

using System;


using System.Collections.Generic;



using System.ComponentModel;

using System.Data;

using System.Data.Entity;

using System.Data.Entity.Infrastructure;

using System.Data.Entity.Validation;

using System.Drawing;



using System.Linq;


using System.Net.Http;

using System.Runtime.InteropServices;






using System.Web;

using System.Windows;

using System.Windows.Controls;

using System.Windows.Input;

using System.Windows.Media.Animation;


using System.Xml.Linq;

using static Ixnenex.MainWindow;

namespace Ixnenex

{ 
    public partial class Beolvasas_Atnevez : Window

    {

        public class FileLogger

        {



        }

        // ViewModel int the ctor   

        public Model.ViewModel viewModel { get; set; }
        /// <summary>
        /// Supplies the theme file name and the brush resource keys that the constructor looks up.
        /// </summary>
        UserPreferences userPrefs = new UserPreferences();
        /// <summary>
        /// Used once: it starts on Loaded, and its completion handler detaches itself and disposes
        /// the worker.
        /// </summary>
        private BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// Shared by the initial load and both imports. Entities loaded on open stay tracked, so
        /// NavXml_click can work from BeolvSzamlak.Local, and SaveChanges writes the name edits
        /// made to them.
        /// </summary>
        private Context _context = new Context(Felvitel_Cegek.Connstring);



        public Beolvasas_Atnevez()

        {

            InitializeComponent();

            Width = SystemParameters.PrimaryScreenWidth * 0.95; // 95% of the screen width
            Height = SystemParameters.PrimaryScreenHeight * 0.95; // 95% of the screen height
            MaximizeButton.Click += (s, e) =>

            {

                if (WindowState == WindowState.Normal)

                    WindowState = WindowState.Maximized;

                else

                {

                    WindowState = WindowState.Normal;
                    // Restoring resizes this window to 675 high and moves it to the top edge.
                    this.Height = 675;
                    this.Top = 0;


                }

            };



            MinimizeButton.Click += (s, e) => WindowState = WindowState.Minimized;



            // A second handler on the same button. Handlers run in the order they were added, so
            // this one sees the state the first handler has just set and picks the matching icon.
            MaximizeButton.Click += (a, b) =>

            {

                MaxImage.Source = (WindowState == WindowState.Maximized)

                    ? new System.Windows.Media.Imaging.BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret.png", UriKind.RelativeOrAbsolute))

                    : new System.Windows.Media.Imaging.BitmapImage(new Uri("/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));

            };



            CloseButton.Click += (s, e) => Close();

            // Dinamically apply style:
            // 🔹 Apply Window Style Dynamically

            var themeDictionary = new ResourceDictionary
            {
                Source = new Uri($"/Ixnenex;component/Styles/{userPrefs.WindowStilus}.xaml", UriKind.RelativeOrAbsolute)
            };

            // Ensure themeDictionary is merged into the current window resources
            this.Resources.MergedDictionaries.Clear(); // Optional: Clear to avoid duplicates
            // The theme must be merged before the resource lookups below. FindResource throws if
            // the key is missing from every reachable dictionary.
            this.Resources.MergedDictionaries.Add(themeDictionary);

            // Apply dynamic resources to your Window
            windowsborder.SetResourceReference(Border.BorderBrushProperty, userPrefs.Alapszin);
            // SetResourceReference keeps a live link, so these brushes follow any later change to
            // the resource. The close-button hover brush below is looked up only once.
            windowtitle.SetResourceReference(Grid.BackgroundProperty, userPrefs.Alapszin);

            //=====================

            // Create a new style based on the existing CloseButton style
            var newCloseButtonStyle = new Style(typeof(Button), CloseButton.Style);

            // Define a new trigger using the desired Brush resource
            var newTrigger = new Trigger
            {
                Property = IsMouseOverProperty,
                Value = true,
                Setters =
    {
        new Setter(BackgroundProperty, FindResource(userPrefs.VilagosAlaszin)) // ✅ Store static Brush reference
    }
            };

            // Add the new trigger to the new style
            newCloseButtonStyle.Triggers.Add(newTrigger);

            // Set the new style back to the CloseButton
            CloseButton.Style = newCloseButtonStyle;


            //=======================
            viewModel = new Model.ViewModel
            {
                FontSize = UserPreferences.BetuMeret,

            };

            // The routed command given here is replaced on the next line by a RelayCommand, so
            // Alt+Q runs ToggleVisibility directly.
            KeyBinding binding = new KeyBinding(new RoutedCommand("ToggleVisibility", typeof(Beolvasas_Atnevez)),
    new KeyGesture(Key.Q, ModifierKeys.Alt));
            binding.Command = new RelayCommand(ToggleVisibility);
            this.InputBindings.Add(binding);

            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;

        }
        #region Context
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // RunWorkerAsync throws InvalidOperationException if the worker is still running, so a
            // repeated Loaded is ignored while it is busy.
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();

            }
        }



        /// <summary>
        /// With nothing done here, the worker completes at once, and the real loading takes place
        /// in the completion handler on the UI thread.
        /// </summary>
        private void DoWork(object sender, DoWorkEventArgs e)
        {
        }

        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // ToList runs the query and attaches the rows to the context, which also fills
            // BeolvSzamlak.Local for NavXml_click.
            var _bevev = _context.BeolvSzamlak.Where(x => x.EladoNev == "MAGÁNSZEMÉLY").ToList();
            tetelekDataGrid1.ItemsSource = _bevev;
            DoubleAnimation animation = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromSeconds(2)
            };

            betoltProgres.Visibility = Visibility.Collapsed;

            // Detaching both handlers and disposing the worker makes the initial load run only
            // once for this window.
            backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.DoWork -= DoWork;
            backgroundWorker.Dispose();


        }
        #endregion Context
        private void Window_Closed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Reads a namespaced invoice export, keeps private buyers only, renames each matching
        /// "MAGÁNSZEMÉLY" invoice to the buyer's name, then saves the matched buyers as Partner
        /// rows.
        /// </summary>
        private void NavXml_click(object sender, RoutedEventArgs e)
        {
            // Ha töröltem is, újból kell olvasni! ===========================
            ((MainWindow)System.Windows.Application.Current.MainWindow).KurzorWait();
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.DefaultExt = ".xml";
            openFileDialog1.Filter = "XML Files (*.xml)|*.xml|All files (*.*)|*.*";
            //====================
            if (openFileDialog1.ShowDialog() == false)
            {
                ((MainWindow)System.Windows.Application.Current.MainWindow).KurzorNull();
                // The wait cursor is cleared before the early return, so cancelling the dialog
                // leaves the normal cursor.
                return;
            }
            try

            {
                // Unbinds the grid before the tracked invoices it shows are edited.
                tetelekDataGrid1.ItemsSource = null; // Clears UI reference
                string xmlPath = openFileDialog1.FileName;

                List<Partner> result = new List<Partner>();

                // Buyers whose upper-cased name contains "KFT" or "E.V", or the word "BT" or "RT",
                // are skipped.
                string[] wordsToCheck = { "KFT", "BT", "E.V", "RT" };

                // Every element lookup below must carry this namespace; names without it match
                // nothing, and the result list stays empty.
                XNamespace ns = "http://schemas.nav.gov.hu/2013/szamla"; // Namespace!

                // Load the XML file
                XElement doc1 = XElement.Load(xmlPath);
                // Beolvasom a szamlak vevoNev - vevocim és iranyitoszam - telepules_neve - szlasorszam (ez fog kelleni) adatokat=========

                foreach (var invoice1 in doc1.Descendants(ns + "szamla"))
                {
                    // Null when vevo or nev is missing, and such an invoice is skipped. The
                    // upper-cased form is also the name that gets stored.
                    var name = invoice1.Element(ns + "vevo")?.Element(ns + "nev")?.Value.ToString().ToUpper();
                    // "NAGY BT" and "KISS E.V." are skipped. "ROBERT KOVÁCS" is kept, because RT
                    // appears only inside a word and the \b check needs it to stand alone.
                    if (!string.IsNullOrEmpty(name) && !name.Contains(wordsToCheck[0]) && !System.Text.RegularExpressions.Regex.IsMatch(name, @"\b" + wordsToCheck[1] + @"\b") && !name.Contains(wordsToCheck[2]) && !System.Text.RegularExpressions.Regex.IsMatch(name, @"\b" + wordsToCheck[3] + @"\b"))

                    {
                        var vevonev = name.TrimStart().TrimEnd();
                        var vevoirsz = invoice1.Element(ns + "vevo")?.Element(ns + "cim")?.Element(ns + "iranyitoszam")?.Value.ToString();
                        var vevotelep = invoice1.Element(ns + "vevo")?.Element(ns + "cim")?.Element(ns + "telepules")?.Value.ToString();
                        // string.Join turns null parts into empty strings, and Trim only removes
                        // the outer spaces. Street "FŐ", a missing type and number "1" give "FŐ
                        // 1", with two spaces.
                        var vevokozterulet = string.Join(" ",
                 invoice1.Element(ns + "vevo")?.Element(ns + "cim")?.Element(ns + "kozterulet_neve")?.Value.ToString(),
                 invoice1.Element(ns + "vevo")?.Element(ns + "cim")?.Element(ns + "kozterulet_jellege")?.Value.ToString(),
                 invoice1.Element(ns + "vevo")?.Element(ns + "cim")?.Element(ns + "hazszam")?.Value.ToString()
                 ).Trim();

                        // Get szlasorszam from fejlec
                        var szlasorszam = invoice1.Element(ns + "fejlec")?.Element(ns + "szlasorszam")?.Value.ToString();

                        // Bank1 holds the invoice number only so it can be matched against
                        // BeolvSzamlak.Szlasorszam below. The other fields are cut to 250, 15, 30
                        // and 250 characters.
                        result.Add(new Partner
                        {
                            PartnerNev = vevonev?.Length > 250 ? vevonev.Substring(0, 250) : vevonev,
                            Iranyitoszam = vevoirsz?.Length > 15 ? vevoirsz.Substring(0, 15) : vevoirsz,
                            Helyiseg = vevotelep?.Length > 30 ? vevotelep.Substring(0, 30) : vevotelep,
                            Cim = vevokozterulet?.Length > 250 ? vevokozterulet.Substring(0, 250) : vevokozterulet,
                            Bank1 = szlasorszam?.Length > 200 ? szlasorszam.Substring(0, 200) : szlasorszam,

                        });
                    }


                }
                // Ezzel módosítjuk a már beolvasott BevSzamlak állományt====
                var usedItem = _context.BeolvSzamlak.Local
.Where(x => x.EladoNev == "MAGÁNSZEMÉLY")
.ToList()
.Where(x => x.EladoNev == "MAGÁNSZEMÉLY")
.ToList();
                // Local holds only entities the context already tracks, so no new query runs.
                // Invoices renamed by an earlier import no longer equal "MAGÁNSZEMÉLY" and are
                // left alone.
                foreach (var item in usedItem)
                {

                    // Find a matching partner based on szlasorszam
                    var matchedPartner = result.Where(x => x.Bank1 == item.Szlasorszam).FirstOrDefault();

                    // The first partner whose invoice number equals this invoice's number is used.
                    // One partner can match several invoices, and each of those gets its name.
                    if (matchedPartner != null)
                    {
                        item.EladoNev = matchedPartner.PartnerNev;
                        matchedPartner.Bank = "1"; // Mark the partner so it's not removed
                    }

                }
                //=============
                result.RemoveAll(s => s.Bank == null);
                // Clear Bank1 and Bank for the remaining results
                foreach (var item in result)
                {
                    // Partners that matched no invoice are removed by this point. The helper
                    // fields are then stored as empty strings rather than null, so they are not
                    // saved with their temporary values.
                    item.Bank1 = "";
                    item.Bank = "";
                }
                //======
                var uniquePartners = result
                    .GroupBy(t => t.PartnerNev)
                    .Select(grp => grp.FirstOrDefault())
                    .ToList();


                // Put to the database

                _context.Partner.AddRange(uniquePartners);
                // One call writes both the new Partner rows, deduplicated by name with the first
                // of each group kept, and the EladoNev changes on the tracked invoices.
                _context.SaveChanges();


                //==========
                var _bevev = _context.BeolvSzamlak.Local
.Where(x => x.EladoNev == "MAGÁNSZEMÉLY")
.ToList(); ;
                // Re-filtering Local after the save leaves in the grid only the invoices still
                // named "MAGÁNSZEMÉLY".
                tetelekDataGrid1.ItemsSource = null;
                tetelekDataGrid1.ItemsSource = _bevev;
                //==========
                ((MainWindow)System.Windows.Application.Current.MainWindow).KurzorNull();

            }

            catch (Exception ex)
            {
                ((MainWindow)System.Windows.Application.Current.MainWindow).KurzorNull();
                // Any failure from loading, parsing or saving ends here. The cursor is restored
                // and the exception message is shown.
                CustomMessageBox.ShowOK(ex.Message.ToString(), "", "Rendben");
            }

            // Placed after the catch, so "Kész!" also appears after an error message.
            CustomMessageBox.ShowOK("Kész!", "", "Rendben");
        }
        protected override void OnClosed(EventArgs e)
        {
            // Clears MainWindow's AtnevezesOpen flag. The shared context is disposed here, so
            // nothing may use it after the window closes.
            MainWindow.AtnevezesOpen = false;
            _context.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// Shows or hides the alternate import button; bound to Alt+Q.
        /// </summary>
        private void ToggleVisibility(object parameter)
        {
            AltXMLBeolvasasa.Visibility = AltXMLBeolvasasa.Visibility == Visibility.Visible
                ? Visibility.Collapsed
                : Visibility.Visible;
        }



        /// <summary>
        /// Same match, mark, clear, dedupe and save steps as NavXml_click, but the partners come
        /// from BeolvasPartnerek. There is no try/catch here, so an exception from the query or
        /// SaveChanges leaves this handler with the wait cursor still set.
        /// </summary>
        private void AlterNavXml_click(object sender, RoutedEventArgs e)
        {
            // Ha törölünk, újból olvasni kell. ===========================
            ((MainWindow)System.Windows.Application.Current.MainWindow).KurzorWait();
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            openFileDialog1.DefaultExt = ".xml";
            openFileDialog1.Filter = "XML Files (*.xml)|*.xml|All files (*.*)|*.*";

            if (openFileDialog1.ShowDialog() == false)
            {
                ((MainWindow)System.Windows.Application.Current.MainWindow).KurzorNull();
                return;
            }

            // ========================================================
            // Get the selected file path
            tetelekDataGrid1.ItemsSource = null; // Clears UI reference
            var xmlPath = openFileDialog1.FileName;

            List<Partner> partners = BeolvasPartnerek(xmlPath);

            // Queries the database instead of Local. The context returns its tracked instances, so
            // the name edits below are saved by SaveChanges.
            var usedItem = _context.BeolvSzamlak
.Where(x => x.EladoNev == "MAGÁNSZEMÉLY")
.ToList()
.Where(x => x.EladoNev == "MAGÁNSZEMÉLY")
.ToList();
            foreach (var item in usedItem)
            {

                // Find a matching partner based on szlasorszam
                var matchedPartner = partners.Where(x => x.Bank1 == item.Szlasorszam).FirstOrDefault();

                // As in NavXml_click, a partner can rename several invoices, and Bank marks it as
                // used.
                if (matchedPartner != null)
                {
                    item.EladoNev = matchedPartner.PartnerNev;
                    matchedPartner.Bank = "1"; // Mark the partner so it's not removed
                }

            }
            //=============
            partners.RemoveAll(s => s.Bank == null);
            // Clear Bank1 and Bank for the remaining partners
            foreach (var item in partners)
            {
                // Clears the helper invoice number and match marker before saving; unmatched
                // partners were removed just above.
                item.Bank1 = "";
                item.Bank = "";
            }
            //======
            var uniquePartners = partners
                .GroupBy(t => t.PartnerNev)
                .Select(grp => grp.FirstOrDefault())
                .ToList();


            // Put to the database

            _context.Partner.AddRange(uniquePartners);
            // Saves the new partners and the renamed invoices together.
            _context.SaveChanges();


            //==========
            var _bevev = _context.BeolvSzamlak
.Where(x => x.EladoNev == "MAGÁNSZEMÉLY")
.ToList(); ;
            // The fresh query leaves only invoices that still carry the placeholder name.
            tetelekDataGrid1.ItemsSource = null;
            tetelekDataGrid1.ItemsSource = _bevev;
            //==========
            ((MainWindow)System.Windows.Application.Current.MainWindow).KurzorNull();

        }
        /// <summary>
        /// Builds one Partner for each distinct, non-empty SZAMLASZAM, keeping the first record
        /// with a given number. Bank1 carries that number for matching. If loading or parsing
        /// fails, the error goes to the console only and the partners collected so far are
        /// returned, an empty list if the load itself failed.
        /// </summary>
        public List<Partner> BeolvasPartnerek(string xmlPath)
        {
            List<Partner> partnerek = new List<Partner>();

            try
            {
                XDocument doc = XDocument.Load(xmlPath);
                HashSet<string> latottSzlaSzamok = new HashSet<string>(); // Avoid duplicates

                // Looked up without a namespace, so a file that declares a default namespace
                // yields no records.
                var szlaSzamok = doc.Descendants("SZLA_ADAT");

                foreach (var szlaSzamElement in szlaSzamok)
                {
                    string szlaSzam = szlaSzamElement.Element("SZAMLASZAM")?.Value; // Safe null check

                    // Two SZLA_ADAT records with SZAMLASZAM "A1" produce only the first partner;
                    // records without a number are skipped.
                    if (!string.IsNullOrEmpty(szlaSzam) && !latottSzlaSzamok.Contains(szlaSzam))
                    {
                        latottSzlaSzamok.Add(szlaSzam);
                        // Name and address are cut to 250 characters and the postcode to 15.
                        // Helyiseg is not filled by this reader.
                        Partner partner = new Partner
                        {
                            Bank1 = szlaSzam,
                            PartnerNev = szlaSzamElement.Element("VEVO") != null && szlaSzamElement.Element("VEVO").Value?.Length > 250
                                ? szlaSzamElement.Element("VEVO").Value.Substring(0, 250)
                                : szlaSzamElement.Element("VEVO")?.Value,

                            Iranyitoszam = szlaSzamElement.Element("VEVO_IRSZ") != null && szlaSzamElement.Element("VEVO_IRSZ").Value?.Length > 15
                                ? szlaSzamElement.Element("VEVO_IRSZ").Value.Substring(0, 15)
                                : szlaSzamElement.Element("VEVO_IRSZ")?.Value,

                            Cim = szlaSzamElement.Element("VEVO_CIM") != null && szlaSzamElement.Element("VEVO_CIM").Value?.Length > 250
                                ? szlaSzamElement.Element("VEVO_CIM").Value.Substring(0, 250)
                                : szlaSzamElement.Element("VEVO_CIM")?.Value,


                        };
                        partnerek.Add(partner);
                    }
                }
            }
            catch (Exception ex)
            {
                // The caller gets no sign of the error apart from a shorter or empty list.
                Console.WriteLine("Hiba történt az XML feldolgozása során: " + ex.Message);
            }

            return partnerek;


        }
    }
}
