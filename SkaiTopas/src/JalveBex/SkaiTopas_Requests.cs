/*
 * Keeps a per-user subscription for an application in the registry under
 * Software\<manufacturer>\<application>\Subscription, with the values stored AES-encrypted, and
 * reports its state to a web server. The constructor builds the machine identity and derives two
 * key/IV pairs from passwords. InitializeLicense must run first, because it loads or creates the
 * stored values, counts down the days since the last run and sets IsActive. Subscribe later
 * accepts an encrypted code that adds days, and GetRequestCode produces the code a user sends to
 * obtain one. Both the startup and a successful Subscribe post the current state through the
 * shared static HttpClient.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using Microsoft.Win32;
using System.Net.Http;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Windows.Threading;
using System.IO;
using RenraVo;

namespace JalveBex
{
    /// <summary>
    /// Settings passed once to the Dravirio_License constructor. The server address becomes the
    /// HttpClient base address, and the PHP address is a path posted to relative to it.
    /// </summary>
    public struct LicenseData(string manufacturer, string applicationName, string message3PartApp,
        string mPassword, string uPassword, string subscriptionCommandName, string activityDetailsCommandName,
        string baseServerAddress, string updateLicenseInfoOnServerPHPaddress, string updateLicenseInfoOnServerPHPauthorization,
        bool enableHttpRequest)
    {
        public string Manufacturer { get; set; } = manufacturer;
        public string ApplicationName { get; set; } = applicationName;
        public string Message3PartApp { get; set; } = message3PartApp;
        public string MPassword { get; set; } = mPassword;
        public string UPassword { get; set; } = uPassword;
        public string SubscriptionCommandName { get; set; } = subscriptionCommandName;
        public string ActivityDetailsCommandName { get; set; } = activityDetailsCommandName;
        public string BaseServerAddress { get; set; } = baseServerAddress;
        public string UpdateLicenseInfoOnServerPHPaddress { get; set; } = updateLicenseInfoOnServerPHPaddress;
        public string PHPauthorization { get; set; } = updateLicenseInfoOnServerPHPauthorization;
        public bool EnableHttpRequest { get; set; } = enableHttpRequest;
    }

    /// <summary>
    /// Buyer details kept on the license object through its Buyer property; no code in this file
    /// reads them.
    /// </summary>
    public struct BuyerData(string pavadinimas, string adresas, string kodas,
            string elPastas, string telefonas, string elPastasSaskaitai)
    {
        public string Pavadinimas { get; set; } = pavadinimas;
        public string Adresas { get; set; } = adresas;
        public string Kodas { get; set; } = kodas;
        public string ElPastas { get; set; } = elPastas;
        public string Telefonas { get; set; } = telefonas;
        public string ElPastasSaskaitai { get; set; } = elPastasSaskaitai;
    }

    public partial class Dravirio_License
    {
        //  Constants:
        // There is no need for other users to know the name of the registry key under
        // application sub-key :
        // We can change it for every new application ant its version (commercial).
        readonly string mvar_AppLicenseRegistryKeyName = "Subscription";

        /// <summary>
        /// Static, so one client, its base address and its authorization header are shared by every
        /// Dravirio_License instance.
        /// </summary>
        private static readonly HttpClient SkaiTopasHttpClient = new();
        /// <summary>
        /// Relative path, resolved against the base address set in the constructor.
        /// </summary>
        readonly string mvar_SendSubscriptionOrderPHPaddress = "/dravirio_php/SendSubscriptionOrder.php";

        readonly MachineID mvar_MachineID;
        bool mvar_IsActive;
        readonly string mvar_AppRegistryPath;
        /// <summary>
        /// Set when the registry cannot be read or the application key is missing. After that,
        /// ShowSubscriptionDialog and Subscribe only show an error message.
        /// </summary>
        bool mvar_SecurityProblem;
        /// <summary>
        /// Identity last stored in value P2. It is compared with mvar_MachineID to decide whether
        /// the stored days are counted down.
        /// </summary>
        MachineID mvar_PreviousMachineID;
        /// <summary>
        /// yyyyMMdd text of the last accepted subscription code, or the unencrypted placeholder
        /// default when no code has been accepted.
        /// </summary>
        string mvar_LastKeyActivationDate;
        int mvar_LastKeyNumber;
        int mvar_SubscriptionDaysLeft;
        string mvar_FirstRunDate;
        int mvar_SubscriptionAllDays;
        Dlg_License SubscriptionDialog;
        readonly string mvar_UpdateLicenseInfoOnServerPHPaddress;
        readonly string mvar_PHPauthorization;
        readonly bool mvar_EnableHttpRequest;

        /// <summary>
        /// The m pair encrypts the registry values and decrypts subscription codes; the u pair is
        /// used only for the request code.
        /// </summary>
        readonly byte[] mKey, mIV, uKey, uIV;

        public Dravirio_License(LicenseData licData, BuyerData buyer)
        {
            // Throws UriFormatException if the base address is not an absolute URI, before any
            // other field is set.
            Uri ba = new (licData.BaseServerAddress);
            SkaiTopasHttpClient.BaseAddress = ba;
            //
            mvar_MachineID = new MachineID(BBid: GetBaseBoardID(), HDDid: GetHDD_ID(),
                PRid: GetProcessorID(), SMBIOSid: GetSMBIOS_UUID(), MACaddress: GetMACaddress());

            // UnicodeEncoding is UTF-16, so each password character contributes two bytes to the
            // hashes.
            UnicodeEncoding UE = new ();
            byte[] KeyBytesM = UE.GetBytes(licData.MPassword);
            byte[] KeyBytesU = UE.GetBytes(licData.UPassword);

            // SHA-256 yields the 32 bytes AES-256 needs and MD5 yields the 16 bytes of an AES
            // block. The same password therefore always gives the same key and IV, which lets
            // values written in one run be decrypted in the next.
            mKey = SHA256.Create().ComputeHash(KeyBytesM);
            mIV = MD5.Create().ComputeHash(KeyBytesM);
            uKey = SHA256.Create().ComputeHash(KeyBytesU);
            uIV = MD5.Create().ComputeHash(KeyBytesU);

            // Relative to HKEY_CURRENT_USER\Software; for example, manufacturer M and application
            // A give M\A.
            mvar_AppRegistryPath = licData.Manufacturer + "\\" + licData.ApplicationName;
            AppName = licData.ApplicationName;
            Message3PartApp = licData.Message3PartApp;

            Buyer = buyer;

            SubscriptionCommandName = licData.SubscriptionCommandName;
            ActivityDetailsCommandName = licData.ActivityDetailsCommandName;
            mvar_UpdateLicenseInfoOnServerPHPaddress = licData.UpdateLicenseInfoOnServerPHPaddress;
            mvar_PHPauthorization = licData.PHPauthorization;
            mvar_EnableHttpRequest = licData.EnableHttpRequest;
        }
        ~Dravirio_License()
        {
            SkaiTopasHttpClient.Dispose();
        }


        /// <summary>
        /// Uses AES-CBC with the default PKCS7 padding. The text is taken as ASCII, so non-ASCII
        /// characters are replaced by '?' before encryption. The Base64 result is what goes into
        /// the registry or to the user.
        /// </summary>
        private string Encrypt(in string plainText, in byte[] key, in byte[] iv)
        {
            using Aes encryptor = Aes.Create();
            encryptor.Mode = CipherMode.CBC;

            byte[] encryptionKey = new byte[32];
            // Copies exactly 32 bytes, so the key passed in must be at least that long; the
            // SHA-256 keys from the constructor are exactly 32.
            Array.Copy(key, 0, encryptionKey, 0, 32);
            encryptor.Key = encryptionKey;
            encryptor.IV = iv;

            using MemoryStream memoryStream = new ();
            using ICryptoTransform transform = encryptor.CreateEncryptor();
            using CryptoStream cryptoStream = new (memoryStream, transform, CryptoStreamMode.Write);
            byte[] bytesList = Encoding.ASCII.GetBytes(plainText);
            cryptoStream.Write(bytesList, 0, bytesList.Length);
            // FlushFinalBlock writes the last block and its padding; without it that final block
            // would be missing from the output.
            cryptoStream.FlushFinalBlock();
            byte[] encryptedMessageBytes = memoryStream.ToArray();
            memoryStream.Close();
            cryptoStream.Close();

            return Convert.ToBase64String(encryptedMessageBytes, 0, encryptedMessageBytes.Length);
        }

        /// <summary>
        /// Reverses Encrypt with the same key and IV. Text that is not Base64 throws
        /// FormatException, and a wrong key or altered text usually fails the padding check with
        /// CryptographicException. Either exception reaches the caller after the finally block, and
        /// the callers here treat it as a failed read or a rejected code.
        /// </summary>
        private string Decrypt(in string cipherText, in byte[] key, in byte[] iv)
        {
            using Aes encryptor = Aes.Create();
            encryptor.Mode = CipherMode.CBC;

            byte[] encryptionKey = new byte[32];
            Array.Copy(key, 0, encryptionKey, 0, 32);

            encryptor.Key = encryptionKey;
            encryptor.IV = iv;

            using MemoryStream memoryStream = new ();
            using ICryptoTransform transform = encryptor.CreateDecryptor();
            using CryptoStream cryptoStream = new (memoryStream, transform, CryptoStreamMode.Write);
            string plainText = string.Empty;
            try
            {
                byte[] cipheredMessageBytes = Convert.FromBase64String(cipherText);
                cryptoStream.Write(cipheredMessageBytes, 0, cipheredMessageBytes.Length);
                cryptoStream.FlushFinalBlock();
                byte[] encryptedMessageBytes = memoryStream.ToArray();

                plainText = Encoding.ASCII.GetString(encryptedMessageBytes, 0, encryptedMessageBytes.Length);
            }
            finally  // Close these objects even if we get an exception
            {
                memoryStream.Close();
                cryptoStream.Close();
            }

            return plainText;
        }

        /// <summary>
        /// Joins the current identity, stored identity, last key number, days left, first-run date
        /// and total days with '/', for example "b|h|p|s|m/b|h|p|s|m/2/14/&lt;yyyyMMdd&gt;/60",
        /// then encrypts the result with the u pair. Before InitializeLicense runs, the numbers are
        /// 0 and the previous identity is the default struct, whose text is "||||".
        /// </summary>
        public string GetRequestCode() // key for subscribers
        {
            string keyMM = mvar_MachineID.ToString() + '/' + mvar_PreviousMachineID.ToString() + '/' + mvar_LastKeyNumber.ToString()
                   + '/' + mvar_SubscriptionDaysLeft.ToString() + '/' + mvar_FirstRunDate + '/' + mvar_SubscriptionAllDays.ToString();
            return Encrypt(keyMM, uKey, uIV);
        }

        private void ShowSubscriptionSecurityMessage()
        {
            MessageBox.Show('\"' + AppName + "\" prenumeratos inicijavimo klaida.", "Prenumerata", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Declared async void, so callers do not wait for it, and the post finishes after
        /// InitializeLicense or Subscribe has returned. Only HttpRequestException is caught here.
        /// </summary>
        private async void UpdateLicenseInfoOnServer()
        {
            if (!mvar_EnableHttpRequest) return;

            try
            {
                // A failed parse leaves DateTime's default value, which is then sent formatted as
                // yyyy-MM-dd.
                DateTime.TryParseExact(mvar_FirstRunDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.AdjustToUniversal, out DateTime dtFirst);
                DateTime.TryParseExact(mvar_LastKeyActivationDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.AdjustToUniversal, out DateTime dtLast);

                string fDateStr = dtFirst.ToString("yyyy-MM-dd");
                string lDateStr = dtLast.ToString("yyyy-MM-dd");

                FormUrlEncodedContent content = new([
                new KeyValuePair<string, string>("appname", AppName),
                new KeyValuePair<string, string>("machinename", Environment.MachineName),
                new KeyValuePair<string, string>("baseboardid", mvar_MachineID.BaseBoardID),
                new KeyValuePair<string, string>("hddid", mvar_MachineID.HddID),
                new KeyValuePair<string, string>("processorid", mvar_MachineID.ProcessorID),
                new KeyValuePair<string, string>("smbiosid", mvar_MachineID.SmbiosID),
                new KeyValuePair<string, string>("macaddress", mvar_MachineID.MacAddress),
                new KeyValuePair<string, string>("firstrundate", fDateStr),
                new KeyValuePair<string, string>("lastkeyactivationdate", lDateStr),
                new KeyValuePair<string, string>("lastkeynumber", mvar_LastKeyNumber.ToString()),
                new KeyValuePair<string, string>("subscriptionalldays", mvar_SubscriptionAllDays.ToString()),
                new KeyValuePair<string, string>("subscriptiondaysleft", mvar_SubscriptionDaysLeft.ToString()),
                new KeyValuePair<string, string>("isactive", mvar_IsActive ? "1" : "0")]);

                // The authorization setting is sent as HTTP Basic credentials, the Base64 of its
                // ASCII bytes. It is set on the shared client's default headers, so every later
                // request carries it.
                byte[] plainTextBytes = System.Text.Encoding.ASCII.GetBytes(mvar_PHPauthorization);
                SkaiTopasHttpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(
                       "Basic", Convert.ToBase64String(plainTextBytes));

                HttpResponseMessage response = await SkaiTopasHttpClient.PostAsync(mvar_UpdateLicenseInfoOnServerPHPaddress, content);
                // The status is read but not acted on; the server's answer changes no local state.
                _ = response.IsSuccessStatusCode;
            }
            catch (HttpRequestException ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.InnerException, "Pranešimas", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Loads or creates the stored subscription, counts down the days and sets IsActive. The
        /// loop runs at most twice: if the Subscription key is missing but the application key
        /// exists, the first pass creates the key with starting values and the second pass reads
        /// them like any other start.
        /// </summary>
        public void InitializeLicense()
        {
            // Check subscription (program activation method) :
            RegistryKey SoftwareKey = Registry.CurrentUser.OpenSubKey("Software", true);

            int daysLeft = 0;
            while (true)
            {
                // Values: P1 last run date, P2 identity, P3 last key number, P4 days left, P5
                // first-run date, P6 total days, P7 last key activation date.
                RegistryKey AppLicenseKey = SoftwareKey.OpenSubKey(mvar_AppRegistryPath + "\\" + mvar_AppLicenseRegistryKeyName, true);

                if (AppLicenseKey != null)
                {
                    try
                    {
                        // Any failure in the reads below, such as a missing value, bad Base64, a
                        // wrong key or non-numeric text, lands in the catch. The catch marks a
                        // security problem and returns without showing the message; later calls to
                        // ShowSubscriptionDialog or Subscribe show it.
                        mvar_PreviousMachineID = new MachineID(Decrypt((string)AppLicenseKey.GetValue("P2", ""), mKey, mIV));
                        mvar_LastKeyNumber = Convert.ToInt32(Decrypt((string)AppLicenseKey.GetValue("P3", ""), mKey, mIV));
                        mvar_SubscriptionDaysLeft = Convert.ToInt32(Decrypt((string)AppLicenseKey.GetValue("P4", ""), mKey, mIV));

                        mvar_FirstRunDate = (string)AppLicenseKey.GetValue("P5", "00010101");
                        // P5 is decrypted only when a stored value exists, which makes it differ
                        // from the placeholder default.
                        if (mvar_FirstRunDate != "00010101")
                            mvar_FirstRunDate = Decrypt(mvar_FirstRunDate, mKey, mIV);
                        else
                            mvar_FirstRunDate = Decrypt((string)AppLicenseKey.GetValue("P5", "20000101"), mKey, mIV);

                        mvar_SubscriptionAllDays = Convert.ToInt32(Decrypt((string)AppLicenseKey.GetValue("P6", 0), mKey, mIV));
                        // P7 is written only by Subscribe, so before the first accepted code it
                        // stays the unencrypted placeholder and is not decrypted.
                        mvar_LastKeyActivationDate = (string)AppLicenseKey.GetValue("P7", "00010101");
                        if (mvar_LastKeyActivationDate != "00010101")
                            mvar_LastKeyActivationDate = Decrypt(mvar_LastKeyActivationDate, mKey, mIV);

                        // On a different machine (fewer than three matching parts), daysLeft stays
                        // 0. The license is then inactive, while the stored count is written back
                        // unchanged.
                        if (mvar_MachineID.IsEqual(mvar_PreviousMachineID))
                        {
                            _ = DateTime.TryParseExact(Decrypt((string)AppLicenseKey.GetValue("P1", ""), mKey, mIV), "yyyyMMdd", null, System.Globalization.DateTimeStyles.AdjustToUniversal, out DateTime tryDate);

                            // Math.Abs counts whole days since the last run in either direction,
                            // so moving the clock back also uses up days. For example, 30 stored
                            // days and a last run three days ago give 27, and the clamp keeps the
                            // count at 0 rather than negative. An unreadable P1 parses to the
                            // default date, which removes all remaining days.
                            mvar_SubscriptionDaysLeft -= Math.Abs(DateTime.Today.Subtract(tryDate).Days);
                            if (mvar_SubscriptionDaysLeft < 0) mvar_SubscriptionDaysLeft = 0;
                            daysLeft = mvar_SubscriptionDaysLeft;
                        }


                        if (daysLeft > 0) mvar_IsActive = true;
                        else if (daysLeft <= 0) mvar_IsActive = false;

                        // Writing P4 and today's date into P1 makes the next start subtract only
                        // the days passed since this one, so no day is deducted twice.
                        AppLicenseKey.SetValue("P4", Encrypt(mvar_SubscriptionDaysLeft.ToString(), mKey, mIV));
                        AppLicenseKey.SetValue("P1", Encrypt(DateTime.Today.ToString("yyyyMMdd"), mKey, mIV), RegistryValueKind.String);
                        SoftwareKey.Close();

                        UpdateLicenseInfoOnServer();
                    }
                    catch
                    {
                        mvar_IsActive = false;
                        SoftwareKey.Close();
                        mvar_SecurityProblem = true;
                        return;
                    }
                    break;
                }
                else
                {
                    // With no Subscription key yet, one can be created only under an existing
                    // application key. If that key is missing too, it counts as a security problem
                    // and the message is shown below.
                    RegistryKey AppKey = SoftwareKey.OpenSubKey(mvar_AppRegistryPath, true);
                    if (AppKey != null)
                    {
                        RegistryKey SubscriptionKey = AppKey.CreateSubKey(mvar_AppLicenseRegistryKeyName);

                        // Starting values: today as both last run and first run, this machine's
                        // identity, and zero for key number, days left and total days. P7 is not
                        // written.
                        string P1 = Encrypt(DateTime.Today.ToString("yyyyMMdd"), mKey, mIV);
                        string P2 = Encrypt(mvar_MachineID.ToString(), mKey, mIV);
                        string P3 = Encrypt("0", mKey, mIV);
                        string P4 = Encrypt("0", mKey, mIV);
                        string P5 = Encrypt(DateTime.Today.ToString("yyyyMMdd"), mKey, mIV);
                        string P6 = Encrypt("0", mKey, mIV);

                        SubscriptionKey.SetValue("P1", P1, RegistryValueKind.String);
                        SubscriptionKey.SetValue("P2", P2, RegistryValueKind.String);
                        SubscriptionKey.SetValue("P3", P3, RegistryValueKind.String);
                        SubscriptionKey.SetValue("P4", P4, RegistryValueKind.String);
                        SubscriptionKey.SetValue("P5", P5, RegistryValueKind.String);
                        SubscriptionKey.SetValue("P6", P6, RegistryValueKind.String);
                        Registry.CurrentUser.Close();
                    }
                    else
                    {
                        mvar_IsActive = false;
                        SoftwareKey.Close();
                        mvar_SecurityProblem = true;
                        break;
                    }
                }
            }

            if (mvar_SecurityProblem)
            {
                ShowSubscriptionSecurityMessage();
                return;
            }

            // Subscription renewal notification
            if (daysLeft <= 5)
            {
                // Display nonmodal dialog window for 10 s (the max time the 3-rd party application is allowed to stop).
                Dlg_SubscriptionInfo subInfoDialog = new(daysLeft, AppName, SubscriptionCommandName);
                // Shown for 5 or fewer days, including 0 on another machine or after expiry. Show
                // does not block, and the dialog closes itself after ten seconds.
                subInfoDialog.Show();
            }
        }

        /// <summary>
        /// After a security problem, shows only the error message; otherwise opens the license
        /// dialog non-modally with the remaining days in its title.
        /// </summary>
        public void ShowSubscriptionDialog()
        {
            if (!mvar_SecurityProblem)
            {
                SubscriptionDialog = new Dlg_License(this);
                SubscriptionDialog.Title = '\"' + AppName + "\" prenumerata (liko " + mvar_SubscriptionDaysLeft + " d.)";
                SubscriptionDialog.Show();
            }
            else ShowSubscriptionSecurityMessage();
        }

        /// <summary>
        /// Accepts a code encrypted with the m pair whose text is identity/keyNumber/daysToAdd,
        /// optionally followed by /firstRunDate. The code is applied only when its identity matches
        /// this machine, its first-run date equals the stored one, and its key number is greater
        /// than the last accepted one. So each code works once: with last key 4, a code numbered 5
        /// is accepted and a second use of it is refused.
        /// </summary>
        public void Subscribe(string SubscribeCode)
        {
            if (!mvar_SecurityProblem)
            {
                bool success = false;
                try
                {
                    RegistryKey SoftwareKey = Registry.CurrentUser.OpenSubKey("Software", true);
                    RegistryKey AppLicenseKey = SoftwareKey.OpenSubKey(mvar_AppRegistryPath + "\\" + mvar_AppLicenseRegistryKeyName, true);

                    string[] words = Decrypt(SubscribeCode, mKey, mIV).Split('/');
                    MachineID newID = new (words[0]);
                    // ToMyInteger returns 0 for text that is not plain digits, so a malformed part
                    // becomes 0 rather than an error.
                    int newKeyNumber = words[1].ToMyInteger(out _);
                    int SubscriptionDaysToAdd = words[2].ToMyInteger(out _);
                    int newFirstRunDate = mvar_FirstRunDate.ToMyInteger(out _);
                    int fileFirstRunDate = 0;
                    // A three-part code leaves fileFirstRunDate at 0, which matches only when the
                    // stored first-run date is not plain digits either.
                    if (words.Length == 4)
                        fileFirstRunDate = words[3].ToMyInteger(out _);

                    if (mvar_MachineID.IsEqual(newID) && fileFirstRunDate == newFirstRunDate && newKeyNumber > mvar_LastKeyNumber)
                    {
                        // Stores the current machine's identity rather than the one in the code,
                        // since the two need to agree on only three of five parts.
                        mvar_PreviousMachineID = mvar_MachineID;
                        mvar_LastKeyNumber = newKeyNumber;
                        mvar_SubscriptionDaysLeft += SubscriptionDaysToAdd;
                        mvar_SubscriptionAllDays += SubscriptionDaysToAdd;
                        mvar_LastKeyActivationDate = DateTime.Today.ToString("yyyyMMdd");

                        // The same encrypted date goes to P1 and P7, so the countdown at the next
                        // start begins from today.
                        string lastKeyDate = Encrypt(mvar_LastKeyActivationDate, mKey, mIV);
                        AppLicenseKey.SetValue("P1", lastKeyDate, RegistryValueKind.String);
                        AppLicenseKey.SetValue("P2", Encrypt(mvar_PreviousMachineID.ToString(), mKey, mIV), RegistryValueKind.String);
                        AppLicenseKey.SetValue("P3", Encrypt(mvar_LastKeyNumber.ToString(), mKey, mIV), RegistryValueKind.String);
                        AppLicenseKey.SetValue("P4", Encrypt(mvar_SubscriptionDaysLeft.ToString(), mKey, mIV), RegistryValueKind.String);
                        AppLicenseKey.SetValue("P6", Encrypt(mvar_SubscriptionAllDays.ToString(), mKey, mIV), RegistryValueKind.String);
                        AppLicenseKey.SetValue("P7", lastKeyDate, RegistryValueKind.String);

                        AppLicenseKey.Close();

                        MessageBox.Show("Programos \"" + AppName + "\" prenumerata pratęsta " + SubscriptionDaysToAdd + " d." + Environment.NewLine +
                            "Iš viso likę " + mvar_SubscriptionDaysLeft + " d. prenumeratos", "Informacija", MessageBoxButton.OK, MessageBoxImage.Information);
                        success = true;
                        mvar_IsActive = true;
                    }
                }
                catch { success = false; }

                // A code that fails the checks, or any exception, such as a failed decrypt or a
                // missing Subscription key, ends here with the refusal message. Only a success
                // posts the new state.
                if (!success)
                {
                    MessageBox.Show("Negaliu pratęsti programos \"" + AppName + "\" prenumeratos ", "Informacija", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else UpdateLicenseInfoOnServer();
            }
            else ShowSubscriptionSecurityMessage();
        }

        /// <summary>
        /// Declared async void, so the caller does not wait. It posts the given form to the fixed
        /// order path with Basic authorization and shows the server's response body as text,
        /// whatever the status code.
        /// </summary>
        public async void SendSubscriptionOrder(FormUrlEncodedContent content)
        {
            try
            {
                byte[] plainTextBytes = System.Text.Encoding.ASCII.GetBytes(mvar_PHPauthorization);
                SkaiTopasHttpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(
                       "Basic", Convert.ToBase64String(plainTextBytes));
                // If you have something to send by post (e.g. "FormUrlEncodedContent"):
                HttpResponseMessage response = await SkaiTopasHttpClient.PostAsync(mvar_SendSubscriptionOrderPHPaddress, content);
                string result = await response.Content.ReadAsStringAsync();
                MessageBox.Show(result, "Pranešimas", MessageBoxButton.OK, MessageBoxImage.Information);

            }
            catch (HttpRequestException ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.InnerException, "Pranešimas", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// False until InitializeLicense or Subscribe sets it.
        /// </summary>
        public bool IsActive { get { return mvar_IsActive; } }

        public BuyerData Buyer { get; set; }
        public string AppName { get; }
        public string Message3PartApp { get; }
        public string SubscriptionCommandName { get; }
        public string ActivityDetailsCommandName { get; }
    }


    internal static class Extensions
    {
        /// <summary>
        /// NumberStyles.None allows only digits, with no sign, spaces or separators, so "-5" or "
        /// 5" give 0 with succeded false. A failed parse or an overflow returns 0.
        /// </summary>
        public static int ToMyInteger(this string txt, out bool succeded)
        {
            succeded = int.TryParse(txt, System.Globalization.NumberStyles.None,
                                         System.Globalization.CultureInfo.InvariantCulture, out int number);
            return number;
        }
    }
}
