/*
 * Code-behind for a WPF user control that derives a chain of percentage amounts from a saved
 * balance figure and edits the work program's question-and-answer rows stored in File_mentes. A
 * base row is loaded from MentettMerleg, optionally annualised from a last booking date, and then
 * passed through lost-focus handlers, each reading the text box the previous one filled:
 * korrekcio, atfogo, modositasok, then the vegrehajt, elh_hiba and egyedilegJelentos amounts.
 * Mentes_Click writes these texts back into File_mentes by question text, and MI_Click builds a
 * clipboard prompt from the saved answers and, outside the preliminary mode, from ratios computed
 * in SQL. The preliminary mode applies wherever DokumentNew.Eljaras contains "ElozetesLenyeg". An
 * Excel import replaces the work program's rows, edited boxes save their row on focus loss, and a
 * toolbar formats the last focused rich-text box.
 */
using ExcelDataReader;
using Microsoft.Win32;
using Ixnenex.Model;
using Ixnenex.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using OfficeOpenXml;

using Colors = System.Windows.Media.Colors;
using DataTable = System.Data.DataTable;
using MessageBox = System.Windows.MessageBox;

namespace Ixnenex.View
{
    /// <summary>
    /// Interaction logic for Lenyegesseg.xaml
    /// </summary>
    ///
    public partial class Lenyegesseg : UserControl
    {
        /// <summary>
        /// Registers IsVisible with a default of false; OnIsVisibleChanged turns each change into a
        /// Visibility value. WPF runs the callback only when the value actually changes, so the
        /// default alone leaves Visibility as the XAML or the constructor set it.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register(
                "IsVisible",
                typeof(bool),
                typeof(Lenyegesseg),
                new PropertyMetadata(false, OnIsVisibleChanged));

