/*
 * Backs a risk report view: it holds display copies of stored risk rows and keeps them in step
 * with toggle controls. InitializeAsync fills MainItems from EgyedMentettTobbAdat while IsLoading
 * is true, and only then subscribes to the shared RiskLevelChanged event. For each event,
 * OnRiskLevelChanged recomputes one area's result from its two scores with StateSzamitas and
 * writes it to the item. It then saves the change through SaveData_1 on a fresh database context
 * and swaps the item back into its list slot on the UI dispatcher so the view redraws. The five
 * areas Elof, Telj, Pont, Elhat and Bes follow the same pattern throughout.
 */
using Ixnenex.Model;
using Ixnenex.View;
using static Ixnenex.View.KockazatJelent;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;


namespace Ixnenex.ViewModel
{
    internal partial class KockazatJelentVM : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Backing list for MainItems. It is replaced whole on load and edited slot by slot after a
        /// toggle.
        /// </summary>
        private ObservableCollection<File_kockazat> _mainItems;
        private bool _isLoading;
        /// <summary>
        /// Each set raises PropertyChanged, so assigning a new collection makes bindings switch to
        /// it. Adds and replacements inside the collection are reported by the collection itself.
        /// </summary>
        public ObservableCollection<File_kockazat> MainItems
        {
            get => _mainItems;
            set
            {
                _mainItems = value;
                OnPropertyChanged(nameof(MainItems));
            }
        }
        /// <summary>
        /// Raised on each set so the view can show a busy state. InitializeAsync sets it true
        /// before loading and false afterwards.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the caller's name when no argument is given; the setters here
        /// pass nameof explicitly. With no handlers attached, the ?. skips the call.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        public KockazatJelentVM()
        {
            // Starts empty so bindings see a non-null list before InitializeAsync has finished.
            MainItems = [];
        }
        /// <summary>
        /// The flag is passed on to EgyedMentettTobbAdat. IsLoading is cleared in finally, so it
        /// returns to false even when loading throws. Because the subscription follows the await, a
        /// failed load leaves no handler attached, and the view then gets no risk-level updates.
        /// </summary>
        public async Task InitializeAsync(bool lenyeg_feletti)
        {
            IsLoading = true;
            try
            {
                MainItems = await EgyedMentettTobbAdat(lenyeg_feletti);
                // Subscribing after the assignment means the handler looks items up in the loaded
                // list, not in the initial empty one.
                EventAggregator.Instance.RiskLevelChanged += OnRiskLevelChanged;
            }
            finally
            {
                IsLoading = false;
            }
        }
        /// <summary>
        /// Handles a toggle change for one row. If the sender's DataContext is not a File_kockazat,
        /// the handler returns. The control name picks which area to recompute. A name ending in
        /// _Ered, or any unknown name, leaves state at 0 and the item unchanged here; SaveData_1
        /// then decides what to store.
        /// </summary>
        private void OnRiskLevelChanged(object sender, RiskLevelChangedEventArgs e)
        {
            File_kockazat itemToUpdate = e.DataContext as File_kockazat;
            if (itemToUpdate == null)
            {
                return;
            }
            {
                byte state = 0;
                // Example: toggling Togl_Elof_Nagys on an item with Elof_Valosz 1 and Elof_Nagys 1
                // gives StateSzamitas(1, 1) = 1. That value becomes Elof_Ered and is saved as both
                // Elof_Ered and Elof_Lenyeg.
                if (e.ControlName == "Togl_Elof_Valosz" || e.ControlName == "Togl_Elof_Nagys")
                {
                    state = StateSzamitas(itemToUpdate.Elof_Valosz, itemToUpdate.Elof_Nagys);
                    itemToUpdate.Elof_Ered = state;
                }
                else if (e.ControlName == "Togl_Telj_Valosz" || e.ControlName == "Togl_Telj_Nagys")
                {
                    state = StateSzamitas(itemToUpdate.Telj_Valosz, itemToUpdate.Telj_Nagys);
                    itemToUpdate.Telj_Ered = state;
                }
                else if (e.ControlName == "Togl_Pont_Valosz" || e.ControlName == "Togl_Pont_Nagys")
                {
                    state = StateSzamitas(itemToUpdate.Pont_Valosz, itemToUpdate.Pont_Nagys);
                    itemToUpdate.Pont_Ered = state;
                }
                else if (e.ControlName == "Togl_Elhat_Valosz" || e.ControlName == "Togl_Elhat_Nagys")
                {
                    state = StateSzamitas(itemToUpdate.Elhat_Valosz, itemToUpdate.Elhat_Nagys);
                    itemToUpdate.Elhat_Ered = state;
                }
                else if (e.ControlName == "Togl_Bes_Valosz" || e.ControlName == "Togl_Bes_Nagys")
                {
                    state = StateSzamitas(itemToUpdate.Bes_Valosz, itemToUpdate.Bes_Nagys);
                    itemToUpdate.Bes_Ered = state;
                }

                // Runs synchronously on the thread that raised the event, before the view refresh.
                // A failed save is reported inside SaveData_1 and does not stop the refresh below.
                SaveData_1(itemToUpdate, e.ControlName, state);

                // File_kockazat does not override Equals, so IndexOf finds this exact instance. A
                // copy with the same Id would not match.
                var index = MainItems.IndexOf(itemToUpdate);
                if (index != -1)
                {
                    // The slot replacement is queued on the UI dispatcher, which owns the bound
                    // view. The index is captured now, and the lambda writes to that slot whenever
                    // it runs.
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        // Setting the slot to null and then back to the item reports the slot as
                        // replaced twice. The row is rebuilt from the item and shows its new Ered
                        // value.
                        MainItems[index] = null;
                        MainItems[index] = itemToUpdate;
                        // Raised even though the collection reference is unchanged, so bindings on
                        // the property itself re-read it.
                        OnPropertyChanged(nameof(MainItems));
                    });
                }
            }
        }
        /// <summary>
        /// Combines two scores, each 0 to 3 after loading, into a result of 0, 1 or 2. Pairs (0,0),
        /// (0,1) and (1,0) give 0, and (1,1) gives 1. Any other pair containing a 2, such as (2,3)
        /// or (0,2), gives 2. Every remaining pair matches no branch and keeps 0, for example
        /// (1,3), (3,3) or (3,0).
        /// </summary>
        private byte StateSzamitas(byte elso, byte masodik)
        {
            byte EredState = 0;

            // && binds tighter than ||, so this reads (elso < 1 && masodik < 2) || (elso < 2 &&
            // masodik < 1).
            if (elso < 1 && masodik < 2 || elso < 2 && masodik < 1)
            {
                EredState = 0;
            }
            else if (elso == 1 && masodik == 1)
            {
                EredState = 1;
            }
            else if (elso == 2 || masodik == 2)
            {
                EredState = 2;
            }
            return EredState;
        }

        /// <summary>
        /// Writes one toggle's change to the stored row with the item's Id. A new Context is opened
        /// for each call and disposed when the method ends. A control name matching no case changes
        /// nothing, and SaveChanges then has nothing to write.
        /// </summary>
        private void SaveData_1(File_kockazat fileMentes, string controlName, byte state)
        {
            using var context = new Context(Felvitel_Cegek.Connstring);
            {
                try
                {
                    // When no row has this Id, Find returns null and the first assignment below
                    // throws into the catch.
                    var taroltKockazat = context.File_kockazat.Find(fileMentes.Id);//megtalálja a titokt a sor adatok alapjan

                    switch (controlName)
                    {
                        // For a score toggle, only that one score is copied from the item. The
                        // computed state goes into both the Ered and the Lenyeg column of the same
                        // area; the other areas are left as stored.
                        case "Togl_Elof_Valosz":
                            taroltKockazat.Elof_Valosz = fileMentes.Elof_Valosz;
                            taroltKockazat.Elof_Ered = state;
                            taroltKockazat.Elof_Lenyeg = state;
                            break;
                        case "Togl_Telj_Valosz":
                            taroltKockazat.Telj_Valosz = fileMentes.Telj_Valosz;
                            taroltKockazat.Telj_Ered = state;
                            taroltKockazat.Telj_Lenyeg = state;
                            break;
                        case "Togl_Pont_Valosz":
                            taroltKockazat.Pont_Valosz = fileMentes.Pont_Valosz;
                            taroltKockazat.Pont_Ered = state;
                            taroltKockazat.Pont_Lenyeg = state;
                            break;
                        case "Togl_Elhat_Valosz":
                            taroltKockazat.Elhat_Valosz = fileMentes.Elhat_Valosz;
                            taroltKockazat.Elhat_Ered = state;
                            taroltKockazat.Elhat_Lenyeg = state;
                            break;
                        case "Togl_Bes_Valosz":
                            taroltKockazat.Bes_Valosz = fileMentes.Bes_Valosz;
                            taroltKockazat.Bes_Ered = state;
                            taroltKockazat.Bes_Lenyeg = state;
                            break;
                        case "Togl_Elof_Nagys":
                            taroltKockazat.Elof_Nagys = fileMentes.Elof_Nagys;
                            taroltKockazat.Elof_Ered = state;
                            taroltKockazat.Elof_Lenyeg = state;
                            break;
                        case "Togl_Telj_Nagys":
                            taroltKockazat.Telj_Nagys = fileMentes.Telj_Nagys;
                            taroltKockazat.Telj_Ered = state;
                            taroltKockazat.Telj_Lenyeg = state;
                            break;
                        case "Togl_Pont_Nagys":
                            taroltKockazat.Pont_Nagys = fileMentes.Pont_Nagys;
                            taroltKockazat.Pont_Ered = state;
                            taroltKockazat.Pont_Lenyeg = state;
                            break;
                        case "Togl_Elhat_Nagys":
                            taroltKockazat.Elhat_Nagys = fileMentes.Elhat_Nagys;
                            taroltKockazat.Elhat_Ered = state;
                            taroltKockazat.Elhat_Lenyeg = state;
                            break;
                        case "Togl_Bes_Nagys":
                            taroltKockazat.Bes_Nagys = fileMentes.Bes_Nagys;
                            taroltKockazat.Bes_Ered = state;
                            taroltKockazat.Bes_Lenyeg = state;
                            break;

                        // Result toggles arrive with state 0, because OnRiskLevelChanged computes
                        // nothing for them. Here the item's own Ered value is copied into both
                        // Ered and Lenyeg instead.
                        case "Togl_Elof_Ered":
                            taroltKockazat.Elof_Ered = taroltKockazat.Elof_Lenyeg = fileMentes.Elof_Ered;
                            break;
                        case "Togl_Telj_Ered":
                            taroltKockazat.Telj_Ered = taroltKockazat.Telj_Lenyeg = fileMentes.Telj_Ered;
                            break;
                        case "Togl_Pont_Ered":
                            taroltKockazat.Pont_Ered = taroltKockazat.Pont_Lenyeg = fileMentes.Pont_Ered;
                            break;
                        case "Togl_Elhat_Ered":
                            taroltKockazat.Elhat_Ered = taroltKockazat.Elhat_Lenyeg = fileMentes.Elhat_Ered;
                            break;
                        case "Togl_Bes_Ered":
                            taroltKockazat.Bes_Ered = taroltKockazat.Bes_Lenyeg = fileMentes.Bes_Ered;
                            break;
                    }
                    // Only the columns assigned above can differ from the loaded row, so only they
                    // are written.
                    context.SaveChanges();
                }
                catch (Exception ex)
                {
                    
                    // Failures reach the console and the user. The item on screen keeps its new
                    // values even when the save does not go through.
                    Console.WriteLine(ex.Message);
                    // The message box blocks the thread that raised the event until it is
                    // dismissed.
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Reads the risk rows on a thread-pool thread via Task.Run and builds a separate display
        /// copy of each. The context lives only inside the lambda. ToList loads the rows before
        /// Select, so the mapping below runs in memory and is not translated into a database query.
        /// </summary>
        async Task<ObservableCollection<File_kockazat>> LoadDataAsync(bool kapott_lenyeg_feletti)
        {
            //Uszek=mindkettő igen
            //LenyegFeletti true ,azonkockazat false
            return await Task.Run(() =>
            {
                using Context context = new(Felvitel_Cegek.Connstring);
                {
                    // Uszek is derived from two exact, case-sensitive text compares. "true" and
                    // "true" give "Jelentős", and "true" with "false" gives "Lényeges de nem
                    // jelentős". Any other pair gives "Nem lényeges-nem jelentős", including nulls
                    // or "True".
                    ObservableCollection<File_kockazat> mainItems = [.. context.File_kockazat
                    .ToList()
                    .Select( r =>
                    {
                        // The rel flags are true when the area's description has text and null
                        // otherwise, never false. The csalas and jelentos flags keep a stored true
                        // or false; a missing value becomes false when the description has text
                        // and null when it has none. Each score keeps 0, 1 or 2. A 3 becomes 0
                        // when the description has text and stays 3 otherwise, and any other value
                        // becomes 3. Example: Elof_Valosz 3 with a non-empty Elof_Leiras loads as
                        // 0.
                        var item = new File_kockazat
                        {
                            Id = r.Id,
                            Mkod=r.Mkod,
                            Elof_Leiras=r.Elof_Leiras,
                            Telj_Leiras=r.Telj_Leiras,
                            Pont_Leiras=r.Pont_Leiras,
                            Elhat_Leiras=r.Elhat_Leiras,
                            Bes_Leiras=r.Bes_Leiras,
                            LenyegFeletti = r.LenyegFeletti,
                            AzonKockazat = r.AzonKockazat,
                            Uszek = r.LenyegFeletti == "true" && r.AzonKockazat == "true"
                            ? "Jelentős"
                            : r.LenyegFeletti == "true" && r.AzonKockazat == "false"
                            ? "Lényeges de nem jelentős"
                            : "Nem lényeges-nem jelentős",

                            Elof_rel = string.IsNullOrEmpty(r.Elof_Leiras) == false ? true : null,
                            Telj_rel = string.IsNullOrEmpty(r.Telj_Leiras) == false ? true : null,
                            Pont_rel = string.IsNullOrEmpty(r.Pont_Leiras) == false ? true : null,
                            Elhat_rel = string.IsNullOrEmpty(r.Elhat_Leiras) == false ? true : null,
                            Bes_rel = string.IsNullOrEmpty(r.Bes_Leiras) == false ? true : null,

                            Elof_csalas = r.Elof_csalas==true
                            ? true
                            : r.Elof_csalas==false || string.IsNullOrEmpty(r.Elof_Leiras) == false ? false:null,

                            Telj_csalas = r.Telj_csalas == true
                            ? true
                            : r.Telj_csalas == false || string.IsNullOrEmpty(r.Telj_Leiras) == false ? false : null,

                            Pont_csalas = r.Pont_csalas == true
                            ? true
                            : r.Pont_csalas == false || string.IsNullOrEmpty(r.Pont_Leiras) == false ? false : null,

                            Elhat_csalas = r.Elhat_csalas == true
                            ? true
                            : r.Elhat_csalas == false || string.IsNullOrEmpty(r.Elhat_Leiras) == false ? false : null,

                            Bes_csalas = r.Bes_csalas == true
                            ? true
                            : r.Bes_csalas == false || string.IsNullOrEmpty(r.Bes_Leiras) == false ? false : null,

                            Elof_Valosz = r.Elof_Valosz == 0 ? (byte)0
                            : r.Elof_Valosz == 1 ? (byte)1 : r.Elof_Valosz == 2 ? (byte)2
                            : r.Elof_Valosz == 3 && !string.IsNullOrEmpty(r.Elof_Leiras) ? (byte)0
                            : (byte)3,

                            Telj_Valosz = r.Telj_Valosz == 0 ? (byte)0
                            : r.Telj_Valosz == 1 ? (byte)1 : r.Telj_Valosz == 2 ? (byte)2
                            : r.Telj_Valosz == 3 && !string.IsNullOrEmpty(r.Telj_Leiras) ? (byte)0
                            : (byte)3,

                            Pont_Valosz = r.Pont_Valosz == 0 ? (byte)0
                            : r.Pont_Valosz == 1 ? (byte)1 : r.Pont_Valosz == 2 ? (byte)2
                            : r.Pont_Valosz == 3 && !string.IsNullOrEmpty(r.Pont_Leiras) ? (byte)0
                            : (byte)3,

                            Elhat_Valosz = r.Elhat_Valosz == 0 ? (byte)0
                            : r.Elhat_Valosz == 1 ? (byte)1 : r.Elhat_Valosz == 2 ? (byte)2
                            : r.Elhat_Valosz == 3 && !string.IsNullOrEmpty(r.Elhat_Leiras) ? (byte)0
                            : (byte)3,

                            Bes_Valosz = r.Bes_Valosz == 0 ? (byte)0
                            : r.Bes_Valosz == 1 ? (byte)1 : r.Bes_Valosz == 2 ? (byte)2
                            : r.Bes_Valosz == 3 && !string.IsNullOrEmpty(r.Bes_Leiras) ? (byte)0
                            : (byte)3,


                            Elof_Nagys = r.Elof_Nagys == 0 ? (byte)0
                            : r.Elof_Nagys == 1 ? (byte)1 : r.Elof_Nagys == 2 ? (byte)2
                            : r.Elof_Nagys == 3 && !string.IsNullOrEmpty(r.Elof_Leiras) ? (byte)0
                            : (byte)3,

                            Telj_Nagys = r.Telj_Nagys == 0 ? (byte)0
                            : r.Telj_Nagys == 1 ? (byte)1 : r.Telj_Nagys == 2 ? (byte)2
                            : r.Telj_Nagys == 3 && !string.IsNullOrEmpty(r.Telj_Leiras) ? (byte)0
                            : (byte)3,

                            Pont_Nagys = r.Pont_Nagys == 0 ? (byte)0
                            : r.Pont_Nagys == 1 ? (byte)1 : r.Pont_Nagys == 2 ? (byte)2
                            : r.Pont_Nagys == 3 && !string.IsNullOrEmpty(r.Pont_Leiras) ? (byte)0
                            : (byte)3,

                            Elhat_Nagys = r.Elhat_Nagys == 0 ? (byte)0
                            : r.Elhat_Nagys == 1 ? (byte)1 : r.Elhat_Nagys == 2 ? (byte)2
                            : r.Elhat_Nagys == 3 && !string.IsNullOrEmpty(r.Elhat_Leiras) ? (byte)0
                            : (byte)3,

                            Bes_Nagys = r.Bes_Nagys == 0 ? (byte)0
                            : r.Bes_Nagys == 1 ? (byte)1 : r.Bes_Nagys == 2 ? (byte)2
                            : r.Bes_Nagys == 3 && !string.IsNullOrEmpty(r.Bes_Leiras) ? (byte)0
                            : (byte)3,

                            Elof_jelentos = r.Elof_jelentos == true
                            ? true:
                            r.Elof_jelentos == false || string.IsNullOrEmpty(r.Elof_Leiras) == false ? false:null,

                            Telj_jelentos = r.Telj_jelentos == true
                            ? true:
                            r.Telj_jelentos == false || string.IsNullOrEmpty(r.Telj_Leiras) == false ? false : null,

                            Pont_jelentos = r.Pont_jelentos == true
                            ? true:
                            r.Pont_jelentos == false || string.IsNullOrEmpty(r.Pont_Leiras) == false ? false : null,

                            Elhat_jelentos = r.Elhat_jelentos == true
                            ? true:
                            r.Elhat_jelentos == false || string.IsNullOrEmpty(r.Elhat_Leiras) == false ? false : null,

                            Bes_jelentos = r.Bes_jelentos == true
                            ? true:
                            r.Bes_jelentos == false || string.IsNullOrEmpty(r.Bes_Leiras) == false ? false : null,

                            Elof_Ered = r.Elof_Ered == 0 ? (byte)0
                            : r.Elof_Ered == 1 ? (byte)1 : r.Elof_Ered == 2 ? (byte)2
                            : r.Elof_Ered == 3 && !string.IsNullOrEmpty(r.Elof_Leiras) ? (byte)0
                            : (byte)3,

                            Telj_Ered = r.Telj_Ered == 0 ? (byte)0
                            : r.Telj_Ered == 1 ? (byte)1 : r.Telj_Ered == 2 ? (byte)2
                            : r.Telj_Ered == 3 && !string.IsNullOrEmpty(r.Telj_Leiras) ? (byte)0
                            : (byte)3,

                            Pont_Ered = r.Pont_Ered == 0 ? (byte)0
                            : r.Pont_Ered == 1 ? (byte)1 : r.Pont_Ered == 2 ? (byte)2
                            : r.Pont_Ered == 3 && !string.IsNullOrEmpty(r.Pont_Leiras) ? (byte)0
                            : (byte)3,

                            Elhat_Ered = r.Elhat_Ered == 0 ? (byte)0
                            : r.Elhat_Ered == 1 ? (byte)1 : r.Elhat_Ered == 2 ? (byte)2
                            : r.Elhat_Ered == 3 && !string.IsNullOrEmpty(r.Elhat_Leiras) ? (byte)0
                            : (byte)3,

                            Bes_Ered = r.Bes_Ered == 0 ? (byte)0
                            : r.Bes_Ered == 1 ? (byte)1 : r.Bes_Ered == 2 ? (byte)2
                            : r.Bes_Ered == 3 && !string.IsNullOrEmpty(r.Bes_Leiras) ? (byte)0
                            : (byte)3,

                            MentettMerleg = new ObservableCollection<MentettMerleg>(
                                r.MentettMerleg.Select(mm => new MentettMerleg
                                {
                                    MMerlegkod = mm.MMerlegkod,
                                    MMerlegSorNev = mm.MMerlegSorNev,
                                    MEgyenlegE=mm.MEgyenlegE
                                })),
                        };
                        // Each copy gets its own MentettMerleg list holding three fields from each
                        // of the row's saved entries. Fields the initializer does not name, such
                        // as the Ellkock, Lenyeg, Kont and Vizsg groups, keep their defaults: 0
                        // for bytes and null for strings.
                        return item;
                    })];
                    // The collection has no subscribers yet when the worker thread hands it back
                    // through the task.
                    return mainItems;
                }
            });
        }
        /// <summary>
        /// Display copy of a risk row, filled by EgyedMentettTobbAdat. Its properties raise no
        /// change events, which is why OnRiskLevelChanged replaces list slots to refresh the view.
        /// </summary>
        public class File_kockazat
        {
            /// <summary>
            /// One MentettMerleg per saved entry of the stored row, filled at load time.
            /// </summary>
            public ObservableCollection<MentettMerleg> MentettMerleg { get; set; }
            public int Id { get; set; }
            /// <summary>
            /// Compared as the exact text "true" or "false" when Uszek is derived, not parsed as a
            /// boolean.
            /// </summary>
            public string LenyegFeletti { get; set; }
            public string AzonKockazat { get; set; }
            /// <summary>
            /// Derived at load time from LenyegFeletti and AzonKockazat. SaveData_1 never writes it
            /// back.
            /// </summary>
            public string Uszek { get; set; }

            /// <summary>
            /// A non-empty description changes how the area's flags and a stored score of 3 are
            /// loaded.
            /// </summary>
            public string Elof_Leiras { get; set; }
            public string Telj_Leiras { get; set; }
            public string Pont_Leiras { get; set; }
            public string Elhat_Leiras { get; set; }
            public string Bes_Leiras { get; set; }

            /// <summary>
            /// True when the area's description has text, otherwise null.
            /// </summary>
            public bool? Elof_rel { get; set; }
            public bool? Telj_rel { get; set; }
            public bool? Pont_rel { get; set; }
            public bool? Elhat_rel { get; set; }
            public bool? Bes_rel { get; set; }

            /// <summary>
            /// Null only when nothing was stored and the area has no description.
            /// </summary>
            public bool? Elof_csalas { get; set; }
            public bool? Telj_csalas { get; set; }
            public bool? Pont_csalas { get; set; }
            public bool? Elhat_csalas { get; set; }
            public bool? Bes_csalas { get; set; }

            /// <summary>
            /// First argument to StateSzamitas for its area. A toggle on it saves this value back
            /// to the stored row.
            /// </summary>
            public byte Elof_Valosz { get; set; }
            public byte Telj_Valosz { get; set; }
            public byte Pont_Valosz { get; set; }
            public byte Elhat_Valosz { get; set; }
            public byte Bes_Valosz { get; set; }

            /// <summary>
            /// Second argument to StateSzamitas, paired with the Valosz score of the same area.
            /// </summary>
            public byte Elof_Nagys { get; set; }
            public byte Telj_Nagys { get; set; }
            public byte Pont_Nagys { get; set; }
            public byte Elhat_Nagys { get; set; }
            public byte Bes_Nagys { get; set; }

            /// <summary>
            /// Loaded by the same rule as the csalas flags: a stored value is kept, and otherwise
            /// the description decides between false and null.
            /// </summary>
            public bool? Elof_jelentos { get; set; }
            public bool? Telj_jelentos { get; set; }
            public bool? Pont_jelentos { get; set; }
            public bool? Elhat_jelentos { get; set; }
            public bool? Bes_jelentos { get; set; }

            /// <summary>
            /// Per-area result, recomputed by OnRiskLevelChanged when either score of the area is
            /// toggled. Saved into both the Ered and Lenyeg columns.
            /// </summary>
            public byte Elof_Ered { get; set; }
            public byte Telj_Ered { get; set; }
            public byte Pont_Ered { get; set; }
            public byte Elhat_Ered { get; set; }
            public byte Bes_Ered { get; set; }

            public byte Elof_Ellkock { get; set; }
            public byte Telj_Ellkock { get; set; }
            public byte Pont_Ellkock { get; set; }
            public byte Elhat_Ellkock { get; set; }
            public byte Bes_Ellkock { get; set; }

            /// <summary>
            /// SaveData_1 gives the stored row's Lenyeg the same value as Ered. This in-memory copy
            /// is not updated by the handler.
            /// </summary>
            public byte Elof_Lenyeg { get; set; }
            public byte Telj_Lenyeg { get; set; }
            public byte Pont_Lenyeg { get; set; }
            public byte Elhat_Lenyeg { get; set; }
            public byte Bes_Lenyeg { get; set; }



            public string Elof_Kont { get; set; }
            public string Telj_Kont { get; set; }
            public string Pont_Kont { get; set; }
            public string Elhat_Kont { get; set; }
            public string Bes_Kont { get; set; }

            public string Elof_Vizsg { get; set; }
            public string Telj_Vizsg { get; set; }
            public string Pont_Vizsg { get; set; }
            public string Elhat_Vizsg { get; set; }
            public string Bes_Vizsg { get; set; }

            /// <summary>
            /// Copied unchanged from the stored row at load time.
            /// </summary>
            public string Mkod { get; set; }
        }
        /// <summary>
        /// Display copy of one saved balance-line entry: its code, row name and an amount that may
        /// be null.
        /// </summary>
        public class MentettMerleg
        {
            public string MMerlegkod { get; set; }
            public string MMerlegSorNev { get; set; }
            public decimal? MEgyenlegE { get; set; }
        }
    }
}
