/*
 * Exports the invoice rows shown in the grid to an xlsx file the user picks, and downloads
 * outbound invoices from the NAV Online Invoice API into the local database. The download handler
 * pages through invoice digests for a date range of at most 35 days and collects invoice numbers.
 * That list can be filtered by a stored group member tax number or narrowed to one number the user
 * typed. Numbers already in the context's loaded sets are dropped, then each remaining invoice is
 * queried one at a time, parsed into a BeolvSzamlak row with BeolvSzamlakTetel lines, and saved.
 * The first invoice that is not saved is recorded as skipped and ends the run; otherwise
 * post-processing runs and the data is reloaded.
 */
using ExcelDataReader;
using Microsoft.Win32;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Ixnenex.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Ixnenex
{
    public partial class Beolvasas_Szamlak_Jel : Window
    {
        /// <summary>
        /// Builds the whole workbook in memory with EPPlus and writes it to disk only after the
        /// user picks a path. Row 1 holds the selected client, row 2 the headers, and each
        /// DataGridAdat item fills one row from row 3 down.
        /// </summary>
        private void ExcelNyomtatas()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
            dlg.Title = "Excel File mentése";
            // ShowDialog returns a nullable bool, and the cast treats true as confirmation, so
            // cancelling or closing the dialog skips the whole export.
            if ((bool)dlg.ShowDialog())
            {
                ((MainWindow)Application.Current.MainWindow).KurzorWait();
                // The package lives only in memory until GetAsByteArray is called below. It is
                // disposed at the end of both the success path and the error path.
                var exelLocal = new ExcelPackage();

                var worksheet = exelLocal.Workbook.Worksheets.Add("Számlák");

                // The default height applies to every row without its own height. Rows 1 and 2
                // override it with 20 and are bold, and row 2 is also centred.
                worksheet.DefaultRowHeight = 12.75;

                worksheet.Row(1).Height = 20;
                worksheet.Row(1).Style.Font.Bold = true;

                worksheet.Row(2).Height = 20;
                worksheet.Row(2).Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheet.Row(2).Style.Font.Bold = true;

                // A1 carries the selected client, and the column headers sit in row 2, so data can
                // begin in row 3.
                worksheet.Cells[1, 1].Value = Felvitel_Cegek.SelectedUgyfel;
                worksheet.Cells[2, 1].Value = "Sorszám";
                worksheet.Cells[2, 2].Value = "SzámlaSzám";
                worksheet.Cells[2, 3].Value = "Előleg-Végszla";
                worksheet.Cells[2, 4].Value = "EredetiSzlaSzám/Mennyiség";
                worksheet.Cells[2, 5].Value = "Kelt/MennyiségiEgys.";
                worksheet.Cells[2, 6].Value = "Partner/TételMegnevezés";
                worksheet.Cells[2, 7].Value = "DevizaNem/Adókód";
                worksheet.Cells[2, 8].Value = "Végösszeg(Ft)";
                worksheet.Cells[2, 9].Value = "DevÖsszeg";
                worksheet.Cells[2, 10].Value = "Telj.Kelt";

                // row is the next free sheet row. After the loop it points one past the last data
                // row, and the format ranges below rely on that.
                int row = 3;
                foreach (var item in DataGridAdat)
                {
                    worksheet.Cells[row, 1].Value = item.AdoKod;
                    worksheet.Cells[row, 2].Value = item.Szlasorszam;
                    worksheet.Cells[row, 3].Value = item.Elolegjel;
                    worksheet.Cells[row, 4].Value = item.EredetiSzlasorszam;
                    worksheet.Cells[row, 5].Value = item.Szladatum;
                    worksheet.Cells[row, 6].Value = item.Partner;
                    worksheet.Cells[row, 7].Value = item.Penznem;
                    // Spaces are removed before parsing, so a grouped amount such as 1 234 567
                    // becomes 1234567. decimal.Parse uses the current culture, so the decimal mark
                    // must match it. An empty string leaves the cell empty instead of writing
                    // zero.
                    worksheet.Cells[row, 8].Value = string.IsNullOrEmpty(item.VegOssz.ToString()) ? null : decimal.Parse(item.VegOssz.ToString().Replace(" ", ""));
                    worksheet.Cells[row, 9].Value = string.IsNullOrEmpty(item.Bruttoarhuf.ToString()) ? null : decimal.Parse(item.Bruttoarhuf.ToString().Replace(" ", ""));
                    worksheet.Cells[row, 10].Value = item.Esedekesseg;

                    // Rows whose Szlasorszam is filled are made bold, so rows carrying an invoice
                    // number stand out from those without one.
                    if (!string.IsNullOrEmpty(item.Szlasorszam))
                    { worksheet.Row(row).Style.Font.Bold = true; }

                    row++;
                }



                // The range starts at the header row and ends at row, one past the last data row.
                // With five items the data fills rows 3 to 7, row is 8, and the range is H2:I8.
                worksheet.Cells["H2:I" + row].Style.Numberformat.Format = "#,##0.00";
                // The date format only changes how date values are displayed. Cells holding text
                // keep their text.
                worksheet.Cells["J3:J" + row].Style.Numberformat.Format = "yyyy-mm-dd";

                // Columns 1, 4, 6 and 10 get fixed widths and the rest are auto-fitted to their
                // content. AutoFit measures what is already written, so it has to run after all
                // cells are filled.
                worksheet.Column(1).Width = 6;
                worksheet.Column(2).AutoFit();
                worksheet.Column(3).AutoFit();
                worksheet.Column(4).Width = 8;
                worksheet.Column(5).AutoFit();
                worksheet.Column(6).Width = 40;
                worksheet.Column(7).AutoFit();
                worksheet.Column(8).AutoFit();
                worksheet.Column(9).AutoFit();
                worksheet.Column(10).Width = 12;

                string fileNamepath = dlg.FileName;

                try
                {
                    // A file already at the chosen path is replaced: it is deleted, created empty
                    // and closed, and then overwritten with the full package bytes. A locked or
                    // read-only file makes one of these calls throw, and the catch reports it.
                    if (File.Exists(fileNamepath))
                    {
                        File.Delete(fileNamepath);
                    }
                    File.Create(fileNamepath).Close();

                    // GetAsByteArray serialises the whole workbook. The cursor is reset before the
                    // confirmation box, so the wait cursor does not stay while the box is open.
                    File.WriteAllBytes(fileNamepath, exelLocal.GetAsByteArray());
                    ((MainWindow)Application.Current.MainWindow).KurzorNull();
                    CustomMessageBox.ShowOK("Kész!", "", "Értem");
                }
                catch (Exception ex)
                {
                    ((MainWindow)Application.Current.MainWindow).KurzorNull();
                    // Any failure while writing shows only the exception message, and the cursor
                    // is reset in this branch too.
                    CustomMessageBox.ShowOK(ex.Message, "", "Rendben");
                }

                // Disposal runs after the try/catch, so the package is released whether or not the
                // write succeeded.
                exelLocal.Dispose();

            }

        }




        /// <summary>
        /// Runs the whole outbound download in order: read the settings, page through the digest
        /// query, narrow the invoice list, fetch and store each invoice in turn, then run
        /// post-processing and reload the data. Each await resumes on the window's thread, so
        /// controls can be read and set between steps.
        /// </summary>
        private async void kimenoszamlakbeolvasasa_gomb_click(object sender, RoutedEventArgs e)
        {
            MainWindow main_Window = (MainWindow)Application.Current.MainWindow;
            // The main window's content, close button and exit button stay disabled for the whole
            // run. Every return below sets all three back to enabled.
            main_Window.windowcontent.IsEnabled = false;
            main_Window.CloseButton.IsEnabled = false;
            main_Window.Fopanel_kilepes.IsEnabled = false;

            // szamla_xml_kiiras is set only when the save box is ticked and an invoice number is
            // typed. When it is true, invoices are fetched but not saved, so the first one is
            // recorded as skipped and the run ends.
            if ((bool)chkMent.IsChecked && Szlaszam_bekeres.Text != "")
            {
                szamla_xml_kiiras = true;
            }


            // Both settings are read from the File_mentes table by their DataQuestion key.
            // FirstOrDefault gives null when no row exists, and the check below treats a null
            // lekertAsz the same as an empty one.
            string lekertAsz = _context.Database.SqlQuery<string>("SELECT DataResponse FROM File_mentes  where DataQuestion ='CsoportosÁfaSajátAsz'").FirstOrDefault();
            var CsopSajatNev = _context.Database.SqlQuery<string>("SELECT DataResponse FROM File_mentes  where DataQuestion ='CsoportosÁfaSajátNév'").FirstOrDefault();

            // An empty stored group tax number means the invoices are not filtered by group
            // member. The user must then confirm that this window is really wanted. Answering No
            // re-enables the main window and leaves the handler at this point.
            if (string.IsNullOrEmpty(lekertAsz))
            {
                // The later group checks test for null, not for an empty string, so an empty
                // stored value is turned into null here.
                lekertAsz = null;
                if (CustomMessageBox.ShowYesNo("Ezt a felületet kérem, hogy csak akkor használja ha a csoportos áfá alá tartozó vállalkozás számláit szertné letölteni. Biztos, hogy itt szeretné lekérdezni a NAV Online számlákat?", "", "Igen", "Nem") == MessageBoxResult.No)
                {
                    main_Window.windowcontent.IsEnabled = true;
                    main_Window.CloseButton.IsEnabled = true;
                    main_Window.Fopanel_kilepes.IsEnabled = true;
                    return;
                }
            }
            else
            { lekertAsz = lekertAsz.Substring(0, 8); }


            // Status texts and this window's disabled state are set before the first await, so
            // they are visible while the requests run.
            Info_0.Content = " --> ";
            Info_1.Text = "Számlák lekérdezése a háttérben...";
            Info_2.Text = "";
            windowcontent.IsEnabled = false;
            CloseButton.IsEnabled = false;
            // The type selector is reset to its first entry. The SelectedIndex == 1 branch inside
            // the invoice task reads this value.
            SzamlaTipusComboBox.SelectedIndex = 0;


            //*********LEKÉRDEZÉS ELŐKÉSZÍTÉSE***************
            string irany = "OUTBOUND";

            // Collects invoice numbers from every digest page. Duplicates can occur here and are
            // removed later by Except.
            List<string> SzamlaszamokList = new List<string>();
            var currentDate = DateTime.Today;

            // The default range is the previous calendar month. Subtracting today's day number
            // lands on the last day of the previous month; for example, on day 15, going back 15
            // days reaches that last day.
            DateTime LastMonthLastDate = currentDate.AddDays(-DateTime.Today.Day);
            // Going back that day's number minus one reaches day 1 of the same month: from day 30,
            // going back 29 days gives day 1.
            DateTime LastMonthFirstDate = LastMonthLastDate.AddDays(-LastMonthLastDate.Day + 1);
            // A date in either picker replaces the matching default. SelectedDate.Value throws if
            // the picker shows text but holds no parsed date.
            if (Calendartol.Text != string.Empty)
            {
                LastMonthFirstDate = Calendartol.SelectedDate.Value.Date;
            }
            if (Calendarig.Text != string.Empty)
            {
                LastMonthLastDate = Calendarig.SelectedDate.Value.Date;
            }



            // The range is capped at a 34-day difference, which is 35 calendar days counting both
            // ends. A start on day 1 with an end on day 40 differs by 39 days, so the end moves to
            // day 35 and the user is told the new end date.
            if ((LastMonthLastDate - LastMonthFirstDate).TotalDays > 34)
            {
                LastMonthLastDate = LastMonthFirstDate.AddDays(34);
                CustomMessageBox.ShowOK("Csak 35 napos intervallumokat kérhet le egyszerre, ezért a záródátum módosításra került." + Environment.NewLine + "Az új záró dátum:" + LastMonthLastDate.ToShortDateString(),"","Rendben");
            }


            //Számlaszámok beolvasása loop
            int i = 0;
            // newaviable holds the page count reported by the latest response. Starting it at 1
            // forces the first request.
            int newaviable = 1;
            string return_code = "";
            // All four NAV connection fields must be filled, and the tax number needs at least
            // eight characters, because the first eight are cut from it for every request.
            if (felhaszn.Text != ""
                && jelszotxt.Text != ""
                && alairokulcs.Text != ""
                && adoszamtxt.Text != ""
                && adoszamtxt.Text.Length > 7)
            {

                // Awaiting an empty dispatcher operation at Background priority lets the
                // dispatcher finish its higher-priority queued work first, such as rendering the
                // status texts set above, before the requests start.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                }), System.Windows.Threading.DispatcherPriority.Background);

            }
            else
            {
                // When credentials are missing, both windows are enabled again and nothing is
                // queried.
                CustomMessageBox.ShowOK("Kérem, hogy a NAV Kapcs. fülön adja meg a számlák lekéréséhez szükséges adatokat.", "", "Rendben");
                windowcontent.IsEnabled = true;
                CloseButton.IsEnabled = true;

                main_Window.windowcontent.IsEnabled = true;
                main_Window.CloseButton.IsEnabled = true;
                main_Window.Fopanel_kilepes.IsEnabled = true;
                return;
            }


            if (return_code != "Hiba")
            {
                // Paging loop. newaviable starts at 1 and i at 0, so the first page is always
                // requested. i is pre-incremented in the request, so pages are numbered from 1.
                // After each response, newaviable is set from the response's availablePage, and
                // the loop goes on while that value is greater than the number of pages already
                // requested.
                while (newaviable > i)
                {


                    // Each request carries the next page number, the direction, and the range as
                    // yyyy-MM-dd strings. The response text is parsed into an XDocument, and
                    // malformed text throws here.
                    XDocument xmlDoc = XDocument.Parse(postXMLData(InvoiceDigest, DigestRequest((++i).ToString(), irany, LastMonthFirstDate.ToString("yyyy-MM-dd"), LastMonthLastDate.ToString("yyyy-MM-dd")).InnerXml));

                    // With a group tax number, only digests whose supplierGroupMemberTaxNumber
                    // equals it are kept. A digest without that element yields null and never
                    // matches.
                    if (lekertAsz != null)
                    {
                        // Digest elements are matched here by full name in this namespace, unlike
                        // the local-name matching in the other branch.
                        XNamespace ns = "http://schemas.nav.gov.hu/OSA/3.0/api";
                        try
                        {
                            foreach (var xxElement in xmlDoc.Descendants(ns + "invoiceDigest").Select(cc => new
                            {
                                invoiceNumber = (string)cc.Element(ns + "invoiceNumber"),
                                supplierGroupMemberTaxNumber = (string)cc.Element(ns + "supplierGroupMemberTaxNumber")
                            }))
                            {
                                if (xxElement.supplierGroupMemberTaxNumber == lekertAsz)
                                {
                                    SzamlaszamokList.Add(xxElement.invoiceNumber);
                                }
                            }
                        }
                        catch
                        {
                            // If the projection throws, the collected list is cleared and then
                            // refilled from this page, with the filter applied before the
                            // projection.
                            SzamlaszamokList.Clear();
                            ns = "http://schemas.nav.gov.hu/OSA/3.0/api";
                            foreach (var xxElement in xmlDoc.Descendants(ns + "invoiceDigest").Where(x => (string)x.Element(ns + "supplierGroupMemberTaxNumber") == lekertAsz).Select(cc => new
                            {
                                invoiceNumber = (string)cc.Element(ns + "invoiceNumber"),
                                supplierGroupMemberTaxNumber = (string)cc.Element(ns + "supplierGroupMemberTaxNumber")
                            }))
                            {
                                SzamlaszamokList.Add(xxElement.invoiceNumber);
                            }
                        }

                    }
                    else
                    {
                        // Without group filtering, every invoiceNumber under
                        // invoiceDigestResult/invoiceDigest is taken. Elements are matched by local
                        // name only, so the response namespace does not matter here.
                        foreach (var element in xmlDoc.Root
                                                .Elements()
                                                .Where(element => element.Name.LocalName == "invoiceDigestResult")
                                                .Elements()
                                                .Where(element => element.Name.LocalName == "invoiceDigest")
                                                .Elements()
                                                .Where(element => element.Name.LocalName == "invoiceNumber")
                                                .ToList())
                        {
                            SzamlaszamokList.Add(element.Value);
                        }
                    }

                    // availablePage is read from the same invoiceDigestResult element, matched by
                    // local name.
                    XElement matchingElement = xmlDoc.Root
                                        .Elements()
                                        .Where(element => element.Name.LocalName == "invoiceDigestResult")
                                        .Elements()
                                        .Where(element => element.Name.LocalName == "availablePage")
                                        .FirstOrDefault();

                    // int.Parse of the availablePage element gives the loop's control value. If the
                    // response has no such element, matchingElement is null and the handler stops
                    // with an exception here.
                    newaviable = int.Parse(matchingElement.Value);

                }
            }
            else
            {
                windowcontent.IsEnabled = true;
                CloseButton.IsEnabled = true;

                main_Window.windowcontent.IsEnabled = true;
                main_Window.CloseButton.IsEnabled = true;
                main_Window.Fopanel_kilepes.IsEnabled = true;
            }


            // A typed invoice number counts only when it differs from the placeholder text. It
            // must also lie within the chosen period, because it is looked up among the numbers
            // just fetched.
            if (!string.IsNullOrEmpty(Szlaszam_bekeres.Text.Trim()) && Szlaszam_bekeres.Text != "Itt adhat meg egy számlaszámot... (és adja meg az időszakot is)")
            {
                // Find returns null when nothing matches, so a number missing from the fetched
                // digests is rejected.
                if (SzamlaszamokList.Find(ik => ik == Szlaszam_bekeres.Text.Trim()) != null)
                {
                    // The list is reduced to the one typed number and the input box is cleared, so
                    // only that invoice is processed.
                    SzamlaszamokList.Clear();
                    SzamlaszamokList.Add(Szlaszam_bekeres.Text.Trim());
                    Szlaszam_bekeres.Text = "";
                }
                else
                {
                    // An unknown number stops the run before any invoice is fetched, and both
                    // windows are enabled again.
                    CustomMessageBox.ShowOK("Hibás számlaszámot adott meg.", "", "Értem");
                    windowcontent.IsEnabled = true;
                    CloseButton.IsEnabled = true;

                    main_Window.windowcontent.IsEnabled = true;
                    main_Window.CloseButton.IsEnabled = true;
                    main_Window.Fopanel_kilepes.IsEnabled = true;
                    return;
                }
            }


            // Local holds only the entities the context has already loaded or added, so the
            // exclusion covers exactly those. Only rows with AllapotSorszam 1 count as already
            // read, and that is the state each saved invoice gets below.
            List<string> BeolvSzlak = _context.BeolvSzamlak.Local.Where(ixc => ixc.AllapotSorszam == 1).Select(ix => ix.Szlasorszam).ToList();
            List<string> KImaradtak = _context.BeolvSzamlakKimarad.Local.Select(ixz => ixz.KimSzlaSzama).ToList();

            // Except also removes duplicates, so a number reported on two digest pages is
            // processed only once.
            var except1 = SzamlaszamokList.Except(BeolvSzlak);         //olyan elemeket adunk vissza amelyek az első listában vannak de a másodikban nincsenek
            // Both Except steps are deferred, so every Count() below re-runs them. The three lists
            // do not change during the loop, so the count stays the same.
            var csak_az_uj_szlak = except1.Except(KImaradtak);        //olyan elemeket adunk vissza amelyek az első listában vannak de a másodikban nincsenek

            // One timestamp is shared by every invoice of the run. It goes into each request
            // header and signature and into the KOAD lookup.
            DateTime lekerdezes_idopont = DateTime.Now;
            // Flag for the invoice in progress. It is reset before each task and set to true only
            // after a successful save.
            bool? sikeres_letoltes = false;
            string hiba_szovege = "";

            // One-based counter for the progress label; for example, it shows " --> 3 / 10" while
            // the third of ten invoices runs.
            int ixy = 1;

            foreach (var item in csak_az_uj_szlak)
            {
                Info_0.Content = " --> " + ixy + " / " + csak_az_uj_szlak.Count();
                // The window field holds the number of the invoice being processed.
                jelenlegiszlaszam_hibauzenethez = item;
                sikeres_letoltes = false;

                // Each invoice is processed inside one awaited task, so invoices are handled one
                // after another, never in parallel. The task runs on the window's thread, because
                // it reads and sets the window's controls.
                await Task.Factory.StartNew(() =>
                {
                    //#################AFA IDAT LEKÉRDEZÉSE NAV-TÓL ##################
                    //*********************************************************************
                    Model.BeolvSzamlak _beolv = new Model.BeolvSzamlak();
                    // The new row exists only in memory until a line item that points to it is
                    // added to the context further down.
                    _beolv.Szlasorszam = item;

                    // The time is split on spaces from its culture-dependent ToString form. Part 0
                    // serves as the date and part 1 as the time, both in the header timestamp and,
                    // with '-' and ':' removed, in the signature.
                    string[] sSetDate = lekerdezes_idopont.ToString().Split(' ');
                    // A GUID in N format has 32 hex digits. The first 30 form the request id,
                    // which the signature also uses.
                    string requestId = Guid.NewGuid().ToString("N").Substring(0, 30);

                    //Számla xml file lekérdezése NAV-tól
                    XElement AFAIDATquestion =
                        new XElement(ns_az + "QueryInvoiceDataRequest", new XAttribute(XNamespace.Xmlns + "xsi", ns_xsi),
                                                                        new XAttribute(XNamespace.Xmlns + "xsd", ns_xsd),
                                                                        new XElement(ns_az + "header",
                                                                            new XElement(ns_az + "requestId", requestId),
                                                                            new XElement(ns_az + "timestamp", sSetDate[0] + "T" + sSetDate[1] + "Z"),
                                                                            new XElement(ns_az + "requestVersion", "3.0"),
                                                                            new XElement(ns_az + "headerVersion", "1.0")),
                                                                            new XElement(ns_az + "user",

                                                                                new XElement(ns_az + "login", felhaszn.Text),
                                                                                new XElement(ns_az + "passwordHash", new XAttribute("cryptoType", "SHA-512"), OsaApiHelper.GetPasswordHash(jelszotxt.Text)),
                                                                                new XElement(ns_az + "taxNumber", adoszamtxt.Text.Substring(0, 8)),
                                                                                new XElement(ns_az + "requestSignature", OsaApiHelper.GetRequestSignatureForQueryInvoiceData(alairokulcs.Text, requestId, sSetDate[0].Replace("-", "") + sSetDate[1].Replace(":", "")))),
                                                                    new XElement(ns_az + "invoiceNumberQuery",
                                                                            new XElement(ns_az + "invoiceNumber", item),                                               //szamlaszam
                                                                            new XElement(ns_az + "invoiceDirection", irany),                    //OUTBOUND   vagy   INBOUND
                                                                            new XElement(ns_az + "batchIndex", "1")));                                  //mindig 1-nek állítjuk


                    // The invoice data query names one invoice number, the direction and batch
                    // index 1. The reply is parsed once, and every lookup below reads from it.
                    XDocument xmldoc = XDocument.Parse(postXMLData(InvoiceData, AFAIDATquestion.ToString()));
                    //*************************************
                    ///Segéd adatok a jelenlegi számla számhoz
                    {
                        // Csoptag defaults to the login name. With group filtering it is replaced
                        // by the customer name below.
                        _beolv.Csoptag = felhaszn.Text;
                    }


                    // Deferred query over every supplierInfo element. It is evaluated again each
                    // time it is used below.
                    var queryreseult_leszallito = (from nm_ in xmldoc.Root
                               .Descendants(ns_az + "supplierInfo")
                                                   select nm_);

                    //******************************************************
                    //******************************************************
                    #region Csoportos ÁFÁ hozzáadasa
                    //Csoportos áfá származik e a Mi cégünk nevéből?

                    if (lekertAsz != null)
                    {
                        // With group filtering, the stored own name, the customer name and the
                        // invoice's group member tax number are copied. First() throws when
                        // customerInfo or invoiceGroupMemberTaxNumber is missing.
                        _beolv.CsopSajatNev = CsopSajatNev;

                        var queryreseult_leszallito_csopixnenex = (from nm_csops in xmldoc.Root
                                   .Descendants(ns_az + "customerInfo")
                                   select nm_csops);

                        _beolv.Csoptag = queryreseult_leszallito_csopixnenex.First().Element(ns_az + "customerName").Value;



                        var queryreseult_csopafa = (from nm_cs in xmldoc.Root
                                                            .Descendants(ns_az + "invoiceGroupMemberTaxNumber")
                                                    select nm_cs);
                        _beolv.CsopSzlaNumer = queryreseult_csopafa.First().Value;

                        // CsopAdo is left empty in both branches.
                        _beolv.CsopAdo = "";
                    }
                    else
                    {
                        //Csoportos áfát nem vizsgálunk
                        _beolv.CsopSajatNev = "";
                        // Without group filtering, all group fields are empty strings, not null.
                        _beolv.CsopSzlaNumer = "";
                        _beolv.Csoptag = "";
                        _beolv.CsopAdo = "";
                    }


                    #endregion


                    //***********************************************
                    //Számla leszállító adatai ********************************
                    {
                        // The supplier's group member tax number is searched below supplierInfo's
                        // child elements. It is left empty when none is found.
                        _beolv.LeBtcsopadoazon = (!queryreseult_leszallito.Elements().Descendants(XName.Get("groupMemberTaxNumber", ns_az.NamespaceName)).Any() ? "" : queryreseult_leszallito.Elements().Descendants(XName.Get("groupMemberTaxNumber", ns_az.NamespaceName)).First().Value);

                        var queryreseult_leszallito_tax = (from nm_S in xmldoc.Root
                                                                .Descendants(ns_az + "supplierInfo")
                                                                .Descendants(ns_az + "supplierTaxNumber")
                                                           select nm_S);

                        // When none of taxpayerId, vatCode or countyCode is found under the
                        // supplier tax number, LeAdoZt falls back to the first two characters of
                        // communityVatNumber, or to empty when that is also missing. Otherwise
                        // vatCode is used, and First() throws if only the other two names were
                        // present.
                        if (!queryreseult_leszallito_tax.Elements().Descendants(XName.Get("taxpayerId", ns_az.NamespaceName)).Any() &&
                            !queryreseult_leszallito_tax.Elements().Descendants(XName.Get("vatCode", ns_az.NamespaceName)).Any() &&
                            !queryreseult_leszallito_tax.Elements().Descendants(XName.Get("countyCode", ns_az.NamespaceName)).Any())
                        {
                            if (!queryreseult_leszallito.Elements().Descendants(XName.Get("communityVatNumber", ns_az.NamespaceName)).Any())
                            {
                                _beolv.LeAdoZt = "";
                            }
                            else
                            { _beolv.LeAdoZt = queryreseult_leszallito.Elements().Descendants(XName.Get("communityVatNumber", ns_az.NamespaceName)).First().Value.Substring(0, 2); }
                        }
                        else
                        {
                            _beolv.LeAdoZt = queryreseult_leszallito_tax.Elements().Descendants(XName.Get("vatCode", ns_az.NamespaceName)).First().Value;
                        }
                    }

                    var queryreseult_leszallito_info = (from nm_SK in xmldoc.Root
                                        .Descendants(ns_az + "supplierInfo")
                                        .Descendants(ns_az + "supplierAddress")
                                                        select nm_SK);


                    {
                        // LeCim stays empty unless a simpleAddress element is found. In that case
                        // it is joined from the detailed parts as "country, region, postal code,
                        // city, street category number", with floorDoor added only when present.
                        var descadd = queryreseult_leszallito_info.Elements().Descendants(XName.Get("simpleAddress", ns_az.NamespaceName));
                        if (descadd.Count() == 0)
                        {
                            _beolv.LeCim = "";
                        }
                        else
                        {
                            // Every part except floorDoor uses First(), so any missing part
                            // throws.
                            _beolv.LeCim = queryreseult_leszallito_info.Elements().Descendants(XName.Get("countryCode", ns_az.NamespaceName)).First().Value
                                            + ", " + queryreseult_leszallito_info.Elements().Descendants(XName.Get("region", ns_az.NamespaceName)).First().Value
                                            + ", " + queryreseult_leszallito_info.Elements().Descendants(XName.Get("postalCode", ns_az.NamespaceName)).First().Value
                                            + ", " + queryreseult_leszallito_info.Elements().Descendants(XName.Get("city", ns_az.NamespaceName)).First().Value
                                            + ", " + queryreseult_leszallito_info.Elements().Descendants(XName.Get("streetName", ns_az.NamespaceName)).First().Value
                                            + " " + queryreseult_leszallito_info.Elements().Descendants(XName.Get("publicPlaceCategory", ns_az.NamespaceName)).First().Value
                                            + " " + queryreseult_leszallito_info.Elements().Descendants(XName.Get("number", ns_az.NamespaceName)).First().Value
                                            + (!queryreseult_leszallito_info.Elements().Descendants(XName.Get("floorDoor", ns_az.NamespaceName)).Any() ? "" : (" " + queryreseult_leszallito_info.Elements().Descendants(XName.Get("floorDoor", ns_az.NamespaceName)).First().Value));
                        }
                    }

                    {

                        // The supplier name is required: First() throws when supplierName is
                        // absent.
                        var nevv_vd = queryreseult_leszallito.Elements().Descendants(XName.Get("supplierName", ns_az.NamespaceName));
                        _beolv.EladoNev = nevv_vd.First().Value;
                    }


                    _beolv.LeCsopTko = "";

                    // Deferred query over invoiceData elements in the ns_az namespace. One branch
                    // below reassigns it to the data namespace.
                    var queryreseult_szamlaAdatai = (from nm_zK in xmldoc.Root
                                        .Descendants(ns_az + "invoiceData")
                                                     select nm_zK);

                    // Running total of VAT amounts. It starts at zero, and only the positive-rate
                    // paths below add to it.
                    decimal? afakompfeltsums = 0M;

                    // vanvan and hanyvalt record whether a combo item with content "Kimenő" exists
                    // and how many items come before it. They are filled only when the selected
                    // index is 1.
                    bool vanvan = false;
                    int hanyvalt = 0;

                    if (SzamlaTipusComboBox.SelectedIndex == 1)
                    {
                        foreach (var item_szrkat_x in SzamlaTipusComboBox.Items)
                        {
                            ComboBoxItem sdas = (ComboBoxItem)item_szrkat_x;
                            string szin_xx = sdas.Content.ToString();
                            if (szin_xx == "Kimenő") { vanvan = true; break; }
                            hanyvalt++;
                        }
                    }

                    // AlanyiMentesid is 1 when no stored invoice has a Szlatipus yet, when
                    // AfaWindow_voltNyitva is set, or when "Kimenő" is the first combo item. The
                    // Count is a database query that runs for every invoice.
                    if (_context.BeolvSzamlak.Count(x => x.Szlatipus != null) == 0)
                    { _beolv.AlanyiMentesid = 1; }
                    else if ((bool)applicationsettings.Instance.AfaWindow_voltNyitva)
                    {
                        _beolv.AlanyiMentesid = 1;
                    }                        else if (vanvan && hanyvalt == 0)
                    {_beolv.AlanyiMentesid = 1;}
                    else
                    {
                        // Otherwise the invoiceAppearance value picks the id: PAPER gives 6,
                        // ELECTRONIC 3, EDI 4, and a missing element, UNKNOWN or any other value
                        // gives 5.
                        if (!xmldoc.Root.Descendants(ns_az + "invoiceAppearance").Any())
                        { _beolv.AlanyiMentesid = 5; }
                        else if (xmldoc.Root.Descendants(ns_az + "invoiceAppearance").First().Value == "PAPER")
                        { _beolv.AlanyiMentesid = 6; }
                        else if (xmldoc.Root.Descendants(ns_az + "invoiceAppearance").First().Value == "ELECTRONIC")
                        { _beolv.AlanyiMentesid = 3; }
                        else if (xmldoc.Root.Descendants(ns_az + "invoiceAppearance").First().Value == "EDI")
                        { _beolv.AlanyiMentesid = 4; }
                        else if (xmldoc.Root.Descendants(ns_az + "invoiceAppearance").First().Value == "UNKNOWN")
                        { _beolv.AlanyiMentesid = 5; }
                        else { _beolv.AlanyiMentesid = 5; }
                    }



                    //Állítjuk az xml fileokat.
                    _beolv.SzamlaXml = BejovoSzamlakDiv.XmlEgySorban(xmldoc.Root.ToString(), 0);

                    //Mindig kinyerjük a koad értékét, mert ebben határozza meg, hogy teljesítés idejéhez képest milyen kelteződátuma van az aktuális számlának
                    string koad = BejovoSzamlakDiv.XmlEgySorban(_beolv.SzamlaXml, 0);

                    // The KOAD value is stored only when the lookup returns a non-empty value. An
                    // empty KOAD or an empty lookup result leaves KoadErtek empty. The lookup only
                    // compares the issue and delivery dates in the XML, and it is called up to three
                    // times with the same arguments.
                    if (string.IsNullOrEmpty(koad))
                    { _beolv.KoadErtek = ""; }
                    else if (KimenoSzamlaEllenorzes.KoadErtekLekeres(_context, koad, lekerdezes_idopont) != "" && KimenoSzamlaEllenorzes.KoadErtekLekeres(_context, koad, lekerdezes_idopont) != null)
                    {
                        _beolv.KoadErtek = KimenoSzamlaEllenorzes.KoadErtekLekeres(_context, koad, lekerdezes_idopont);
                    }
                    //Ebben az esetben pedig nem alkalmazunk semmilyen KOAD-ot mert ez esetben együk a normál tempót.
                    else
                    { _beolv.KoadErtek = ""; }


                    //Ense Xml kezelés (NOSALESANDPURCHASE esetén)
                    if (KimenoSzamlaEllenorzes.EnseVizsgalat(_context, xmldoc.Root, "A13.1A13.2") == null && xmldoc.Root.ToString().Contains("NOSALESANDPURCHASE"))
                    {
                        // A132 is chosen in three cases: the A13 check finds nothing and the XML
                        // mentions NOSALESANDPURCHASE, the A13 and A23 checks agree, or the A13
                        // check returns A13.2. A13.1 and any other result give A131. EnseVizsgalat
                        // is called again for each comparison.
                        _beolv.EnseErtek = "A132";
                    }
                    else if (KimenoSzamlaEllenorzes.EnseVizsgalat(_context, xmldoc.Root, "A13.1A13.2") == KimenoSzamlaEllenorzes.EnseVizsgalat(_context, xmldoc.Root, "A23.1A23.2"))
                    { _beolv.EnseErtek = "A132"; }
                    else if (KimenoSzamlaEllenorzes.EnseVizsgalat(_context, xmldoc.Root, "A13.1A13.2") == "A13.2")
                    { _beolv.EnseErtek = "A132"; }
                    else if (KimenoSzamlaEllenorzes.EnseVizsgalat(_context, xmldoc.Root, "A13.1A13.2") == "A13.1")
                    { _beolv.EnseErtek = "A131"; }
                    else
                    { _beolv.EnseErtek = "A131"; }



                    // Runs after the A131/A132 choice and replaces it with A171 when the A17.1
                    // check matches and the XML mentions AGRICULTURE. A later AGRICULTURE check
                    // sets A171 again without the A17.1 test.
                    if (KimenoSzamlaEllenorzes.EnseVizsgalat(_context, xmldoc.Root, "A17.1") == "A17.1" && xmldoc.Root.ToString().Contains("AGRICULTURE"))
                    {
                        _beolv.EnseErtek = "A171";
                    }


                    //#### Xml vizsgálat vége##########################################################################################################



                    _beolv.SzamlaFile = "";


                    // Dates and some amounts are read in this data namespace, while most other
                    // lookups use ns_az.
                    XNamespace ns_invoice = "http://schemas.nav.gov.hu/OSA/3.0/data";
                    _beolv.Szladatum = DateTime.Parse(queryreseult_szamlaAdatai.Elements().Descendants(ns_invoice + "invoiceIssueDate").First().Value);
                    _beolv.Szladatum = DateTime.Parse(queryreseult_szamlaAdatai.Elements().Descendants(ns_invoice + "invoiceIssueDate").First().Value);
                    // State 1 marks the invoice as read, and the exclusion at the start of the
                    // handler filters on this value.
                    _beolv.AllapotSorszam = 1;
                    // The delivery date is the first invoiceDelivery value anywhere in the reply.
                    // First() throws when it is missing, and DateTime.Parse throws on unreadable
                    // text.
                    _beolv.Teljdatum = DateTime.Parse(xmldoc.Root.Descendants(ns_invoice + "invoiceDelivery").First().Value);

                    //Penznem ///CURRENTDOC && FOREIGNDOC XML  vizsgálat
                    var penznem = NavAdatlekeres.TaroltPenznem(_context, item, irany);

                    //invoiceAppearance lekérdezés
                    XNamespace nsiADAT = "http://schemas.nav.gov.hu/OSA/3.0/api";
                    // processingResult and its children are read in the api namespace. Both values
                    // below use First() and throw when absent.
                    var iapp = from nm_iapp in xmldoc.Root
                            .Descendants(nsiADAT + "processingResult")
                               select nm_iapp;


                    _beolv.RovidLeirasTetelExtra = iapp.Elements().Descendants(nsiADAT + "invoiceApp").First().Value;
                    // OSA_HuntaxExtra takes the invoiceAppearance value, and the chain below maps
                    // it to Kuldes: 0 only for PAPER, 1 for every other value.
                    _beolv.OSA_HuntaxExtra = iapp.Elements().Descendants(nsiADAT + "invoiceAppearance").First().Value;


                    //Ebből az invoiceAppearance-ból elkérjük azt is hogy Papir-e vagy e-mailen érkezett.
                    if (string.Compare(_beolv.OSA_HuntaxExtra, "PAPER") == 0)
                    { _beolv.Kuldes = 0; }
                    else if (string.Compare(_beolv.OSA_HuntaxExtra, "ELECTRONIC") == 0)
                    { _beolv.Kuldes = 1; }
                    else if (string.Compare(_beolv.OSA_HuntaxExtra, "EDI") == 0)
                    { _beolv.Kuldes = 1; }
                    else if (string.Compare(_beolv.OSA_HuntaxExtra, "UNKNOWN") == 0)
                    { _beolv.Kuldes = 1; }
                    else { _beolv.Kuldes = 1; }

                    // The currency from TaroltPenznem wins. The invoice's currencyCode is used only
                    // when that returns an empty string.
                    _beolv.Penznem = penznem == "" ? (queryreseult_szamlaAdatai.Elements().Descendants(ns_invoice + "currencyCode").First().Value) : penznem;


                    //Első körben levesszük a végösszeget NAV API-tól
                    decimal vegosszeg = decimal.Parse(CsakSzamokEsPont(xmldoc.Root.Descendants(XName.Get("invoiceNetAmount", ns_az.NamespaceName)).First().Value));

                    // Both computed totals start from the same sum over the direct lineNetAmount
                    // children of each lines element. The branches below add to vegosszegszamolt,
                    // and the summary branch also adds HUF net amounts to
                    // vegosszegszamolt_eredeti.
                    decimal vegosszegszamolt = xmldoc.Root.Descendants(XName.Get("lines", ns_az.NamespaceName)).Sum(m => Decimal.Parse(CsakSzamokEsPont(m.Element(XName.Get("lineNetAmount", ns_az.NamespaceName)).Value)));
                    decimal vegosszegszamolt_eredeti = xmldoc.Root.Descendants(XName.Get("lines", ns_az.NamespaceName)).Sum(m => Decimal.Parse(CsakSzamokEsPont(m.Element(XName.Get("lineNetAmount", ns_az.NamespaceName)).Value)));



                    // Sum of the line-level vatPercentage values. A zero sum sends the code to the
                    // invoice-level vatRateNetData summaries.
                    decimal vatlineszamolo = xmldoc.Root.Descendants(XName.Get("lines", ns_az.NamespaceName)).Sum(m => Decimal.Parse(CsakSzamokEsPont(m.Element(XName.Get("lineVatRate", ns_az.NamespaceName)).Element(XName.Get("vatPercentage", ns_az.NamespaceName)).Value)));

                    if (vatlineszamolo == 0)
                    {
                        // htlz sums the summary percentages. A positive total means the rate
                        // summaries are used; otherwise the lines are walked one by one.
                        var htlz = xmldoc.Root.Descendants(XName.Get("vatRateNetData", ns_az.NamespaceName)).Sum(m => Decimal.Parse(CsakSzamokEsPont(m.Element(XName.Get("vatPercentage", ns_az.NamespaceName)).Value)));
                        if (htlz > 0)
                        {

                            // Each projected value walks vatRateVatData and casts an element to
                            // decimal, so a missing vatRateVatData or any of its four amounts
                            // throws.
                            var quaery_x = (from nmx in xmldoc.Root.Descendants(XName.Get("vatRateNetData", ns_az.NamespaceName))
                                            select new
                                            {
                                                siman_netosszeek = (decimal)nmx.Element(XName.Get("vatRateVatData", ns_az.NamespaceName)).Element(XName.Get("vatRateNetAmount", ns_az.NamespaceName)),
                                                siman_netosszeek_unitar = (decimal)nmx.Element(XName.Get("vatRateVatData", ns_az.NamespaceName)).Element(XName.Get("vatRateNetAmountHUF", ns_az.NamespaceName)),
                                                vatpercent = (decimal)nmx.Element(XName.Get("vatRateVatData", ns_az.NamespaceName)).Element(XName.Get("vatPercentage", ns_az.NamespaceName)),
                                                vatpercnum = (decimal)nmx.Element(XName.Get("vatRateVatData", ns_az.NamespaceName)).Element(XName.Get("vatAmount", ns_az.NamespaceName))
                                            });

                            if (quaery_x != null)
                            {

                                // Each summary with a positive rate adds its net amount, HUF net
                                // amount and VAT amount. A zero-rate summary instead marks the
                                // invoice as non-taxable and records the exemption. NemAfas ends
                                // up with the value set by the last summary processed.
                                foreach (var itemsarx in quaery_x)
                                {
                                 if (itemsarx.vatpercent > 0)
                                 {
                                        _beolv.NemAfas = 0;

                                        
                                        if (!string.IsNullOrEmpty(itemsarx.siman_netosszeek.ToString()))
                                        { vegosszegszamolt += itemsarx.siman_netosszeek; }

                                        if (!string.IsNullOrEmpty(itemsarx.siman_netosszeek_unitar.ToString()))
                                        {vegosszegszamolt_eredeti += itemsarx.siman_netosszeek_unitar; }

                                        if (!string.IsNullOrEmpty(itemsarx.vatpercnum.ToString()))
                                        { afakompfeltsums += itemsarx.vatpercnum; }
                                 }
                                 else
                                 {
                                        _beolv.NemAfas = 1;

                                        
                                        if (!xmldoc.Root.Descendants(nsiADAT + "vatExemption").Any())
                                        {
                                            // Without a vatExemption element, the default case
                                            // code AAM is stored with its reason text. Otherwise
                                            // the case and reason come from the first
                                            // vatExemption.
                                            _beolv.OsaAfa = "AAM";
                                            _beolv.NemAfaIndoklas = "Áfa alanyiságból mentes";
                                        }
                                        else
                                        {
                                            _beolv.OsaAfa = xmldoc.Root.Descendants(nsiADAT + "vatExemption").First().Element(nsiADAT + "case").Value;
                                            _beolv.NemAfaIndoklas = xmldoc.Root.Descendants(nsiADAT + "vatExemption").First().Element(nsiADAT + "reason").Value;
                                        }
                                        
                                 }
                             }
                            }
                        }
                        else
                        {
                            // Same per-line handling as the branch further down: positive-rate
                            // lines add net and VAT amounts, and zero-rate lines set NemAfas to 1
                            // and fill the exemption fields.
                            var query_htl_x = (from nmx in xmldoc.Root.Descendants(XName.Get("lines", ns_az.NamespaceName))
                                               select new
                                               {
                                                   // The decimal casts throw when a line lacks
                                                   // lineNetAmount, lineVatAmount or
                                                   // lineVatRate/vatPercentage.
                                                   siman_netosszeek = (decimal)nmx.Element(XName.Get("lineNetAmount", ns_az.NamespaceName)),
                                                   vatpercent = (decimal)nmx.Element(XName.Get("lineVatRate", ns_az.NamespaceName)).Element(XName.Get("vatPercentage", ns_az.NamespaceName)),
                                                   vatparcnum = (decimal)nmx.Element(XName.Get("lineVatAmount", ns_az.NamespaceName))
                                               });
                            foreach (var item_x in query_htl_x)
                            {
                                if (item_x.vatpercent > 0)
                                {
                                    _beolv.NemAfas = 0;

                                    
                                    vegosszegszamolt += item_x.siman_netosszeek;

                                    
                                    afakompfeltsums += item_x.vatparcnum;
                                }
                                else
                                {
                                    _beolv.NemAfas = 1;

                                    
                                    if (!xmldoc.Root.Descendants(nsiADAT + "vatExemption").Any())
                                    {
                                        _beolv.OsaAfa = "AAM";
                                        _beolv.NemAfaIndoklas = "Áfa alanyiságból mentes";
                                    }
                                    else
                                    {
                                        _beolv.OsaAfa = xmldoc.Root.Descendants(nsiADAT + "vatExemption").First().Element(nsiADAT + "case").Value;
                                        _beolv.NemAfaIndoklas = xmldoc.Root.Descendants(nsiADAT + "vatExemption").First().Element(nsiADAT + "reason").Value;
                                    }
                                }
                            }


                            // Here vegosszeg is replaced by the sum of every invoiceNetAmount in
                            // the data namespace, instead of the single first value read earlier.
                            queryreseult_szamlaAdatai = (from nm_zsK in xmldoc.Root
                                                    .Descendants(ns_invoice + "invoiceData")
                                                         select nm_zsK);
                            //Gépkocsi javítás miatt de kell minden tételt külön venni
                            vegosszeg = queryreseult_szamlaAdatai.Sum(
                            delegate (System.Xml.Linq.XElement x)
                            {
                                return decimal.Parse(CsakSzamokEsPont(x.Element(ns_invoice + "invoiceNetAmount").Value));
                            });

                        }
                    }
                    else
                    {


                        // Lines carry rates here: vegosszeg keeps the first invoiceNetAmount, each
                        // positive-rate line adds to the computed totals, and the last line
                        // decides NemAfas.
                        var query_htl_x = (from nmx in xmldoc.Root.Descendants(XName.Get("lines", ns_az.NamespaceName))
                                           select new
                                           {
                                               siman_netosszeek = (decimal)nmx.Element(XName.Get("lineNetAmount", ns_az.NamespaceName)),
                                               vatpercent = (decimal)nmx.Element(XName.Get("lineVatRate", ns_az.NamespaceName)).Element(XName.Get("vatPercentage", ns_az.NamespaceName)),
                                               vatparcnum = (decimal)nmx.Element(XName.Get("lineVatAmount", ns_az.NamespaceName))
                                           });
                        foreach (var item_x in query_htl_x)
                        {
                            if (item_x.vatpercent > 0)
                            {
                                _beolv.NemAfas = 0;

                                
                                vegosszegszamolt += item_x.siman_netosszeek;

                                
                                afakompfeltsums += item_x.vatparcnum;
                            }
                            else
                            {
                                _beolv.NemAfas = 1;

                                
                                if (!xmldoc.Root.Descendants(nsiADAT + "vatExemption").Any())
                                {
                                    _beolv.OsaAfa = "AAM";
                                    _beolv.NemAfaIndoklas = "Áfa alanyiságból mentes";
                                }
                                else
                                {
                                    _beolv.OsaAfa = xmldoc.Root.Descendants(nsiADAT + "vatExemption").First().Element(nsiADAT + "case").Value;
                                    _beolv.NemAfaIndoklas = xmldoc.Root.Descendants(nsiADAT + "vatExemption").First().Element(nsiADAT + "reason").Value;
                                }
                            }
                        }
                    }


                    // When the invoice is taxable but no VAT amount was collected, the total of
                    // every invoiceVatAmount element is used instead.
                    if (_beolv.NemAfas == 0 && afakompfeltsums == 0)
                    {
                        afakompfeltsums = xmldoc.Root.Descendants(XName.Get("invoiceVatAmount", ns_az.NamespaceName)).Sum(ah => decimal.Parse(CsakSzamokEsPont(ah.Value)));

                    }

                    // Szlaosszeg is the net total minus the absolute VAT; for example, a vegosszeg
                    // of 1000 with VAT 270 stores "730".
                    _beolv.Szlaosszeg = (vegosszeg - Math.Abs(afakompfeltsums ?? 0)).ToString();
                    _beolv.Elolegszamla = 0;

                    

                    //Devizaszorzó kérdezése
                    decimal arfolyam = priceTXT.Text == "" ? 0M : decimal.Parse(priceTXT.Text);
                    // The rate text from priceTXT is parsed with the current culture and shown in
                    // devPrice. An empty box gives 0, and non-numeric text throws.
                    devPrice.Text = arfolyam.ToString();
                    // Vegosszeghuf of the invoice is the sum of every invoiceNetAmountHUF in the
                    // response.
                    _beolv.Vegosszeghuf = xmldoc.Root.Descendants(XName.Get("invoiceNetAmountHUF", ns_az.NamespaceName)).Sum(ay => decimal.Parse(CsakSzamokEsPont(ay.Value)));




                    //Ense Xml kezelés (AGRICULTURE esetén)
                    if (xmldoc.Root.ToString().Contains("AGRICULTURE"))
                    {
                        _beolv.EnseErtek = "A171";
                    }

                    //Ha vegosszegszamolt 0, akkor a lineek összesített összegeit vegyük figyelembe, és ehhez adjuk hozzá az áfa kompenzációt
                    //ha _beolv.NemAfas = 1 azaz nem fizetendő áfa kompenzációt (és egyéb számlasorok kivételétvel) nem vesszük figyelembe.
                    if (vegosszegszamolt == 0 && _beolv.NemAfas != 1)
                    {
                        // Fallback for a taxable invoice whose computed total is still zero: every
                        // lineNetAmount in the reply is summed.
                        vegosszegszamolt = xmldoc.Root.Descendants(XName.Get("lineNetAmount", ns_az.NamespaceName)).Sum(axc => Decimal.Parse(CsakSzamokEsPont(axc.Value)));
                        // After these lines both totals equal the line sum plus the absolute VAT:
                        // lines of 1000 with VAT 270 give 1270 for each.
                        vegosszegszamolt_eredeti = vegosszegszamolt + Math.Abs(afakompfeltsums ?? 0);

                        
                        vegosszegszamolt += Math.Abs(afakompfeltsums ?? 0);
                    }


                    // HibasOsszeg mirrors the checkbox, and the same box decides which message is
                    // shown when an invoice has no lines.
                    _beolv.HibasOsszeg = ((bool)csakhibashonapkey.IsChecked ? 1 : 0);


                    //LINES lekérdezés alsó
                    var queryreseult_lefoglalt = (from nm_xL in xmldoc.Descendants(XName.Get("lines", ns_az.NamespaceName))
                                   .Descendants(XName.Get("line", ns_az.NamespaceName))
                                                  select nm_xL);


                    ///############## OSAÉRTÉK KÉRDEZÉS  ########################
                    ///Külön osa-érték xmllből tölti fel

                    if ((bool)OsaErtekekForm_Jel.Instance.OsacheckBoxed.IsChecked)
                    {

                        // These two locals are passed to OsaValueXmlBetoltes and updated with each
                        // returned line's TetelSzama.
                        string szlaszjogging = "";
                        string szlaszjogging_zar = "";
                        // The iterator is called once, with the values these locals have at this
                        // point (both empty); the updates made to them in the loop do not reach it.
                        foreach (var item_OsaValue in OsaValueXmlBetoltes(item, irany, felhaszn.Text.Trim(), jelszotxt.Text.Trim(), adoszamtxt.Text.Trim(), alairokulcs.Text.Trim(), szlaszjogging, szlaszjogging_zar))
                        {
                            // Lines from OsaValueXmlBetoltes are added on top of the lines built
                            // from the reply below.
                            _context.BeolvSzamlakTetel.Add(item_OsaValue);

                            szlaszjogging = item_OsaValue.TetelSzama;
                            szlaszjogging_zar = item_OsaValue.TetelSzama;
                        }
                    }


                    ///Alapból pedig itt tölti fel az összegeket

                    foreach (var item_qL in queryreseult_lefoglalt)
                    {
                        // One BeolvSzamlakTetel is built for each line element of the reply.
                        BeolvSzamlakTetel _beolvTetel = new BeolvSzamlakTetel();

                        // Because the line is linked to _beolv, adding the line to the context
                        // also adds the invoice row, and that is how the invoice gets saved.
                        _beolvTetel.BeolvSzamlak = _beolv;

                        _beolvTetel.Termeknev = item_qL.Element(XName.Get("lineDescription", ns_az.NamespaceName)) == null ? "" : item_qL.Element(XName.Get("lineDescription", ns_az.NamespaceName)).Value;

                        // Each child of lineVatRate is checked in turn and overwrites Adokulcs, so
                        // the last child decides the value.
                        if (item_qL.Element(XName.Get("lineVatRate", ns_az.NamespaceName)).HasElements)
                        {
                            foreach (var vt in item_qL.Element(XName.Get("lineVatRate", ns_az.NamespaceName)).Elements())
                            {
                                try
                                {
                                    // Known code values and negative numbers give an empty rate.
                                    // Any other text that double.Parse cannot read lands in the
                                    // catch and also gives empty.
                                    if (vt.Value == "MAA" || vt.Value == "EU" || vt.Value == "EUFAD37" || vt.Value == "EUFADE" || vt.Value == "EAM" || double.Parse(vt.Value) < 0)
                                    {
                                        _beolvTetel.Adokulcs = "";
                                    }
                                    else
                                    {
                                        _beolvTetel.Adokulcs = vt.Value;
                                    }
                                }
                                catch
                                { _beolvTetel.Adokulcs = ""; }
                            }
                        }
                        else
                        {

                            _beolvTetel.Adokulcs = "";


                        }

                        // UnitPrice and Homlvalue get the sum of all invoiceNetAmount elements of
                        // the invoice, so every line of the same invoice carries the same value.
                        _beolvTetel.UnitPrice = xmldoc.Root.Descendants(XName.Get("invoiceNetAmount", ns_az.NamespaceName)).Sum(ax => Decimal.Parse(CsakSzamokEsPont(ax.Value)));


                        _beolvTetel.Homlvalue = xmldoc.Root.Descendants(XName.Get("invoiceNetAmount", ns_az.NamespaceName)).Sum(ax => Decimal.Parse(CsakSzamokEsPont(ax.Value)));

                        // The line number is empty when lineNumber is missing.
                        _beolvTetel.TetelSzama = item_qL.Element(XName.Get("lineNumber", ns_az.NamespaceName)) == null ? "" : item_qL.Element(XName.Get("lineNumber", ns_az.NamespaceName)).Value;

                        _beolvTetel.TetelSzama = item_qL.Element(XName.Get("lineNumber", ns_az.NamespaceName)) == null ? "" : item_qL.Element(XName.Get("lineNumber", ns_az.NamespaceName)).Value;

                        // The default 27% rate is used when Adokulcs is empty or cannot be parsed.
                        decimal vat_rate_for_calculations_x = 0.27M; // Default VAT rate for calculations
                        
                        if (!string.IsNullOrEmpty(_beolvTetel.Adokulcs))
                        {
                            // The percent sign is removed, and '.' is replaced by ',' before
                            // TryParse with the current culture. A value of "27" parses as 27 and
                            // becomes 0.27.
                            string clean_vat_rate_x = _beolvTetel.Adokulcs.Replace("%", "").Trim();
                            if (decimal.TryParse(clean_vat_rate_x.Replace(".", ","), out decimal parsed_vat_rate_x))
                            {
                                vat_rate_for_calculations_x = parsed_vat_rate_x / 100.0M; // Convert percentage to decimal
                            }
                        }

                        var afas_hozmndjeta = System.Convert.ToDouble(item_qL.Element(XName.Get("lineNetAmount", ns_az.NamespaceName)).Value);
                        
                        // Check if amounts already contain VAT or not
                        decimal nettoanalyzed = Convert.ToDecimal(afas_hozmndjeta.ToString());
                        // Multiplier from the rate; for example, 0.27 gives 1.27.
                        decimal vat_multiplier_x = 1.0M + vat_rate_for_calculations_x;
                        
                        // Check if total amount is consistent with VAT included
                        decimal total_with_interpreted_as_brutto_x = (vegosszegszamolt_eredeti / vat_multiplier_x) + Math.Abs(afakompfeltsums ?? 0);
                        // The check divides vegosszegszamolt_eredeti by the multiplier, adds the
                        // absolute VAT and compares the result with vegosszegszamolt within 0.01.
                        // With 1270, 1.27 and VAT 270 the expected value is 1000 + 270 = 1270, so
                        // a computed total of 1270 takes the first branch.
                        bool difference_is_minimal_x = Math.Abs(vegosszegszamolt - total_with_interpreted_as_brutto_x) <= 0.01M;
                        
                        if (difference_is_minimal_x)
                        {
                            // Amounts already contain VAT, so use them directly
                            _beolvTetel.Nettoar = nettoanalyzed;
                            // In this branch the gross value is the invoice-level total, so every
                            // line of the invoice gets the same Bruttoarhuf. The VAT is that total
                            // minus this line's net.
                            _beolvTetel.Bruttoarhuf = vegosszegszamolt_eredeti;
                            
                            // Calculate VAT compensation if amounts already contain VAT
                            decimal vat_differenceqc_x = Math.Abs(vegosszegszamolt_eredeti) - Math.Abs(nettoanalyzed);
                            
                            _beolvTetel.Vastag = vat_differenceqc_x.ToString();
                            _beolvTetel.Adoertekhuf = vat_differenceqc_x;
                            // Adokulcs is replaced by the rate as a fraction with two decimals,
                            // for example 0.27, using the culture's decimal mark.
                            _beolvTetel.Adokulcs = vat_rate_for_calculations_x.ToString("0.00");
                        }
                        else
                        {
                            // Amounts are net values, multiply by VAT rate + 1 to get brutto
                            _beolvTetel.Nettoar = nettoanalyzed;
                            // Otherwise gross is the line's net times the multiplier: a net of
                            // 1000 at 0.27 gives 1270, a VAT amount of 270, and Vastag of 270 as
                            // well.
                            _beolvTetel.Bruttoarhuf = nettoanalyzed * vat_multiplier_x;
                            
                            // Calculate VAT compensation using real VAT rate
                            decimal vat_amountc_x = nettoanalyzed * vat_rate_for_calculations_x;
                            
                            decimal vat_differenceqc_x = Math.Abs(_beolvTetel.Bruttoarhuf ?? 0M) - Math.Abs(nettoanalyzed);
                            
                            _beolvTetel.Vastag = vat_differenceqc_x.ToString();
                            _beolvTetel.Adoertekhuf = vat_amountc_x;
                            // As in the first branch, Adokulcs now holds the fraction, not the
                            // percentage read from the reply.
                            _beolvTetel.Adokulcs = vat_rate_for_calculations_x.ToString("0.00");
                        }
                        _context.BeolvSzamlakTetel.Add(_beolvTetel);

                        // For a non-taxable invoice, the rate text is set to "0" after the line
                        // was added. The context tracks the entity, so this is the value that gets
                        // saved.
                        if (_beolv.NemAfas == 1)
                        {
                            _beolvTetel.Adokulcs = "0";
                        }

                    }


                    //Az afakulcs adat egy javítás miatt immáron a table-ben kerül lementésre, és nem tesszük külön a beolv szamlak-ban.
                    //A szamlasorszám pedig ha nem egy tétel van, akkor 1 számlasort szevünk csak.

                    _beolv.Afakulcs = "0";

                    // The invoice is saved only when the reply has at least one line and
                    // szamla_xml_kiiras is false. Only this branch sets sikeres_letoltes to true;
                    // when szamla_xml_kiiras is true nothing is saved and the flag stays false.
                    if (queryreseult_lefoglalt.Count() > 0 && szamla_xml_kiiras == false)
                    {
                        _context.SaveChanges();
                        // A confirmation box follows each saved invoice, so a run over many
                        // invoices shows one box per invoice.
                        sikeres_letoltes = true;
                        {CustomMessageBox.ShowOK("Nagyon szépen köszönjük a türelmét. \uD83D\uDE0A\uD83D\uDC3C\uD83D\uDC18\uD83D\uDC3D" + Environment.NewLine, "", "Okéé");}

                        
                        // AfakulcsFrissit runs only when AfaWindow_voltNyitva is true.
                        if (applicationsettings.Instance.AfaWindow_voltNyitva == true)
                            { KimenoSzamlaEllenorzes.AfakulcsFrissit(_context, _beolv); }
                        // Older rows stored under the same invoice number are deleted with their
                        // lines; only the newest (just saved) row stays.
                        KimenoSzamlaEllenorzes.vess_Szamlasor_haTobb(_context, _beolv.Szlasorszam);

                        // Database.SqlQuery returns rows the context does not track. The newest
                        // row without FKCsopbeiras is fetched by raw SQL, given the group value,
                        // and attached as Modified for the second SaveChanges.
                        var duse = _context.Database.SqlQuery<Ixnenex.Model.BeolvSzamlak>("select TOP 1 * from BeolvSzamlak where FKCsopbeiras is null or FKCsopbeiras = '' ORDER BY BeolvSzamlakId DESC").FirstOrDefault();

                        if (duse != null)
                        {
                            duse.FKCsopbeiras = Csoport_sql_ertek_magadas();

                            _context.Entry(duse).State = System.Data.Entity.EntityState.Modified;
                            _context.SaveChanges();

                        }


                    }
                    else if (szamla_xml_kiiras == true)
                    { }
                    else
                    {
                        // An invoice without lines is taken out of the context again (it is only
                        // there if a line was added for it), so nothing is stored for it.
                        if ((bool)csakhibashonapkey.IsChecked)
                        {
                            // Detaching drops the unsaved invoice row from the context. The two
                            // branches differ only in the message shown.
                            _context.Entry(_beolv).State = System.Data.Entity.EntityState.Detached;
                            CustomMessageBox.ShowOK("Nem találunk hibás számlát.", "", "Renben");
                        }
                        else
                        {
                            _context.Entry(_beolv).State = System.Data.Entity.EntityState.Detached;
                            CustomMessageBox.ShowOK("Mielőtt ezt az adatfelvitelt elkezdtük volna beolvasni, olyan hibák történtek az adatok érvényesítése közben, hogy közbe kellett avatkoznom az érvényesítési folyamatba. Ebből adódóan nem tudjuk meghatározni, hogy melyik az érvényesített számla a beolvasási folyamatból kimaradó számlák közűl. Sajnálom...\uD83D\uDE10\uD83E\uDD27\uD83E\uDD27", "", "Rendben");
                        }
                    }
                }, System.Threading.CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());



                // sikeres_letoltes is set only when the invoice was saved. Otherwise the invoice
                // is recorded as skipped, under the year of the period's start, and the whole run
                // ends.
                if (sikeres_letoltes == false)
                {
                    // The skipped row goes into BeolvSzamlakKimarad, so later runs exclude this
                    // number through the Local-based KImaradtak list while that row is in the
                    // context's loaded set.
                    if (csak_az_uj_szlak.Count() > 0)
                    {
                        Ixnenex.Model.BeolvSzamlakKimarad _beolvKim = new Ixnenex.Model.BeolvSzamlakKimarad()
                        {
                            KimSzlaSzama = item,
                            Evszam = LastMonthFirstDate.Year.ToString(),
                        };

                        _context.BeolvSzamlakKimarad.Add(_beolvKim);
                        _context.SaveChanges();

                        Info_1.Text = item + " A kivételekbe tettem ezt a problémás számlát.";
                        Info_2.Text = "Az xml fájl elmentve a Bejelentkezési képernyő Rendszer menüpontjában megadott helyen. ";

                        if (hiba_szovege == "Különbözet hiba.")
                        {
                            CustomMessageBox.ShowOK("A számla tételeinek az összege összeítve jelentősen eltér a végösszegben megadott értéktől. A számlának a képételmentettem, amit nem tud beolvasni addig, amíg a hiba ki nincs javítva. ", "", "Rendben");
                        }

                        // Both windows are enabled again before the return, and the
                        // post-processing and data reload at the end of the handler do not run.
                        windowcontent.IsEnabled = true;
                        CloseButton.IsEnabled = true;

                        main_Window.windowcontent.IsEnabled = true;
                        main_Window.CloseButton.IsEnabled = true;
                        main_Window.Fopanel_kilepes.IsEnabled = true;
                        return;
                    }

                }


                // ixy advances only after a saved invoice, because every unsaved one returns
                // above.
                ixy++;
            }


            // Any unsaved invoice returns inside the loop, so true here means at least one invoice
            // was fetched and every one was saved. With no new invoices the flag stays false.
            if (sikeres_letoltes == true)
            {
                // The count re-runs the deferred Except chain over unchanged lists, giving the
                // number of invoices handled in this run.
                Info_2.Text = csak_az_uj_szlak.Count() + " db számla letöltése befejezve";
                if (Info_1.Text == "Számlák lekérdezése a háttérben...")
                { Info_1.Text = "Még egy kis türelmet az áfa összeállításához ..."; }
            }

            // An empty list of new invoices replaces the status text with a message that nothing
            // could be downloaded for the period.
            if (csak_az_uj_szlak.Count() == 0)
            { Info_1.Text = "Nincs letölthető számla ebben az időszakban."; }


            // Both post-processing calls run in a separate task that is awaited, so the reload
            // below starts only after they finish.
            await Task.Factory.StartNew(() =>
            {
                //######### Szállított számlák forházás ############
                tax_conformit_bejovosmentes();
                tax_conformit_bejovoosfak();
            });

            //*****************
            if (Info_1.Text == "Még egy kis türelmet az áfa összeállításához ...")
            { Info_1.Text = ""; }

            // AdatokBetoltese runs last, after saving and post-processing are done.
            AdatokBetoltese();


            //Fadeback 1
            DoubleAnimation eltunes23 = new DoubleAnimation();
            eltunes23.From = 0.0;
            eltunes23.To = 1.0;
            eltunes23.Duration = new Duration(TimeSpan.FromSeconds(2));

            // Final re-enable of both windows after a complete run.
            windowcontent.IsEnabled = true;
            CloseButton.IsEnabled = true;

            main_Window.windowcontent.IsEnabled = true;
            main_Window.CloseButton.IsEnabled = true;
            main_Window.Fopanel_kilepes.IsEnabled = true;

        }

    }
}
