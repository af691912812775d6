/*
 * A data row that mostly holds plain auto-properties and raises PropertyChanged for only three of
 * them: EredetiSzlasorszam, Kivetel and Kimarad. Setting EredetiSzlasorszam also parses the text
 * into the numeric MennyisegRendezeshez. Kivetel and Kimarad notify only when their value actually
 * changes, while EredetiSzlasorszam notifies on every assignment.
 */
using System;
using System.ComponentModel;

namespace Ixnenex
{
    public class TetelekSor : INotifyPropertyChanged
    {
        public int BeolvSzamlakId { get; set; }
        public int BeolvSzamlakTetelId { get; set; }
        public string VevoSzallJelzes { get; set; }
        public int? BizonylatId { get; set; }
        public string Konyveles { get; set; }
        public string EredetiSzlasorszam
        {
            get { return _eredetiSzlasorszam; }
            // Raises the change event on every assignment, even when the value is the same.
            set
            {
                _eredetiSzlasorszam = value;
                // Próbáld meg konvertálni az EredetiSzlasorszam-t Double-re
                if (double.TryParse(value, out double result))
                {
                    MennyisegRendezeshez = result; // Ha sikerült a konverzió, állítsd be a MennyisegRendezeshez-t
                }
                else
                {
                    MennyisegRendezeshez = 0; // Ha nem sikerült, alapértelmezett érték
                }
                OnPropertyChanged("EredetiSzlasorszam");
            }
        }
        /// <summary>
        /// Only the EredetiSzlasorszam setter assigns this property, and it raises no
        /// PropertyChanged event of its own.
        /// </summary>
        public double MennyisegRendezeshez { get; private set; }
        private bool kivetel;
        /// <summary>
        /// Setting the current value again raises no event.
        /// </summary>
        public bool Kivetel { get { return kivetel; } set { if (kivetel != value) { kivetel = value; OnPropertyChanged("Kivetel"); } } }
        public string AdoKod { get; set; }
        public int SzlaJel { get; set; }
        public string Szlasorszam { get; set; }
        public string Szladatum { get; set; }
        public string Teljdatum { get; set; }
        public string LekDatum { get; set; }
        public DateTime? Esedekesseg { get; set; }
        public string Szamviteli { get; set; }
        public string TeljTol { get; set; }
        public string TeljIg { get; set; }
        public string Partner { get; set; }
        public string Elolegjel { get; set; }
        public string Penznem { get; set; }
        public string Fizetesi_mod { get; set; }
        public string Fiz_hatarido { get; set; }
        public string Teljidoszaktol { get; set; }
        public string Teljidoszakig { get; set; }
        public decimal? NettoAr { get; set; } 
        public string EredetiSzlaFelt { get; set; }
        public decimal? NettoArFelt { get; set; } 
        public decimal? Bruttoarhuf { get; set; }
        public decimal? Vegosszeg { get; set; }
        public decimal? VegOssz { get; set; }
        public string SzlasorszamRend { get; set; } // kell a rendezéshez
        public string SzladatumRend { get; set; } // kell a rendezéshez
        public string PartnerRend { get; set; } // kell a rendezéshez
        public string PenznemRend { get; set; } // kell a rendezéshez
        public string IdoszakosElszJelzes { get; set; }
        public bool? PenzugyiAfa { get; set; }
        public string KonyvelesiAzonosito { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Starts as null, so MennyisegRendezeshez stays 0 until the setter first runs.
        /// </summary>
        private string _eredetiSzlasorszam; // Backing field
        private bool kimarad;
        public bool Kimarad { get { return kimarad; } set { if (kimarad != value) { kimarad = value; OnPropertyChanged("Kimarad"); } } }
        protected void OnPropertyChanged(string name)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a null dereference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
