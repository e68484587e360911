// Stand-in for the NetSparkle auto-update library (namespace AppLimit.NetSparkle), which is not
// served. The update service is outside and can't be reached here: this plain stand-in checks
// nothing and finds no update, so the editor never downloads or installs one.
using System;

namespace AppLimit.NetSparkle
{
    public enum ForcedUpdateResult
    {
        UpdateAvailable,
        NoUpdateAvailable,
        NoNewUpdatesAvailable,
        FailedDownload,
        NetworkProblem,
        SignatureNotMatching,
        UnknownError,
    }

    /// <summary>
    /// Checks the update location (an appcast address) for a newer version. invoke runs an
    /// action on the caller's UI thread; install is called once an update has been downloaded.
    /// </summary>
    public class Sparkle
    {
        readonly Action<Action> _invoke;
        readonly Func<bool> _install;

        public Sparkle(Action<Action> invoke, Func<bool> install, string updateLocation)
        {
            _invoke = invoke;
            _install = install;
            UpdateLocation = updateLocation;
        }

        public string UpdateLocation { get; private set; }

        public bool ShowDiagnosticWindow { get; set; }

        /// <summary>Would check now and then every interval; with no update service, nothing runs.</summary>
        public void StartLoop(bool doInitialCheck, bool forceInitialCheck, TimeSpan interval)
        {
        }

        /// <summary>Checks at once; the stand-in finds no update.</summary>
        public ForcedUpdateResult CheckForUpdate_extCall()
        {
            return ForcedUpdateResult.NoNewUpdatesAvailable;
        }
    }
}
