// The editor's licence state (FluentEditor2015.UserSupport.LicenseManager): the product key the
// settings keep is read through the key library stand-in
// (FluentEditorKeyMakerLibrary), which refuses every key, so the editor is unregistered and its
// trial limit on sentences stays in force.
using System;
using System.Collections.Generic;
using System.Linq;
using FluentEditor2015.Properties;
using FluentEditorKeyMakerLibrary;
using LicenseKeyMakerLibrary;
using Lordario.CNL;

namespace FluentEditor2015.UserSupport
{
    public class LicenseManager
    {
        /// <summary>The most CNL sentences an unregistered editor opens, saves or exports.</summary>
        public const int MAX_LINE_NUMBER = 100;
        public const string PRODUCTKEYINFO = "Product key";
        public const string INVALIDKEYINFO = "The product key is not valid.";

        static LicenseManager manager;
        /// <summary>The licence of the key kept in the settings.</summary>
        public static LicenseManager Manager
        {
            get
            {
                if (manager == null) manager = new LicenseManager(Settings.Default.LicenseString);
                return manager;
            }
        }

        readonly UserData data;

        LicenseManager(string key)
        {
            LicenseKey = key ?? "";
            UserData d = null;
            IsRegistered = !string.IsNullOrEmpty(key) && KeyChecker.Check(key, out d) && d != null;
            data = IsRegistered ? d : null;
        }

        public string LicenseKey { get; private set; }
        public bool IsRegistered { get; private set; }
        public bool IsExpired { get { return false; } }
        public DateTime ExpirationDate { get { return DateTime.MaxValue; } }
        public string LiceseeName { get { return ""; } }

        /// <summary>The data of the registered key (none when unregistered).</summary>
        public static UserData GetUserData()
        {
            return Manager.data;
        }

        public static string GetUserDataLongString(UserData userData)
        {
            return userData == null ? "" : "Licence: " + (string.IsNullOrEmpty(userData.LicenseType) ? "full" : userData.LicenseType);
        }

        /// <summary>Checks a new key; a good one is kept in the settings and becomes the licence.</summary>
        public static bool UpdateLicence(string key, out UserData userData)
        {
            if (!KeyChecker.Check(key, out userData) || userData == null)
                return false;
            Settings.Default["LicenseString"] = key;
            Settings.Default.Save();
            manager = null;
            return true;
        }

        /// <summary>True when the document's sentences are within the unregistered editor's limit.</summary>
        public static bool IsWithinTrialLimit(List<CNLTools.CacheLine> sentences)
        {
            return sentences.Count <= MAX_LINE_NUMBER;
        }

        /// <summary>The text of the first MAX_LINE_NUMBER sentences (what an unregistered editor opens).</summary>
        public static string GetUnregisteredText(List<CNLTools.CacheLine> sentences)
        {
            return string.Join(Environment.NewLine, sentences.Take(MAX_LINE_NUMBER).Select(l => l.text)) + Environment.NewLine;
        }
    }
}
