/*
 * Imports bank statement CSV files into Bank rows, then steps through the imported rows one at a
 * time and proposes a debit and a credit ledger account for each. The import first detects the
 * file's encoding, then splits each line with a quote-aware comma splitter and saves the new rows
 * through the shared _context. The step handlers and the import share kivalasztott_sor as the
 * current grid index; the import resets it to 0. Both step handlers fill the detail fields and the
 * tartozik and kovetel combo boxes from three sources: the selected row, the bank account chosen
 * in BankszlaszamComboBox and the default account ids stored in AlapBeallitas.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System.Management;
using System.Security.Cryptography;
using System.Windows.Controls;
using Ixnenex.Model;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for Beolvasas_Bank.xaml
    /// </summary>
    public partial class Beolvasas_Bank : Window
    {
        /// <summary>
        /// Splits one CSV line on commas that are outside double quotes. Quote characters only
        /// toggle the quoted state and are never copied into a field. For example a,"b,c",d gives
        /// three fields: a, b,c and d. An empty line gives one empty field, and a trailing comma
        /// adds a final empty field.
        /// </summary>
        public static string[] SplitCsv(string line)
        {
            List<string> objects = new List<string>();
            StringBuilder stringBuilder = new StringBuilder("");

            // Flips on every quote, so a doubled quote inside a quoted field leaves the state
            // unchanged and adds nothing to the field.
            bool surroundedQuotes = false;

            for (int index = 0; index < line.Length; index++)
            {
                if (line[index] == '"')
                {
                    surroundedQuotes = !surroundedQuotes;
                }
                else if (line[index] == ',')
                {
                    if (!surroundedQuotes)
                    {
                        objects.Add(stringBuilder.ToString());
                        stringBuilder.Clear();
                    }
                    else
                        stringBuilder.Append(line[index]);
                }
                else
                    stringBuilder.Append(line[index]);
            }

            // The last field has no comma after it, so it is added here once the loop ends.
            objects.Add(stringBuilder.ToString());
            return objects.ToArray();
        }


        /// <summary>
        /// Returns an encoding name for the stream and rewinds the stream to its start, so the
        /// caller can read it again from the beginning.
        /// </summary>
        public static string DetectFileEncoding(Stream fileStream)
        {
            // The exception fallbacks make any byte sequence that is not valid UTF-8 throw while
            // reading, instead of being silently replaced.
            Encoding testEncoding = Encoding.GetEncoding("utf-8", new EncoderExceptionFallback(), new DecoderExceptionFallback());
            // Byte order marks are honoured, so a marked file reports the encoding of its mark.
            // The last argument keeps the stream open after the reader is disposed, because the
            // caller still reads from it.
            using (var reader = new StreamReader(fileStream, testEncoding, true, 1024, true))
            {
                try
                {
                    // The whole stream is decoded, because an invalid byte anywhere in it must
                    // reach the catch below.
                    while (!reader.EndOfStream)
                        reader.ReadLine();
                    return reader.CurrentEncoding.BodyName;
                }
                catch (Exception) { return "ISO-8859-1"; }
                finally { fileStream.Seek(0, SeekOrigin.Begin); }
            }
        }
        /// <summary>
        /// Button handler that moves to the next row.
        /// </summary>
        private void Kovetkezo_sor(object sender, RoutedEventArgs e)
        {
            Kovetkezo_sorra_lepes();
        }
        /// <summary>
        /// Advances to the next grid row and fills the detail fields and account proposals for it.
        /// The index never passes the last row. While konyveles_keri is true, the index moves only
        /// if osszestetel_kapcsolo is also true; otherwise the current row is shown again.
        /// </summary>
        private void Kovetkezo_sorra_lepes()
        {
            if (banktetelekDataGrid.Items.Count > 0)
            {
                PartnerNevekList.Clear();
                if (konyveles_keri == false)
                {
                    if (kivalasztott_sor < banktetelekDataGrid.Items.Count - 1)
                    {
                        kivalasztott_sor = kivalasztott_sor + 1;
                    }
                }
                else
                {
                    if (osszestetel_kapcsolo == true && kivalasztott_sor < banktetelekDataGrid.Items.Count - 1)
                    {
                        kivalasztott_sor = kivalasztott_sor + 1;
                    }
                }
                banktetelekDataGrid.SelectedIndex = kivalasztott_sor;
                object item = banktetelekDataGrid.Items[kivalasztott_sor];
                banktetelekDataGrid.SelectedItem = item;
                banktetelekDataGrid.ScrollIntoView(item);

                // Finds the ledger account whose number equals the selected bank account, so the
                // bank's own side of the posting can be set below.
                var bank = _context.FokonyviSzamlak.Where(x => x.Fokszam == BankszlaszamComboBox.SelectedValue.ToString()).FirstOrDefault();
                int? otherSzlaId = null;
                int vevo_alapertelmezett = 0;
                // TryParse leaves 0 when Ertek is not a number, and 0 later means no default is
                // applied.
                int.TryParse(_context.AlapBeallitas.Where(x => x.Megnevezes == "VevokalApertelmezett").FirstOrDefault().Ertek, out vevo_alapertelmezett);
                int szallito_alapertelmezett = 0;
                int.TryParse(_context.AlapBeallitas.Where(x => x.Megnevezes == "SzallitokAlapertelmezett").FirstOrDefault().Ertek, out szallito_alapertelmezett);

                var adatsor = banktetelekDataGrid.SelectedItem as Ixnenex.Model.Bank;
                if (adatsor != null)
                {
                    if (!string.IsNullOrEmpty(adatsor.BTudFokszam))
                    {
                        // Space-separated tokens 1 and 3 hold two account numbers. Whichever one
                        // is not the bank account becomes the counter account. For example, with
                        // tokens 384 and 311 and bank text 384, the counter account is 311.
                        string[] split_fokszam = adatsor.BTudFokszam.Split(char.Parse(" "));
                        string elso_szla = split_fokszam[1];
                        string masodik_szla = split_fokszam[3];

                        if (split_fokszam[1] == BankszlaszamComboBox.Text)
                        {
                            var szla = _context.FokonyviSzamlak.Where(x => x.Fokszam == masodik_szla).FirstOrDefault();
                            // FirstOrDefault gives null when no ledger account has that number, and
                            // then no counter account is proposed.
                            otherSzlaId = szla?.FokonyviSzamlakId;
                        }
                        else
                        {
                            var szla = _context.FokonyviSzamlak.Where(x => x.Fokszam == elso_szla).FirstOrDefault();
                            otherSzlaId = szla?.FokonyviSzamlakId;
                        }

                    }
                    // Removes the spaces from the culture-formatted date and keeps its first ten
                    // characters for display.
                    datum.Text = adatsor.Datum.ToString().Replace(" ", "").Substring(0, 10);
                    Tipus.Text = adatsor.Tipus;
                    Pszala.Text = adatsor.PSzamla;
                    Pneve.Text = adatsor.PNeve;
                    Kozlemeny.Text = adatsor.Kozlemeny;
                    // Only one of Tartozik and Kovetel is nonzero for an imported row, so their
                    // sum is the amount. It is shown rounded to a whole number with group
                    // separators.
                    Osszeg.Text = String.Format("{0:#,0}", adatsor.Tartozik + adatsor.Kovetel);

                    // A row with zero Kovetel is an incoming amount. The bank account then goes on
                    // the tartozik side and the counter account on the kovetel side, and focus
                    // moves to the side the user still has to confirm.
                    if (adatsor.Kovetel == 0)
                    {
                        tartozik_ComboBox.SelectedValue = bank.FokonyviSzamlakId;
                        kovetel_ComboBox.SelectedValue = otherSzlaId;
                        kovetel_ComboBox.Focus();
                    }
                    else
                    {
                        kovetel_ComboBox.SelectedValue = bank.FokonyviSzamlakId;
                        tartozik_ComboBox.SelectedValue = otherSzlaId;
                        tartozik_ComboBox.Focus();
                    }
                }
                // Rows with neither a stored account pair nor a bank label get the configured
                // defaults. Incoming amounts propose the customer default on the kovetel side; all
                // other rows propose the supplier default on the tartozik side.
                if (string.IsNullOrEmpty(adatsor.BTudFokszam) && string.IsNullOrEmpty(adatsor.BankCimke))
                {
                    if (adatsor.Tartozik != 0)
                    {
                        if (vevo_alapertelmezett != 0)
                        {
                            kovetel_ComboBox.SelectedValue = vevo_alapertelmezett;
                        }
                    }
                    else
                    {
                        if (szallito_alapertelmezett != 0)
                        {
                            tartozik_ComboBox.SelectedValue = szallito_alapertelmezett;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counterpart of Kovetkezo_sorra_lepes that moves back one row and stops at index 0. It
        /// ignores konyveles_keri and osszestetel_kapcsolo, but fills the fields and proposes
        /// accounts in the same way.
        /// </summary>
        private void Elozo_sor(object sender, RoutedEventArgs e)
        {
            PartnerNevekList.Clear();
            if (kivalasztott_sor != 0)
            {
                kivalasztott_sor = kivalasztott_sor - 1;
            }
            banktetelekDataGrid.SelectedIndex = kivalasztott_sor;
            object item = banktetelekDataGrid.Items[kivalasztott_sor];
            banktetelekDataGrid.SelectedItem = item;
            banktetelekDataGrid.ScrollIntoView(item);

            var bank = _context.FokonyviSzamlak.Where(x => x.Fokszam == BankszlaszamComboBox.SelectedValue.ToString()).FirstOrDefault();
            int vevo_alapertelmezett = 0;
            int.TryParse(_context.AlapBeallitas.Where(x => x.Megnevezes == "VevokalApertelmezett").FirstOrDefault().Ertek, out vevo_alapertelmezett);
            int szallito_alapertelmezett = 0;
            int.TryParse(_context.AlapBeallitas.Where(x => x.Megnevezes == "SzallitokAlapertelmezett").FirstOrDefault().Ertek, out szallito_alapertelmezett);

            int? otherSzlaId = null;
            var adatsor = banktetelekDataGrid.SelectedItem as Ixnenex.Model.Bank;
            if (adatsor != null)
            {
                if (!string.IsNullOrEmpty(adatsor.BTudFokszam))
                {
                    // Same token layout as in Kovetkezo_sorra_lepes: positions 1 and 3 hold the
                    // two account numbers.
                    string[] split_fokszam = adatsor.BTudFokszam.Split(char.Parse(" "));
                    string elso_szla = split_fokszam[1];
                    string masodik_szla = split_fokszam[3];

                    if (split_fokszam[1] == BankszlaszamComboBox.Text)
                    {
                        var szla = _context.FokonyviSzamlak.Where(x => x.Fokszam == masodik_szla).FirstOrDefault();
                        otherSzlaId = szla?.FokonyviSzamlakId;
                    }
                    else
                    {
                        var szla = _context.FokonyviSzamlak.Where(x => x.Fokszam == elso_szla).FirstOrDefault();
                        otherSzlaId = szla?.FokonyviSzamlakId;
                    }

                }
                datum.Text = adatsor.Datum.ToString().Replace(" ", "").Substring(0, 10);
                Tipus.Text = adatsor.Tipus;
                Pszala.Text = adatsor.PSzamla;
                Pneve.Text = adatsor.PNeve;
                Kozlemeny.Text = adatsor.Kozlemeny;
                Osszeg.Text = String.Format("{0:#,0}", adatsor.Tartozik + adatsor.Kovetel);

                // Same side rule as the forward step: zero Kovetel puts the bank account on the
                // tartozik side.
                if (adatsor.Kovetel == 0)
                {
                    tartozik_ComboBox.SelectedValue = bank.FokonyviSzamlakId;
                    kovetel_ComboBox.SelectedValue = otherSzlaId;
                    kovetel_ComboBox.Focus();
                }
                else
                {
                    kovetel_ComboBox.SelectedValue = bank.FokonyviSzamlakId;
                    tartozik_ComboBox.SelectedValue = otherSzlaId;
                    tartozik_ComboBox.Focus();
                }
            }
            // Same default-account rule as the forward step, applied only when BTudFokszam and
            // BankCimke are both empty.
            if (string.IsNullOrEmpty(adatsor.BTudFokszam) && string.IsNullOrEmpty(adatsor.BankCimke))
            {
                if (adatsor.Tartozik != 0)
                {
                    if (vevo_alapertelmezett != 0)
                    {
                        kovetel_ComboBox.SelectedValue = vevo_alapertelmezett;
                    }
                }
                else
                {
                    if (szallito_alapertelmezett != 0)
                    {
                        tartozik_ComboBox.SelectedValue = szallito_alapertelmezett;
                    }
                }
            }
        }
    
        /// <summary>
        /// Reads the statement file named in pathTextBox into Bank rows of the chosen bank
        /// account. Each CSV line holds date, type, partner account, partner name, notice and a
        /// signed amount (positive: credited to the account, negative: debited); lines that do
        /// not start with a date, such as a header, are skipped. With date checking on, only
        /// lines dated after the last row already read for this account are taken.
        /// </summary>
        private void bankbizbeolvasasagomb_click(object sender, RoutedEventArgs e)
        {
            // Import needs both an existing file and a chosen bank account; otherwise the user is
            // told and nothing is read.
            if (!File.Exists(pathTextBox.Text) || BankszlaszamComboBox.SelectedValue == null)
            {
                CustomMessageBox.ShowOK("Válassza ki a bankszámlát, és húzza be vagy írja be a bankkivonat fájlját.", "", "Értem");
                return;
            }
            string bankszla = BankszlaszamComboBox.SelectedValue.ToString();
            // When date checking is off, utolsoDatum is null. The lifted comparison datum <= null
            // is then false, so no line is skipped by date.
            DateTime? utolsoDatum = chk_datumfigyeles.IsChecked == true
                ? _context.Bank.Where(b => b.BankszlaSzam == bankszla).Max(b => b.Datum)
                : null;
            // Rows left over from an earlier import are dropped, so only this file's rows are
            // added and counted.
            bankdata.Clear();
            try
            {
                // DetectFileEncoding reads through this same stream and seeks back to its start,
                // so the StreamReader built on it still begins at the first byte.
                using (FileStream stream = File.OpenRead(pathTextBox.Text))
                using (StreamReader reader = new StreamReader(stream, Encoding.GetEncoding(DetectFileEncoding(stream))))
                {
                    string sor;
                    while ((sor = reader.ReadLine()) != null)
                    {
                        string[] mezok = SplitCsv(sor);
                        // Skips any line with fewer than six fields or whose first field is not a
                        // date, such as a header. With date checking on, it also skips lines not
                        // later than the newest stored row.
                        if (mezok.Length < 6 || !DateTime.TryParse(mezok[0], out DateTime datum) || datum <= utolsoDatum)
                            continue;
                        // Spaces are removed and a decimal comma becomes a dot before parsing with
                        // the invariant culture. For example -12 500,50 becomes -12500.50, which
                        // is stored as Kovetel 12500.50 with Irany T. A zero amount leaves both
                        // sides 0 and Irany T. A value that still fails to parse throws, and the
                        // catch below then reports it.
                        decimal osszeg = decimal.Parse(mezok[5].Replace(" ", "").Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                        bankdata.Add(new Model.Bank
                        {
                            BankszlaSzam = bankszla,
                            BankNeve = bank_nev.Text,
                            Azonosito = bankivonat_nev.Text,
                            Datum = datum,
                            Tipus = mezok[1].Trim(),
                            PSzamla = mezok[2].Trim(),
                            PNeve = mezok[3].Trim(),
                            Kozlemeny = mezok[4].Trim(),
                            Tartozik = osszeg > 0 ? osszeg : 0,
                            Kovetel = osszeg < 0 ? -osszeg : 0,
                            DevizaNem = txt_devnem.Text == "" ? "HUF" : txt_devnem.Text,
                            Irany = osszeg > 0 ? "J" : "T"
                        });
                    }
                }
                // Rows are saved only after the whole file has parsed, so an error on any line
                // stores none of the file's rows.
                _context.Bank.AddRange(bankdata);
                _context.SaveChanges();
                CustomMessageBox.ShowOK(bankdata.Count + " tételt olvastam be.", "", "Rendben");
            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowOK("Nem tudtam beolvasni a bankkivonatot: " + ex.Message, "", "Értem");
            }
            // Runs after both success and failure, so the grid is reloaded and stepping restarts
            // at the first row.
            kivalasztott_sor = 0;
            BeolvasottBankBetoltese();
        }
    }
}
