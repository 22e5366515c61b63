using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

using CyvaVio.Wpf.Common.Dialogs;

namespace CyvaVio.Toolkit.Utah.EikonBox
{
    public static class DialogHelper
    {
        const int GWL_STYLE = -16;      // set a new window style 
        const long WS_CHILD = 0x40000000L;
        /// <summary>
        /// Cached for the life of the process after the first dialog, so every later call reuses
        /// that first answer.
        /// </summary>
        private static bool? _requiresFix;

        [DllImport("User32.dll")]
        private static extern IntPtr GetParent(IntPtr hwndChild);

        [DllImport("User32.dll")]
        private static extern long GetWindowLong(IntPtr hwnd, int index);

        [DllImport("User32.dll")]
        private static extern bool EnableWindow(IntPtr hWnd, bool enabled);

        [DllImport("user32.dll")]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        /// <summary>
        /// walk up the parent chain until it's not a child (has no parent) anymore - that's the desktop's friend!
        /// </summary>
        private static IntPtr GetTopParent(DependencyObject dobj, out IntPtr hostHwnd)
        {
            HwndSource src = dobj != null ? (HwndSource)HwndSource.FromDependencyObject(dobj) : null;
            hostHwnd = src != null ? src.Handle : IntPtr.Zero;
            // With no opener, or an opener not yet hosted in a window, the walk starts at the
            // process main window and hostHwnd stays zero.
            IntPtr hwnd = src != null ? hostHwnd : System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
            while (hwnd != IntPtr.Zero)
            {
                long style = GetWindowLong(hwnd, GWL_STYLE);

                // Is this is a child window?
                if ((style & WS_CHILD) == 0)
                    return hwnd;

                // get owners until we can define one without parent (e.g. the real main window (aka desktop))
                hwnd = GetParent(hwnd);
            }

            // Zero when the chain holds only child windows; the dialog is then shown without an
            // owner.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Only the first call compares threads, and later calls return the cached result whatever
        /// handles they pass. A zero host handle yields thread id zero, so a null opener with a
        /// found top window caches true.
        /// </summary>
        private static bool AreInDifferentThreads(IntPtr host, IntPtr topWindow)
        {
            if (_requiresFix == null)
            {
                uint pid, tparent_pid;
                uint host_tid = GetWindowThreadProcessId(host, out pid);
                uint topwindow_tid = GetWindowThreadProcessId(topWindow, out tparent_pid);

                _requiresFix = host_tid != topwindow_tid;
            }
            return _requiresFix.Value;
        }

        /// <summary>
        /// Call this instead of your_window.ShowDialog() 
        /// to display a dialog that disables callerWindow (and fixes the focus, too).
        /// </summary>
        /// <param name="opener">if opener if null, main window will be blocked</param>
        public static bool? ShowDialog(DependencyObject opener, Window dialog)
        {
            SetWindowSkin(dialog);

            IntPtr my_hwnd;
            IntPtr owner = GetTopParent(opener, out my_hwnd);

            var helper = new WindowInteropHelper(dialog);
            
            // The owner is a raw handle that may belong to another thread, so it is set through
            // the interop helper rather than Window.Owner.
            helper.Owner = owner;

            bool different_threads = AreInDifferentThreads(my_hwnd, owner);

            if (different_threads)
            {
                // ShowDialog disables only windows of the dialog's own thread, so an owner on
                // another thread is disabled by hand once the dialog has loaded.
                dialog.Loaded += (o, e) =>
                {
                    EnableWindow(owner, false);  // Lock out the owner window.
                };
            }

            try
            {
                return dialog.ShowDialog();
            }
            finally
            {
                // Runs even if ShowDialog throws, so the owner is not left disabled.
                if (different_threads)
                    EnableWindow(owner, true);   // (re-)enable owner window
            }
        }

        /// <summary>
        /// Show MessageBox dialog.
        /// </summary>
        /// <param name="launcher">The launcher</param>
        /// <param name="messageDigest">A short summary of the message.</param>
        /// <param name="messageDescription">Details about the message.</param>
        /// <param name="messageDetails">Optional extended details about the message.</param>
        /// <param name="image">Icon type</param>
        /// <param name="buttons">Associated buttons</param>
        /// <returns>The result the user selected.</returns>
        public static MessageBoxResult ShowMessageBox(DependencyObject launcher, string messageDigest, string messageDescription, string messageDetails, MessageBoxImage image, MessageBoxButton buttons)
        {
            return ShowMessageBox(launcher, messageDigest, messageDescription, messageDetails, null, image, buttons);
        }

        /// <summary>
        /// Show MessageBox dialog with a custom title.
        /// </summary>
        /// <param name="launcher">The launcher</param>
        /// <param name="messageDigest">A short summary of the message.</param>
        /// <param name="messageDescription">Details about the message.</param>
        /// <param name="messageDetails">Optional extended details about the message.</param>
        /// <param name="caption">The custom title for the dialog.</param>
        /// <param name="image">Icon type</param>
        /// <param name="buttons">Associated buttons</param>
        /// <returns>The result the user selected.</returns>
        public static MessageBoxResult ShowMessageBox(DependencyObject launcher, string messageDigest, string messageDescription, string messageDetails, string caption, MessageBoxImage image, MessageBoxButton buttons)
        {
            MessageBoxWindow dlg = new MessageBoxWindow()
            {
                MessageText = messageDigest,
                DescriptiveText = messageDescription,
                DetailsText = messageDetails,
                Button = buttons,
                Image = image
            };

            if (!String.IsNullOrEmpty(caption))
            {
                dlg.Title = caption;
            }

            ShowDialog(launcher, dlg);

            // The answer comes from the window's Result property, not from ShowDialog's return
            // value.
            return dlg.Result;
        }

        public static void SetWindowSkin(Window window)
        {
            if (Aphrodite.Foundation.Resources.Skins.SkinManagerBase.UseControlResources == true)
            {
                Aphrodite.Foundation.Resources.Skins.SkinManager skinManager = new Aphrodite.Foundation.Resources.Skins.SkinManager(window);
                skinManager.SetSkin(Aphrodite.Foundation.Application.ApplicationContext.SessionManager.Settings.GetConfigurationSetting("RDE_USER_CURRENT_THEME").ToLower());
            }
        }

        /// <summary>
        /// Closes all open dialogs.
        /// </summary>
        internal static void CloseAllDialogs(System.Windows.Threading.Dispatcher dispatcher)
        {
            // Assigned null first so the delegate can subscribe itself to the next window's Closed
            // event.
            EventHandler closeOneWindow = null;
            closeOneWindow = delegate(object sender, EventArgs args)
            {
                dispatcher.BeginInvoke(
                (Action)delegate()
                {
                    // Closes every window in Application.Current.Windows, newest first, one per
                    // dispatcher pass at Background priority, and each Closed event queues the
                    // next. If a window cancels its close, Closed never fires and the chain stops.
                    if (Application.Current.Windows.Count > 0)
                    {
                        Window w = Application.Current.Windows[Application.Current.Windows.Count - 1];
                        w.Closed += closeOneWindow;
                        w.Close();
                    }
                }
                , System.Windows.Threading.DispatcherPriority.Background);
            };
            closeOneWindow(null, null);
        }
    }
}