        /// <summary>
        /// Wrapper over IsVisibleProperty; it goes through SetValue, so OnIsVisibleChanged runs
        /// whether the value comes from code or from a binding.
        /// </summary>
        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        /// <summary>
        /// Maps true to Visible and false to Collapsed, so a hidden control gives up its layout
        /// space instead of keeping it as Hidden would. A sender of another type is ignored.
        /// </summary>
        private static void OnIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Lenyegesseg control)
            {
                control.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Days from the first day of EndDate's year to EndDate, set only by datum_txt_OnLostFocus.
        /// While it is zero the preliminary-mode percentage handlers refuse to compute and ask for
        /// the date; it is also the divisor of 365 when the base is annualised.
        /// </summary>
        private decimal diff;

        /// <summary>
        /// Period bounds from the last accepted date entry; StartDate is always the first day of
        /// EndDate's year. Mentes_Click writes both into the preliminary period answer.
        /// </summary>
        private DateTime StartDate;
        private DateTime EndDate;

        // Unscaled saved balance of the selected base, as loaded from the database.
        private decimal mutatoAlapErtek;

        /// <summary>
        /// Built with the preferred font size from UserPreferences.
        /// </summary>
        public Ixnenex.Model.ViewModel viewModel { get; set; }

        /// <summary>
        /// Set by rtbEditor_GotFocus; the font-family and font-size handlers apply their values to
        /// this box's selection and do nothing while it is null.
        /// </summary>
        private RichTextBox lastFocusedRichTextBox;

        /// <summary>
        /// Foreground brush built by ColorCmb_SelectionChanged and applied to the selection on
        /// every rtbEditor_SelectionChanged call.
        /// </summary>
        private SolidColorBrush brush;

        /// <summary>
        /// Recreated for each export with that export's own Context.
        /// </summary>
        private RtfToDocxConverter _documentGenerator;

        private UserPreferences userPrefs = new UserPreferences();

        /// <summary>
        /// Label text for the chosen base, filled by Mentes_Click from the selected code. MI_Click
        /// also puts it into the preliminary prompt, so the prompt names the base only after a save
        /// in this control instance; until then it is empty.
        /// </summary>
        private string selectedMMerlegSorNev_1 = "";


        /// <summary>
        /// Ratio rows for binding; MI_Click clears it and adds one row per ratio query before
        /// formatting them into the clipboard text.
        /// </summary>
        public ObservableCollection<FinancialRatio> Ratios { get; } = new ObservableCollection<FinancialRatio>();

        /// <summary>
        /// Sets the control up in a fixed order: the grid stays hidden until LenyegAlapja runs, the
        /// date row is removed outside the preliminary mode, the formatting lists are filled, and
        /// the style dictionary is merged. The base list is loaded only when the static
        /// LenyegVM.Items already holds rows; otherwise the grid remains hidden.
        /// </summary>
        public Lenyegesseg()
        {
            InitializeComponent();

            Lenyeg_Grid.Visibility = Visibility.Hidden;

            // This same Eljaras test decides the date row here, the annualising of the base and
            // which questions Mentes_Click writes.
            if (!DokumentNew.Eljaras.Contains("ElozetesLenyeg"))
            {
                datumStack.Visibility = Visibility.Hidden;
                // A zero height removes the date row from the layout, not just its contents.
                HiddenRow.Height = new GridLength(0);
            }

            // The DataContext is a new LenyegVM per instance, while the list binds to the static
            // LenyegVM.Items, so every instance shows the same rows.
            var cellViewModel = new LenyegVM();
            DataContext = cellViewModel;

            // Setting ItemsSource to null first makes the list rebind even when the same
            // collection object is assigned again.
            Feladatok.ItemsSource = null;
            Feladatok.ItemsSource = LenyegVM.Items;

            //Betustilusok beállítása
            cmbFontFamily.ItemsSource = Fonts.SystemFontFamilies.OrderBy(f => f.Source);
            // Segoe UI is preferred; when it is absent Arial is tried, and if that is missing too
            // the selection ends up null.
            var font = Fonts.SystemFontFamilies.FirstOrDefault(f => f.Source.Equals("Segoe UI"));
            if (font != null)
            {
                cmbFontFamily.SelectedItem = font; // Alapértelmezett betűtípus
            }
            else
            {
                cmbFontFamily.SelectedItem = Fonts.SystemFontFamilies.FirstOrDefault(f => f.Source.Equals("Arial")); // Alapértelmezett betűtípus
            }

            // Beállítjuk a lehetséges betűméreteket
            cmbFontSize.ItemsSource = new List<double>() { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };
            // The preferred size becomes the selection when it equals one of the listed entries.
            cmbFontSize.SelectedItem = UserPreferences.BetuMeret; // Alapértelmezett betűméret

            // Builds the color list by reflection over the static properties of Colors, sorted by
            // name. The query is deferred, so ItemsSource and ToList each enumerate it and create
            // their own ColorInfo objects; selection is therefore by index, which the sort keeps
            // the same in both.
            var colorPropertyList = typeof(Colors)
                                .GetProperties()
                                .OrderBy(property => property.Name)
                                .Select(property => new ColorInfo(property.Name, (Color)property.GetValue(null, null)));
            ColorCmb.ItemsSource = colorPropertyList;
            int index = colorPropertyList.ToList().FindIndex(c => c.ColorName == "Black");
            ColorCmb.SelectedIndex = index;

            viewModel = new Ixnenex.Model.ViewModel
            {
                FontSize = UserPreferences.BetuMeret,
            };

            // The theme file is named by userPrefs.WindowStilus; clearing the merged dictionaries
            // before adding it leaves only this style merged into the control's resources.
            ResourceDictionary dict = new ResourceDictionary();
            dict.Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute);

            // Ürítsd le a MergedDictionaries-t, hogy răk be az új témát
            this.Resources.MergedDictionaries.Clear();

            // Az új téma hozzáadása
            this.Resources.MergedDictionaries.Add(dict);

            // The base list is loaded only when rows exist. In the preliminary mode a count of
            // zero saved balances for the current year brings up a notice, but LenyegAlapja still
            // runs and the list may then be empty.
            if (LenyegVM.Items.Count > 0)
            {
                if (DokumentNew.Eljaras.Contains("ElozetesLenyeg"))
                {
                    using (Context context = new Context(Felvitel_Cegek.Connstring))
                    {
                        // Raw parameterised count of saved balance rows; @p0 is
                        // MainWindow.aktualYear.
                        int mentettMerlegDb = context.Database.SqlQuery<int>("SELECT Count(MentettMerlegId) FROM MentettMerleg where MEvszam=@p0", MainWindow.aktualYear).FirstOrDefault();
                        if (mentettMerlegDb == 0)
                        {
                            MainWindow mm = (MainWindow)Application.Current.MainWindow;
                            mm.KurzorNull();
                            CustomMessageBox.ShowOK("Csak egy közbenső mérleg elkészítése után tudja meghatározni az előzetes lényegességet.", "", "Rendben");
                        }
                    }
                }

                LenyegAlapja();
            }

            viewModel = new Ixnenex.Model.ViewModel
            {
                FontSize = UserPreferences.BetuMeret,
            };
        }

        /// <summary>
        /// Fills mutatoszam_cmb with one saved balance row per base code for the current year:
        /// GroupBy with FirstOrDefault keeps a single row for each of the four codes. The new items
        /// source resets the selection, so setting index 1 raises Mutatoszam_cmb_SelectionChanged,
        /// which loads the base amount; calling this method again therefore also reloads it. The
        /// grid is shown at the end.
        /// </summary>
        private void LenyegAlapja()
        {
            using (Context context = new Context(Felvitel_Cegek.Connstring))
            {
                var mentettMerleg = context.MentettMerleg
                           .Where(m => m.MEvszam == MainWindow.aktualYear && (m.MMerlegkod == "Eksor_a009" || m.MMerlegkod == "Msor_e112" || m.MMerlegkod == "Eksor_e107" || m.MMerlegkod == "Msor_s004"))
                           .GroupBy(m => m.MMerlegkod)
                           .Select(g => g.FirstOrDefault())
                           .ToList(); //Please do not change this!!!

                mutatoszam_cmb.ItemsSource = mentettMerleg.ToList();
                // Index 1 is the second row of the list the query returned.
                mutatoszam_cmb.SelectedIndex = 1; //Please do not change this!!!
            }

            Lenyeg_Grid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Sets the percentage-range label for the selected code, reloads the unscaled balance and
        /// shows it in both the base and the corrected field. In the preliminary mode with a date
        /// entered it annualises the shown value. A code outside the four leaves the label
        /// unchanged, and a null value does nothing at all.
        /// </summary>
        private void Mutatoszam_cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            using (Context context = new Context(Felvitel_Cegek.Connstring))
            {
                var selectedMMerlegkod = mutatoszam_cmb.SelectedValue as string;

                if (selectedMMerlegkod != null)
                {
                    switch (selectedMMerlegkod)
                    {
                        case "Eksor_e107":
                            atfogoLenyegLabel.Content = "Átfogó lényegesség(1% - 3%):";
                            break;

                        case "Eksor_a009":
                            atfogoLenyegLabel.Content = "Átfogó lényegesség(5% - 10%):";
                            break;

                        case "Msor_e112":
                            atfogoLenyegLabel.Content = "Átfogó lényegesség(1% - 3%):";
                            break;

                        case "Msor_s004":
                            atfogoLenyegLabel.Content = "Átfogó lényegesség(3% - 5%):";
                            break;
                    }

                    // Queried directly by code instead of being taken from the combo row; with no
                    // matching row FirstOrDefault yields 0.
                    mutatoAlapErtek = context.Database.SqlQuery<decimal>("SELECT MEgyenlegE FROM MentettMerleg where MEvszam=@p0 and MMerlegkod=@p1", MainWindow.aktualYear, selectedMMerlegkod).FirstOrDefault();
                    // The N format adds group separators and two decimals; the later handlers
                    // parse this text back with decimal.Parse, which accepts those separators
                    // under the same culture.
                    MutatoSzErtek_txt.Text = mutatoAlapErtek.ToString("N");
                    // Copying the base into korrekcio_ertek_txt lets the chain continue even when
                    // no correction percentage is entered.
                    korrekcio_ertek_txt.Text = MutatoSzErtek_txt.Text;

                    // Itt mutatja a módosított lényegességet, ha van kitöltve a dátum
                    if (DokumentNew.Eljaras.Contains("ElozetesLenyeg") && !string.IsNullOrEmpty(datum_txt.Text))
                    {
                        // The text must pass two checks: a culture-dependent TryParse first, then
                        // the exact yyyy.MM.dd parse below.
                        if (!IsValidDate(datum_txt.Text.TrimEnd('.'), out _))
                        {
                            CustomMessageBox.ShowOK("Kérem, hogy adja meg a könyvelés utolsó dátumát.", "", "Rendben");
                            return;
                        }

                        // Dashes become dots so that both separators satisfy the exact pattern.
                        if (!DateTime.TryParseExact(datum_txt.Text.TrimEnd('.').Replace("-", "."), "yyyy.MM.dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedEndDate))
                        {
                            CustomMessageBox.ShowOK("Kérem, hogy adja meg a könyvelés utolsó dátumát.", "", "Rendben");
                            return;
                        }
                        EndDate = parsedEndDate;

                        StartDate = new DateTime(EndDate.Year, 1, 1);
                        // Example: an end date 73 days after the year's first day gives days 73
                        // and a factor 365 / 73 = 5, so a balance of 1,000,000 is shown as
                        // 5,000,000.00. An end date on the year's first day gives 0 and skips the
                        // scaling; this path leaves diff unchanged.
                        decimal days = (decimal)(EndDate - StartDate).TotalDays;

                        if (days != 0)
                        {
                            // Scales the displayed text, which at this point still holds the
                            // unscaled base written just above.
                            MutatoSzErtek_txt.Text = (decimal.Parse(MutatoSzErtek_txt.Text) * (365 / days)).ToString("N");
                            korrekcio_ertek_txt.Text = MutatoSzErtek_txt.Text;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates the date, stores EndDate, StartDate and diff, and rescales the base from
        /// mutatoAlapErtek. Text that is not yyyy.MM.dd makes ParseExact throw, and an end date on
        /// the year's first day makes 365 / diff divide by zero after diff has already been set to
        /// 0; the catch turns both into the date prompt.
        /// </summary>
        private void datum_txt_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Trailing dots are removed from the box itself, so a typed final dot does not remain.
            datum_txt.Text = datum_txt.Text.TrimEnd('.');
            try
            {
                if (!IsValidDate(datum_txt.Text.TrimEnd('.'), out _))
                {
                    CustomMessageBox.ShowOK("Kérem, hogy adja meg a könyvelés utolsó dátumát.", "", "Rendben");
                    return;
                }

                EndDate = DateTime.ParseExact(datum_txt.Text.TrimEnd('.').Replace("-", "."), "yyyy.MM.dd", CultureInfo.InvariantCulture);

                StartDate = new DateTime(EndDate.Year, 1, 1);
                // With both dates at midnight, TotalDays counts the days between them, so the end
                // day itself is not counted.
                diff = (decimal)(EndDate - StartDate).TotalDays;

                if (!string.IsNullOrEmpty(MutatoSzErtek_txt.Text))
                {
                    // The unscaled saved base is scaled on every focus loss, so leaving the
                    // field again gives the same result.
                    MutatoSzErtek_txt.Text = (mutatoAlapErtek * (365 / diff)).ToString("N");
                    korrekcio_ertek_txt.Text = MutatoSzErtek_txt.Text;
                }
            }
            catch
            {
                CustomMessageBox.ShowOK("Kérem, hogy adja meg a könyvelés utolsó dátumát.", "", "Rendben");
            }
        }

        /// <summary>
        /// Wraps DateTime.TryParse, which follows the current culture; both callers discard the
        /// parsed value and use only the result.
        /// </summary>
        private static bool IsValidDate(string dateString, out DateTime date)
        {
            return DateTime.TryParse(dateString, out date);
        }

        /// <summary>
        /// Adds a percentage of the shown base to it and writes the sum to korrekcio_ertek_txt.
        /// Example: base 5,000,000.00 with 10 gives 5,000,000 + 500,000 = 5,500,000.00, and -10
        /// lowers it to 4,500,000.00. An empty percentage leaves the corrected value as it stands.
        /// </summary>
        private void Korrekcio_OnLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removing % lets the user type either 10% or 10; the stripped text stays in the
                // box.
                korrekcioSzaz_txt.Text = korrekcioSzaz_txt.Text.Replace("%", "");

                // In the preliminary mode nothing is computed until a date entry has set diff to a
                // nonzero day count.
                if (DokumentNew.Eljaras.Contains("ElozetesLenyeg") && diff == decimal.Zero)
                {
                    CustomMessageBox.ShowOK("Kérem, hogy adja meg a könyvelés utolsó dátumát.", "", "Rendben");
                    return;
                }

                if (!string.IsNullOrEmpty(korrekcioSzaz_txt.Text))
                {
                    // Only whole numbers pass this check, so 2.5 is rejected with a message; the
                    // parsed int is not used, and the computation parses the text again as
                    // decimal.
                    if (int.TryParse(korrekcioSzaz_txt.Text, out int szazalek))
                    {
                        // The base is parsed from the displayed N-formatted text, so the
                        // calculation uses the two-decimal display value.
                        decimal korrekcio = decimal.Parse(MutatoSzErtek_txt.Text) * (decimal.Parse(korrekcioSzaz_txt.Text) / 100);
                        decimal currentValue = decimal.Parse(MutatoSzErtek_txt.Text);
                        currentValue += korrekcio;
                        korrekcio_ertek_txt.Text = currentValue.ToString("N");
                    }
                    else
                    {
                        CustomMessageBox.ShowOK("Kérjük, érvényes számot adjon meg.", "", "Rendben");
                    }
                }
            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowOK("A következő probléma lépette fel: " + ex.Message, "", "Rendben");
            }
        }

        /// <summary>
        /// Applies the percentage to korrekcio_ertek_txt, rounds to whole units and copies the
        /// result to modositasok_ertek_txt, so the later handlers start from the unadjusted amount.
        /// Example: 5,500,000 with 2 gives 110,000. An empty or non-numeric percentage makes
        /// decimal.Parse throw and the catch shows the message. Boxes further down the chain are
        /// not recomputed here.
        /// </summary>
        private void Atfogo_OnLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                atfogoSzaz_txt.Text = atfogoSzaz_txt.Text.Replace("%", "");

                if (DokumentNew.Eljaras.Contains("ElozetesLenyeg") && diff == decimal.Zero)
                {
                    CustomMessageBox.ShowOK("Kérem, hogy adja meg a könyvelés utolsó dátumát.", "", "Rendben");
                    return;
                }

                // Math.Round with no mode rounds half to even, so 12.5 becomes 12 and 13.5 becomes
                // 14.
                atfogo_leny_ertek_txt.Text = Math.Round(decimal.Parse(korrekcio_ertek_txt.Text) * (decimal.Parse(atfogoSzaz_txt.Text) / 100), 0).ToString("N");
                modositasok_ertek_txt.Text = atfogo_leny_ertek_txt.Text;
            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowOK("A következő probléma lépette fel: " + ex.Message, "", "Rendben");
            }
        }

        /// <summary>
        /// Adjusts the overall amount by a signed percentage, atfogo + atfogo × percent / 100,
        /// without rounding. Example: 110,000 with -10 gives 99,000.00. Unlike the correction,
        /// decimal percentages such as 2.5 are accepted here.
        /// </summary>
        private void modosito_OnLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                modositasokSzaz_txt.Text = modositasokSzaz_txt.Text.Replace("%", "");

                if (DokumentNew.Eljaras.Contains("ElozetesLenyeg") && diff == decimal.Zero)
                {
                    CustomMessageBox.ShowOK("Kérem, hogy adja meg a könyvelés utolsó dátumát.", "", "Rendben");
                    return;
                }

                if (!string.IsNullOrEmpty(modositasokSzaz_txt.Text))
                {
                    if (decimal.TryParse(modositasokSzaz_txt.Text, out decimal szazalek))
                    {
                        // Both the adjustment and the starting amount are parsed from
                        // atfogo_leny_ertek_txt, so a value edited by hand in that box becomes the
                        // basis.
                        decimal atfogo = decimal.Parse(atfogo_leny_ertek_txt.Text) * (decimal.Parse(modositasokSzaz_txt.Text) / 100);
                        decimal currentValue = decimal.Parse(atfogo_leny_ertek_txt.Text);
                        currentValue += atfogo;
                        modositasok_ertek_txt.Text = currentValue.ToString("N");
                    }
                    else
                    {
                        CustomMessageBox.ShowOK("Kérjük, érvényes számot adjon meg.", "", "Rendben");
                    }
                }
            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowOK("A következő probléma lépette fel: " + ex.Message, "", "Rendben");
            }
        }

        /// <summary>
        /// Takes the percentage of modositasok_ertek_txt and rounds to whole units; example: 99,000
        /// with 75 gives 74,250. This handler and the next two have no date check and all read the
        /// same adjusted amount, so their order does not matter.
        /// </summary>
        private void Vegrehajtasi_OnLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                vegrehajtSzaz_txt.Text = vegrehajtSzaz_txt.Text.Replace("%", "");
                vegrehajt_ertek_txt.Text = Math.Round(decimal.Parse(modositasok_ertek_txt.Text) * (decimal.Parse(vegrehajtSzaz_txt.Text) / 100), 0).ToString("N");
            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowOK("A következő probléma lépette fel: " + ex.Message, "", "Rendben");
            }
        }

        /// <summary>
        /// Same calculation on elhanyhibaSzaz_txt; example: 99,000 with 5 gives 4,950.
        /// </summary>
        private void Elhanyagolhato_OnLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                elhanyhibaSzaz_txt.Text = elhanyhibaSzaz_txt.Text.Replace("%", "");
                elh_hiba_ertek_txt.Text = Math.Round(decimal.Parse(modositasok_ertek_txt.Text) * (decimal.Parse(elhanyhibaSzaz_txt.Text) / 100), 0).ToString("N");
            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowOK("A következő probléma lépette fel: " + ex.Message, "", "Rendben");
            }
        }

        /// <summary>
        /// Same calculation on egyedilegJelentosSzaz_txt; an empty percentage makes decimal.Parse
        /// throw and is reported through the catch.
        /// </summary>
        private void EgyedilegJelentos_OnLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                egyedilegJelentosSzaz_txt.Text = egyedilegJelentosSzaz_txt.Text.Replace("%", "");
                egyedilegJelentos_ertek_txt.Text = Math.Round(decimal.Parse(modositasok_ertek_txt.Text) * (decimal.Parse(egyedilegJelentosSzaz_txt.Text) / 100), 0).ToString("N");
            }
            catch (Exception ex)
            {
                CustomMessageBox.ShowOK("A következő probléma lépette fel: " + ex.Message, "", "Rendben");
            }
        }

        /// <summary>
        /// Saves the File_mentes row bound to the text box through SaveData. The empty catch drops
        /// every failure, so a save that throws shows no message.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                var textBox = sender as TextBox;
                File_mentes fileMentes = (File_mentes)textBox.DataContext;
                if (textBox != null && textBox.DataContext is File_mentes)
                {
                    SaveData(fileMentes);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Serialises the whole document as RTF into DataResponse before saving, so the stored
        /// answer keeps its formatting. Unlike TextBox_LostFocus, exceptions from the save are not
        /// caught here.
        /// </summary>
        private void RichTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var richTextBox = sender as RichTextBox;
            // Only rich-text boxes bound to a File_mentes row are saved; any other sender is
            // ignored.
            if (richTextBox != null && richTextBox.DataContext is File_mentes)
            {
                File_mentes fileMentes = (File_mentes)richTextBox.DataContext;
                TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);

                // The RTF bytes are decoded as UTF-8 into the string field.
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    textRange.Save(memoryStream, DataFormats.Rtf);
                    fileMentes.DataResponse = Encoding.UTF8.GetString(memoryStream.ToArray());
                }
                SaveData(fileMentes);
            }
        }

        /// <summary>
        /// Depth-first, pre-order search of the visual tree: each child is tested before its own
        /// descendants, and the first match is returned. It returns null when nothing matches, and
        /// only elements already in the visual tree can be found.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t)
                {
                    return t;
                }

                T childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null)
                {
                    return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Attaches the row as new when Id is 0 and as modified otherwise, then writes it with any
        /// sign-off updates in one SaveChanges. It requires the current work program to have a row
        /// whose question contains Készítette; without one the message is shown and SaveChanges is
        /// never reached, so the edit is not written.
        /// </summary>
        private void SaveData(File_mentes fileMentes)
        {
            using (Context context = new Context(Felvitel_Cegek.Connstring))
            {
                // Marking the entry Modified writes every property of the row, not only the
                // changed ones.
                if (fileMentes.Id == 0)
                {
                    context.Entry(fileMentes).State = System.Data.Entity.EntityState.Added;
                }
                else
                {
                    context.Entry(fileMentes).State = System.Data.Entity.EntityState.Modified;
                }

                try
                {
                    // Contains matches any question holding the word, such as the Készítette: row
                    // that AdatImport_Click adds with type AR.
                    var file_mentes_creator = context.File_mentes.Where(x => x.MunkaProgId == DokumentNew.Munkpid && x.DataQuestion.Contains("Készítette")).FirstOrDefault();

                    if (file_mentes_creator == null)
                    {
                        CustomMessageBox.ShowOK("Nincs a munkaprogramban Készítette sor.", "", "Rendben");
                        return;
                    }

                    // While that row's answer is empty, it is filled from the MunkaProgId -1 row
                    // whose question contains Könyvvizsgáló Neve, and the same text is pushed into
                    // the first list item's text box; this repeats on every save until the answer
                    // is non-empty.
                    if (string.IsNullOrEmpty(file_mentes_creator.DataResponse) && string.IsNullOrEmpty(file_mentes_creator.DataResponse))
                    {
                        var file_mentes_contractor = context.File_mentes.Where(x => x.MunkaProgId == -1 && x.DataQuestion.Contains("Könyvvizsgáló Neve")).FirstOrDefault();

                        file_mentes_creator.DataResponse = file_mentes_contractor?.DataResponse;
                        // ContainerFromIndex returns null for an item without a generated
                        // container, which skips the on-screen updates and the Készült write
                        // below.
                        ListBoxItem item = Feladatok.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                        if (item != null)
                        {
                            TextBox txtBox = FindVisualChild<TextBox>(item);
                            if (txtBox != null)
                            {
                                txtBox.Text = file_mentes_contractor?.DataResponse;
                            }
                            ListBoxItem item2 = Feladatok.ItemContainerGenerator.ContainerFromIndex(1) as ListBoxItem;
                            TextBox txtBox2 = FindVisualChild<TextBox>(item2);
                            if (txtBox2 != null)
                            {
                                // Current date-time text with spaces removed, cut to ten
                                // characters; its shape depends on the current culture's date
                                // format.
                                txtBox2.Text = DateTime.Now.ToString().Replace(" ", "").Substring(0, 10);
                            }

                            // The work program's row whose question contains Készült gets the same
                            // date text in the database.
                            context.File_mentes.Where(x => x.MunkaProgId == DokumentNew.Munkpid && x.DataQuestion.Contains("Készült")).FirstOrDefault().DataResponse = DateTime.Now.ToString().Replace(" ", "").Substring(0, 10);
                        }
                    }
                    // One SaveChanges writes the attached row together with any sign-off changes
                    // made above.
                    context.SaveChanges();
                }
                catch (System.Data.Entity.Validation.DbEntityValidationException ex)
                {
                    // Validation failures are only written to the console and leave the row
                    // unsaved; other exceptions leave this method.
                    foreach (var validationErrors in ex.EntityValidationErrors)
                    {
                        foreach (var validationError in validationErrors.ValidationErrors)
                        {
                            Console.WriteLine("Property: " + validationError.PropertyName + " Error: " + validationError.ErrorMessage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Syncs the toolbar with the selection. GetPropertyValue returns UnsetValue when the
        /// selection mixes values, and each check treats that as unchecked.
        /// </summary>
        private void rtbEditor_SelectionChanged(object sender, RoutedEventArgs e)
        {
            RichTextBox rtb = (RichTextBox)sender;

            object temp = rtb.Selection.GetPropertyValue(Inline.FontWeightProperty);
            // A toggle is checked only when the whole selection has exactly that value.
            btnBold.IsChecked = (temp != DependencyProperty.UnsetValue) && (temp.Equals(FontWeights.Bold));

            temp = rtb.Selection.GetPropertyValue(Inline.FontStyleProperty);
            btnItalic.IsChecked = (temp != DependencyProperty.UnsetValue) && (temp.Equals(FontStyles.Italic));

            temp = rtb.Selection.GetPropertyValue(Inline.TextDecorationsProperty);
            btnUnderline.IsChecked = (temp != DependencyProperty.UnsetValue) && (temp.Equals(TextDecorations.Underline));

            // This paints the selected text with the current brush on every selection change, not
            // only when a color is picked.
            rtb.Selection.ApplyPropertyValue(Inline.ForegroundProperty, brush);

            //CmbFontFamily
            temp = rtb.Selection.GetPropertyValue(Inline.FontFamilyProperty);
            cmbFontFamily.SelectedItem = temp;

            //CmbFontSize
            temp = rtb.Selection.GetPropertyValue(Inline.FontSizeProperty);
            // The size shown is the property value's text as returned by GetPropertyValue.
            cmbFontSize.Text = temp.ToString();
        }

        private void cmbFontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //so basically, are we focused on a richTextBox? if so then set the FontFamily to
            //to the value selected in the FontFamily ComboBox
            if (cmbFontFamily.SelectedItem != null
                   && lastFocusedRichTextBox != null)
            {
                lastFocusedRichTextBox.Selection.ApplyPropertyValue(Inline.FontFamilyProperty, cmbFontFamily.SelectedItem);
            }
        }

        /// <summary>
        /// Passes the typed text as the size; the empty catch drops text that ApplyPropertyValue
        /// cannot use, so partial input raises no error.
        /// </summary>
        private void cmbFontSize_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (cmbFontFamily.SelectedItem != null
                   && lastFocusedRichTextBox != null)
            {
                try
                {
                    lastFocusedRichTextBox.Selection.ApplyPropertyValue(Inline.FontSizeProperty, cmbFontSize.Text);
                }
                catch
                { }
            }
        }

        private void rtbEditor_GotFocus(object sender, RoutedEventArgs e)
        {
            // Remembered so that toolbar changes still reach this box after focus moves to a
            // toolbar control.
            this.lastFocusedRichTextBox = (sender as RichTextBox);
        }

        /// <summary>
        /// Rebuilds the brush only for entries with a hex value; ColorConverter parses that text
        /// into a Color.
        /// </summary>
        private void ColorCmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ColorCmb.SelectedItem is ColorInfo selectedColorInfo && selectedColorInfo.HexValue != null)
            {
                // Átalakítjuk a Color objektumot SolidColorBrush-á
                var szin = (Color)ColorConverter.ConvertFromString(selectedColorInfo.HexValue);
                brush = new SolidColorBrush(szin);
            }
        }

        /// <summary>
        /// Uses a Windows Forms RichTextBox to parse the RTF and returns its plain text.
        /// </summary>
        public static string GetPlainTextFromRtf(string rtfText)
        {
            var rtb = new System.Windows.Forms.RichTextBox { Rtf = rtfText };
            return rtb.Text;
        }

        /// <summary>
        /// Replaces the current work program's rows with the chosen worksheet. Steps run in order:
        /// a trial open of the file, overwrite confirmation, deletion of non-AR rows, reading up to
        /// three columns per sheet row with the first row skipped, row checks, insertion, and a
        /// reload through LenyegVMUpdate. An empty sheet stops the import before anything is
        /// deleted.
        /// </summary>
        private void AdatImport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // Set default file extension
            openFileDialog.DefaultExt = ".xlsx";

            // Filter and view only .xlsx files and all files
            openFileDialog.Filter = "XLSX Files (*.xlsx)|*.xlsx|All files (*.*)|*.*";

            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    // Opening and closing the stream only tests access; any failure, such as the
                    // file being open in another program, ends the import with the message.
                    using (FileStream fileStream = new FileStream(openFileDialog.FileName, FileMode.Open))
                    {
                    }
                }
                catch
                {
                    CustomMessageBox.ShowOK("A fájl meg van nyitva. A folytatáshoz kérem, hogy zárja be ezt a fájlt.", "", "Rendben");
                    return;
                }
                using (Context context = new Context(Felvitel_Cegek.Connstring))
                {
                    // The question is asked only when the work program already has rows; answering
                    // No leaves everything unchanged.
                    if (context.File_mentes.Where(x => x.MunkaProgId == DokumentNew.Munkpid).Count() > 0)
                    {
                        MessageBoxResult valasz = CustomMessageBox.ShowYesNo("Ez a művelet a jelenlegi Munkaprogram felülírásával jár. Biztosan végrehajtja ezt a műveletet?", "", "Igen", "Nem");
                        if (valasz == MessageBoxResult.No)
                        {
                            return;
                        }
                    }
                    MainWindow mm = (MainWindow)Application.Current.MainWindow;
                    mm.KurzorWait();

                    // Staging table: each imported row holds the question, answer and type text,
                    // plus tech, the zero-based data-row index used in messages.
                    DataTable tet = new DataTable("tet");

                    tet.Columns.Add(new DataColumn("DataQuestion", typeof(string)));
                    tet.Columns.Add(new DataColumn("DataResponse", typeof(string)));
                    tet.Columns.Add(new DataColumn("DocType", typeof(string)));
                    tet.Columns.Add(new DataColumn("tech", typeof(int)));

                    List<ExcelRange> result = new List<ExcelRange>();
                    // Only the first worksheet of the workbook is read.
                    ExcelWorksheet wsMatrix = new ExcelPackage(new FileInfo(openFileDialog.FileName)).Workbook.Worksheets.First();

                    // Dimension is null for a sheet with no cells.
                    ExcelAddressBase dimension = wsMatrix.Dimension;

                    if (dimension == null)
                    {
                        mm.KurzorNull();
                        CustomMessageBox.ShowOK("A munkalap üres.", "", "Rendben");
                        return;
                    }

                    // Rows typed "AR" survive the wipe. All other rows of this work program are
                    // deleted once the sheet is known to have content, so a later failure leaves
                    // them deleted.
                    context.File_mentes.RemoveRange(context.File_mentes.Where(x => x.MunkaProgId == DokumentNew.Munkpid && x.Type1 != "AR").ToList());
                    context.SaveChanges();

                    int rows = dimension.Rows;
                    int columns = dimension.Columns;

                    // Collects cells row by row, at most three per row, so each row's question,
                    // answer and type arrive as consecutive triples.
                    for (int i = 1; i <= rows; i++)
                    {
                        for (int j = 1; j <= Math.Min(3, columns); j++)
                        {
                            ExcelRange cell = wsMatrix.Cells[i, j];
                            result.Add(cell);
                        }
                    }

                    // counter counts cells within the current triple; counter2 numbers finished
                    // triples, starting at 0 for the first row under the header.
                    int counter = 1;
                    int counter2 = 0;
                    string eredmeny = "";
                    // Az első 3 objektum figyelmen kívül hagyása
                    foreach (ExcelRange cell in result.Skip(3))
                    {
                        // Cell texts are joined with đ as separator; after the third cell the
                        // triple index is appended and the text is split into the four column
                        // values. A cell whose text contains đ yields more values than the table
                        // has columns.
                        eredmeny += cell != null ? cell.Text + "đ" : "đ";

                        // counter is 3 on every third cell; it is reset to 0 here and the
                        // increment below brings it back to 1 for the next triple.
                        if (counter % 3 == 0)
                        {
                            counter = 0;
                            eredmeny += counter2.ToString();

                            var eredmenyek = eredmeny.Split('đ');

                            // Rows.Add takes the values in column order: DataQuestion,
                            // DataResponse, DocType, then the index as tech.
                            tet.Rows.Add(eredmenyek);
                            counter = 0;
                            eredmeny = "";
                            counter2++;
                        }
                        counter++;
                    }
                    // Rows without a question are dropped. Deleting a newly added row removes it
                    // from the collection at once, so the loop walks backwards to keep unvisited
                    // indices valid.
                    for (int i = tet.Rows.Count - 1; i >= 0; i--)
                    {
                        if (tet.Rows[i]["DataQuestion"].ToString() == "")
                        {
                            tet.Rows[i].Delete();
                        }
                    }
                    // AcceptChanges commits the table state before the type check reads the rows.
                    tet.AcceptChanges();

                    // A blank type only shows a notice; the row is still imported and gets DocType
                    // 5 below. The sheet row number is tech + 2 because index 0 is the first row
                    // under the header: tech 4 is reported as row 6.
                    for (int i = tet.Rows.Count - 1; i >= 0; i--)
                    {
                        if (tet.Rows[i]["DocType"].ToString().Trim() == "")
                        {
                            int rowNum = int.Parse(tet.Rows[i]["tech"].ToString());
                            MainWindow mw = (MainWindow)Application.Current.MainWindow;
                            mw.KurzorNull();
                            CustomMessageBox.ShowOK(string.Format("Nincs megadva a Dokumentum típus a következő sorban: " + (rowNum + 2).ToString()), "", "Rendben");
                        }
                    }

                    // With fewer than two remaining rows nothing is inserted, while the deletion
                    // above has already been saved.
                    if (tet.Rows.Count > 1)
                    {
                        // DocType comes from the first matching substring, case-sensitively:
                        // válasz gives 1, kérdés 2, Cím 3, Fejléc 4 and anything else 5. A type
                        // text holding both válasz and kérdés therefore maps to 1.
                        List<File_mentes> vmi = tet.AsEnumerable()
                     .Select(a => new File_mentes
                     {
                         MunkaProgId = DokumentNew.Munkpid,
                         Path = DokumentNew.file_Name,
                         DataQuestion = a.Field<string>("DataQuestion").ToString().Trim(),
                         DataResponse = !string.IsNullOrEmpty(a.Field<string>("DataResponse").ToString().Trim()) ? a.Field<string>("DataResponse").ToString().Trim() : "",
                         DocType = (a.Field<string>("DocType").ToString().Contains("válasz") ? 1 :
                         (a.Field<string>("DocType").ToString().Contains("kérdés") ? 2 :
                         (a.Field<string>("DocType").ToString().Contains("Cím") ? 3 :
                         (a.Field<string>("DocType").ToString().Contains("Fejléc") ? 4 : 5))))
                     })
                           .ToList();

                        // The four "AR" sign-off rows are added here only when this work program
                        // has no "AR" row yet.
                        if (context.File_mentes.Where(x => x.MunkaProgId == DokumentNew.Munkpid && x.Type1 == "AR").FirstOrDefault() == null)
                        {
                            List<File_mentes> arValtozasok = new List<File_mentes>()
                            {
                                new File_mentes() { MunkaProgId = DokumentNew.Munkpid, Path = DokumentNew.file_Name, DocType=4, DataQuestion="Készítette:", Type1="AR"},
                                new File_mentes() { MunkaProgId = DokumentNew.Munkpid, Path = DokumentNew.file_Name, DocType=4, DataQuestion="Készült:", Type1="AR"},
                                new File_mentes() { MunkaProgId = DokumentNew.Munkpid, Path = DokumentNew.file_Name, DocType=4, DataQuestion="Ellenőrizte:", Type1="AR"},
                                new File_mentes() { MunkaProgId = DokumentNew.Munkpid, Path = DokumentNew.file_Name, DocType=4, DataQuestion="Ellenőrizve:", Type1="AR"}
                            };

                            // These AR rows carry the Készítette: and Készült: questions that
                            // SaveData looks up.
                            context.File_mentes.AddRange(arValtozasok);
                        }

                        // The imported rows are saved in the same SaveChanges as any new AR rows.
                        context.File_mentes.AddRange(vmi);
                        context.SaveChanges();
                    }

                    // The reload runs even when nothing was inserted, so the list then shows only
                    // the rows that survived the deletion.
                    LenyegVMUpdate();

                    MainWindow mw1 = (MainWindow)Application.Current.MainWindow;
                    mw1.KurzorNull();
                }
            }
        }

        /// <summary>
        /// Reloads the static LenyegVM.Items with every row of the current work program, then calls
        /// LenyegAlapja to refill and reselect the base list and show the grid. The ItemsSource
        /// reset makes the list display the reloaded collection.
        /// </summary>
        private void LenyegVMUpdate()
        {
            using (Context context = new Context(Felvitel_Cegek.Connstring))
            {
                // Clearing the static collection empties every view bound to LenyegVM.Items.
                LenyegVM.Items.Clear();

                var mentettSorok = context.File_mentes.Where(x => x.MunkaProgId == DokumentNew.Munkpid).ToList();

                foreach (var item in mentettSorok)
                {
                    LenyegVM.Items.Add(item);
                }

                LenyegAlapja();

                Feladatok.ItemsSource = null;
                Feladatok.ItemsSource = LenyegVM.Items;
            }
        }

        /// <summary>
        /// Writes the base, the period and the chain's results into File_mentes by question text,
        /// using the (előzetes) questions in the preliminary mode. Saving is refused while
        /// elh_hiba_ertek_txt is empty; the other boxes are written as they stand, so an empty one
        /// is stored as an empty value or a bare percent sign. LenyegVM.UpdateItems and
        /// DataRefreshService.NotifyDataRefreshed run only after all writes.
        /// </summary>
        private void Mentes_Click(object sender, RoutedEventArgs e)
        {
            using (Context context = new Context(Felvitel_Cegek.Connstring))
            {
                if (!string.IsNullOrEmpty(elh_hiba_ertek_txt.Text))
                {
                    if (DokumentNew.Eljaras.Contains("ElozetesLenyeg"))
                    {
                        // The year end is written as the current year followed by .12.31.
                        UpdateFileMentesItems("A beszámoló fordulónapja", true, MainWindow.aktualYear + ".12.31");
                        // The period is StartDate and EndDate in short date format, so it reflects
                        // the last accepted date entry.
                        UpdateFileMentesItems("Figyelembe vett időszak (előzetes)", true, StartDate.ToShortDateString() + " - " + EndDate.ToShortDateString());
                    }
                    else
                    {
                        UpdateFileMentesItems("A beszámoló fordulónapja", true, MainWindow.aktualYear + ".12.31");
                        UpdateFileMentesItems("Figyelembe vett időszak", true, MainWindow.aktualYear + ".01.01 - " + MainWindow.aktualYear + ".12.31");
                    }

                    // Resetting the label first means that with no selection or an unknown code
                    // both the label and the rationale phrase stay empty.
                    selectedMMerlegSorNev_1 = "";
                    string deli = "";
                    if (mutatoszam_cmb.SelectedItem != null)
                    {
                        // Each of the four codes gets a label for the base and a closing phrase
                        // for the rationale text.
                        switch (((Ixnenex.Model.MentettMerleg)mutatoszam_cmb.SelectedItem).MMerlegkod)
                        {
                            case "Eksor_e107":
                                selectedMMerlegSorNev_1 = "az Értékesítés nettó árbevétele";
                                deli = "az árbevétel érdekli.";
                                break;

                            case "Eksor_a009":
                                selectedMMerlegSorNev_1 = "az Adózás előtti eredmény";
                                deli = "az adózás előtti eredmény érdekli.";
                                break;

                            case "Msor_e112":
                                selectedMMerlegSorNev_1 = "az Összes eszköz";
                                deli = "az eszközök értéke érdekli.";
                                break;

                            case "Msor_s004":
                                selectedMMerlegSorNev_1 = "a Saját tőke";
                                deli = "a saját tőke nagysága érdekli.";
                                break;
                        }
                        // The label and the amount go to separate questions; the amount is the
                        // displayed, possibly annualised MutatoSzErtek_txt text.
                        if (DokumentNew.Eljaras.Contains("ElozetesLenyeg"))
                        {
                            UpdateFileMentesItems("Lényegesség alapja (előzetes)", false, selectedMMerlegSorNev_1);
                            UpdateFileMentesItems("Lényegesség alap összege (előzetes)", false, MutatoSzErtek_txt.Text);
                        }
                        else
                        {
                            UpdateFileMentesItems("Lényegesség alapja", false, selectedMMerlegSorNev_1);
                            UpdateFileMentesItems("Lényegesség alap összege", false, MutatoSzErtek_txt.Text);
                        }
                    }
                    if (DokumentNew.Eljaras.Contains("ElozetesLenyeg"))
                    {
                        UpdateFileMentesItems("Átfogó lényegesség % (előzetes)", false, atfogoSzaz_txt.Text + " %");
                        UpdateFileMentesItems("Átfogó lényegesség értéke (előzetes)", false, atfogo_leny_ertek_txt.Text);
                        // In the preliminary mode an empty correction or modifier percentage is
                        // stored as a fixed sentence instead of a bare percent sign.
                        UpdateFileMentesItems("Korrekció % (előzetes)", false, korrekcioSzaz_txt.Text != "" ? korrekcioSzaz_txt.Text + " %" : "Konkrét értéket használtam");
                        UpdateFileMentesItems("Korrekció értéke (előzetes)", false, korrekcio_ertek_txt.Text);
                        // The rationale joins the base label, the overall percentage and the
                        // phrase chosen above into one sentence.
                        UpdateFileMentesItems("Átfogó lényegesség indoklása (előzetes)", true,
                            "Szakmai megítélésünk alapján úgy döntöttünk, hogy a lényegességet  \r\n" +
                             selectedMMerlegSorNev_1 + " " + atfogoSzaz_txt.Text + " %-ára alapozzuk, mert úgy ítéljük meg, hogy a beszámoló felhasználóit leginkább " + deli);
                        UpdateFileMentesItems("Módosító tényezők % (előzetes)", false, modositasokSzaz_txt.Text != "" ? modositasokSzaz_txt.Text + " %" : "Konkrét értéket használtam");
                        UpdateFileMentesItems("Módosító tényezőkkel korrigált érték (előzetes)", false, modositasok_ertek_txt.Text);
                        UpdateFileMentesItems("Végrehajtási lényegesség % (előzetes)", false, vegrehajtSzaz_txt.Text + " %");
                        UpdateFileMentesItems("Végrehajtási lényegesség értéke (előzetes)", false, vegrehajt_ertek_txt.Text);
                        UpdateFileMentesItems("Egyedileg jelentős tétel % (előzetes)", false, egyedilegJelentosSzaz_txt.Text + " %");
                        UpdateFileMentesItems("Egyedileg jelentős tétel összege (előzetes)", false, egyedilegJelentos_ertek_txt.Text);
                        UpdateFileMentesItems("E. elhanyagolható hiba % (előzetes)", false, elhanyhibaSzaz_txt.Text + " %");
                        UpdateFileMentesItems("E. elhanyagolható hiba értéke (előzetes)", false, elh_hiba_ertek_txt.Text);
                    }
                    else
                    {
                        UpdateFileMentesItems("Átfogó lényegesség %", false, atfogoSzaz_txt.Text + " %");
                        UpdateFileMentesItems("Átfogó lényegesség értéke", false, atfogo_leny_ertek_txt.Text);
                        UpdateFileMentesItems("Átfogó lényegesség indoklása", true,
                            "Szakmai megítélésünk alapján úgy döntöttünk, hogy a lényegességet  \r\n" +
                             selectedMMerlegSorNev_1 + " " + atfogoSzaz_txt.Text + " %-ára alapozzuk, mert úgy ítéljük meg, hogy a beszámoló felhasználóit leginkább " + deli);
                        // Outside the preliminary mode the modifier percentage always gets the %
                        // suffix, even when empty.
                        UpdateFileMentesItems("Módosító tényezők %", false, modositasokSzaz_txt.Text + " %");
                        UpdateFileMentesItems("Módosító tényezőkkel korrigált érték", false, modositasok_ertek_txt.Text);
                        UpdateFileMentesItems("Végrehajtási lényegesség %", false, vegrehajtSzaz_txt.Text + " %");
                        UpdateFileMentesItems("Végrehajtási lényegesség értéke", false, vegrehajt_ertek_txt.Text);
                        UpdateFileMentesItems("Egyedileg jelentős tétel %", false, egyedilegJelentosSzaz_txt.Text + " %");
                        UpdateFileMentesItems("Egyedileg jelentős tétel összege", false, egyedilegJelentos_ertek_txt.Text);
                        UpdateFileMentesItems("E. elhanyagolható hiba %", false, elhanyhibaSzaz_txt.Text + " %");
                        UpdateFileMentesItems("E. elhanyagolható hiba értéke", false, elh_hiba_ertek_txt.Text);
                    }

                    LenyegVM.UpdateItems();

                    DataRefreshService.NotifyDataRefreshed();
                }
                else
                {
                    CustomMessageBox.ShowOK("Itt az összes értéket meg kell adni, csak akkor tudom menteni az adatokat.", "", "Rendben");
                    return;
                }
            }
        }

        /// <summary>
        /// Sets DataResponse on every row whose question equals updateQuestion exactly, in every
        /// work program, which includes any MunkaProgId -1 row that MI_Click later reads. Each
        /// change is saved separately, so an error midway leaves the earlier rows updated. A
        /// question with no matching row changes nothing.
        /// </summary>
        public void UpdateFileMentesItems(string updateQuestion, bool MunkaProgId, string updateValue)
        {
            using (Context context = new Context(Felvitel_Cegek.Connstring))
            {
                var fileItems = context.File_mentes.Where(x => x.DataQuestion == updateQuestion).ToList();
                if (fileItems != null)
                {
                    foreach (var item in fileItems)
                    {
                        item.DataResponse = updateValue;
                        context.SaveChanges(); // Mentés minden frissítés után
                    }
                }
            }
        }

        /// <summary>
        /// Tries an exclusive read open; an IOException, including a missing file, counts as
        /// locked. Other exception types, such as UnauthorizedAccessException, reach the caller.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            try
            {
                using (FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    stream.Close();
                }
            }
            catch (IOException ex)
            {
                // the file is unavailable because it is:
                // still being written to
                // or being processed by another thread
                // or does not exist (has already been processed)
                return true;
            }

            //file is not locked
            return false;
        }

        /// <summary>
        /// Asks for a .docx path, passes the work program id and path to
        /// RtfToDocxConverter.GenerateDocument and shows the string it returns as the message.
        /// </summary>
        private void Excel_export(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "docx files (*.docx)|*.docx|All files (*.*)|*.*";
            saveFileDialog.Title = "File neve";
            saveFileDialog.FileName = "Munkaprogram";
            if (saveFileDialog.ShowDialog() == true)
            {
                using (Context context = new Context(Felvitel_Cegek.Connstring))
                {
                    // The converter uses this context, which is disposed when the using block ends
                    // after GenerateDocument returns.
                    _documentGenerator = new RtfToDocxConverter(context);
                    CustomMessageBox.ShowOK(_documentGenerator.GenerateDocument(DokumentNew.Munkpid, saveFileDialog.FileName), "", "Értem");
                }
            }
        }

        /// <summary>
        /// Inserts spaces between groups of three digits while a number is typed, for up to ten
        /// digits. Each branch removes the spaces and regroups so the groups fall from the right:
        /// 1234 becomes 1 234, 1 2345 becomes 12 345, and 123 4567 becomes 1 234 567. Setting Text
        /// raises this handler again, so pasted digits are regrouped step by step until no pattern
        /// matches, as in 12345, then 1 2345, then 12 345. Longer or mixed text matches no branch
        /// and is left alone.
        /// </summary>
        private void Separator_x(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            string text = textBox.Text;
            // Each pattern is tested only against the start of the text, and the first branch that
            // matches wins.
            if (new Regex(@"^\d\d\d\d").IsMatch(text))
            {
                text = Regex.Replace(text, "^.", text[0].ToString() + " ");
                textBox.Text = text;
                // Moving the caret to the end keeps typing at the end after the text is replaced.
                textBox.Select(textBox.Text.Length, 0);
            }
            else if (new Regex(@"^\d\s\d\d\d\d").IsMatch(text))
            {
                text = text.Replace(" ", "");
                text = Regex.Replace(text, "^..", text[0].ToString() + text[1].ToString() + " ");
                textBox.Text = text;
                textBox.Select(textBox.Text.Length, 0);
            }
            else if (new Regex(@"^\d\d\s\d\d\d\d").IsMatch(text))
            {
                text = text.Replace(" ", "");
                text = Regex.Replace(text, "^...", text[0].ToString() + text[1].ToString() + text[2].ToString() + " ");
                textBox.Text = text;
                textBox.Select(textBox.Text.Length, 0);
            }
            else if (new Regex(@"^\d\d\d\s\d\d\d\d").IsMatch(text))
            {
                text = text.Replace(" ", "");
                text = Regex.Replace(text, "^.\\d\\d\\d", text[0].ToString() + " " + text[1].ToString() + text[2].ToString() + text[3].ToString() + " ");
                textBox.Text = text;
                textBox.Select(textBox.Text.Length, 0);
            }
            else if (new Regex(@"^\d\s\d\d\d\s\d\d\d\d").IsMatch(text))
            {
                text = text.Replace(" ", "");
                text = Regex.Replace(text, "^\\d\\d\\d\\d\\d", text[0].ToString() + text[1].ToString() + " " + text[2].ToString() + text[3].ToString() + text[4].ToString() + " ");
                textBox.Text = text;
                textBox.Select(textBox.Text.Length, 0);
            }
            else if (new Regex(@"^\d\d\s\d\d\d\s\d\d\d\d").IsMatch(text))
            {
                text = text.Replace(" ", "");
                text = Regex.Replace(text, "^\\d\\d\\d\\d\\d\\d", text[0].ToString() + text[1].ToString() + text[2].ToString() + " " + text[3].ToString() + text[4].ToString() + text[5].ToString() + " ");
                textBox.Text = text;
                textBox.Select(textBox.Text.Length, 0);
            }
            else if (new Regex(@"^\d\d\d\s\d\d\d\s\d\d\d\d").IsMatch(text))
            {
                text = text.Replace(" ", "");
                text = Regex.Replace(text, "^\\d\\d\\d\\d\\d\\d\\d", text[0].ToString() + " " + text[1].ToString() + text[2].ToString() + text[3].ToString() + " " + text[4].ToString() + text[5].ToString() + text[6].ToString() + " ");
                textBox.Text = text;
                textBox.Select(textBox.Text.Length, 0);
            }
        }

        /// <summary>
        /// Builds a prompt and puts it on the clipboard. In the preliminary mode it needs a saved
        /// overall amount under MunkaProgId -1 and sends it with the company name and base label.
        /// Otherwise it needs saved balances for the current and the previous year, computes eight
        /// ratios into Ratios and sends them as a tab-separated table with the saved Végrehajtási
        /// lényegesség értéke answer.
        /// </summary>
        private void MI_Click(object sender, RoutedEventArgs e)
        {
            using (Context context = new Context(Felvitel_Cegek.Connstring))
            {
                // The year is kept as text; prevYear is derived from it for the previous-year
                // queries.
                string aktYear = MainWindow.aktualYear;
                int prevYear = 0;
                if (aktYear != null)
                {
                    // A non-numeric year would throw here. Without a year, the previous year
                    // stays 0.
                    prevYear = int.Parse(aktYear) - 1;
                }
                int msCount = context.Database.SqlQuery<int>(@"
                SELECT Count(MEvszam)  FROM MentettMerleg where MMerlegkod = 'Msor_e133' ").FirstOrDefault();

                // The preliminary mode builds its prompt from saved answers only and returns
                // without computing any ratio.
                if (DokumentNew.Eljaras.Contains("ElozetesLenyeg"))
                {
                    StringBuilder sb1 = new StringBuilder();

                    // The overall amount comes from the MunkaProgId -1 row; a missing row and an
                    // empty answer both stop with the same message.
                    var AtfogoLenyegesseg = context.File_mentes.FirstOrDefault(x => x.MunkaProgId == -1 && x.DataQuestion == "Átfogó lényegesség értéke (előzetes)");
                    if (AtfogoLenyegesseg == null)
                    {
                        CustomMessageBox.ShowOK("Kérem készítse el a vállalkozás lényegességének meghatározását és mentese el az értékekeket.", "", "Rendben");
                        return;
                    }
                    if (string.IsNullOrEmpty(AtfogoLenyegesseg.DataResponse))
                    {
                        CustomMessageBox.ShowOK("Kérem készítse el a vállalkozás lényegességének meghatározását és mentese el az értékekeket.", "", "Rendben");
                        return;
                    }

                    // The company name and the Főtevékenység answer are looked up under
                    // MunkaProgId -1, the owner id SaveData also uses for its Könyvvizsgáló Neve
                    // lookup.
                    var CegNeve = context.File_mentes.FirstOrDefault(x => x.MunkaProgId == -1 && x.DataQuestion == "A cég elnevezése");
                    var agazat = context.File_mentes.FirstOrDefault(x => x.MunkaProgId == -1 && x.DataQuestion == "Főtevékenység");
                    string[] agazatsorok = null;
                    if (agazatsorok != null && agazat != null)
                    {
                        agazatsorok = agazat.DataResponse.Split('|');
                    }

                    // A missing company-name row falls back to a placeholder text; atfogoSzaz_txt
                    // is inserted as typed.
                    sb1.AppendLine("A " + (CegNeve != null ? CegNeve.DataResponse : " (Itt a cég nevét lehet megadni) ") +
                        " fő tevékenységi köre: " + (agazatsorok != null ? agazatsorok[2] : "(A fő tevékenység kitöltendő)") + ".\r\n" +
                        "A könyvvizsgálati dokumentációmban a választott mutatószám az " + selectedMMerlegSorNev_1 + ". Ennek vettem a " + atfogoSzaz_txt.Text + "-át és ez alapján az Átfogó lényegességként " + AtfogoLenyegesseg.DataResponse + " ezer forintot határoztam meg.\r\nKérlek az Iparági sajátosságok alapján a PRISMA módszerrel értékeld át a lényegesség összegét és indokold meg a javaslatod.\r\n");

                    try
                    {
                        // SetText is tried up to five times with 100 ms pauses, since it can throw
                        // COMException while another process holds the clipboard; the first
                        // success ends the loop. Other exceptions reach the outer catch and are
                        // shown with their stack trace.
                        System.Windows.Clipboard.Clear();

                        for (int i = 0; i < 5; i++)
                        {
                            try
                            {
                                // SetText goes through the application dispatcher, so the
                                // clipboard call runs on the UI thread.
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    System.Windows.Clipboard.SetText(sb1.ToString());
                                });
                                break; // Sikeres másolás esetén kilépünk a ciklusból
                            }
                            catch (System.Runtime.InteropServices.COMException wd)
                            {
                                System.Threading.Thread.Sleep(100); // Várakozás 100 ms
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show("Hiba történt: " + ex.Message + "\n\nStack Trace: " + ex.StackTrace);
                    }
                    CustomMessageBox.ShowOK("Vágólapra tettem a kérést, amit Ctrl + V-vel illeszthet be a promt-ba.", "", "Rendben");
                    return;
                }

                // Both years need a MentettMerleg row of type 2 before any ratio is computed; the
                // years are compared as text.
                var current = context.MentettMerleg.FirstOrDefault(x => x.MTipus == "2" && x.MEvszam == aktYear);
                var prev = context.MentettMerleg.FirstOrDefault(x => x.MTipus == "2" && x.MEvszam == prevYear.ToString());
                if (current == null || prev == null)
                {
                    CustomMessageBox.ShowOK("Még nincsenek mentve az idei és a múlt évi mérlegek.", "", "Rendben");
                    return;
                }

                // Cleared first so that repeated clicks do not append a second set of ratios.
                Ratios.Clear();

                // Each ratio query returns one row: CurrentValue uses @p0, the current year, and
                // PreviousValue uses @p1, the previous year. Sums of type 1 rows are cast to FLOAT
                // so the division is not integer division. A zero denominator yields NULL, and a
                // code with no rows also yields NULL because its SUM is NULL and dividing by NULL
                // gives NULL.
                Ratios.Add(context.Database
                   .SqlQuery<FinancialRatio>(@"
SELECT
Name = 'Likviditási ráta (Forgóeszközök / Rövid lejáratú kötelezettségek)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_r015' 
                AND MTipus = 1
                AND MEvszam = @p0) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_f010'
               AND MTipus = 1
               AND MEvszam = @p0) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg 
             WHERE MMerlegkod = 'Msor_r015'
               AND MTipus = 1
               AND MEvszam = @p0)
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_r015' 
                AND MTipus = 1
                AND MEvszam = @p1) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_f010'
               AND MTipus = 1
               AND MEvszam = @p1) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg 
             WHERE MMerlegkod = 'Msor_r015'
               AND MTipus = 1
               AND MEvszam = @p1)
    END AS PreviousValue
