/*
 * Two window event handlers. One copies the fields of the row selected in beruhDataGrid into the
 * input controls and stores its BeoSzamlakTetelid in BeoSzamlakTetel_Id. The other flips the
 * shared eszk_felvitel_lathato flag and shows or hides Eszkozok_felvitel_Grid, moving EszkozokGrid
 * to make room.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Office2016.Drawing.Command;
using ExcelDataReader;
using Microsoft.Win32.TaskScheduler;
using Microsoft.Web.WebView2;
using System.Net.Http.Headers;
using System.IO.Compression;
using System.Printing;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using RadioButton = System.Windows.Controls.RadioButton;

namespace Ixnenex
{
    public partial class TargyiEszkoz : Window
    {
        private void ElokeszitesRogziteshez_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Members are bound at runtime. A null selection, a missing member or a failed
                // conversion throws into the empty catch, so fields already assigned keep their
                // new values.
                dynamic item = beruhDataGrid.SelectedItem;
                if (item.VevoSzallJelzes == "S")
                {
                    BeoSzamlakTetel_Id = item.BeoSzamlakTetelid;
                    szallito.Text = item.EladoNev;
                    eszkneve.Text = item.Termeknev;
                    mennyiseg.Text = item.Menny;
                    megyseg.Text = item.Mertekegys;
                    bizszam.Text = item.Szlasorszam;
                    // "#,0" rounds to a whole number and groups thousands by the current culture,
                    // e.g. 1234567.6 gives "1,234,568" under en-US.
                    bekertek.Text = string.Format("{0:#,0}", item.Vegosszeghuf);
                    bekdt.SelectedDate = item.Teljdatum;
                    aktivalasdt.SelectedDate = item.Teljdatum;
                }
            }
            catch
            {

            }
        }

        private void btn_eszkozfelvitel_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips the flag, so the two blocks below alternate.
            if (!eszk_felvitel_lathato)
            {
                eszk_felvitel_lathato = true;
            }
            else
            {
                eszk_felvitel_lathato = false;
            }
            if (eszk_felvitel_lathato == true)
            {
                // Column 4 plus span 6 still ends at column 10, like column 2 plus span 8 below,
                // so only the left edge moves.
                EszkozokGrid.SetValue(Grid.ColumnProperty, 4);
                EszkozokGrid.SetValue(Grid.ColumnSpanProperty, 6);
                Eszkozok_felvitel_Grid.Visibility = Visibility.Visible;
                Eszkozok_felvitelScv.Visibility = Visibility.Visible;
            }
            if (eszk_felvitel_lathato == false)
            {
                EszkozokGrid.SetValue(Grid.ColumnProperty, 2);
                EszkozokGrid.SetValue(Grid.ColumnSpanProperty, 8);
                // Hidden keeps the controls' layout space, unlike Collapsed.
                Eszkozok_felvitel_Grid.Visibility = Visibility.Hidden;
                Eszkozok_felvitelScv.Visibility = Visibility.Hidden;
            }
        }
    }
}
