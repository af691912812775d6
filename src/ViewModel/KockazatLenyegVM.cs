/*
 * Backs a list of File_kockazat records shown in a view. InitializeAsync puts the collection from
 * File_kockazatok into MainItems and then subscribes to RiskLevelChanged. LoadDataAsync builds
 * such a collection: every File_kockazat row, with the File_kockmerleg lines whose MMhavleiras
 * equals its File_merleg.Merlegkod, and with its levels normalized. On each event, SaveData writes
 * one Lenyeg level of the affected row through a fresh Context, and the row is then replaced in
 * MainItems on the UI thread so the view redraws it. IsLoading is true while the load runs.
 */
using static Ixnenex.View.KockazatJelent;
using Ixnenex.View;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace Ixnenex.ViewModel
{
    internal partial class KockazatLenyegVM: INotifyPropertyChanged
    {
        /// <summary>
        /// The setter raises PropertyChanged, so assigning a new collection rebinds the list.
        /// Adding, removing or replacing items is reported by the ObservableCollection itself.
        /// </summary>
        private ObservableCollection<File_kockazat> _mainItems;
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
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        private bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the caller's name when no argument is given. The setters pass
        /// nameof explicitly, which yields the same string.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// The list starts out empty but non-null, so bindings have something to show before
        /// InitializeAsync replaces it.
        /// </summary>
        public KockazatLenyegVM()
        {
            MainItems = new ObservableCollection<File_kockazat>();
            
        }
        /// <summary>
        /// Inside this class the name File_kockazat means this nested type, which hides the entity
        /// of the same name. context.File_kockazat still returns entities, and File_kockazatok
        /// copies their values into this type. Its properties raise no change notification, so the
        /// view only shows new values when the row is replaced in MainItems.
        /// </summary>
        public class File_kockazat
        {
            public ObservableCollection<MentettMerleg> MentettMerleg { get; set; }
            public int Id { get; set; }
            public string LenyegFeletti { get; set; }
            public string Elof_Leiras { get; set; }
            public string Telj_Leiras { get; set; }
            public string Pont_Leiras { get; set; }
            public string Elhat_Leiras { get; set; }
            public string Bes_Leiras { get; set; }

            /// <summary>
            /// After LoadDataAsync, each Ered value is 0, 1, 2 or 3.
            /// </summary>
            public byte Elof_Ered { get; set; }
            public byte Telj_Ered { get; set; }
            public byte Pont_Ered { get; set; }
            public byte Elhat_Ered { get; set; }
            public byte Bes_Ered { get; set; }

            /// <summary>
            /// Each Ellkock value is normalized by the same rule as Ered, using the Leiras of the
            /// same column.
            /// </summary>
            public byte Elof_Ellkock { get; set; }
            public byte Telj_Ellkock { get; set; }
            public byte Pont_Ellkock { get; set; }
            public byte Elhat_Ellkock { get; set; }
            public byte Bes_Ellkock { get; set; }

            /// <summary>
            /// Lenyeg values are the only levels SaveData writes back to the database. They keep
            /// their stored value unless that value is 3.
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
            public string Mkod { get; set; }
        }
        /// <summary>
        /// Holds one File_kockmerleg line copied for display. MMerlegkod comes from MMhavleiras,
        /// MMerlegSorNev from MMhavnev and MEgyenlegE from MMOsszeg.
        /// </summary>
        public class MentettMerleg
        {
            public string MMerlegkod { get; set; }
            
            public string MMerlegSorNev { get; set; }
            public decimal? MEgyenlegE { get; set; }
        }

        
        
        /// <summary>
        /// lenyeg_feletti is passed on to File_kockazatok. Because IsLoading is cleared in finally,
        /// a failed load still ends the loading state, but the exception reaches the caller and the
        /// subscription below is skipped.
        /// </summary>
        public async Task InitializeAsync(bool lenyeg_feletti)
        {
            IsLoading = true;
            try
            {
                // Betöltjük az adatokat
                MainItems = await File_kockazatok(lenyeg_feletti);
                // The handler is attached only after MainItems holds the loaded rows, so an event
                // raised during loading is not handled by this instance.
                EventAggregator.Instance.RiskLevelChanged += OnRiskLevelChanged;
                
            }
            finally
            {
                IsLoading = false;
            }
        }
        /// <summary>
        /// The event's DataContext is the row object behind the control that changed. Only
        /// instances of the nested File_kockazat type are handled; anything else returns at once.
        /// </summary>
        private void OnRiskLevelChanged(object sender, RiskLevelChangedEventArgs e)
        {
            if (!(e.DataContext is File_kockazat fileMentes))
                return; // Ha nem sikerült castolni, itt legkésőbb kilépünk

            // The save runs to completion before the refresh is queued. If it fails, SaveData
            // shows the message and returns normally, and the row is still refreshed with its
            // in-memory values.
            SaveData(fileMentes, e.ControlName, 0);


            // The nested type does not override Equals, so IndexOf compares references. Only the
            // very object held in MainItems is found; a row from an earlier collection gives -1
            // and is not refreshed.
            int index = MainItems.IndexOf(fileMentes); 
            if (index != -1) 
            {
                // The row raises no change events of its own. Setting its slot to null and then
                // back to the same object makes the collection report two replacements, and the
                // view rebuilds that item. InvokeAsync queues this work on the UI thread, which
                // owns the bound collection.
                Application.Current.Dispatcher.InvokeAsync(() => {
                    MainItems[index] = null; 
                    MainItems[index] = fileMentes;
                    OnPropertyChanged(nameof(MainItems));

                });
            } 
        }
        /// <summary>
        /// Combines two levels into one. Pairs (0,0), (0,1) and (1,0) give 0, (1,1) gives 1, and
        /// any pair containing a 2 gives 2, as with (1,2) or (2,0). Pairs with a 3 and no 2, such
        /// as (1,3) or (3,3), match no branch and keep the initial 0.
        /// </summary>
        private byte StateSzamitas(byte elso, byte masodik)
        {
            byte result = 0;
            if ((elso < 1 && masodik < 2) || (elso < 2 && masodik < 1))
            {
                result = 0;
            }
            else if (elso == 1 && masodik == 1)
            {
                result = 1;
            }
            else if (elso == 2 || masodik == 2)
            {
                result = 2;
            }
            return result;
        }
        /// <summary>
        /// Each save uses a new context, so Find always queries the database and never returns a
        /// copy tracked from an earlier save. If the row no longer exists, Find returns null and
        /// the assignment throws. The catch writes the message to the console and shows it to the
        /// user.
        /// </summary>
        private void SaveData(File_kockazat fileMentes, string controlName, byte state)
        {

            // Felvitel_Cegek.Connstring is read at every save, so the write goes to whichever
            // database it names at that moment.
            using (var context = new Model.Context(Felvitel_Cegek.Connstring))
            {
                try
                {
                    
                    var model = context.File_kockazat.Find(fileMentes.Id);
                    // controlName selects the single column to copy back. A name other than these
                    // five leaves the entity unchanged, and SaveChanges then has nothing to send.
                    // Ered and Ellkock values in the row are never written here.
                    switch (controlName)
                    {
                        case "Togl_Elof_Lenyeg":
                            // The value written is whatever the row holds when the event arrives.
                            // A row loaded with a stored Lenyeg of 3 holds the level derived from
                            // Ered, so if that value is unchanged at save time, the derived level
                            // replaces the stored 3.
                            model.Elof_Lenyeg = fileMentes.Elof_Lenyeg;
                            break;
                        case "Togl_Telj_Lenyeg":
                            model.Telj_Lenyeg = fileMentes.Telj_Lenyeg;
                            break;
                        case "Togl_Pont_Lenyeg":
                            model.Pont_Lenyeg = fileMentes.Pont_Lenyeg;
                            break;
                        case "Togl_Elhat_Lenyeg":
                            model.Elhat_Lenyeg = fileMentes.Elhat_Lenyeg;
                            break;
                        case "Togl_Bes_Lenyeg":
                            model.Bes_Lenyeg = fileMentes.Bes_Lenyeg;
                            break;
                    }

                    // Change tracking compares the entity with the values Find loaded, so only a
                    // column that actually changed is sent in the update.
                    context.SaveChanges();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    MessageBox.Show(ex.Message);
                }

                
            }
        }

        /// <summary>
        /// Runs one query that projects File_kockazat entities into anonymous objects, each with a
        /// nested list of balance lines, and then maps them to the nested row type in memory. The
        /// context is disposed when the method returns, after ToListAsync has already brought every
        /// value into memory.
        /// </summary>
        private async Task<ObservableCollection<File_kockazat>> LoadDataAsync(bool kapott_lenyeg_feletti)
        {
            using (var context = new Model.Context(Felvitel_Cegek.Connstring))
            {
               
                var aktualYear = MainWindow.aktualYear;

                // In either branch, Entity Framework translates the nested File_kockmerleg ToList
                // into the same SQL statement as the outer select, so the balance lines arrive in
                // one round trip instead of one query per risk.
                if(kapott_lenyeg_feletti == true)
                {
                    // Balance lines are the File_kockmerleg rows whose MMhavleiras equals the
                    // risk's File_merleg.Merlegkod. A risk without matches gets an empty list, not
                    // null. The query fetches the raw stored levels; the mapping runs in memory on
                    // the loaded list.
                    var kockazatok = await context.File_kockazat
                    .Select(r => new
                    {
                        Id = r.Id,
                        Mkod = r.Mkod,
                        Elof_Leiras = r.Elof_Leiras,
                        Telj_Leiras = r.Telj_Leiras,
                        Pont_Leiras = r.Pont_Leiras,
                        Elhat_Leiras = r.Elhat_Leiras,
                        Bes_Leiras = r.Bes_Leiras,
                        LenyegFeletti = r.LenyegFeletti,
                        Elof_Ered = r.Elof_Ered,
                        Telj_Ered = r.Telj_Ered,
                        Pont_Ered = r.Pont_Ered,
                        Elhat_Ered = r.Elhat_Ered,
                        Bes_Ered = r.Bes_Ered,
                        Elof_Ellkock = r.Elof_Ellkock,
                        Telj_Ellkock = r.Telj_Ellkock,
                        Pont_Ellkock = r.Pont_Ellkock,
                        Elhat_Ellkock = r.Elhat_Ellkock,
                        Bes_Ellkock = r.Bes_Ellkock,
                        Elof_Lenyeg = r.Elof_Lenyeg,
                        Telj_Lenyeg = r.Telj_Lenyeg,
                        Pont_Lenyeg = r.Pont_Lenyeg,
                        Elhat_Lenyeg = r.Elhat_Lenyeg,
                        Bes_Lenyeg = r.Bes_Lenyeg,
                        Elof_Kont = r.Elof_Kont,
                        Telj_Kont = r.Telj_Kont,
                        Pont_Kont = r.Pont_Kont,
                        Elhat_Kont = r.Elhat_Kont,
                        Bes_Kont = r.Bes_Kont,
                        Elof_Vizsg = r.Elof_Vizsg,
                        Telj_Vizsg = r.Telj_Vizsg,
                        Pont_Vizsg = r.Pont_Vizsg,
                        Elhat_Vizsg = r.Elhat_Vizsg,
                        Bes_Vizsg = r.Bes_Vizsg,
                        MentettMerleg = context.File_kockmerleg
                            .Where(mm => mm.MMhavleiras == r.File_merleg.Merlegkod)
                            .Select(mm => new
                            {
                                MMerlegkod = mm.MMhavleiras,
                                MMerlegSorNev = mm.MMhavnev,
                                MEgyenlegE = mm.MMOsszeg
                            })
                            .ToList()
                    })
                    .ToListAsync();
                    // Ered and Ellkock are normalized: 0, 1 and 2 pass through; 3 becomes 0 when
                    // the Leiras of that column is non-empty and stays 3 when it is null or empty;
                    // any value above 3 becomes 3. Lenyeg keeps its stored value unless it is 3,
                    // in which case it takes the normalized Ered of its column. For example,
                    // Elof_Ered 3 with a non-empty Elof_Leiras gives 0, and 7 gives 3. Stored
                    // Telj_Lenyeg 3 with Telj_Ered 1 gives 1, while a stored 2 stays 2.
                    var mergedResult = kockazatok
                        .Select(r => new File_kockazat
                        {
                            Id = r.Id,
                            Mkod = r.Mkod,
                            Elof_Leiras = r.Elof_Leiras,
                            Telj_Leiras = r.Telj_Leiras,
                            Pont_Leiras = r.Pont_Leiras,
                            Elhat_Leiras = r.Elhat_Leiras,
                            Bes_Leiras = r.Bes_Leiras,
                            LenyegFeletti = r.LenyegFeletti,
                            Elof_Ered = (r.Elof_Ered != 0) ? (r.Elof_Ered == 1 ? (byte)1 : (r.Elof_Ered == 2 ? (byte)2 : (r.Elof_Ered == 3 && !string.IsNullOrEmpty(r.Elof_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Telj_Ered = (r.Telj_Ered != 0) ? (r.Telj_Ered == 1 ? (byte)1 : (r.Telj_Ered == 2 ? (byte)2 : (r.Telj_Ered == 3 && !string.IsNullOrEmpty(r.Telj_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Pont_Ered = (r.Pont_Ered != 0) ? (r.Pont_Ered == 1 ? (byte)1 : (r.Pont_Ered == 2 ? (byte)2 : (r.Pont_Ered == 3 && !string.IsNullOrEmpty(r.Pont_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Elhat_Ered = (r.Elhat_Ered != 0) ? (r.Elhat_Ered == 1 ? (byte)1 : (r.Elhat_Ered == 2 ? (byte)2 : (r.Elhat_Ered == 3 && !string.IsNullOrEmpty(r.Elhat_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Bes_Ered = (r.Bes_Ered != 0) ? (r.Bes_Ered == 1 ? (byte)1 : (r.Bes_Ered == 2 ? (byte)2 : (r.Bes_Ered == 3 && !string.IsNullOrEmpty(r.Bes_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Elof_Ellkock = (r.Elof_Ellkock != 0) ? (r.Elof_Ellkock == 1 ? (byte)1 : (r.Elof_Ellkock == 2 ? (byte)2 : (r.Elof_Ellkock == 3 && !string.IsNullOrEmpty(r.Elof_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Telj_Ellkock = (r.Telj_Ellkock != 0) ? (r.Telj_Ellkock == 1 ? (byte)1 : (r.Telj_Ellkock == 2 ? (byte)2 : (r.Telj_Ellkock == 3 && !string.IsNullOrEmpty(r.Telj_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Pont_Ellkock = (r.Pont_Ellkock != 0) ? (r.Pont_Ellkock == 1 ? (byte)1 : (r.Pont_Ellkock == 2 ? (byte)2 : (r.Pont_Ellkock == 3 && !string.IsNullOrEmpty(r.Pont_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Elhat_Ellkock = (r.Elhat_Ellkock != 0) ? (r.Elhat_Ellkock == 1 ? (byte)1 : (r.Elhat_Ellkock == 2 ? (byte)2 : (r.Elhat_Ellkock == 3 && !string.IsNullOrEmpty(r.Elhat_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Bes_Ellkock = (r.Bes_Ellkock != 0) ? (r.Bes_Ellkock == 1 ? (byte)1 : (r.Bes_Ellkock == 2 ? (byte)2 : (r.Bes_Ellkock == 3 && !string.IsNullOrEmpty(r.Bes_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Elof_Lenyeg = (r.Elof_Lenyeg == 3) ? ((r.Elof_Ered != 0) ? (r.Elof_Ered == 1 ? (byte)1 : (r.Elof_Ered == 2 ? (byte)2 : (r.Elof_Ered == 3 && !string.IsNullOrEmpty(r.Elof_Leiras) ? (byte)0 : (byte)3))) : (byte)0) : r.Elof_Lenyeg,
                            Telj_Lenyeg = (r.Telj_Lenyeg == 3) ? ((r.Telj_Ered != 0) ? (r.Telj_Ered == 1 ? (byte)1 : (r.Telj_Ered == 2 ? (byte)2 : (r.Telj_Ered == 3 && !string.IsNullOrEmpty(r.Telj_Leiras) ? (byte)0 : (byte)3))) : (byte)0) : r.Telj_Lenyeg,
                            Pont_Lenyeg = (r.Pont_Lenyeg == 3) ? ((r.Pont_Ered != 0) ? (r.Pont_Ered == 1 ? (byte)1 : (r.Pont_Ered == 2 ? (byte)2 : (r.Pont_Ered == 3 && !string.IsNullOrEmpty(r.Pont_Leiras) ? (byte)0 : (byte)3))) : (byte)0) : r.Pont_Lenyeg,
                            Elhat_Lenyeg = (r.Elhat_Lenyeg == 3) ? ((r.Elhat_Ered != 0) ? (r.Elhat_Ered == 1 ? (byte)1 : (r.Elhat_Ered == 2 ? (byte)2 : (r.Elhat_Ered == 3 && !string.IsNullOrEmpty(r.Elhat_Leiras) ? (byte)0 : (byte)3))) : (byte)0) : r.Elhat_Lenyeg,
                            Bes_Lenyeg = (r.Bes_Lenyeg == 3) ? ((r.Bes_Ered != 0) ? (r.Bes_Ered == 1 ? (byte)1 : (r.Bes_Ered == 2 ? (byte)2 : (r.Bes_Ered == 3 && !string.IsNullOrEmpty(r.Bes_Leiras) ? (byte)0 : (byte)3))) : (byte)0) : r.Bes_Lenyeg,
                            Elof_Kont = r.Elof_Kont,
                            Telj_Kont = r.Telj_Kont,
                            Pont_Kont = r.Pont_Kont,
                            Elhat_Kont = r.Elhat_Kont,
                            Bes_Kont = r.Bes_Kont,
                            Elof_Vizsg = r.Elof_Vizsg,
                            Telj_Vizsg = r.Telj_Vizsg,
                            Pont_Vizsg = r.Pont_Vizsg,
                            Elhat_Vizsg = r.Elhat_Vizsg,
                            Bes_Vizsg = r.Bes_Vizsg,
                            MentettMerleg = new ObservableCollection<MentettMerleg>(
                                r.MentettMerleg.Select(mm => new MentettMerleg
                                {
                                    MMerlegkod = mm.MMerlegkod,
                                    MMerlegSorNev = mm.MMerlegSorNev,
                                    MEgyenlegE = mm.MEgyenlegE
                                }))
                        })
                        .ToList();
                    
                    // A fresh collection is built on each load.
                    return new ObservableCollection<File_kockazat>(mergedResult);
                }
                else
                {
                    // The query and mapping here repeat the branch above line for line, so a
                    // change to one must be copied to the other to keep both kinds of load alike.
                    var kockazatok = await context.File_kockazat
                    .Select(r => new
                    {
                        Id = r.Id,
                        Mkod = r.Mkod,
                        Elof_Leiras = r.Elof_Leiras,
                        Telj_Leiras = r.Telj_Leiras,
                        Pont_Leiras = r.Pont_Leiras,
                        Elhat_Leiras = r.Elhat_Leiras,
                        Bes_Leiras = r.Bes_Leiras,
                        LenyegFeletti = r.LenyegFeletti,
                        Elof_Ered = r.Elof_Ered,
                        Telj_Ered = r.Telj_Ered,
                        Pont_Ered = r.Pont_Ered,
                        Elhat_Ered = r.Elhat_Ered,
                        Bes_Ered = r.Bes_Ered,
                        Elof_Ellkock = r.Elof_Ellkock,
                        Telj_Ellkock = r.Telj_Ellkock,
                        Pont_Ellkock = r.Pont_Ellkock,
                        Elhat_Ellkock = r.Elhat_Ellkock,
                        Bes_Ellkock = r.Bes_Ellkock,
                        Elof_Lenyeg = r.Elof_Lenyeg,
                        Telj_Lenyeg = r.Telj_Lenyeg,
                        Pont_Lenyeg = r.Pont_Lenyeg,
                        Elhat_Lenyeg = r.Elhat_Lenyeg,
                        Bes_Lenyeg = r.Bes_Lenyeg,
                        Elof_Kont = r.Elof_Kont,
                        Telj_Kont = r.Telj_Kont,
                        Pont_Kont = r.Pont_Kont,
                        Elhat_Kont = r.Elhat_Kont,
                        Bes_Kont = r.Bes_Kont,
                        Elof_Vizsg = r.Elof_Vizsg,
                        Telj_Vizsg = r.Telj_Vizsg,
                        Pont_Vizsg = r.Pont_Vizsg,
                        Elhat_Vizsg = r.Elhat_Vizsg,
                        Bes_Vizsg = r.Bes_Vizsg,
                        MentettMerleg = context.File_kockmerleg
                            .Where(mm => mm.MMhavleiras == r.File_merleg.Merlegkod)
                            .Select(mm => new
                            {
                                MMerlegkod = mm.MMhavleiras,
                                MMerlegSorNev = mm.MMhavnev,
                                MEgyenlegE = mm.MMOsszeg
                            })
                            .ToList()
                    })
                    .ToListAsync();

                   
                    // Uses the same normalization as above. For example, stored Pont_Ered 4,
                    // Pont_Ellkock 0 and Pont_Lenyeg 3 give Pont_Ered 3, Pont_Ellkock 0 and
                    // Pont_Lenyeg 3, because the Lenyeg of 3 takes the normalized Ered of 3.
                    var mergedResult = kockazatok
                        .Select(r => new File_kockazat
                        {
                            Id = r.Id,
                            Mkod = r.Mkod,
                            Elof_Leiras = r.Elof_Leiras,
                            Telj_Leiras = r.Telj_Leiras,
                            Pont_Leiras = r.Pont_Leiras,
                            Elhat_Leiras = r.Elhat_Leiras,
                            Bes_Leiras = r.Bes_Leiras,
                            LenyegFeletti = r.LenyegFeletti,
                            Elof_Ered = (r.Elof_Ered != 0) ? (r.Elof_Ered == 1 ? (byte)1 : (r.Elof_Ered == 2 ? (byte)2 : (r.Elof_Ered == 3 && !string.IsNullOrEmpty(r.Elof_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Telj_Ered = (r.Telj_Ered != 0) ? (r.Telj_Ered == 1 ? (byte)1 : (r.Telj_Ered == 2 ? (byte)2 : (r.Telj_Ered == 3 && !string.IsNullOrEmpty(r.Telj_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Pont_Ered = (r.Pont_Ered != 0) ? (r.Pont_Ered == 1 ? (byte)1 : (r.Pont_Ered == 2 ? (byte)2 : (r.Pont_Ered == 3 && !string.IsNullOrEmpty(r.Pont_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Elhat_Ered = (r.Elhat_Ered != 0) ? (r.Elhat_Ered == 1 ? (byte)1 : (r.Elhat_Ered == 2 ? (byte)2 : (r.Elhat_Ered == 3 && !string.IsNullOrEmpty(r.Elhat_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Bes_Ered = (r.Bes_Ered != 0) ? (r.Bes_Ered == 1 ? (byte)1 : (r.Bes_Ered == 2 ? (byte)2 : (r.Bes_Ered == 3 && !string.IsNullOrEmpty(r.Bes_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Elof_Ellkock = (r.Elof_Ellkock != 0) ? (r.Elof_Ellkock == 1 ? (byte)1 : (r.Elof_Ellkock == 2 ? (byte)2 : (r.Elof_Ellkock == 3 && !string.IsNullOrEmpty(r.Elof_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Telj_Ellkock = (r.Telj_Ellkock != 0) ? (r.Telj_Ellkock == 1 ? (byte)1 : (r.Telj_Ellkock == 2 ? (byte)2 : (r.Telj_Ellkock == 3 && !string.IsNullOrEmpty(r.Telj_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Pont_Ellkock = (r.Pont_Ellkock != 0) ? (r.Pont_Ellkock == 1 ? (byte)1 : (r.Pont_Ellkock == 2 ? (byte)2 : (r.Pont_Ellkock == 3 && !string.IsNullOrEmpty(r.Pont_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Elhat_Ellkock = (r.Elhat_Ellkock != 0) ? (r.Elhat_Ellkock == 1 ? (byte)1 : (r.Elhat_Ellkock == 2 ? (byte)2 : (r.Elhat_Ellkock == 3 && !string.IsNullOrEmpty(r.Elhat_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Bes_Ellkock = (r.Bes_Ellkock != 0) ? (r.Bes_Ellkock == 1 ? (byte)1 : (r.Bes_Ellkock == 2 ? (byte)2 : (r.Bes_Ellkock == 3 && !string.IsNullOrEmpty(r.Bes_Leiras) ? (byte)0 : (byte)3))) : (byte)0,
                            Elof_Lenyeg = (r.Elof_Lenyeg == 3) ? ((r.Elof_Ered != 0) ? (r.Elof_Ered == 1 ? (byte)1 : (r.Elof_Ered == 2 ? (byte)2 : (r.Elof_Ered == 3 && !string.IsNullOrEmpty(r.Elof_Leiras) ? (byte)0 : (byte)3))) : (byte)0) : r.Elof_Lenyeg,
                            Telj_Lenyeg = (r.Telj_Lenyeg == 3) ? ((r.Telj_Ered != 0) ? (r.Telj_Ered == 1 ? (byte)1 : (r.Telj_Ered == 2 ? (byte)2 : (r.Telj_Ered == 3 && !string.IsNullOrEmpty(r.Telj_Leiras) ? (byte)0 : (byte)3))) : (byte)0) : r.Telj_Lenyeg,
                            Pont_Lenyeg = (r.Pont_Lenyeg == 3) ? ((r.Pont_Ered != 0) ? (r.Pont_Ered == 1 ? (byte)1 : (r.Pont_Ered == 2 ? (byte)2 : (r.Pont_Ered == 3 && !string.IsNullOrEmpty(r.Pont_Leiras) ? (byte)0 : (byte)3))) : (byte)0) : r.Pont_Lenyeg,
                            Elhat_Lenyeg = (r.Elhat_Lenyeg == 3) ? ((r.Elhat_Ered != 0) ? (r.Elhat_Ered == 1 ? (byte)1 : (r.Elhat_Ered == 2 ? (byte)2 : (r.Elhat_Ered == 3 && !string.IsNullOrEmpty(r.Elhat_Leiras) ? (byte)0 : (byte)3))) : (byte)0) : r.Elhat_Lenyeg,
                            Bes_Lenyeg = (r.Bes_Lenyeg == 3) ? ((r.Bes_Ered != 0) ? (r.Bes_Ered == 1 ? (byte)1 : (r.Bes_Ered == 2 ? (byte)2 : (r.Bes_Ered == 3 && !string.IsNullOrEmpty(r.Bes_Leiras) ? (byte)0 : (byte)3))) : (byte)0) : r.Bes_Lenyeg,
                            Elof_Kont = r.Elof_Kont,
                            Telj_Kont = r.Telj_Kont,
                            Pont_Kont = r.Pont_Kont,
                            Elhat_Kont = r.Elhat_Kont,
                            Bes_Kont = r.Bes_Kont,
                            Elof_Vizsg = r.Elof_Vizsg,
                            Telj_Vizsg = r.Telj_Vizsg,
                            Pont_Vizsg = r.Pont_Vizsg,
                            Elhat_Vizsg = r.Elhat_Vizsg,
                            Bes_Vizsg = r.Bes_Vizsg,
                            MentettMerleg = new ObservableCollection<MentettMerleg>(
                                r.MentettMerleg.Select(mm => new MentettMerleg
                                {
                                    MMerlegkod = mm.MMerlegkod,
                                    MMerlegSorNev = mm.MMerlegSorNev,
                                    MEgyenlegE = mm.MEgyenlegE
                                }))
                        })
                        .ToList();
                    // No OrderBy is applied, so rows appear in whatever order the database returns
                    // them.
                    return new ObservableCollection<File_kockazat>(mergedResult);
                }
            }
        }
    }
}
