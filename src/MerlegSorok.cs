/*
 * Row types for ledger balances with every value optional. The first row also exposes a read-only
 * visibility derived from EgyenlegE, so a WPF view can show or hide a per-row button without
 * storing a separate flag.
 */
using Ixnenex;
using System;
using System.Runtime.CompilerServices;
using System.Windows;


namespace Ixnenex
{
    public class MerlegSorok
    {
        public string Fokszam { get; set; }
        public string Foknev { get; set; }
        public int? Merlegsor { get; set; }
        public string MerlegSorNev { get; set; }
        public decimal? Tartozik { get; set; }
        public decimal? Kovetel { get; set; }
        public decimal? EgyenlegE { get; set; }
        public decimal? EgyenlegHUF { get; set; }
        public decimal? ElozoEv { get; set; }
        public byte? Tipus { get; set; }
        public string Merlegkod { get; set; }
        public string Csoport { get; set; }
        public string Athelyezes { get; set; }
        /// <summary>
        /// Recomputed from EgyenlegE on every read rather than stored, so it always matches the
        /// current balance value.
        /// </summary>
        public Visibility ShowButton
        {
            get
            {
                // Only presence is tested: a balance of 0 still shows the button, and a missing
                // balance uses Collapsed rather than Hidden, so the button takes no layout space.
                if (EgyenlegE.HasValue)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
    }

    /// <summary>
    /// One row of a ledger extract pasted from Excel (Lekerdezes_Merleg.GetExcelClipboardData).
    /// </summary>
    public class MerlegSorokExcel
    {
        public string Fokszam { get; set; }
        public string Foknev { get; set; }
        public decimal? Tartozik { get; set; }
        public decimal? Kovetel { get; set; }
        public decimal? EgyenlegHUF { get; set; }
    }
}
