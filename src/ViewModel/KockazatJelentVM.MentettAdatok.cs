/*
 * Loads the saved risk rows for the client selected in Felvitel_Cegek and the year in
 * MainWindow.aktualYear, passing a fixed list of ten codes, and turns each returned row into a
 * File_kockazat for binding. The fetch runs asynchronously through
 * App.Functions.MentettKockazatokLekerese. The mapping that follows fills in a default wherever a
 * row's flag or score was left unset, and derives a category label from two text fields. The saved
 * balance lines attached to each row are copied into a fresh collection. The current selection and
 * year are read at call time, so both must be set before the call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace Ixnenex.ViewModel {
    internal partial class KockazatJelentVM : INotifyPropertyChanged {
        /// <summary>
        /// Returns one File_kockazat per fetched row, in the order the fetch returned them.
        /// Wrapping the projection in a new ObservableCollection runs it fully before the method
        /// returns. Uszek compares the stored LenyegFeletti and AzonKockazat text with the exact,
        /// case-sensitive string "true". Both "true" gives "Jelentős", and "true" with "false"
        /// gives "Lényeges de nem jelentős". Any other pairing gives "Nem lényeges-nem jelentős",
        /// for example "false" with "true", "True" with "true", or a null AzonKockazat. Each nested
        /// MentettMerleg is rebuilt with only MMerlegkod, MMerlegSorNev and MEgyenlegE copied. The
        /// inner Select needs r.MentettMerleg to be non-null.
        /// </summary>
        private async Task<ObservableCollection<File_kockazat>> EgyedMentettTobbAdat(bool kapott_lenyeg_feletti) {
            // The ten codes are built fresh on every call and sent unchanged with the client and
            // year. Editing this list changes which saved rows the fetch is asked for. The mapping
            // below treats every returned row the same way, whatever its code.
            var kodok = new List<string> {
            "ALPMKT", "KFMTHS", "MTLAG", "FVLTZLMFNV", "ANYKAPFE",
            "KOVELSZ", "TOBB", "KEZFOG", "EMBKP", "ALTXPOL"
        };

            // The year is passed as the stored text of MainWindow.aktualYear.
            var result = await App.Functions.MentettKockazatokLekerese(Felvitel_Cegek.SelectedUgyfel, MainWindow.aktualYear, kodok);

            // The five column prefixes Elof, Telj, Pont, Elhat and Bes each follow identical
            // rules, keyed on their own _Leiras text. _rel ignores any stored value: it is null
            // when the text is null or empty, and true otherwise. _csalas and _jelentos keep a
            // stored true or false. Otherwise they become null for empty text and false when text
            // exists. The byte scores _Valosz, _Nagys and _Ered keep 0, 1 and 2. A stored 3 stays
            // 3 only when the text is empty, so Pont_Valosz 3 with Pont_Leiras "x" becomes 0. Any
            // other value becomes 3, so Pont_Valosz 7 gives 3 whatever the text.
            return new ObservableCollection<File_kockazat>(result.Select(r => new File_kockazat
            {
                Id = r.Id,
                Mkod = r.Mkod,
                Elof_Leiras = r.Elof_Leiras,
                Telj_Leiras = r.Telj_Leiras,
                Pont_Leiras = r.Pont_Leiras,
                Elhat_Leiras = r.Elhat_Leiras,
                Bes_Leiras = r.Bes_Leiras,

                Elof_rel = string.IsNullOrEmpty(r.Elof_Leiras) ? (bool?)null : true,
                Telj_rel = string.IsNullOrEmpty(r.Telj_Leiras) ? (bool?)null : true,
                Pont_rel = string.IsNullOrEmpty(r.Pont_Leiras) ? (bool?)null : true,
                Elhat_rel = string.IsNullOrEmpty(r.Elhat_Leiras) ? (bool?)null : true,
                Bes_rel = string.IsNullOrEmpty(r.Bes_Leiras) ? (bool?)null : true,

                Elof_csalas = r.Elof_csalas == true ? true : r.Elof_csalas == false ? false : string.IsNullOrEmpty(r.Elof_Leiras) ? (bool?)null : false,
                Telj_csalas = r.Telj_csalas == true ? true : r.Telj_csalas == false ? false : string.IsNullOrEmpty(r.Telj_Leiras) ? (bool?)null : false,
                Pont_csalas = r.Pont_csalas == true ? true : r.Pont_csalas == false ? false : string.IsNullOrEmpty(r.Pont_Leiras) ? (bool?)null : false,
                Elhat_csalas = r.Elhat_csalas == true ? true : r.Elhat_csalas == false ? false : string.IsNullOrEmpty(r.Elhat_Leiras) ? (bool?)null : false,
                Bes_csalas = r.Bes_csalas == true ? true : r.Bes_csalas == false ? false : string.IsNullOrEmpty(r.Bes_Leiras) ? (bool?)null : false,

                Elof_Valosz = r.Elof_Valosz == 0 ? (byte)0 :
                              r.Elof_Valosz == 1 ? (byte)1 :
                              r.Elof_Valosz == 2 ? (byte)2 :
                              r.Elof_Valosz == 3 ? (byte)(string.IsNullOrEmpty(r.Elof_Leiras) ? 3 : 0) :
                              (byte)3,
                Telj_Valosz = r.Telj_Valosz == 0 ? (byte)0 :
                              r.Telj_Valosz == 1 ? (byte)1 :
                              r.Telj_Valosz == 2 ? (byte)2 :
                              r.Telj_Valosz == 3 ? (byte)(string.IsNullOrEmpty(r.Telj_Leiras) ? 3 : 0) :
                              (byte)3,
                Pont_Valosz = r.Pont_Valosz == 0 ? (byte)0 :
                              r.Pont_Valosz == 1 ? (byte)1 :
                              r.Pont_Valosz == 2 ? (byte)2 :
                              r.Pont_Valosz == 3 ? (byte)(string.IsNullOrEmpty(r.Pont_Leiras) ? 3 : 0) :
                              (byte)3,
                Elhat_Valosz = r.Elhat_Valosz == 0 ? (byte)0 :
                               r.Elhat_Valosz == 1 ? (byte)1 :
                               r.Elhat_Valosz == 2 ? (byte)2 :
                               r.Elhat_Valosz == 3 ? (byte)(string.IsNullOrEmpty(r.Elhat_Leiras) ? 3 : 0) :
                               (byte)3,
                Bes_Valosz = r.Bes_Valosz == 0 ? (byte)0 :
                             r.Bes_Valosz == 1 ? (byte)1 :
                             r.Bes_Valosz == 2 ? (byte)2 :
                             r.Bes_Valosz == 3 ? (byte)(string.IsNullOrEmpty(r.Bes_Leiras) ? 3 : 0) :
                             (byte)3,

                Elof_Nagys = r.Elof_Nagys == 0 ? (byte)0 :
                             r.Elof_Nagys == 1 ? (byte)1 :
                             r.Elof_Nagys == 2 ? (byte)2 :
                             r.Elof_Nagys == 3 ? (byte)(string.IsNullOrEmpty(r.Elof_Leiras) ? 3 : 0) :
                             (byte)3,
                Telj_Nagys = r.Telj_Nagys == 0 ? (byte)0 :
                             r.Telj_Nagys == 1 ? (byte)1 :
                             r.Telj_Nagys == 2 ? (byte)2 :
                             r.Telj_Nagys == 3 ? (byte)(string.IsNullOrEmpty(r.Telj_Leiras) ? 3 : 0) :
                             (byte)3,
                Pont_Nagys = r.Pont_Nagys == 0 ? (byte)0 :
                             r.Pont_Nagys == 1 ? (byte)1 :
                             r.Pont_Nagys == 2 ? (byte)2 :
                             r.Pont_Nagys == 3 ? (byte)(string.IsNullOrEmpty(r.Pont_Leiras) ? 3 : 0) :
                             (byte)3,
                Elhat_Nagys = r.Elhat_Nagys == 0 ? (byte)0 :
                              r.Elhat_Nagys == 1 ? (byte)1 :
                              r.Elhat_Nagys == 2 ? (byte)2 :
                              r.Elhat_Nagys == 3 ? (byte)(string.IsNullOrEmpty(r.Elhat_Leiras) ? 3 : 0) :
                              (byte)3,
                Bes_Nagys = r.Bes_Nagys == 0 ? (byte)0 :
                            r.Bes_Nagys == 1 ? (byte)1 :
                            r.Bes_Nagys == 2 ? (byte)2 :
                            r.Bes_Nagys == 3 ? (byte)(string.IsNullOrEmpty(r.Bes_Leiras) ? 3 : 0) :
                            (byte)3,

                Elof_jelentos = r.Elof_jelentos == true ? true : r.Elof_jelentos == false ? false : string.IsNullOrEmpty(r.Elof_Leiras) ? (bool?)null : false,
                Telj_jelentos = r.Telj_jelentos == true ? true : r.Telj_jelentos == false ? false : string.IsNullOrEmpty(r.Telj_Leiras) ? (bool?)null : false,
                Pont_jelentos = r.Pont_jelentos == true ? true : r.Pont_jelentos == false ? false : string.IsNullOrEmpty(r.Pont_Leiras) ? (bool?)null : false,
                Elhat_jelentos = r.Elhat_jelentos == true ? true : r.Elhat_jelentos == false ? false : string.IsNullOrEmpty(r.Elhat_Leiras) ? (bool?)null : false,
                Bes_jelentos = r.Bes_jelentos == true ? true : r.Bes_jelentos == false ? false : string.IsNullOrEmpty(r.Bes_Leiras) ? (bool?)null : false,

                Elof_Ered = r.Elof_Ered == 0 ? (byte)0 :
                            r.Elof_Ered == 1 ? (byte)1 :
                            r.Elof_Ered == 2 ? (byte)2 :
                            r.Elof_Ered == 3 ? (byte)(string.IsNullOrEmpty(r.Elof_Leiras) ? 3 : 0) :
                            (byte)3,
                Telj_Ered = r.Telj_Ered == 0 ? (byte)0 :
                            r.Telj_Ered == 1 ? (byte)1 :
                            r.Telj_Ered == 2 ? (byte)2 :
                            r.Telj_Ered == 3 ? (byte)(string.IsNullOrEmpty(r.Telj_Leiras) ? 3 : 0) :
                            (byte)3,
                Pont_Ered = r.Pont_Ered == 0 ? (byte)0 :
                            r.Pont_Ered == 1 ? (byte)1 :
                            r.Pont_Ered == 2 ? (byte)2 :
                            r.Pont_Ered == 3 ? (byte)(string.IsNullOrEmpty(r.Pont_Leiras) ? 3 : 0) :
                            (byte)3,
                Elhat_Ered = r.Elhat_Ered == 0 ? (byte)0 :
                             r.Elhat_Ered == 1 ? (byte)1 :
                             r.Elhat_Ered == 2 ? (byte)2 :
                             r.Elhat_Ered == 3 ? (byte)(string.IsNullOrEmpty(r.Elhat_Leiras) ? 3 : 0) :
                             (byte)3,
                Bes_Ered = r.Bes_Ered == 0 ? (byte)0 :
                           r.Bes_Ered == 1 ? (byte)1 :
                           r.Bes_Ered == 2 ? (byte)2 :
                           r.Bes_Ered == 3 ? (byte)(string.IsNullOrEmpty(r.Bes_Leiras) ? 3 : 0) :
                           (byte)3,

                Uszek = r.LenyegFeletti == ("true") && r.AzonKockazat == ("true") ? "Jelentős" :
                        r.LenyegFeletti == ("true") && r.AzonKockazat == ("false") ? "Lényeges de nem jelentős" : "Nem lényeges-nem jelentős",
                LenyegFeletti = r.LenyegFeletti,
                AzonKockazat = r.AzonKockazat,

                //Merleg
                MentettMerleg = new ObservableCollection<MentettMerleg>(r.MentettMerleg.Select(mm => new MentettMerleg
                {
                    MMerlegkod = mm.MMerlegkod,
                    MMerlegSorNev = mm.MMerlegSorNev,
                    MEgyenlegE = mm.MEgyenlegE
                }))

            }));
        }

    }
}
