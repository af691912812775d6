using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace Ixnenex
{
    public partial class App
    {
        public static class Functions
        {
            /// <summary>
            /// The risks saved under the given codes in the open company's database
            /// (Felvitel_Cegek.Connstring; ceg is not used), each with its balance lines of year ev.
            /// </summary>
            public static async Task<List<Model.File_kockazat>> MentettKockazatokLekerese(string ceg, string ev, List<string> kodok)
            {
                using (var context = new Context(Felvitel_Cegek.Connstring))
                {
                    context.Configuration.ProxyCreationEnabled = false;
                    var kockazatok = await context.File_kockazat.Where(k => kodok.Contains(k.Mkod)).ToListAsync();
                    var sorok = await context.MentettMerleg.Where(m => m.MEvszam == ev && kodok.Contains(m.MMerlegkod)).ToListAsync();
                    foreach (var k in kockazatok)
                        k.MentettMerleg = sorok.Where(m => m.MMerlegkod == k.Mkod).ToList();
                    return kockazatok;
                }
            }
        }
    }
}
