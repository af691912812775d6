/*
 * Creates and stores a stock sampling run, then reloads it later. LetrehozEsFuttat saves a header
 * first, records every stock item whose value reaches the threshold as a full-coverage item, and
 * adds a seeded random subset of the remaining items as a random sample. Betolt reads a saved run
 * by Id and splits its item rows back into the same two groups by type. Each call opens and
 * disposes its own context.
 */
using System;
using System.Data.Entity;
using System.Linq;

namespace Ixnenex
{
    public class KeszletMintavetelezesService
    {
        public KeszletMintavetelEredmeny LetrehozEsFuttat(decimal lenyegesseg, int mintaMeret)
        {
            using (var ctx = new Context(Felvitel_Cegek.Connstring))
            {
                var fejlec = new KeszletMintavetelezes
                {
                    Letrehozva = DateTime.Now,
                    Lenyegesseg = lenyegesseg,
                    MintaMeret = mintaMeret,
                    Seed = Lekerdezes_Keszlet_Minta.SeedGenerator.Generate()
                };

                ctx.KeszletMintavetelezes.Add(fejlec);
                // Saving first gives the header its stored Id, which every item row added below
                // references.
                ctx.SaveChanges();

                // The threshold itself counts as material (>=), and the < filter below keeps the
                // two groups disjoint; with threshold 1000, an item worth 1000 is material and one
                // worth 999.99 joins the random pool.
                var lenyegesTetelek = ctx.Keszlet
                    .Where(k => k.Ertek >= lenyegesseg)
                    .ToList();

                foreach (var t in lenyegesTetelek)
                {
                    ctx.KeszletMintavetelTetel.Add(new KeszletMintavetelTetel
                    {
                        KeszletMintavetelezesId = fejlec.Id,
                        KeszletId = t.Id,
                        Tipus = MintavetelTipus.LenyegessegMiatt
                    });
                }

                // Ordering by Id fixes the input sequence, so the same seed over the same data
                // yields the same sample.
                var maradek = ctx.Keszlet
                    .Where(k => k.Ertek < lenyegesseg)
                    .OrderBy(k => k.Id)
                    .ToList();

                // Seeding from the stored header value makes the draw repeatable later. Take
                // returns every remaining item when fewer than mintaMeret exist, and none when
                // mintaMeret is zero or negative.
                var rnd = new Random(fejlec.Seed);
                var randomMinta = maradek
                    .OrderBy(_ => rnd.Next())
                    .Take(mintaMeret)
                    .ToList();

                foreach (var t in randomMinta)
                {
                    ctx.KeszletMintavetelTetel.Add(new KeszletMintavetelTetel
                    {
                        KeszletMintavetelezesId = fejlec.Id,
                        KeszletId = t.Id,
                        Tipus = MintavetelTipus.RandomMinta
                    });
                }

                // One save writes both groups of item rows together.
                ctx.SaveChanges();

                return new KeszletMintavetelEredmeny
                {
                    Fejlec = fejlec,
                    LenyegesTetelek = lenyegesTetelek,
                    RandomMinta = randomMinta
                };
            }
        }

        public KeszletMintavetelEredmeny Betolt(int mintavetelId)
        {
            using (var ctx = new Context(Felvitel_Cegek.Connstring))
            {
                // Null is returned only when no run exists at all; otherwise Single throws if
                // mintavetelId matches no header.
                if (ctx.KeszletMintavetelezes.Count() == 0)
                    return null;

                var fejlec = ctx.KeszletMintavetelezes
                    .Single(x => x.Id == mintavetelId);

                // Include loads the linked stock item, so the Select calls below return populated
                // objects after the context is disposed.
                var tetelek = ctx.KeszletMintavetelTetel
                    .Where(x => x.KeszletMintavetelezesId == mintavetelId)
                    .Include(x => x.Keszlet)
                    .ToList();

                return new KeszletMintavetelEredmeny
                {
                    Fejlec = fejlec,
                    LenyegesTetelek = tetelek
                        .Where(x => x.Tipus == MintavetelTipus.LenyegessegMiatt)
                        .Select(x => x.Keszlet)
                        .ToList(),
                    RandomMinta = tetelek
                        .Where(x => x.Tipus == MintavetelTipus.RandomMinta)
                        .Select(x => x.Keszlet)
                        .ToList()
                };
            }
        }
    }
}
