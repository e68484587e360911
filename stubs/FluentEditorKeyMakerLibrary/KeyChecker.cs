// Stand-in for the editor's product key library (namespace FluentEditorKeyMakerLibrary), which is
// not in the sources. The key format and the secret that checks it are the maker's, so this
// stand-in reads no key: every key is refused and the editor stays unregistered, with its trial
// limit on sentences in force. It makes no key.
using LicenseKeyMakerLibrary;

namespace FluentEditorKeyMakerLibrary
{
    public static class KeyChecker
    {
        /// <summary>
        /// Checks a product key and gives the data it carries. Always false with no data: no key
        /// can be checked here.
        /// </summary>
        public static bool Check(string key, out UserData userData)
        {
            userData = null;
            return false;
        }
    }
}
