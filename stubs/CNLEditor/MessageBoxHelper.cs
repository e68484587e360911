// Part of the maker's editor control library CNLEditor (see CnlEditorControl.cs), not in the
// sources: centres the editor's message boxes on its window (025 FE_Protege), written from its
// caller. It hooks the next window that the thread activates, which only Windows has; elsewhere
// the box stands where the system puts it.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace CNLEditor
{
    public static class MessageBoxHelper
    {
        delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        struct RECT { public int Left, Top, Right, Bottom; }

        const int WH_CBT = 5, HCBT_ACTIVATE = 5;
        const uint SWP_NOSIZE = 1, SWP_NOZORDER = 4, SWP_NOACTIVATE = 0x10;

        [DllImport("user32.dll")] static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);
        [DllImport("user32.dll")] static extern bool UnhookWindowsHookEx(IntPtr hhk);
        [DllImport("user32.dll")] static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll")] static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);
        [DllImport("user32.dll")] static extern bool SetWindowPos(IntPtr hWnd, IntPtr after, int x, int y, int cx, int cy, uint flags);
        [DllImport("kernel32.dll")] static extern uint GetCurrentThreadId();

        [ThreadStatic] static IntPtr hook;
        [ThreadStatic] static HookProc proc;

        /// <summary>The next message box that this thread opens is centred on the window.</summary>
        public static void PrepToCenterMessageBoxOnForm(Window window)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT || hook != IntPtr.Zero)
                return;
            IntPtr owner = new WindowInteropHelper(window).Handle;
            proc = (code, wParam, lParam) =>
            {
                if (code == HCBT_ACTIVATE)
                {
                    RECT o, box;
                    if (GetWindowRect(owner, out o) && GetWindowRect(wParam, out box))
                    {
                        int w = box.Right - box.Left, h = box.Bottom - box.Top;
                        SetWindowPos(wParam, IntPtr.Zero, (o.Left + o.Right - w) / 2, (o.Top + o.Bottom - h) / 2, 0, 0, SWP_NOSIZE | SWP_NOZORDER | SWP_NOACTIVATE);
                    }
                    UnhookWindowsHookEx(hook);
                    hook = IntPtr.Zero;
                    return IntPtr.Zero;
                }
                return CallNextHookEx(hook, code, wParam, lParam);
            };
            hook = SetWindowsHookEx(WH_CBT, proc, IntPtr.Zero, GetCurrentThreadId());
        }
    }
}
