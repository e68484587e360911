// Stand-in for the maker's utilities library (assembly Cake.Utilities), what the licence manager
// (014) and ProxyManager (011) call: the window helpers (the title the licence messages are shown
// under, the dispatcher idle wait, the program icon). Written from the callers.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Cake.Engine;

namespace Cake.Utilities
{
    public static class WindowExtension
    {
        /// <summary>The running program's name (its file name without extension).</summary>
        public static string GetCurrentExeTitle()
        {
            return Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule?.FileName ?? AppDomain.CurrentDomain.FriendlyName);
        }

        /// <summary>Lets the dispatcher run everything queued above idle priority (layout, render, input).</summary>
        public static void WaitForApplicationIdle()
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.ApplicationIdle, new Action(() => { }));
            }
        }

        /// <summary>The icon of the running program file, or null when it has none.</summary>
        public static ImageSource GetCurrentExeIcon()
        {
            string exe = System.Reflection.Assembly.GetEntryAssembly()?.Location;
            if (string.IsNullOrEmpty(exe))
            {
                return null;
            }
            using (System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(exe))
            {
                return icon == null ? null : Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }
    }
}
