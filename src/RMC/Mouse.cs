using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CyvaVio.Wpf.Common.Controls.Support;

namespace CyvaVio.Toolkit.Utah.EikonBox.RMC
{
    /// <summary>
    /// Provides mechanisms for suppressing right-mouse-up events, raising right-
    /// mouse-up events, and displaying context menus.
    /// </summary>
    public static class MouseHelper
    {
        /// <summary>
        /// Raised when a child of an <see cref="ISupportContextMenu"/> control has right-mouse-clicked
        /// on itself.
        /// </summary>
        public static readonly RoutedEvent AllowContextMenuEvent = EventManager.RegisterRoutedEvent("AllowContextMenu", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MouseHelper));

        /// <summary>
        /// Notify the top-most canvas of the desire to show a menu if the right-mouse-clicked
        /// when the right-mouse-up event occurs.
        /// </summary>
        public static void Notify(ISupportContextMenu acm)
        {
            // acm must be a FrameworkElement; the cast result is used without a check.
            var felem = acm as FrameworkElement;
            var args = new RoutedEventArgs(AllowContextMenuEvent, acm);

            if (felem.IsLoaded)
            {
                felem.RaiseEvent(args);
            }
            else
            {
                // Deferred until the element is in the tree so the bubbling event reaches its
                // ancestors. The handler is never removed, so every later Loaded raises it again.
                felem.Loaded += (o, e) => felem.RaiseEvent(args);
            }
        }

        /// <summary>
        /// This is a ridiculous amount of code simply b/c we're getting a context menu from a textbox
        /// but Microsoft's internal context menu for TextBox is incredibly broken for this class.
        /// Any tool that wants to allow input on the toolbar and have a context menu will need to
        /// add a TextBox, turn off its internal, context menu, create a command, use the helper
        /// to get a context menu based on that command's state, and finally, handle button click.
        /// </summary>
        public static void ShowContextMenu(TextBox tbox, Point clickPoint)
        {
            // Built fresh on each call, so the enabled states reflect the selection and clipboard
            // at the moment it opens.
            var cm = new ContextMenu();

            bool isTextSelected = !String.IsNullOrEmpty(tbox.SelectedText);
            bool clipContainsText = Clipboard.ContainsText();

            MenuItem miCut = new MenuItem { Header = "Cut", IsEnabled = isTextSelected };
            MenuItem miCopy = new MenuItem { Header = "Copy", IsEnabled = isTextSelected };
            MenuItem miPaste = new MenuItem { Header = "Paste", IsEnabled = clipContainsText };

            miCut.Click += (o, e) => tbox.Cut();
            miCopy.Click += (o, e) => tbox.Copy();
            miPaste.Click += (o, e) => tbox.Paste();

            cm.Items.Add(miCut);
            cm.Items.Add(miCopy);
            cm.Items.Add(miPaste);

            cm.PlacementTarget = tbox;
            // Opens at the current mouse pointer position.
            cm.Placement = PlacementMode.Mouse;
            cm.IsOpen = true;
        }
    }

    /// <summary>
    /// Provides support for sending a <see cref="System.Windows.Point"/> payload in an event argument.
    /// </summary>
    public class PointEventArgs : EventArgs
    {
        public PointEventArgs(Point p)
        {
            Point = p;
        }

        public Point Point { get; private set; }
    }

    /// <summary>
    /// Provides support for suppressing the native mouse right-mouse-up message.
    /// </summary>
    public class RightMouseUpSuppressor
    {
        /// <summary>
        /// Subclasses the native parent window of dobj, so every right-button-up sent to that
        /// window passes through the monitor.
        /// </summary>
        public RightMouseUpSuppressor(DependencyObject dobj)
        {
            var hwnd = UIHelper.GetParentWindowHandle(dobj);
            _monitor = new HwndMonitor(this, hwnd);
        }

        private HwndMonitor _monitor;

        public event EventHandler<PointEventArgs> RightMouseUp;

        /// <summary>
        /// Returning false lets the message through to the window and skips RightMouseUp. Returning
        /// true, or leaving this null, raises RightMouseUp and swallows the message.
        /// </summary>
        public Func<Point,bool> SupressMouseUpFunction { get; set; }

        private class HwndMonitor : System.Windows.Forms.NativeWindow
        {
            private readonly RightMouseUpSuppressor _owner;

            internal HwndMonitor(RightMouseUpSuppressor owner, IntPtr hwnd)
            {
                _owner = owner;
                // Routes the window's messages through WndProc below for as long as the handle
                // stays assigned.
                AssignHandle(hwnd);
            }

            private const int WM_RBUTTONUP = 0x0205;

            protected override void WndProc(ref System.Windows.Forms.Message m)
            {
                if (m.Msg == WM_RBUTTONUP)
                {
                    var skip = false;

                    if (_owner.RightMouseUp != null || _owner.SupressMouseUpFunction != null)
                    {
                        // compute the mouse position(LOWORD and HIWORD)
                        // number and sign preserving casts
                        int lParam = unchecked((int)m.LParam.ToInt64());
                        short x = (short)(lParam);
                        short y = (short)((lParam >> 16) & 0xffff);

                        var p = new System.Windows.Point(x, y);
                        if (
                        _owner.SupressMouseUpFunction != null && !_owner.SupressMouseUpFunction(p))
                        {
                            skip = true; // we don't process this rmu
                        }
                        else if (_owner.RightMouseUp != null)
                        {
                            _owner.RightMouseUp(_owner, new PointEventArgs(p));
                        }
                    }

                    // With neither a handler nor a function set, skip stays false and the message
                    // is swallowed.
                    if (!skip)
                    {
                        return;
                    }
                }

                // All other messages always reach the window.
                base.WndProc(ref m);
            }
        }
    }
}
