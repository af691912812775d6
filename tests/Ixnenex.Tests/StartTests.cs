/*
 * Checks that the licence request body is form-urlencoded in a fixed field order, with the machine
 * id as UID, spaces as plus signs, and '+', '@' and accented letters percent-encoded as UTF-8.
 */
using Ixnenex.Modszerek.LicenceIdeiglenes;
using Xunit;

namespace Ixnenex.Tests
{
    public class StartTests
    {
        [Fact]
        public void LicenseRequest_CarriesTheMachineIdAndEveryApplicantField()
        {
            string torzs = LicenseRequestManager.KeresTartalom("AB12-CD34-EF56-7890", "Teszt Kft.", "Budapest", "12345678-2-41", "+3611111111", "teszt@example.com", "Könyvvizsgáló", "P")
                .ReadAsStringAsync().Result;

            Assert.Equal("UID=AB12-CD34-EF56-7890&CegNeve=Teszt+Kft.&CegCim=Budapest&Adoszam=12345678-2-41&Telefonszam=%2B3611111111"
                + "&Email=teszt%40example.com&Tipus=K%C3%B6nyvvizsg%C3%A1l%C3%B3&ProbaJelzo=P", torzs);
        }
    }
}
