/*
 * Checks and stores per-product license codes that are bound to the system volume's serial number,
 * and enforces time-limited licenses through dates kept in the registry. A stored code is read
 * from the machine hive, and ValidateCode finds the allowed day count whose MD5 suffix ends the
 * code. It then decrypts the body into a small XML with a version and a date, and compares major
 * and minor versions. IsLicensed maps the result: -1 fails, 0 is unlimited, and a positive count
 * goes to ValidateTrialPeriod, which checks the saved start date and the user's last recorded time
 * against the clock. LoadSecurity and UpdateSecs keep a separate encoded date in three places and
 * use the latest. When checkClientDomain is set on a machine in the configured client domain,
 * validation and saving are skipped and report success.
 */
using Cake.Utilities;
using System;
using System.DirectoryServices.ActiveDirectory;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Quarinor.Licensing.My.Resources;
using Microsoft.Win32;
using System.Security.Cryptography;
using Quarinor.Licensing;

namespace Quarinor.Licensing
{
    /// <summary>
    /// Module-style holder of static helpers only; nothing here keeps instance state, so every
    /// method reads or writes the registry or files directly.
    /// </summary>
    [StandardModule()]
    [Obsolete("The Module c1 is deprecated and will be deleted in the future")]
    public sealed class LicenseManager
    {
        
        /// <summary>
        /// Selects which hive and value name SaveDate and LoadDate use: Machine means value "F"
        /// under the local machine hive, CurrentUser means value "U" under the current user hive.
        /// </summary>
        private enum RegistryScope
        {
            
            Machine,
            
            CurrentUser,
        }
        
        /// <summary>
        /// Prefix for every subkey built by GetRegistryKeyPath.
        /// </summary>
        private static string GetRegistryRoot()
        {
            return "Software\\";
        }
        
        /// <summary>
        /// Fixed culture used both to write and to parse the stored dates, so the round trip does
        /// not depend on the user's regional settings.
        /// </summary>
        private static CultureInfo GetDateCulture()
        {
            return CultureInfo.GetCultureInfo("es-es");
        }
        
        /// <summary>
        /// The product names for options 0 to 4 feed the MD5 suffix, so a code made for one product
        /// never matches another.
        /// </summary>
        private static string GetAnalyzerProductName()
        {
            return "QUARINOR QUALITY ANALYZER";
        }
        
        private static string GetServerProductName()
        {
            return "QUARINOR QUALITY ANALYZER SERVER";
        }
        
        private static string GetAuthoringToolProductName()
        {
            return "REQUIREMENTS AUTHORING TOOL";
        }
        
        private static string GetKnowledgeManagerProductName()
        {
            return "knowledgeMANAGER";
        }
        
        private static string GetReuserProductName()
        {
            return "requirementsREUSER";
        }
        
        /// <summary>
        /// Day counts a license may carry, tried in this order by ValidateCode and ReverseCodeBody;
        /// 0 marks an unlimited license and is checked first.
        /// </summary>
        private static int[] GetAllowedDays()
        {
            return new int[] {0, 15, 30, 60, 90, 120, 150, 180, 210, 240, 270, 300, 330, 360, 365, 730};
        }
        
        /// <summary>
        /// Combines code validation, trial checking and the client-domain fallback into one yes or
        /// no answer for the product selected by option.
        /// </summary>
        internal static bool IsLicensed(int option, Version version, bool checkClientDomain)
        {
            DateTime finalDate = default(DateTime);
            int days = 0;
            bool licensed = false;
            // The stored code is already in its reversed-body form, so it goes to ValidateCode
            // without ReverseCodeBody, unlike ValidateLicenseCode.
            days = ValidateCode(option, LoadStoredCode(option), version, ref finalDate, checkClientDomain);
            if (days == -1)
            {
                licensed = false;
            }
            else if (days > 0)
            {
                // A positive count means a time-limited license, valid only while
                // ValidateTrialPeriod accepts the saved dates; it may also show a message box.
                licensed = ValidateTrialPeriod(option, days);
            }
            else
            {
                licensed = true;
            }
            if (!licensed)
            {
                // Even a failed or expired code is accepted on a client-domain machine when the
                // caller asks for that check.
                if (checkClientDomain)
                {
                    licensed = IsClientDomain();
                }
            }
            return licensed;
        }
        
