using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;

namespace Ixnenex
{
    public partial class Lekerdezes_Merleg : Window
    {
        /// <summary>
        /// Builds the balance sheet and P&amp;L from the ledger extract pasted for the year in
        /// ExcelFkEv (FokIdeigl) when it holds rows, else from the trial balance (Fok), with the
        /// accounts mapped to lines in Fokonyv and the reclassification entries (AdatAtsorolas,
        /// Cel) added; the previous year's saved sheet gives the ElozoEv column.
        /// </summary>
        private void MerlegOsszeallitas()
        {
            // An empty ExcelFkEv falls back to the main window's year. A value that is not a
            // number skips the date and previous-year step below.
            string ev = string.IsNullOrEmpty(ExcelFkEv.Text) ? MainWindow.aktualYear : ExcelFkEv.Text;
            // When the pasted extract holds any row it replaces the trial balance whole, whatever
            // year it was pasted for, so the two sources are never mixed.
            var forras = _context.FokIdeigl.Any()
                ? _context.FokIdeigl.Select(x => new { x.fk, x.fkn, x.t, x.k }).ToList()
                : _context.Fok.Select(x => new { x.fk, x.fkn, x.t, x.k }).ToList();
            tetel_l = forras.Select(x => new MerlegSorok { Fokszam = x.fk, Foknev = x.fkn, Tartozik = x.t ?? 0, Kovetel = x.k ?? 0 }).ToList();
            // Returns the first row for the account and adds a zero row when it is missing, so a
            // reclassification can target an account with no balance. With duplicate account
            // numbers only the first row receives amounts.
            MerlegSorok Szamla(string fk, string fkn)
            {
                var sz = tetel_l.FirstOrDefault(x => x.Fokszam == fk);
                if (sz == null)
                {
                    sz = new MerlegSorok { Fokszam = fk, Foknev = fkn, Tartozik = 0, Kovetel = 0 };
                    tetel_l.Add(sz);
                }
                return sz;
            }
            // Each entry adds Ossz to the debit of Tfk and to the credit of Kfk. For example, Ossz
            // 500 raises both by 500, and a null Ossz adds nothing.
            foreach (var a in _context.AdatAtsorolas.Where(x => x.Cel).ToList())
            {
                Szamla(a.Tfk, a.Tfkn).Tartozik += a.Ossz ?? 0;
                Szamla(a.Kfk, a.Kfkn).Kovetel += a.Ossz ?? 0;
            }
            // Accounts with no mapping or with an empty code keep a null Merlegkod.
            var lekepzes = _context.Fokonyv.Where(x => x.MerlegKod != null && x.MerlegKod != "").ToList();
            foreach (var sz in tetel_l)
            {
                var f = lekepzes.FirstOrDefault(x => x.Fokszam == sz.Fokszam);
                if (f != null)
                {
                    sz.Merlegkod = f.MerlegKod;
                    sz.Csoport = f.Csoport;
                    sz.Athelyezes = f.Athelyezes;
                }
            }

            Osszesitett = MerlegSema.Osszeallitas(tetel_l,
                nev => _context.FokonyviSzamlak.Where(x => x.MerlegO == nev).Select(x => x.MerlegKod).FirstOrDefault(),
                out Merlegtetel_tartalma);
            Osszesitettx = MerlegSema.Egyszerusitett(Osszesitett);

            if (int.TryParse(ev, out int evszam))
            {
                kezdo_datum = new DateTime(evszam, 1, 1);
                zaro_datum = new DateTime(evszam, 12, 31);
                string elozo = (evszam - 1).ToString();
                Elozo_ev = _context.MentettMerleg.Where(x => x.MEvszam == elozo).ToList();
                // Saved rows of MTipus "0" feed the annual list and "1" the simplified one. A line
                // with no saved row gets a null ElozoEv.
                foreach (var sor in Osszesitett)
                    sor.ElozoEv = Elozo_ev.FirstOrDefault(x => x.MTipus == "0" && x.MMerlegkod == sor.Merlegkod)?.MEgyenlegE;
                foreach (var sor in Osszesitettx)
                    sor.ElozoEv = Elozo_ev.FirstOrDefault(x => x.MTipus == "1" && x.MMerlegkod == sor.Merlegkod)?.MEgyenlegE;
            }

            tetelekDataGrid.ItemsSource = MainWindow.MerlegTipus == 1 ? Osszesitettx : Osszesitett;
            // With chkLenyeg only the lines above materiality (kodok, from chkLenyeg_Click) are listed.
            tartalomDataGrid.ItemsSource = chkLenyeg.IsChecked == true ? Merlegtetel_tartalma.Where(x => kodok.Contains(x.Merlegkod)).ToList() : Merlegtetel_tartalma;
        }

        /// <summary>
        /// Recomputes the totals of the shown sheet after a line's thousands were changed by hand.
        /// </summary>
        private void Merleg_Ujraszamitas()
        {
            // Only the list of the current MerlegTipus is recomputed, and Refresh makes the grid
            // show the changed values.
            MerlegSema.Ujraszamitas(MainWindow.MerlegTipus == 1 ? Osszesitettx : Osszesitett, MainWindow.MerlegTipus);
            CollectionViewSource.GetDefaultView(tetelekDataGrid.ItemsSource).Refresh();
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// GetMonitorInfo fills this instance, and cbSize must hold the structure size before the
        /// call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor = new RECT();
            public RECT rcWork = new RECT();
            public int dwFlags = 0;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int flags;
        }

        /// <summary>
        /// These are the Win32 WMSZ edge codes that ResizeWindow adds to SC_SIZE, so they must not
        /// be renumbered.
        /// </summary>
        public enum ResizeDirection
        {
            Left = 1,
            Right = 2,
            Top = 3,
            TopLeft = 4,
            TopRight = 5,
            Bottom = 6,
            BottomLeft = 7,
            BottomRight = 8,
        }
    }
}
