// Stand-in for the maker's licence key library (namespace LicenseKeyMakerLibrary), which is not in
// the sources: the data a product key carries, with only what the editor (023/025) reads. No key
// is read or made here (see FluentEditorKeyMakerLibrary), so no UserData ever comes from a key.
namespace LicenseKeyMakerLibrary
{
    public class UserData
    {
        /// <summary>The kind of licence the key grants (empty for a full licence).</summary>
        public string LicenseType { get; set; }
    }
}
