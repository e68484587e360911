// The start-up splash screen helper (FluentEditor2015.Startup): the
// splash is the separate SplashScreenApp process that App starts; this closes it.
using System.Diagnostics;

namespace FluentEditor2015.Startup
{
    public static class SplashScreen
    {
        /// <summary>Ends the splash process (when it runs); <paramref name="waitForExit"/> waits for it to be gone.</summary>
        public static void CloseSplashScreen(bool waitForExit, Process splash)
        {
            if (splash == null) return;
            try
            {
                if (!splash.HasExited)
                {
                    splash.Kill();
                    if (waitForExit) splash.WaitForExit();
                }
            }
            catch (System.InvalidOperationException)
            {
                // never started
            }
        }
    }
}
