/*
 * Carries a sampling header (KeszletMintavetelezes) with two Keszlet lists, LenyegesTetelek and
 * RandomMinta.
 */
using System.Collections.Generic;

namespace Ixnenex
{
    public class KeszletMintavetelEredmeny
    {
        public KeszletMintavetelezes Fejlec { get; set; }
        public List<Keszlet> LenyegesTetelek { get; set; }
        public List<Keszlet> RandomMinta { get; set; }
    }
}
