/*
 * Downloads one of two installers to a place the user picks, and keeps the file only if its
 * Authenticode signature checks out. The public method gets the path, checks that the folder is
 * writable and hands off to the downloader. The downloader writes the bytes, then runs the
 * signature check, which asks WinVerifyTrust about the file's hash, compares the signer's subject
 * and builds the certificate chain. Failures end in a message box and a false result, and a
 * rejected or partly written file is deleted.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Diagnostics;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace Ixnenex
{
    public class UpdateService
    {
        /// <summary>
        /// The URLs are read from application settings on each access; the paired file names are
        /// only the defaults offered in the save dialog.
        /// </summary>
        private static string INSTALLER_URL => Properties.Settings.Default.FrissitesUrl;
        private const string INSTALLER_FILENAME = "AuditasszisztensUpdate.exe";

        private static string INSTALLER_URL_1 => Properties.Settings.Default.NavConnectUrl;
        private const string INSTALLER_FILENAME_1= "NAVConnectInstall.exe";

        /// <summary>
        /// Every relative distinguished name parsed from this value must appear in the signer's
        /// subject; the certificate may have extra parts.
        /// </summary>
        private const string EXPECTED_SUBJECT = "CN=Example Software Ltd";

        private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, IntPtr pWVTData);

        /// <summary>
        /// Returns true only when the file was saved and passed verification. Passing 1 picks the
        /// settings-based update installer, and any other value picks the second URL and file name.
        /// Exceptions from the download are caught here, shown and turned into false.
        /// </summary>
        public async Task<bool> LetoltesEsTelepites(int mit)
        {
            try
            {
                // Letöltési hely kiválasztása
                SaveFileDialog dialog = new SaveFileDialog
                {
                    FileName = (mit == 1) ? INSTALLER_FILENAME : INSTALLER_FILENAME_1,
                    Filter = "Telepítő fájl (*.exe)|*.exe",
                    Title = "Telepítő mentési helyének kiválasztása",
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\Downloads"
                };

                if (dialog.ShowDialog() != true)
                    return false;

                string celUtvonal = dialog.FileName;

                // Ellenőrzés, hogy van-e írási jogosultság
                if (!EllenorizIrasiJogot(Path.GetDirectoryName(celUtvonal)))
                {
                    MessageBox.Show(
                        "A kiválasztott mappába nem lehet írni. Kérlek válassz másik helyet!\n\n" +
                        "Javasolt helyek:\n" +
                        "- Letöltések mappa\n" +
                        "- Dokumentumok mappa\n" +
                        "- Asztal",
                        "Hozzáférési probléma", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                // Letöltés
                bool success = await LetoltTelepito(celUtvonal, (mit == 1) ? INSTALLER_URL : INSTALLER_URL_1);

                if (!success)
                {
                    MessageBox.Show(
                        "A telepítő letöltése sikertelen volt.",
                        "Hiba", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // Sikeres letöltés - opcionálisan megnyitjuk a mappát
                if (MessageBox.Show(
                    $"A telepítő sikeresen letöltve ide:\n{celUtvonal}\n\n" +
                    "Fontos információk:\n" +
                    "• A víruskereső ideiglenesen blokkolhatja a fájlt\n" +
                    "• Lehet, hogy engedélyezned kell a futtatását\n" +
                    "• Az alkalmazás most bezáródik, majd indítsd el a telepítőt\n\n" +
                    "Megnyitod most a letöltési mappát?",
                    "Telepítő letöltve",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Information) == MessageBoxResult.Yes)
                {
                    // Mappa megnyitása a fájl kijelölésével
                    Process.Start("explorer.exe", $"/select,\"{celUtvonal}\"");
                }

                // The Explorer choice does not affect the result.
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    $"Hiba történt a telepítő letöltése során:\n{ex.Message}",
                    "Hiba",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Fetches the whole file into memory, writes it to the chosen path, then verifies it in
        /// place, because both certificate checks take a path. A failed check deletes the file,
        /// reports it itself and returns false. An exception deletes whatever was written and is
        /// rethrown for the caller to report.
        /// </summary>
        private async Task<bool> LetoltTelepito(string celUtvonal, string installer_url)
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    // Five minutes replaces HttpClient's default 100-second limit for the whole
                    // buffered request; running over it throws into the catch below.
                    httpClient.Timeout = TimeSpan.FromMinutes(5);

                    // Letöltés
                    byte[] fajlTartalom = await httpClient.GetByteArrayAsync(installer_url);
                    File.WriteAllBytes(celUtvonal, fajlTartalom);

                    // Digitális aláírás ellenőrzés
                    var (valid, message) = EllenorizDigitalisAlairas(celUtvonal);
                    if (!valid)
                    {
                        // Törlöd a fájlt, ha nem bízol benne
                        if (File.Exists(celUtvonal))
                            File.Delete(celUtvonal);

                        MessageBox.Show(
                            $"A letöltött fájl digitális aláírása nem megfelelő!\n\n" +
                            $"Hiba: {message}\n\n" +
                            $"A biztonság érdekében a fájl törlésre került.\n" +
                            $"Kérlek próbáld újra, vagy vedd fel a kapcsolatot a támogatással!",
                            "Biztonsági hiba",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);

                        return false;
                    }

                    return true;
                }
            }
            catch (Exception)
            {
                // Hibás letöltés esetén töröljük a részleges fájlt
                if (File.Exists(celUtvonal))
                    File.Delete(celUtvonal);

                throw;
            }
        }

        /// <summary>
        /// The checks run in this order: certificate present, file hash matches the signature,
        /// subject matches, chain builds. The first failure returns false with a user-facing
        /// reason, and unexpected exceptions also become false, so this method does not throw.
        /// </summary>
        private (bool isValid, string message) EllenorizDigitalisAlairas(string fajlUtvonal)
        {
            try
            {
                // Aláírás kinyerése
                X509Certificate2 cert = null;

                try
                {
                    // CreateFromSignedFile throws for an unsigned file. It only reads the embedded
                    // certificate and does not check the contents against the signature, which
                    // AlairasErvenyes does next.
                    cert = new X509Certificate2(X509Certificate.CreateFromSignedFile(fajlUtvonal));
                }
                catch (Exception)
                {
                    return (false, "A fájl nem tartalmaz digitális aláírást.");
                }

                if (cert == null)
                    return (false, "A fájl nem tartalmaz digitális aláírást.");

                // A fájl tartalmára vonatkozó Authenticode aláírás ellenőrzése
                if (!AlairasErvenyes(fajlUtvonal))
                    return (false, "A fájl digitális aláírása érvénytelen, vagy a fájl tartalma nem egyezik az aláírttal.");

                if (!string.IsNullOrEmpty(EXPECTED_SUBJECT))
                {
                    if (!TulajdonosEgyezik(cert, EXPECTED_SUBJECT))
                    {
                        return (false,
                            $"A tanúsítvány tulajdonosa nem egyezik.\n" +
                            $"Várt: {EXPECTED_SUBJECT}\n" +
                            $"Kapott: {cert.Subject}");
                    }
                }

                // Lánc ellenőrzés
                X509Chain chain = new X509Chain();
                // The chain is built with online revocation lookups, so a revoked signer
                // certificate fails the chain check here. A revocation server that cannot be
                // reached leaves the status unknown, which does not fail the check.
                chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreEndRevocationUnknown | X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown;

                if (!chain.Build(cert))
                {
                    // ChainStatus holds each problem found, such as expiry or an untrusted root;
                    // their texts are joined into one line for the message.
                    var statusString = string.Join(", ", System.Linq.Enumerable.Select(chain.ChainStatus, s => s.StatusInformation));
                    return (false, $"A tanúsítvány lánc nem érvényes: {statusString}");
                }

                return (true, "OK");
            }
            catch (Exception ex)
            {
                return (false, $"Hiba az aláírás ellenőrzése során: {ex.Message}");
            }
        }

        /// <summary>
        /// Compares subjects part by part, so the order of parts and any extra parts in the
        /// certificate do not matter. UseNewLines puts each relative distinguished name on its own
        /// line, and each expected line must equal a certificate line exactly, including case. An
        /// expected single CN line therefore matches a subject that decodes to that CN line plus O
        /// and C lines.
        /// </summary>
        private static bool TulajdonosEgyezik(X509Certificate2 cert, string elvart)
        {
            string[] elvalasztok = new[] { "\r\n", "\n" };
            string[] kapott = cert.SubjectName.Decode(X500DistinguishedNameFlags.UseNewLines)
                .Split(elvalasztok, StringSplitOptions.RemoveEmptyEntries);
            string[] vart = new X500DistinguishedName(elvart).Decode(X500DistinguishedNameFlags.UseNewLines)
                .Split(elvalasztok, StringSplitOptions.RemoveEmptyEntries);

            foreach (string resz in vart)
            {
                if (Array.IndexOf(kapott, resz) < 0)
                    return false;
            }
            // An expected name with no parts would pass the loop without any match, so it is
            // rejected here.
            return vart.Length > 0;
        }

        /// <summary>
        /// Builds WINTRUST_FILE_INFO and WINTRUST_DATA by hand in unmanaged memory, sized from the
        /// pointer width p. Returns true only when WinVerifyTrust returns 0, meaning the signature
        /// fits the file's current bytes.
        /// </summary>
        private static bool AlairasErvenyes(string fajlUtvonal)
        {
            int p = IntPtr.Size;
            int fileInfoMeret = 4 * p;
            // The union pointer comes after three pointers and three 4-byte fields, rounded up to
            // pointer alignment. With p = 8 this is (24 + 12 + 7) / 8 * 8 = 40, giving dataMeret
            // 80; with p = 4 it is (12 + 12 + 3) / 4 * 4 = 24, giving 48.
            int unionOffset = (3 * p + 12 + p - 1) / p * p;
            int dataMeret = unionOffset + 4 * p + 8;

            IntPtr utvonal = Marshal.StringToHGlobalUni(fajlUtvonal);
            IntPtr fileInfo = Marshal.AllocHGlobal(fileInfoMeret);
            IntPtr data = Marshal.AllocHGlobal(dataMeret);
            try
            {
                // AllocHGlobal does not zero memory, so every field not set below is cleared
                // first.
                for (int i = 0; i < fileInfoMeret; i++)
                    Marshal.WriteByte(fileInfo, i, 0);
                for (int i = 0; i < dataMeret; i++)
                    Marshal.WriteByte(data, i, 0);

                // Each structure starts with its own size, and the path pointer sits at offset p,
                // after the padded size field.
                Marshal.WriteInt32(fileInfo, 0, fileInfoMeret);
                Marshal.WriteIntPtr(fileInfo, p, utvonal);

                Marshal.WriteInt32(data, 0, dataMeret);
                Marshal.WriteInt32(data, 3 * p, 2);      // WTD_UI_NONE
                // Revocation is left to the X509Chain check in EllenorizDigitalisAlairas.
                Marshal.WriteInt32(data, 3 * p + 4, 0);  // WTD_REVOKE_NONE
                Marshal.WriteInt32(data, 3 * p + 8, 1);  // WTD_CHOICE_FILE
                Marshal.WriteIntPtr(data, unionOffset, fileInfo);

                // A window handle of -1 tells WinVerifyTrust not to show any UI.
                return WinVerifyTrust(new IntPtr(-1), WINTRUST_ACTION_GENERIC_VERIFY_V2, data) == 0;
            }
            finally
            {
                Marshal.FreeHGlobal(data);
                Marshal.FreeHGlobal(fileInfo);
                Marshal.FreeHGlobal(utvonal);
            }
        }

        /// <summary>
        /// Probes write access by creating and deleting a uniquely named temporary file, so no
        /// existing file is touched. Any failure gives false, including a null directory, which
        /// makes Path.Combine throw.
        /// </summary>
        private bool EllenorizIrasiJogot(string utvonal)
        {
            try
            {
                string tesztFajl = Path.Combine(utvonal, $"_test_{Guid.NewGuid()}.tmp");
                File.WriteAllText(tesztFajl, "test");
                File.Delete(tesztFajl);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
