using Ixnenex.Model;
using System.Collections.Generic;
using System.Linq;

namespace Ixnenex
{
    /// <summary>
    /// Links the online invoices to the ledger vouchers in KapcsTablaMi, through the partner pairs
    /// of KapcsPartner (nev1 invoice name, nev2 ledger partner): a voucher line of the paired
    /// partner whose amount equals the invoice total, in HUF for a HUF invoice and in the invoice
    /// currency (der) for a foreign-currency one.
    /// </summary>
    public static class KapcsPartnerLista
    {
        public static void DevizaAlapuOsszeallitas()
        {
            using (Context ctx = new Context(Felvitel_Cegek.Connstring))
            {
                // Candidates per invoice, the voucher nearest to the invoice date first.
                List<KapcsTablaMiSeged> jeloltek = ctx.Database.SqlQuery<KapcsTablaMiSeged>(@"
                SELECT b.BeolvSzamlakId, b.VevoSzallJelzes, b.Szlasorszam, b.Szladatum, b.EladoNev, b.Penznem,
                Vegosszeg = b.Vegosszeghuf, Vegosszegdev = b.Vegosszeg, x.az, x.dt, x.pk, x.sz, Oer = x.er, Eer = x.eer, Der = x.der
                FROM BeolvSzamlak b
                JOIN KapcsPartner k ON k.nev1 = b.EladoNev
                JOIN Adatx x ON x.pk = k.nev2
                WHERE CASE WHEN b.Penznem IS NULL OR b.Penznem = 'HUF' THEN ABS(ABS(x.er) - ABS(b.Vegosszeghuf))
                      ELSE ABS(ABS(x.der) - ABS(b.Vegosszeg)) END < 1
                ORDER BY b.BeolvSzamlakId, ISNULL(ABS(DATEDIFF(day, b.Szladatum, TRY_CONVERT(date, x.dt, 102))), 999999), x.az").ToList();

                ctx.Database.ExecuteSqlCommand("DELETE FROM [dbo].[KapcsTablaMi]");
                ctx.KapcsTablaMi.AddRange(Parositas(jeloltek));
                ctx.SaveChanges();
            }
        }

        /// <summary>
        /// Takes the candidates in order; an invoice gets its first candidate whose voucher is not
        /// linked yet, so each invoice and each voucher is linked at most once.
        /// </summary>
        public static List<KapcsTablaMi> Parositas(IEnumerable<KapcsTablaMiSeged> jeloltek)
        {
            var szamlak = new HashSet<int?>();
            var bizonylatok = new HashSet<string>();
            var kapcsolatok = new List<KapcsTablaMi>();
            foreach (KapcsTablaMiSeged j in jeloltek)
            {
                if (szamlak.Contains(j.BeolvSzamlakId) || !bizonylatok.Add(j.az))
                    continue;
                szamlak.Add(j.BeolvSzamlakId);
                kapcsolatok.Add(new KapcsTablaMi
                {
                    BeolvSzamlakId = j.BeolvSzamlakId.Value,
                    VevoSzallJelzes = j.VevoSzallJelzes,
                    Szlasorszam = j.Szlasorszam,
                    Szladatum = j.Szladatum,
                    EladoNev = j.EladoNev,
                    Penznem = j.Penznem,
                    Vegosszeg = j.Vegosszeg,
                    Vegosszegdev = j.Vegosszegdev,
                    az = j.az,
                    dt = j.dt,
                    pk = j.pk,
                    sz = j.sz,
                    Oer = j.Oer,
                    Eer = j.Eer,
                    Der = j.Der
                });
            }
            return kapcsolatok;
        }
    }
}