", aktYear, prevYear.ToString())
                   .FirstOrDefault());

                // The quick ratio's zero check tests the denominator (short-term liabilities).
                Ratios.Add(context.Database
                   .SqlQuery<FinancialRatio>(@"
SELECT Name = 'Gyorsráta ((Forgóeszközök-Készletek) / Rövid lejáratú kötelezettségek)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_r015'
                AND MTipus = 1
                AND MEvszam = @p0) = 0 THEN NULL
        ELSE
            ((SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_f010'
                AND MTipus = 1
                AND MEvszam = @p0) -
             (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_k046'
                AND MTipus = 1
                AND MEvszam = @p0)) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_r015'
               AND MTipus = 1
               AND MEvszam = @p0)
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_r015'
                AND MTipus = 1
                AND MEvszam = @p1) = 0 THEN NULL
        ELSE
            ((SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_f010'
                AND MTipus = 1
                AND MEvszam = @p1) -
             (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_k046'
                AND MTipus = 1
                AND MEvszam = @p1)) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_r015'
               AND MTipus = 1
               AND MEvszam = @p1)
    END AS PreviousValue
", aktYear, prevYear.ToString())
                   .FirstOrDefault());

                // Msor_k066 over Msor_e112, with the zero check on the Msor_e112 sum.
                Ratios.Add(context.Database
                   .SqlQuery<FinancialRatio>(@"
SELECT Name = 'Eladósodottsági mutató (Kötelezettségek / Mérlegfőösszeg)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = @p0) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_k066'
               AND MTipus = 1
               AND MEvszam = @p0) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = @p0)
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = @p1) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_k066'
               AND MTipus = 1
               AND MEvszam = @p1) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = @p1)
    END AS PreviousValue
