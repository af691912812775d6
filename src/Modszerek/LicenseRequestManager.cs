using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Ixnenex.Modszerek.LicenceIdeiglenes
{
    /// <summary>
    /// Sends a licence request to the licence server (setting LicencSzerver). The licence itself
    /// arrives later by e-mail; nothing here grants one.
    /// </summary>
    public class LicenseRequestManager
    {
        /// <summary>
        /// Posts the request (KeresTartalom) to the licence server. True when the server accepted
        /// it; false when it refused it or could not be reached.
        /// </summary>
        public async Task<bool> SendLicenseRequestAsync(string uid, string cegNeve, string cegCim, string adoszam, string telefonszam, string email, string tipus, string probaJelzo)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                using (HttpResponseMessage valasz = await client.PostAsync(Properties.Settings.Default.LicencSzerver, KeresTartalom(uid, cegNeve, cegCim, adoszam, telefonszam, email, tipus, probaJelzo)))
                {
                    return valasz.IsSuccessStatusCode;
                }
            }
            catch (HttpRequestException)
            {
                return false;
            }
        }

        /// <summary>
        /// The machine id and the applicant's data as a form. ProbaJelzo is "P" for a temporary and
        /// "V" for a purchased licence.
        /// </summary>
        public static FormUrlEncodedContent KeresTartalom(string uid, string cegNeve, string cegCim, string adoszam, string telefonszam, string email, string tipus, string probaJelzo)
        {
            return new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "UID", uid }, { "CegNeve", cegNeve }, { "CegCim", cegCim }, { "Adoszam", adoszam },
                { "Telefonszam", telefonszam }, { "Email", email }, { "Tipus", tipus }, { "ProbaJelzo", probaJelzo }
            });
        }
    }
}
