/*
 * Gives the windows a shared frame and an Excel export. Cimsor loads the user's style dictionary,
 * ties the border and title bar to the theme colour, and wires the minimize, maximize and close
 * buttons. ExcelMentes asks for a target file and writes a collection into a one-sheet workbook.
 * Neither keeps state between calls.
 */
using Microsoft.Win32;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace Ixnenex
{
    /// <summary>
    /// The title bar and the Excel export shared by several windows.
    /// </summary>
    public static class AblakSeged
    {
        public static void Cimsor(Window ablak, Border windowsborder, Grid windowtitle, Button MinimizeButton, Button MaximizeButton, Image MaxImage, Button CloseButton)
        {
            // A fresh instance, so each window gets the settings as saved when it opens.
            UserPreferences userPrefs = new UserPreferences();
            ablak.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            // Clearing first means a repeated call replaces the style instead of stacking a second
            // copy.
            ablak.Resources.MergedDictionaries.Clear();
            ablak.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Ixnenex;component/Styles/" + userPrefs.WindowStilus + ".xaml", UriKind.RelativeOrAbsolute) });
            // Resource references, not fixed brushes, so the border and title follow the colour
            // resource.
            windowsborder.SetResourceReference(Control.BorderBrushProperty, userPrefs.Alapszin);
            windowtitle.SetResourceReference(Control.BackgroundProperty, userPrefs.Alapszin);
            MinimizeButton.Click += (s, e) => ablak.WindowState = WindowState.Minimized;
            MaximizeButton.Click += (s, e) =>
            {
                ablak.WindowState = ablak.WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
                // The icon follows the new state: NagyMeret once maximized, NagyMeret1 once back
                // to normal.
                MaxImage.Source = new BitmapImage(new Uri(ablak.WindowState == WindowState.Maximized ? "/Ixnenex;component/Images/NagyMeret.png" : "/Ixnenex;component/Images/NagyMeret1.png", UriKind.RelativeOrAbsolute));
            };
            CloseButton.Click += (s, e) => ablak.Close();
            // The new style is based on the button's existing one, so only the hover background
            // changes.
            Style style = new Style(typeof(Button), CloseButton.Style);
            Trigger trigger = new Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
            // FindResource runs once, here, so the style dictionary merged above must already hold
            // this key or the call throws.
            trigger.Setters.Add(new Setter(Control.BackgroundProperty, ablak.FindResource(userPrefs.VilagosAlaszin)));
            style.Triggers.Add(trigger);
            CloseButton.Style = style;
        }

        /// <summary>
        /// Writes the rows to one sheet, a header from the property names, into a file the user picks.
        /// </summary>
        public static void ExcelMentes<T>(string nev, IEnumerable<T> sorok)
        {
            SaveFileDialog ExportDialog = new SaveFileDialog { Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*", Title = "Excel File mentése", FileName = nev };
            // A cancelled dialog or a null collection returns without writing anything and without
            // a message.
            if (ExportDialog.ShowDialog() != true || sorok == null)
            {
                return;
            }
            using (ExcelPackage pck = new ExcelPackage())
            {
                // The header row comes from the property names at A1, with the data rows below it.
                // The sheet gets the same name as the suggested file.
                pck.Workbook.Worksheets.Add(nev).Cells["A1"].LoadFromCollection(sorok, true);
                try
                {
                    // A write failure, such as a file locked by another program, is shown as a
                    // message instead of being thrown.
                    File.WriteAllBytes(ExportDialog.FileName, pck.GetAsByteArray());
                    CustomMessageBox.ShowOK("Kész!", "", "Értem");
                }
                catch (Exception ex)
                {
                    CustomMessageBox.ShowOK(ex.Message, "", "Rendben");
                }
            }
        }
    }
}
