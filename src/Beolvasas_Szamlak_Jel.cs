/*
 * Downloads invoices of one direction from the online invoice service for a period of at most 35
 * days, and stores those that are not yet in the database. Each button passes INBOUND or OUTBOUND
 * to SzamlakLetoltese. That method checks the stored group name and the connection fields, probes
 * the service once, and then gets the invoice keys through OsaApiHelper.DigestSzamlak. Keys
 * already stored for the period, or already tracked as exceptions, are dropped. The rest are saved
 * one at a time by BeolvasottSzamlakAdatainakLetarolasa on a worker thread, and the first failure
 * records that invoice in BeolvSzamlakKimarad and ends the run. Afterwards, line items with no tax
 * rate are removed, tax codes are filled in and the data is reloaded, and the main window's
 * controls stay disabled from the start until every return turns them back on.
 */
using Microsoft.Win32;
using Ixnenex.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Diagnostics.Eventing.Reader;
using System.Drawing.Imaging;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Xps;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for Beolvasas_Szamlak_Jel.xaml
    /// </summary>
    public partial class Beolvasas_Szamlak_Jel : Window
    {

        private void bejovoszamlakbeolvasasa_gomb_click(object sender, RoutedEventArgs e)
        {
            SzamlakLetoltese("INBOUND");
        }

        private void kimenoszamlakletoltese_gomb_click(object sender, RoutedEventArgs e)
        {
            SzamlakLetoltese("OUTBOUND");
        }

        /// <summary>Downloads and stores the new invoices of a direction (INBOUND or OUTBOUND) for the chosen period.</summary>
        private async void SzamlakLetoltese(string irany)
        {
            // Every later return, and the normal end, must re-enable these three main-window
            // controls, or the application is left locked.
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow; mainWindow.windowcontent.IsEnabled = false; mainWindow.CloseButton.IsEnabled = false; mainWindow.Fopanel_kilepes.IsEnabled = false;

            if (chkMent.IsChecked == true && Szlaszam_bekeres.Text != "") { szamla_xml_kiiras = true; }

            // Index 1 is chosen for INBOUND and index 0 for anything else.
            SzamlaTipusComboBox.SelectedIndex = irany == "INBOUND" ? 1 : 0; //Bejövő vagy kimenő számla
            // The journal code (S for inbound, V otherwise) is only used at the end, by
            // AdokodokAutomatikusKitoltese.
            string naplo = irany == "INBOUND" ? "S" : "V";


            // FirstOrDefault yields null when the setting row does not exist, so a missing row and
            // an empty value take the same path below.
            string lekertNev = (from m in _context.Database.SqlQuery<string>("SELECT DataResponse FROM File_mentes  where DataQuestion ='CsoportosÁfaSajátNév'") select m).FirstOrDefault();
            // An empty stored name means no filtering by name. The user must confirm before the
            // invoices are queried.
            if (String.IsNullOrEmpty(lekertNev))
            {
                lekertNev = null;
                // Answering No only has to restore the main window, because this window's own
                // controls are not disabled until after this check.
                if (CustomMessageBox.ShowYesNo("Ezt a felületet kérem, hogy csak akkor használja ha a csoportos áfá alá tartozó vállalkozás számláit szertné letölteni. Biztos, hogy itt szeretné lekérdezni a NAV Online számlákat?", "", "Igen","Nem") == MessageBoxResult.No)
                {
                    mainWindow.windowcontent.IsEnabled = true; mainWindow.CloseButton.IsEnabled = true; mainWindow.Fopanel_kilepes.IsEnabled = true;
                    return;
                }
            }
                 

            Info_0.Content = " --> ";
            Info_1.Text = "Számlák lekérdezése a háttérben...";
            Info_2.Text = "";
            windowcontent.IsEnabled = false;
            CloseButton.IsEnabled = false;


            List<string> SzamlaszamokList = new List<string>();

            // Subtracting today's day number lands on the last day of the previous month; for
            // example, on day 15, going back 15 days gives that month's day 30 or 31.
            DateTime LastMonthLastDate = DateTime.Today.AddDays(0 - DateTime.Today.Day);
            // Adding 1 minus that day number goes back to day 1 of the same month; for a day 30,
            // AddDays(-29) gives day 1.
            DateTime LastMonthFirstDate = LastMonthLastDate.AddDays(1 - LastMonthLastDate.Day);
            // A non-empty picker text overrides the default, and SelectedDate is then expected to
            // hold a value.
            if (Calendartol.Text != "")
            {
                LastMonthFirstDate = Calendartol.SelectedDate.Value.Date;
            }
            if (Calendarig.Text != "")
            {
                LastMonthLastDate = Calendarig.SelectedDate.Value.Date;
            }
            // The difference is counted in whole days, so clipping the end to start + 34 gives 35
            // calendar days counting both ends, which matches the message.
            if ((LastMonthLastDate - LastMonthFirstDate).TotalDays > 34)
            {
                LastMonthLastDate = LastMonthFirstDate.AddDays(34);
                CustomMessageBox.ShowOK("Csak 35 napos intervallumokat kérhet le egyszerre, ezért a záródátum módosításra került." + Environment.NewLine + "Az új záró dátum:" + LastMonthLastDate.ToShortDateString(),"", "Rendben");
            }
            

            string return_code="";

            // All four connection fields must be filled in, and the tax number must be longer than
            // 7 characters; otherwise nothing is requested.
            if (felhaszn.Text != "" && jelszotxt.Text != "" && alairokulcs.Text != "" && adoszamtxt.Text != "" && adoszamtxt.Text.Length > 7)
            {

                // BeginInvoke at Background priority runs the request on the UI thread after
                // pending rendering, and the await waits until it has finished.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // This first request only checks whether the service answers. Its result is
                    // compared with "Hiba", and page 1 is requested again by the paging below.
                    return_code = postXMLData(InvoiceDigest, DigestRequest("1", irany, LastMonthFirstDate.ToString("yyyy-MM-dd"), LastMonthLastDate.ToString("yyyy-MM-dd")).InnerXml);
                }), DispatcherPriority.Background);

            }
            else
            {
                CustomMessageBox.ShowOK("Kérem, hogy a NAV Kapcs. fülön adja meg a számlák lekéréséhez szükséges adatokat.", "", "Rendben");
                windowcontent.IsEnabled = true;
                CloseButton.IsEnabled = true;
                mainWindow.windowcontent.IsEnabled = true; mainWindow.CloseButton.IsEnabled = true; mainWindow.Fopanel_kilepes.IsEnabled = true;
                return;
            }


            // When the probe returns "Hiba", the controls are re-enabled but execution continues
            // with an empty key list, so the loop below has nothing to process.
            if (return_code != "Hiba")
            {

                // The helper gets a delegate that posts each request body to InvoiceDigest,
                // trimmed credentials and the period as yyyy-MM-dd strings, and it returns keys of
                // the form number]tax-number-prefix.
                SzamlaszamokList = OsaApiHelper.DigestSzamlak(xml => postXMLData(InvoiceDigest, xml), felhaszn.Text.Trim(), jelszotxt.Text.Trim(), adoszamtxt.Text.Trim(), alairokulcs.Text.Trim(),
                    irany, LastMonthFirstDate.ToString("yyyy-MM-dd"), LastMonthLastDate.ToString("yyyy-MM-dd"), lekertNev);
            }
            else
            {
                windowcontent.IsEnabled = true;
                CloseButton.IsEnabled = true;
                mainWindow.windowcontent.IsEnabled = true; mainWindow.CloseButton.IsEnabled = true; mainWindow.Fopanel_kilepes.IsEnabled = true;
            }
            
            // The placeholder text counts as no input, so only a real typed number narrows the
            // list.
            if (!String.IsNullOrEmpty(Szlaszam_bekeres.Text.Trim()) && Szlaszam_bekeres.Text != "Itt adhat meg egy számlaszámot... (és adja meg az időszakot is)")
            {
                
                // The match is a substring test on the whole key, so the first key that contains
                // the typed text anywhere is taken.
                string vanilyen=SzamlaszamokList.Where(x => x.Contains(Szlaszam_bekeres.Text.Trim())).FirstOrDefault();
                if (vanilyen != null)
                {
                    // The list shrinks to that single key, and the text box is cleared so the next
                    // run is not narrowed again.
                    SzamlaszamokList.Clear();
                    SzamlaszamokList.Add(vanilyen);
                    Szlaszam_bekeres.Text = "";
                }
                else
                {
                    CustomMessageBox.ShowOK("Hibás számlaszámot adott meg.","","Értem");
                    windowcontent.IsEnabled = true;
                    CloseButton.IsEnabled = true;
                    mainWindow.windowcontent.IsEnabled = true; mainWindow.CloseButton.IsEnabled = true; mainWindow.Fopanel_kilepes.IsEnabled = true;
                    return;
                }
                
            }

            // Keys are built as "invoice number]first 8 characters of the partner's tax number"
            // (OsaApiHelper.TaroltSzamlaKulcs), the same shape as the digest entries, so Except below
            // can match them. Only invoices dated inside the chosen period are compared.
            List<string> szamlaszamollaplekerdezetutan = _context.BeolvSzamlak.Where(y => y.Szladatum >= LastMonthFirstDate && y.Szladatum <= LastMonthLastDate).Select(x => new { x.Szlasorszam, x.EladoAdoszama }).ToList()
                .Select(x => OsaApiHelper.TaroltSzamlaKulcs(x.Szlasorszam, x.EladoAdoszama)).ToList();
            // Local reads only exception rows that this context already tracks, including those
            // added during this session, and does not query the database.
            List<string> szamlaszamollaplekerdezetelott = _context.BeolvSzamlakKimarad.Local.Select(x => x.KimSzlaSzama).ToList();

            //Csak azokat a bizonylatokat kérdezi le, amik még nincsenek az adatbázisban
            var csak_az_uj_szlak = SzamlaszamokList.Except(szamlaszamollaplekerdezetutan).Except(szamlaszamollaplekerdezetelott);

            // One timestamp is passed to every store call in this run and later to the tax-code
            // step.
            DateTime lekerdezes_idopont = DateTime.Now;

            bool? sikeres_letoltes = false;
            string hiba_szovege = "";
            int ixy = 1;
            foreach (var bizszam in csak_az_uj_szlak)
            {
                // Element 0 is the invoice number and element 1 is the tax-number prefix, the same
                // split used when the exception key is rebuilt.
                string[] tagok = bizszam.Split(']');
                Info_0.Content = " --> " + ixy + " / " + csak_az_uj_szlak.Count();
                jelenlegiszlaszam_hibauzenethez = tagok[0];
                sikeres_letoltes = false;
                try
                {
                    // The store runs on the thread pool, and an empty returned string is the only
                    // sign of success; exceptions thrown inside surface through the await into the
                    // catch.
                    await Task.Factory.StartNew(() => { hiba_szovege = BeolvasottSzamlakAdatainakLetarolasa(tagok[0], irany, tagok[1], lekerdezes_idopont);
                            if (hiba_szovege == "")
                            {
                                sikeres_letoltes = true;
                            }
                        }
                        );
                }
                catch (Exception exMsg)
                {
                    // The cursor override is cleared through the dispatcher before the controls
                    // are restored and the error text is shown.
                    Application.Current.Dispatcher.Invoke(new Action(() => { Mouse.OverrideCursor = null; }));
                    tetelekDataGrid.IsEnabled = true;
                    windowcontent.IsEnabled = true;
                    CloseButton.IsEnabled = true;
                    mainWindow.windowcontent.IsEnabled = true; mainWindow.CloseButton.IsEnabled = true; mainWindow.Fopanel_kilepes.IsEnabled = true;
                    MessageBox.Show(exMsg.Message); return;
                }


                

                // sikeres_letoltes is reset for each invoice. The first failure records the
                // invoice as an exception and stops the whole run.
                if(sikeres_letoltes==false && csak_az_uj_szlak.Count()>0)
                {
                    var sz = new BeolvSzamlakKimarad { KimSzlaSzama = tagok[0] + "]" + tagok[1], Evszam = LastMonthFirstDate.Year.ToString() };
                    _context.BeolvSzamlakKimarad.Add(sz);
                    _context.SaveChanges();
                    Info_1.Text = tagok[0] + " A kivételekbe tettem ezt a problémás számlát.";
                    Info_2.Text = "Az xml fájl elmentve a Bejelentkezési képernyő Rendszer menüpontjában megadott helyen. ";
                    // Only the "Különbözet hiba." result gets its own explanation; other failures
                    // show just the status texts.
                    if (hiba_szovege == "Különbözet hiba.")
                    {
                        CustomMessageBox.ShowOK("A számla tételeinek összege (összeítve) jelentősen eltér a végösszegben megadott értéktől. A számlát a - Kimaradó bizonylatok közé tettem - és a számlaképét elmentettem. (Ezt a bizonylatot addig nem tudja letölteni, amíg a hiba ki nincs javítva. ", "", "Rendben");
                    }
                    windowcontent.IsEnabled = true;
                    CloseButton.IsEnabled = true;
                    mainWindow.windowcontent.IsEnabled = true; mainWindow.CloseButton.IsEnabled = true; mainWindow.Fopanel_kilepes.IsEnabled = true;
                    return;
                }

                

                
                ixy++;
                // Because ixy is incremented first, the text changes just before the last invoice;
                // for example, with 3 invoices it changes after the second one.
                if (ixy == csak_az_uj_szlak.Count() && Info_1.Text == "Számlák lekérdezése a háttérben...")
                {
                    Info_1.Text = "Még egy kis türelmet az áfa összeállításához ...";
                }
            }            

            // This scans every line item in the table that has an empty tax rate, not only the
            // lines loaded in this run.
            foreach(var item in _context.BeolvSzamlakTetel.Where(x=>string.IsNullOrEmpty(x.Adokulcs)).ToList())
            {
                // A line linked to a header causes the header to be removed and recorded as an
                // exception, unless that exception key already exists.
                if(item.BeolvSzamlakId!=null)
                { 
                var biz_fej_lekerdezes = _context.BeolvSzamlak.Where(x => x.BeolvSzamlakId == item.BeolvSzamlakId).FirstOrDefault();
                        string kimaradKulcs = OsaApiHelper.TaroltSzamlaKulcs(biz_fej_lekerdezes.Szlasorszam, biz_fej_lekerdezes.EladoAdoszama);
                        if(_context.BeolvSzamlakKimarad.Where(x => x.KimSzlaSzama == kimaradKulcs).FirstOrDefault()==null)
                        {
                            var sz = new BeolvSzamlakKimarad { KimSzlaSzama = kimaradKulcs, Evszam = LastMonthFirstDate.Year.ToString() };
                            _context.BeolvSzamlakKimarad.Add(sz);
                        }
                        
                        Info_1.Text = biz_fej_lekerdezes.Szlasorszam + " Nincs adókód! Töröltem és a kivételekbe tettem a problémás számlát.";
                        // Only this line row is removed before its header is removed, and the
                        // changes are saved once for each item.
                        _context.BeolvSzamlakTetel.RemoveRange(_context.BeolvSzamlakTetel.Where(x => x.BeolvSzamlakTetelId == item.BeolvSzamlakTetelId));
                        _context.BeolvSzamlak.Remove(biz_fej_lekerdezes);
                        _context.SaveChanges();
                }
                else
                {
                    // A line with no header is simply removed, and no exception entry is created
                    // for it.
                    _context.BeolvSzamlakTetel.RemoveRange(_context.BeolvSzamlakTetel.Where(x => x.BeolvSzamlakTetelId == item.BeolvSzamlakTetelId));
                }
            }

            // Reaching this point with true means no invoice failed, because a failure returns
            // early; with no new invoices the flag stays false and this message is skipped.
            if (sikeres_letoltes == true) { Info_2.Text = csak_az_uj_szlak.Count()+ " db számla letöltése befejezve"; }
            if (csak_az_uj_szlak.Count() == 0) { Info_1.Text = "Nincs letölthető számla ebben az időszakban."; }



            // Tax codes are filled in for every loaded line that has none. The shared query
            // timestamp and the journal type only limit which supplier P2 lines get reverse-charge
            // rows.
            await Task.Factory.StartNew(() => { AdokodokAutomatikusKitoltese(lekerdezes_idopont, naplo); });

            // The interim message is cleared only when no other status text has replaced it.
            if (Info_1.Text == "Még egy kis türelmet az áfa összeállításához ...") { Info_1.Text = ""; }

            // Runs after the tax codes are filled in.
            AdatokBetoltese();

            DoubleAnimation doubleanimation10 = new DoubleAnimation();
            doubleanimation10.From = 0;
            doubleanimation10.To = 1;
            doubleanimation10.Duration = new Duration(TimeSpan.FromSeconds(2));

                // This window and the main window are re-enabled only after the whole sequence has
                // finished.
                windowcontent.IsEnabled = true;
                CloseButton.IsEnabled = true;

            mainWindow.windowcontent.IsEnabled = true; mainWindow.CloseButton.IsEnabled = true; mainWindow.Fopanel_kilepes.IsEnabled = true;
        }

    private void Teszt_Click(object sender, RoutedEventArgs e)
    {
        // Calls the store method directly with an empty invoice number, direction and tax number
        // and the current time.
        BeolvasottSzamlakAdatainakLetarolasa("", "", "", DateTime.Now);
    }


}
}
