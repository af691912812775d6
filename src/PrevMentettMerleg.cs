/*
 * Carries one record as settable properties with no logic; each property defaults to null except
 * MentettMerlegId, which defaults to 0.
 */
using System.Printing;

namespace Ixnenex
{
    public class PrevMentettMerleg
    {
        public int MentettMerlegId { get; set; }
        public string MTipus { get; set; }
        public string MEvszam { get; set; }
        public int? MMerlegsor { get; set; }
        public string MMerlegSorNev { get; set; }
        public string MMerlegkod { get; set; }
        /// <summary>
        /// Nullable, so a missing amount stays distinct from zero.
        /// </summary>
        public decimal? MTartozik { get; set; }
        public decimal? MKovetel { get; set; }
        public decimal? MEgyenlegE { get; set; }
        public decimal? MEgyenlegHUF { get; set; }

    }

}
