/*
 * Checks, with a context whose connection string names no reachable server, that voucher lines
 * added to the Tetel set under a voucher's id appear in that voucher's Tetels collection once the
 * voucher is attached to the same context.
 */
using System.Linq;
using Xunit;

namespace Ixnenex.Tests
{
    public class BankTests
    {
        [Fact]
        public void Konyveles_TetelsAddedWithTheSavedBizonylatIdLandInItsTetels()
        {
            using (var context = new Context("Data Source=nincs;Initial Catalog=nincs"))
            {
                // As BankAuto.Konyveles: the voucher is saved first, then its lines are added by its id.
                var bizonylat = new Bizonylat { BizonylatId = 41, NaploTipus = "B", IktatoSzam = "B24-00041" };
                context.Bizonylat.Attach(bizonylat);
                context.Tetel.AddRange(new[]
                {
                    new Tetel { BizonylatId = 41, Tartozik = 1000, Kovetel = 0 },
                    new Tetel { BizonylatId = 41, Tartozik = 0, Kovetel = 1000 },
                });

                // The expected debits read 1000 then 0, in the order the two lines were passed to
                // AddRange.
                Assert.Equal(new decimal?[] { 1000, 0 }, bizonylat.Tetels.Select(t => t.Tartozik));
            }
        }
    }
}