        /// <summary>
        /// Returns true when either the user's logon domain or the computer's Active Directory
        /// domain matches the configured client domain; any failure counts as not a client.
        /// </summary>
        internal static bool IsClientDomain()
        {
            string domainName = null;
            bool isClient = false;
            try
            {
                domainName = Environment.UserDomainName.ToLowerInvariant();
                if (!string.IsNullOrEmpty(domainName))
                {
                    // Matches when the lower-cased user domain equals ClientDomain or ends with
                    // ClientDomainAlternative, but not when it equals the machine name, which is
                    // what a local account reports. For example, user domain "corp" on machine
                    // "pc1" with ClientDomain "corp" matches at once.
                    if ((string.CompareOrdinal(domainName, Common.ClientDomain().ToLowerInvariant()) == 0 || domainName.EndsWith(Common.ClientDomainAlternative().ToLowerInvariant())) && string.CompareOrdinal(domainName, Environment.MachineName.ToLowerInvariant()) != 0)
                    {
                        isClient = true;
                    }
                    else
                    {
                        try
                        {
                            // Fallback for local logons: asks Active Directory for the computer's
                            // domain, which throws on a machine outside any domain and is then
                            // caught as false.
                            domainName = Domain.GetComputerDomain().Name.ToLowerInvariant();
                            isClient = string.CompareOrdinal(domainName, Common.ClientDomain().ToLowerInvariant()) == 0 || domainName.EndsWith(Common.ClientDomainAlternative().ToLowerInvariant());
                        }
                        catch (Exception ex)
                        {
                            ProjectData.SetProjectError(ex);
                            isClient = false;
                            ProjectData.ClearProjectError();
                        }
                    }
                }
                else
                {
                    isClient = false;
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                isClient = false;
                ProjectData.ClearProjectError();
            }
            return isClient;
        }
        
        /// <summary>
        /// Returns the system volume's serial as decimal text, or an empty string when the query
        /// fails; this value binds license codes to one machine.
        /// </summary>
        public static string GetSystemDriveSerial()
        {
            string serial = default(string);
            try
            {
                // The root of the Windows directory path, such as "C:\\", is queried; element 2 of
                // GetInformations is the serial, printed from a signed int and so possibly
                // negative.
                string value = Win32Wrapper.GetInformations(Path.GetPathRoot(Environment.GetEnvironmentVariable("windir")))[2];
                if (!string.IsNullOrEmpty(value))
                {
                    serial = value.Trim();
                }
                else
                {
                    serial = value;
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                serial = string.Empty;
                ProjectData.ClearProjectError();
            }
            return serial;
        }
        
        /// <summary>
        /// Turns the stored reversed-body code back into the form the user entered, since
        /// ReverseCodeBody undoes itself when applied twice.
        /// </summary>
        internal static string GetLicenseKey(int opt)
        {
            return ReverseCodeBody(opt, LoadStoredCode(opt));
        }
        
        /// <summary>
        /// Reads value "C" from the product's key under the local machine hive; a missing key,
        /// missing value or any error gives an empty string, never null.
        /// </summary>
        private static string LoadStoredCode(int opt)
        {
            string code = default(string);
            RegistryKey key = default(RegistryKey);
            try
            {
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(GetRegistryKeyPath(opt), false);
                if (key == null)
                {
                    code = string.Empty;
                }
                else
                {
                    code = Conversions.ToString(key.GetValue("C", string.Empty));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                code = string.Empty;
                ProjectData.ClearProjectError();
            }
            finally
            {
                key = null;
            }
            return code;
        }
        
        /// <summary>
        /// Stores a code and its date for the product; returns true without writing anything when
        /// checkClientDomain is set on a client-domain machine.
        /// </summary>
        public static bool SaveLicense(int option, string code, DateTime finalDate, bool checkClientDomain)
        {
            bool saved = false;
            RegistryKey key = default(RegistryKey);
            bool mustSave = true;
            if (checkClientDomain)
            {
                mustSave = false == IsClientDomain();
            }
            if (mustSave)
            {
                try
                {
                    // An empty code is rejected before any registry key is created.
                    if (!string.IsNullOrEmpty(code))
                    {
                        // CreateSubKey under the local machine hive needs write access there; a
                        // denial throws and is turned into false by the catch below.
                        key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(GetRegistryKeyPath(option));
                        if (key == null)
                        {
                            saved = false;
                        }
                        else
                        {
                            // Stored in reversed-body form. If no allowed suffix matches,
                            // ReverseCodeBody returns null and SetValue throws, so the catch
                            // returns false and nothing is stored under "C".
                            code = ReverseCodeBody(option, code.Trim());
                            key.SetValue("C", code);
                            // The date is written as text in the fixed culture and then encoded
                            // into value "F"; ValidateTrialPeriod later measures elapsed days from
                            // it.
                            saved = SaveDate(option, finalDate.ToString(GetDateCulture()), RegistryScope.Machine);
                        }
                    }
                    else
                    {
                        saved = false;
                    }
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    saved = false;
                    ProjectData.ClearProjectError();
                }
                finally
                {
                    key = null;
                }
            }
            else
            {
                saved = true;
            }
            return saved;
        }
        
        /// <summary>
        /// Reverses the characters of text; null or empty input is returned unchanged.
        /// </summary>
        private static string ReverseString(string text)
        {
            string reversed = default(string);
            try
            {
                if (!string.IsNullOrEmpty(text))
                {
                    char[] chars = text.ToCharArray();
                    Array.Reverse(chars);
                    reversed = new string(chars, 0, chars.Length);
                }
                else
                {
                    reversed = text;
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                reversed = string.Empty;
                ProjectData.ClearProjectError();
            }
            return reversed;
        }
        
        /// <summary>
        /// Entry for a code as typed: reversing its body first gives the stored form that
        /// ValidateCode expects, so both paths share one validator.
        /// </summary>
        public static int ValidateLicenseCode(int option, string code, Version version, ref DateTime finalDate, bool checkClientDomain)
        {
            return ValidateCode(option, ReverseCodeBody(option, code), version, ref finalDate, checkClientDomain);
        }
        
        /// <summary>
        /// Returns the licensed day count, 0 for unlimited, or -1 when the code does not match this
        /// machine, product or version; finalDate receives the license end date or today.
        /// </summary>
        private static int ValidateCode(int option, string code, Version version, ref DateTime finalDate, bool checkClientDomain)
        {
            int result = 0;
            int index = 0;
            int days = 0;
            string suffix = null;
            bool searching = false;
            XmlDocument document = default(XmlDocument);
            Version licensedVersion = null;
            string productName = null;
            bool mustValidate = true;
            // On a client-domain machine the whole check is skipped and 0, meaning unlimited, is
            // returned without touching finalDate.
            if (checkClientDomain)
            {
                mustValidate = false == IsClientDomain();
            }
            if (mustValidate)
            {
                switch (option)
                {
                    case 0:
                        productName = GetAnalyzerProductName();
                        break;
                    case 1:
                        productName = GetServerProductName();
                        break;
                    case 2:
                        productName = GetAuthoringToolProductName();
                        break;
                    case 3:
                        productName = GetKnowledgeManagerProductName();
                        break;
                    default:
                        productName = GetReuserProductName();
                        break;
                }
                // An empty code or missing version is -1 at once.
                if (!string.IsNullOrEmpty(code) && version != null)
                {
                    searching = true;
                    // Stops at the first day count whose suffix ends the code; if none match,
                    // searching stays true and the result is -1.
                    while (searching & index < GetAllowedDays().Length)
                    {
                        days = GetAllowedDays()[index];
                        // The suffix is the 32-digit uppercase MD5 of name, encoded drive serial,
                        // name again and day count joined by "@@"; a code made on another volume
                        // or for other days gives another suffix.
                        suffix = ComputeMd5(productName + "@@" + EncodeString(GetSystemDriveSerial()) + "@@" + productName + "@@" + Conversions.ToString(days));
                        if (code.EndsWith(suffix))
                        {
                            // Needs a non-empty body before the suffix; a code that is only the
                            // suffix leaves licensedVersion null and so yields -1.
                            if (code.Length > suffix.Length && code.Substring(0, checked(code.Length - suffix.Length)).Length > 0)
                            {
                                try
                                {
                                    // The stored body is reversed again before decryption, which
                                    // restores the order in which the code was typed.
                                    string decrypted = RSACryptography.Decrypt(ReverseString(code.Substring(0, checked(code.Length - suffix.Length))));
                                    if (decrypted != null)
                                    {
                                        document = new XmlDocument();
                                        document.LoadXml(decrypted);
                                        // The XML must have exactly one top node, so no
                                        // declaration, whose two children are named "version" then
                                        // "date", matched case-sensitively; any other shape leaves
                                        // licensedVersion null.
                                        if (document.ChildNodes.Count == 1 && document.FirstChild.ChildNodes.Count == 2 && Operators.CompareString(document.FirstChild.ChildNodes[0].Name, "version", false) == 0 && Operators.CompareString(document.FirstChild.ChildNodes[1].Name, "date", false) == 0)
                                        {
                                            licensedVersion = new Version(document.FirstChild.ChildNodes[0].InnerText);
                                            // Unlimited licenses ignore the date child and report
                                            // today as their final date.
                                            if (days == 0)
                                            {
                                                finalDate = DateTime.Today;
                                            }
                                            else
                                            {
                                                // Time-limited licenses read the end date from the
                                                // date child in yyyyMMdd form.
                                                finalDate = DateTime.ParseExact(document.FirstChild.ChildNodes[1].InnerText, "yyyyMMdd", CultureInfo.InvariantCulture);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A null decryption gives no version, so this path also
                                        // ends in -1.
                                        finalDate = DateTime.Today;
                                    }
                                }
                                catch (FormatException ex)
                                {
                                    ProjectData.SetProjectError(ex);
                                    finalDate = DateTime.Today;
                                    ProjectData.ClearProjectError();
                                }
                            }
                            else
                            {
                                finalDate = DateTime.Today;
                            }
                            // Ends the search whether or not the body decrypted, so later day
                            // counts are never tried once a suffix matches.
                            searching = false;
                        }
                        else
                        {
                            index = checked(index + 1);
                        }
                    }
                    if (searching)
                    {
                        result = -1;
                    }
                    else if (licensedVersion == null)
                    {
                        result = -1;
                    }
                    else if (version.Major == licensedVersion.Major && version.Minor == licensedVersion.Minor)
                    {
                        // Only major and minor must match: a code for 3.2 accepts 3.2.7 but not
                        // 3.3.0.
                        result = days;
                    }
                    else
                    {
                        result = -1;
                    }
                }
                else
                {
                    result = -1;
                }
            }
            else
            {
                result = 0;
            }
            return result;
        }
        
        /// <summary>
        /// Finds the matching suffix like ValidateCode and returns the reversed body followed by
        /// the unchanged suffix; applying it twice restores the input.
        /// </summary>
        private static string ReverseCodeBody(int option, string code)
        {
            string result = null;
            // Null or empty input, or no matching suffix, leaves result null.
            if (!string.IsNullOrEmpty(code))
            {
                string suffix = null;
                bool searching = true;
                int index = 0;
                int days = 0;
                string productName = null;
                switch (option)
                {
                    case 0:
                        productName = GetAnalyzerProductName();
                        break;
                    case 1:
                        productName = GetServerProductName();
                        break;
                    case 2:
                        productName = GetAuthoringToolProductName();
                        break;
                    case 3:
                        productName = GetKnowledgeManagerProductName();
                        break;
                    default:
                        productName = GetReuserProductName();
                        break;
                }
                while (searching && index < GetAllowedDays().Length)
                {
                    days = GetAllowedDays()[index];
                    suffix = ComputeMd5(productName + "@@" + EncodeString(GetSystemDriveSerial()) + "@@" + productName + "@@" + Conversions.ToString(days));
                    if (code.EndsWith(suffix))
                    {
                        if (code.Length > suffix.Length && code.Substring(0, checked(code.Length - suffix.Length)).Length > 0)
                        {
                            result = ReverseString(code.Substring(0, checked(code.Length - suffix.Length))) + suffix;
                        }
                        else
                        {
                            // A code that is only the suffix gives an empty string rather than
                            // null.
                            result = string.Empty;
                        }
                        searching = false;
                    }
                    else
                    {
                        index = checked(index + 1);
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Decodes a stored date and returns true when today is between 0 and maxDays days after
        /// it, both ends included; for example, 15 days after with maxDays 15 is true, and a future
        /// date is false.
        /// </summary>
        internal static bool IsDateWithinDays(string encodedDate, int maxDays)
        {
            bool withinDays = false;
            string decoded = null;
            DateTime date = default(DateTime);
            try
            {
                if (encodedDate == null || encodedDate.Trim().Length == 0)
                {
                    withinDays = false;
                }
                else
                {
                    // The registry keeps dates in EncodeString form, so they are decoded before
                    // parsing.
                    decoded = DecodeString(encodedDate);
                    if (Operators.CompareString(decoded, string.Empty, false) == 0)
                    {
                        withinDays = false;
                    }
                    else
                    {
                        // Parsed with the same fixed culture used when the date was written; a
                        // parse failure is caught and gives false.
                        date = DateTime.Parse(decoded, GetDateCulture());
                        // Days counts whole days only, and Today has no time part, so the time of
                        // day stored with the date can shift the count by at most one.
                        withinDays = DateTime.Today.Subtract(date).Days >= 0 & DateTime.Today.Subtract(date).Days <= maxDays;
                    }
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                withinDays = false;
                ProjectData.ClearProjectError();
            }
            finally
            {
                decoded = null;
                date = DateTime.MinValue;
            }
            return withinDays;
        }
        
        /// <summary>
        /// Encodes value with EncodeString and writes it to the hive and value name chosen by
        /// scope; any registry failure gives false.
        /// </summary>
        private static bool SaveDate(int option, string value, RegistryScope scope)
        {
            bool saved = false;
            try
            {
                RegistryKey key = default(RegistryKey);
                if (scope == RegistryScope.Machine)
                {
                    key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(GetRegistryKeyPath(option));
                    if (key == null)
                    {
                        saved = false;
                    }
                    else
                    {
                        key.SetValue("F", EncodeString(value));
                        saved = true;
                    }
                }
                else if (scope == RegistryScope.CurrentUser)
                {
                    key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(GetRegistryKeyPath(option));
                    if (key == null)
                    {
                        saved = false;
                    }
                    else
                    {
                        key.SetValue("U", EncodeString(value));
                        saved = true;
                    }
                }
                else
                {
                    saved = false;
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                saved = false;
                ProjectData.ClearProjectError();
            }
            return saved;
        }
        
        /// <summary>
        /// Returns the still-encoded date text for scope, or an empty string when the key or value
        /// is missing.
        /// </summary>
        private static string LoadDate(int option, RegistryScope scope)
        {
            string value = default(string);
            RegistryKey key = default(RegistryKey);
            string valueName = string.Empty;
            if (scope == RegistryScope.Machine)
            {
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(GetRegistryKeyPath(option), false);
                valueName = "F";
            }
            else
            {
                key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(GetRegistryKeyPath(option), false);
                valueName = "U";
            }
            // Empty values are treated like missing ones, so callers only test for the empty
            // string.
            if (key != null && Operators.CompareString(Conversions.ToString(key.GetValue(valueName, string.Empty)), string.Empty, false) != 0)
            {
                value = Conversions.ToString(key.GetValue(valueName, string.Empty));
            }
            else
            {
                if (key != null)
                {
                    key.Close();
                }
                key = null;
                value = string.Empty;
            }
            return value;
        }
        
        /// <summary>
        /// Maps option to the product's subkey: 0 uses the base subkey, 1 adds "Server", and every
        /// other option, including 2 to 4, shares the "GTA" subkey and its stored code and dates.
        /// </summary>
        private static string GetRegistryKeyPath(int opt)
        {
            string path = default(string);
            switch (opt)
            {
                case 0:
                    {
                        // The base subkey is built from character codes appended to the registry
                        // root.
                        path = GetRegistryRoot() + Conversions.ToString(Convert.ToChar(84)) + Conversions.ToString(Convert.ToChar(82)) + Conversions.ToString(Convert.ToChar(67)) + Conversions.ToString(Convert.ToChar(92)) + Conversions.ToString(Convert.ToChar(81)) + Conversions.ToString(Convert.ToChar(92));
                        break;
                    }
                case 1:
                    {
                        path = GetRegistryRoot() + Conversions.ToString(Convert.ToChar(84)) + Conversions.ToString(Convert.ToChar(82)) + Conversions.ToString(Convert.ToChar(67)) + Conversions.ToString(Convert.ToChar(92)) + Conversions.ToString(Convert.ToChar(81)) + Conversions.ToString(Convert.ToChar(92)) + "Server";
                        break;
                    }
                default:
                    {
                        path = GetRegistryRoot() + Conversions.ToString(Convert.ToChar(84)) + Conversions.ToString(Convert.ToChar(82)) + Conversions.ToString(Convert.ToChar(67)) + Conversions.ToString(Convert.ToChar(92)) + Conversions.ToString(Convert.ToChar(81)) + Conversions.ToString(Convert.ToChar(92)) + "GTA";
                        break;
                    }
            }
            return path;
        }
        
        /// <summary>
        /// Decides whether a time-limited license may still run, using the saved start date "F" and
        /// the last recorded run time "U"; failures show a message box and return false.
        /// </summary>
        private static bool ValidateTrialPeriod(int option, int days)
        {
            bool valid = false;
            string machineDate = LoadDate(option, RegistryScope.Machine);
            // Without a saved start date the license is treated as out of date.
            if (Operators.CompareString(machineDate, string.Empty, false) != 0)
            {
                // DecodeString of an empty value is an empty string, which marks a first run for
                // this user.
                string userDate = DecodeString(LoadDate(option, RegistryScope.CurrentUser));
                if (IsDateWithinDays(machineDate, days))
                {
                    if (Operators.CompareString(userDate, string.Empty, false) != 0)
                    {
                        // A recorded last run later than now means the clock went back, so the run
                        // is refused without updating the record.
                        if (DateTime.Compare(DateTime.Parse(userDate, GetDateCulture()), DateTime.Now) > 0)
                        {
                            MessageBox.Show(Quarinor.Licensing.My.Resources.Resources.ERROR_KEY_SYSTEM_ALTERED, WindowExtension.GetCurrentExeTitle(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            valid = false;
                        }
                        else if (SaveDate(option, DateTime.Now.ToString(GetDateCulture()), RegistryScope.CurrentUser))
                        {
                            // Each accepted run stores the current time, so the next check can
                            // detect a clock set earlier than this run.
                            valid = true;
                        }
                        else
                        {
                            // Failing to write the user value is reported as a privileges problem
                            // and refuses the run.
                            MessageBox.Show(Quarinor.Licensing.My.Resources.Resources.ADMINISTRATOR_PRIVILEGES_NEEDED, WindowExtension.GetCurrentExeTitle(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            valid = false;
                        }
                    }
                    else
                    {
                        if (SaveDate(option, DateTime.Now.ToString(GetDateCulture()), RegistryScope.CurrentUser))
                        {
                            valid = true;
                        }
                        else
                        {
                            MessageBox.Show(Quarinor.Licensing.My.Resources.Resources.ADMINISTRATOR_PRIVILEGES_NEEDED, WindowExtension.GetCurrentExeTitle(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            valid = false;
                        }
                    }
                }
                else
                {
                    // Even when refusing, the user record is moved forward to now, but never
                    // backward, so a later clock rollback is still caught.
                    if (!string.IsNullOrEmpty(userDate))
                    {
                        if (DateTime.Compare(DateTime.Parse(userDate, GetDateCulture()), DateTime.Now) < 0)
                        {
                            SaveDate(option, DateTime.Now.ToString(GetDateCulture()), RegistryScope.CurrentUser);
                        }
                    }
                    else
                    {
                        SaveDate(option, DateTime.Now.ToString(GetDateCulture()), RegistryScope.CurrentUser);
                    }
                    MessageBox.Show(Quarinor.Licensing.My.Resources.Resources.ERROR_OUTOFDATE_LICENSE_OR_SYSTEM_ALTERED, WindowExtension.GetCurrentExeTitle(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    valid = false;
                }
            }
            else
            {
                MessageBox.Show(Quarinor.Licensing.My.Resources.Resources.ERROR_OUTOFDATE_LICENSE_OR_SYSTEM_ALTERED, WindowExtension.GetCurrentExeTitle(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                valid = false;
            }
            return valid;
        }
        
        /// <summary>
        /// Returns the MD5 of the ASCII bytes of text as 32 uppercase hex digits, or an empty
        /// string on failure; characters outside ASCII all hash as "?".
        /// </summary>
        private static string ComputeMd5(string text)
        {
            string hash = string.Empty;
            try
            {
                byte[] bytes = Encoding.ASCII.GetBytes(text);
                hash = ToHexString(new MD5CryptoServiceProvider().ComputeHash(bytes));
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
            return hash;
        }
        
        /// <summary>
        /// Writes each byte as two uppercase hex digits, so 16 bytes give 32 characters.
        /// </summary>
        private static string ToHexString(byte[] hash)
        {
            StringBuilder builder = new StringBuilder(hash.Length);
            int last = checked(hash.Length - 1);
            for (int index = 0; index <= last; index = checked(index + 1))
            {
                builder.Append(hash[index].ToString("X2"));
            }
            return builder.ToString();
        }
        
        /// <summary>
        /// Shifts each character's code by its 1-based position and appends it in hex without
        /// padding; "AB" gives 65+1=66 "42" and 66+2=68 "44", so "4244". Null or empty input gives
        /// an empty string.
        /// </summary>
        private static string EncodeString(string text)
        {
            string encoded = string.Empty;
            int position = 0;
            int code = 0;
            int length = Strings.Len(text);
            position = 1;
            while (position <= length)
            {
                code = Strings.Asc(Strings.Mid(text, position, 1));
                code = checked(code + position);
                encoded = encoded + Conversion.Hex(code);
                position = checked(position + 1);
            }
            return encoded;
        }
        
        /// <summary>
        /// Reverses EncodeString by reading two hex digits per character and subtracting the pair's
        /// 1-based index; this assumes each shifted code was written as exactly two digits.
        /// </summary>
        private static string DecodeString(string text)
        {
            string decoded = default(string);
            int position = 1;
            StringBuilder pair = null;
            StringBuilder builder = new StringBuilder(string.Empty);
            try
            {
                while (position <= text.Length)
                {
                    // Odd positions start a new pair and even positions complete it, so a trailing
                    // odd digit is dropped.
                    if (position % 2 == 1)
                    {
                        pair = new StringBuilder(string.Empty);
                        pair.Append(text.Substring(checked(position - 1), 1));
                    }
                    else
                    {
                        pair.Append(text.Substring(checked(position - 1), 1));
                        string character = Conversions.ToString(Strings.Chr(Conversions.ToInteger("&h" + pair.ToString())));
                        // position is even here, so position / 2 is the pair index: for "4244" the
                        // second pair 0x44=68 minus 2 gives 66, "B".
                        character = Conversions.ToString(Strings.Chr(checked((int)Math.Round(Strings.Asc(character) - position / 2d))));
                        builder.Append(character);
                    }
                    position = checked(position + 1);
                }
                decoded = builder.ToString();
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                LogV15.GetInstance().WriteException(ex);
                // Any failure, such as null input or a non-hex pair, is logged and replaced by a
                // fixed fallback string rather than a partial result.
                decoded = "123456789012345";
                ProjectData.ClearProjectError();
            }
            return decoded;
        }
        
        /// <summary>
        /// Reads the encoded security date from the registry and two files, and returns the latest
        /// one that decodes and parses as a boxed DateTime, or null when none does.
        /// </summary>
        public static object LoadSecurity()
        {
            object result = null;
            object registryDate = null;
            object secondFileDate = null;
            object firstFileDate = null;
            string registryText = default(string);
            string firstFileText = default(string);
            string secondFileText = default(string);
            bool found = false;
            DateTime latest = default(DateTime);
            try
            {
                try
                {
                    // Each source is read on its own, so a missing or unreadable copy just becomes
                    // empty and the others still count.
                    registryText = SecRegister.GetSecurity();
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    registryText = string.Empty;
                    ProjectData.ClearProjectError();
                }
                try
                {
                    firstFileText = FileWriter.LoadFile(Common.qr() + Conversions.ToString(Path.DirectorySeparatorChar) + Common.fdB() + "." + Common.be());
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    firstFileText = string.Empty;
                    ProjectData.ClearProjectError();
                }
                try
                {
                    secondFileText = FileWriter.LoadFile(Common.tu() + Conversions.ToString(Path.DirectorySeparatorChar) + Common.fd1() + "." + Common.ml());
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    secondFileText = string.Empty;
                    ProjectData.ClearProjectError();
                }
                // Decoding happens only for non-empty text; a copy that fails to decode is
                // dropped.
                if (!string.IsNullOrEmpty(registryText.Trim()))
                {
                    try
                    {
                        registryText = Encrypting.DecodeInfo(registryText);
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        registryText = string.Empty;
                        ProjectData.ClearProjectError();
                    }
                }
                if (!string.IsNullOrEmpty(firstFileText.Trim()))
                {
                    try
                    {
                        firstFileText = Encrypting.DecodeInfo(firstFileText);
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        firstFileText = string.Empty;
                        ProjectData.ClearProjectError();
                    }
                }
                if (!string.IsNullOrEmpty(secondFileText.Trim()))
                {
                    try
                    {
                        secondFileText = Encrypting.DecodeInfo(secondFileText);
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        secondFileText = string.Empty;
                        ProjectData.ClearProjectError();
                    }
                }
                // Parsed with the same fixed culture that UpdateSecs uses to write it; found is
                // set only after a successful parse, so a null result means no copy parsed.
                if (!string.IsNullOrEmpty(registryText.Trim()))
                {
                    try
                    {
                        registryDate = DateTime.Parse(registryText, CultureInfo.GetCultureInfo("es-es").DateTimeFormat);
                        found = true;
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        registryDate = null;
                        ProjectData.ClearProjectError();
                    }
                }
                if (!string.IsNullOrEmpty(firstFileText.Trim()))
                {
                    try
                    {
                        firstFileDate = DateTime.Parse(firstFileText, CultureInfo.GetCultureInfo("es-es").DateTimeFormat);
                        found = true;
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        firstFileDate = null;
                        ProjectData.ClearProjectError();
                    }
                }
                if (!string.IsNullOrEmpty(secondFileText.Trim()))
                {
                    try
                    {
                        secondFileDate = DateTime.Parse(secondFileText, CultureInfo.GetCultureInfo("es-es").DateTimeFormat);
                        found = true;
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        secondFileDate = null;
                        ProjectData.ClearProjectError();
                    }
                }
                if (found)
                {
                    // Starts from the first source that parsed and moves forward to any later
                    // date, so the result is the maximum of the parsed copies.
                    if (registryDate != null)
                    {
                        latest = Conversions.ToDate(registryDate);
                        if (firstFileDate != null && latest.CompareTo(RuntimeHelpers.GetObjectValue(firstFileDate)) < 0)
                        {
                            latest = Conversions.ToDate(firstFileDate);
                        }
                        if (secondFileDate != null && latest.CompareTo(RuntimeHelpers.GetObjectValue(secondFileDate)) < 0)
                        {
                            latest = Conversions.ToDate(secondFileDate);
                        }
                    }
                    else if (firstFileDate != null)
                    {
                        latest = Conversions.ToDate(firstFileDate);
                        if (secondFileDate != null && latest.CompareTo(RuntimeHelpers.GetObjectValue(secondFileDate)) < 0)
                        {
                            latest = Conversions.ToDate(secondFileDate);
                        }
                    }
                    else if (secondFileDate != null)
                    {
                        latest = Conversions.ToDate(secondFileDate);
                    }
                    result = latest;
                }
            }
            catch (Exception ex)
            {
                // Unexpected errors are logged and leave result null.
                ProjectData.SetProjectError(ex);
                LogV15.GetInstance().WriteEntry(ex.StackTrace);
                LogV15.GetInstance().WriteException(ex);
                ProjectData.ClearProjectError();
            }
            return result;
        }
        
        /// <summary>
        /// Writes finalDate, formatted in the fixed culture and encoded, to the registry and both
        /// files; returns false only when encoding fails or gives an empty string.
        /// </summary>
        public static bool UpdateSecs(DateTime finalDate)
        {
            bool saved = false;
            object storedDate = RuntimeHelpers.GetObjectValue(LoadSecurity());
            if (storedDate != null && finalDate.CompareTo(RuntimeHelpers.GetObjectValue(storedDate)) < 0)
            {
                saved = false;
            }
            // Formatted with the same DateTimeFormat that LoadSecurity parses with, keeping the
            // two in step.
            string encoded = finalDate.ToString(CultureInfo.GetCultureInfo("es-es").DateTimeFormat);
            try
            {
                encoded = Encrypting.CodeInfo(encoded);
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                encoded = string.Empty;
                ProjectData.ClearProjectError();
            }
            if (Operators.CompareString(encoded, string.Empty, false) == 0)
            {
                saved = false;
            }
            else
            {
                // Writes to the registry and both files are not wrapped in a try, so their
                // exceptions reach the caller.
                SecRegister.SetSecurity(encoded);
                FileWriter.SaveFile(Common.qr() + Conversions.ToString(Path.DirectorySeparatorChar) + Common.fdB() + "." + Common.be(), encoded);
                FileWriter.SaveFile(Common.tu() + Conversions.ToString(Path.DirectorySeparatorChar) + Common.fd1() + "." + Common.ml(), encoded);
                saved = true;
            }
            return saved;
        }
    }
}
