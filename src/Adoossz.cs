/*
 * Holds one set of net, tax and gross amounts under a key string, with no logic or checks between
 * them.
 */
namespace Ixnenex
{
    public class Adoossz
    {
        public string Adokulcs { get; set; }
        /// <summary>
        /// Every amount is a nullable decimal, so an unset value stays null instead of reading as
        /// zero.
        /// </summary>
        public decimal? Nettoar { get; set; }
        public decimal? Nettoarhuf { get; set; }
        public decimal? Adoertek { get; set; }
        public decimal? Adoertekhuf { get; set; }
        public decimal? Bruttoar { get; set; }
        public decimal? Bruttoarhuf { get; set; }
        public decimal? BruttoDev { get; set; }
    }

}