", aktYear, prevYear.ToString())
                   .FirstOrDefault());

                // Msor_s004 over Msor_e112, with the zero check on the Msor_e112 sum.
                Ratios.Add(context.Database
                   .SqlQuery<FinancialRatio>(@"
SELECT Name = 'Saját tőke arány (Saját tőke / Mérlegfőösszeg)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = @p0) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_s004'
               AND MTipus = 1
               AND MEvszam = @p0) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = @p0)
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = @p1) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_s004'
               AND MTipus = 1
               AND MEvszam = @p1) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = @p1)
    END AS PreviousValue
", aktYear, prevYear.ToString())
                   .FirstOrDefault());

                // Eksor_a012 over Eksor_e107, with the zero check on the Eksor_e107 sum.
                Ratios.Add(context.Database
                   .SqlQuery<FinancialRatio>(@"
SELECT Name = 'Árbevétel-arányos nyereség (ROS) (Adózott eredmény / Értékesítés nettó árbevétele)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Eksor_e107'
                AND MTipus = 1
                AND MEvszam = @p0) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = @p0) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_e107'
               AND MTipus = 1
               AND MEvszam = @p0)
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Eksor_e107'
                AND MTipus = 1
                AND MEvszam = @p1) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = @p1) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_e107'
               AND MTipus = 1
               AND MEvszam = @p1)
    END AS PreviousValue
