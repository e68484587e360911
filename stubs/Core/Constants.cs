// Stand-in for the maker's Core.Windows.Constants: the names the service control of Core.Windows
// uses for its records.
namespace Core.Windows.Constants
{
    public static class ServiceConstants
    {
        /// <summary>File extension of an installed service's record.</summary>
        public const string ServiceRecordExtension = ".service";

        /// <summary>File extension of the file that holds a running service's process id.</summary>
        public const string ServiceProcessIdExtension = ".pid";
    }
}