", aktYear, prevYear.ToString())
                   .FirstOrDefault());

                // Eksor_a012 over Msor_e112, with the zero check on the Msor_e112 sum.
                Ratios.Add(context.Database
                   .SqlQuery<FinancialRatio>(@"
SELECT Name = 'Eszközarányos nyereség (ROA) (Adózott eredmény / Eszközök összesen)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = @p0) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = @p0) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = @p0)
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = @p1) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = @p1) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = @p1)
    END AS PreviousValue
                ", aktYear, prevYear.ToString())
                   .FirstOrDefault());

                // Eksor_a012 over Msor_s004, with the zero check on the Msor_s004 sum.
                Ratios.Add(context.Database
                   .SqlQuery<FinancialRatio>(@"
SELECT Name = 'Sajáttőke-arányos nyereség (ROE) (Adózott eredmény / Saját tőke)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_s004'
                AND MTipus = 1
                AND MEvszam = @p0) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = @p0) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_s004'
               AND MTipus = 1
               AND MEvszam = @p0)
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_s004'
                AND MTipus = 1
                AND MEvszam = @p1) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_a012'
               AND MTipus = 1
               AND MEvszam = @p1) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_s004'
               AND MTipus = 1
               AND MEvszam = @p1)
    END AS PreviousValue
                ", aktYear, prevYear.ToString())
                   .FirstOrDefault());

                // Eksor_e107 over Msor_e112, with the zero check on the Msor_e112 sum.
                Ratios.Add(context.Database
                   .SqlQuery<FinancialRatio>(@"
SELECT Name = 'Eszközforgási sebesség (Értékesítés nettó árbevétele / Eszközök összesen)',
    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = @p0) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_e107'
               AND MTipus = 1
               AND MEvszam = @p0) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = @p0)
    END AS CurrentValue,

    CASE
        WHEN (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
              FROM MentettMerleg
              WHERE MMerlegkod = 'Msor_e112'
                AND MTipus = 1
                AND MEvszam = @p1) = 0 THEN NULL
        ELSE
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Eksor_e107'
               AND MTipus = 1
               AND MEvszam = @p1) /
            (SELECT SUM(CAST(MEgyenlegHUF AS FLOAT))
             FROM MentettMerleg
             WHERE MMerlegkod = 'Msor_e112'
               AND MTipus = 1
               AND MEvszam = @p1)
    END AS PreviousValue
                ", aktYear, prevYear.ToString())
                   .FirstOrDefault());

                StringBuilder sb = new StringBuilder();

                // Reads the Végrehajtási lényegesség értéke answer that a non-preliminary save
                // writes; a missing or empty one stops before anything is copied, although Ratios
                // has already been refilled.
                var Lenyegesseg = context.File_mentes.FirstOrDefault(x => x.MunkaProgId == -1 && x.DataQuestion == "Végrehajtási lényegesség értéke");
                if (Lenyegesseg == null)
                {
                    CustomMessageBox.ShowOK("Kérem készítse el a vállalkozás lényegességének meghatározását és mentese el az értékekeket.", "", "Rendben");
                    return;
                }
                if (string.IsNullOrEmpty(Lenyegesseg.DataResponse))
                {
                    CustomMessageBox.ShowOK("Kérem készítse el a vállalkozás lényegességének meghatározását és mentese el az értékekeket.", "", "Rendben");
                    return;
                }

                // The prompt names both years so the two value columns can be told apart: aktYear
                // is the current year and prevYear the one before.
                sb.AppendLine("Ennek a cégnek a könyvvizsgálati dokumentációmban " +
                "Végrehajtási lényegességként " + Lenyegesseg.DataResponse + " ezer forintot határoztam meg." +
                " Kérlek az alábbi mutatószámok alapján értékeld át és indokold is meg a javaslatod.\r\n" +
                "Vedd figyelembe a magyar általános gazdasági helyzetet is és ennek megfelelően készítsd el a javaslatod. \r\n" +
                "A Tárgyév a " + aktYear + "-as adatok az ElőzőÉv a " + prevYear.ToString() + "-es adatokat tartalmazza.\r\n");

                sb.AppendLine();
                // Header and rows are tab-separated, with the previous year before the current
                // year, matching the header's column order.
                sb.AppendLine("Név\tElőzőÉv\tTárgyév");

                foreach (var ratio in Ratios)
                {
                    // Values use the default ToString formatting of the ratio properties.
                    sb.AppendLine(string.Format("{0}\t{1}\t{2}", ratio.Name, ratio.PreviousValue, ratio.CurrentValue));
                }
                try
                {
                    System.Windows.Clipboard.Clear();

                    for (int i = 0; i < 5; i++)
                    {
                        try
                        {
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                System.Windows.Clipboard.SetText(sb.ToString());
                            });
                            // Here the confirmation is shown inside the loop, right after a
                            // successful SetText.
                            CustomMessageBox.ShowOK("A kérést a vágólapra másoltam. Kérem, hogy a Ctrl + V-vel másolja ezeket az adatokat valamelyik  Mesterséges Intelligencia promtjába.", "", "Rendben");

                            break; // Sikeres másolás esetén kilépünk a ciklusból
                        }
                        catch (System.Runtime.InteropServices.COMException wd)
                        {
                            System.Threading.Thread.Sleep(100); // Várakozás 100 ms
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("Hiba történt: " + ex.Message + "\n\nStack Trace: " + ex.StackTrace);
                }
            }
        }
    }
}
