/*
 * Hosts the application's main window and ties it to a tray service, a work manager and an
 * exception queue. The constructor subscribes to tray and work events. Run then registers global
 * exception handlers, hooks window closing and the native message loop, and shows the window
 * modally. A close while work is running is cancelled and the tray is shown with a balloon. Once
 * work stops while the app sits in the tray with no queued exceptions, the whole application shuts
 * down. The nested Win32 structures and imports serve the message hook, which limits the maximized
 * window to the work area of its nearest monitor.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using JalveTec.Infrastructure.Interfaces;
using JalveTec.Presentation;
using JalveTec.Presentation.ViewModel;
using JalveTec.Presentation.Views;
using JalveTec.Services;
using JalveTec.Services.Interfaces;
using JalveTec.Manager.Interfaces;
using JalveTec.Manager.Tasks;

namespace JalveTec.Infrastructure
{
    /// <summary>
    /// The only state kept here is the IsWorking flag, written by the work-change handler and read
    /// by OnClosing; the tray state is queried from the tray service each time rather than stored.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ShellWithTray : IShellWithTray
    {
        private readonly IExceptionQueueService exceptionQueueService;
        private readonly ITrayService trayService;
        private readonly MainView window;
        private readonly IPrnManager workManager;

        /// <summary>
        /// Both subscriptions are made here, before Run, and nothing in this class removes them.
        /// </summary>
        public ShellWithTray(MainView window, IPrnManager workManager, ITrayService trayService, IExceptionQueueService exceptionQueueService)
        {
            this.window = window;
            this.workManager = workManager;
            this.trayService = trayService;
            this.exceptionQueueService = exceptionQueueService;

            this.trayService.TrayChanged += WhenTrayStateChanged;
            this.workManager.WorkChanged += WhenWorkStateChanged;
        }

        /// <summary>
        /// Runs on whichever thread raises WorkChanged. Shutdown needs three conditions at once:
        /// the tray state carries the AppInTray flag, work has just stopped, and no exceptions are
        /// queued, so any queued error keeps the process alive.
        /// </summary>
        private void WhenWorkStateChanged(object sender, bool isWorking)
        {
            IsWorking = isWorking;

            if (trayService.State.HasFlag(TrayServiceState.AppInTray) 
                && !isWorking
                && !exceptionQueueService.HasExceptions)
            {
                // Invoke runs the shutdown on the UI thread and blocks the caller until it
                // finishes; Send is the highest dispatcher priority, so it goes ahead of queued
                // work. The exit code is 0.
                Application.Current.Dispatcher.Invoke(() => { Application.Current.Shutdown(0);},
                    DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Compares the whole state value, unlike the HasFlag test above, so only these exact
        /// values act; Closing and any unlisted value leave the window untouched.
        /// </summary>
        private void WhenTrayStateChanged(object sender, TrayServiceState state)
        {
            switch (state)
            {
                case TrayServiceState.Closing:
                    break;
                case TrayServiceState.AppVisible:
                    window.WindowState = WindowState.Normal;
                    window.Activate();
                    break;
                // Both tray values minimize the window and remove its taskbar button.
                case TrayServiceState.AppInTray:
                case TrayServiceState.TrayAndClosing:
                    window.WindowState = WindowState.Minimized;
                    window.ShowInTaskbar = false;
                    break;
            }
        }

        /// <summary>
        /// Order matters: exception handlers go in first so startup failures are queued, and both
        /// hooks are attached before ShowDialog, which blocks until the window closes.
        /// </summary>
        public void Run()
        {
            RegisterExceptionHandlers();
            window.Closing += OnClosing;
            // The native handle exists only from SourceInitialized on, so the message hook cannot
            // be added earlier; the lambda's local window shadows the field and refers to the
            // sender.
            window.SourceInitialized += (sender, args) =>
            {
                var window = sender as Window;
                if (window == null)
                    return;
                // FromHwnd returns null when no HwndSource wraps the handle, hence the conditional
                // call.
                var source = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);
                source?.AddHook(WindowProc);
            };
            window.ShowDialog();
        }

        /// <summary>
        /// Only message 0x0024 is handled, by rewriting its maximize bounds; setting handled stops
        /// WPF's default processing of it. Every other message passes through untouched, and zero
        /// is returned in both cases.
        /// </summary>
        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam,
            IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x0024:
                    WmGetMinMaxInfo(hwnd, lParam);
                    handled = true;
                    break;
            }

            return IntPtr.Zero;
        }

        #region Points and Rectangles

        /// <summary>
        /// POINT, RECT, MINMAXINFO and MONITORINFO mirror native layouts, so field order and
        /// Sequential layout must stay as they are.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;

            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            /// <summary>
            /// The native call expects cbSize set to the structure's size beforehand, so it is
            /// preset from the marshaled size. Being a class, the object is passed by reference,
            /// and GetMonitorInfo fills rcMonitor and rcWork in place.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));

            public RECT rcMonitor;

            public RECT rcWork;

            public int dwFlags = 0;
        }


        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            /// <summary> Win32 </summary>
            public int left;

            /// <summary> Win32 </summary>
            public int top;

            /// <summary> Win32 </summary>
            public int right;

            /// <summary> Win32 </summary>
            public int bottom;

            /// <summary> Win32 </summary>
            public static readonly RECT Empty = new RECT();

            /// <summary> Win32 </summary>
            public int Width
            {
                get { return Math.Abs(right - left); } // Abs needed for BIDI OS
            }

            /// <summary> Win32 </summary>
            public int Height
            {
                // Unlike Width, no absolute value is taken, so a rectangle whose top exceeds its
                // bottom reports a negative height.
                get { return bottom - top; }
            }

            /// <summary> Win32 </summary>
            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }


            /// <summary> Win32 </summary>
            public RECT(RECT rcSrc)
            {
                left = rcSrc.left;
                top = rcSrc.top;
                right = rcSrc.right;
                bottom = rcSrc.bottom;
            }

            /// <summary> Win32 </summary>
            public bool IsEmpty
            {
                get
                {
                    // A zero-width or zero-height rectangle counts as empty, e.g. (10, 0, 10, 5)
                    // because left >= right.
                    return left >= right || top >= bottom;
                }
            }

            /// <summary> Return a user friendly representation of this struct </summary>
            public override string ToString()
            {
                // Fields appear in the order top, bottom, left, right, not in declaration order.
                return string.Format("Rect with {0}: {1}, {2}:{3}, {4}: {5}, {6}: {7}",
                    "top", top, "bottom", bottom, "left", left, "right", right);
            }

            /// <summary> Determine if 2 RECT are equal (deep compare) </summary>
            public override bool Equals(object obj)
            {
                // A boxed value of another type, or null, yields false before the cast is
                // attempted.
                if (!(obj is RECT)) { return false; }
                return (this == (RECT)obj);
            }

            /// <summary>Return the HashCode for this struct (not garanteed to be unique)</summary>
            public override int GetHashCode()
            {
                // Equal rectangles always give equal sums, as Equals requires; different ones can
                // collide, e.g. (0,0,1,2) and (2,1,0,0) both sum to 3.
                return left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
            }


            /// <summary> Determine if 2 RECT are equal (deep compare)</summary>
            public static bool operator ==(RECT rect1, RECT rect2)
            {
                return (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom);
            }

            /// <summary> Determine if 2 RECT are different(deep compare)</summary>
            public static bool operator !=(RECT rect1, RECT rect2)
            {
                return !(rect1 == rect2);
            }
        }

        /// <summary>
        /// Read from and written back to the buffer behind the message's lParam; the five POINT
        /// fields must keep this order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        };


        /// <summary>
        /// Get MINMAXINFO for the nearest monitor for WM_GETMINMAXINFO
        /// </summary>
        /// <param name="hwnd">Window handle.</param>
        /// <param name="lParam">The lParam.</param>
        private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            // Copies the native structure into a managed value; the edits below take effect only
            // once it is written back at the end.
            var mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            //// Adjust the maximized size and position to fit the work area of the correct monitor
            var MONITOR_DEFAULTTONEAREST = 0x00000002;
            var monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            // A zero handle means no monitor was found, and the structure is then written back
            // unchanged.
            if (monitor != IntPtr.Zero)
            {
                var monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                var rcWorkArea = monitorInfo.rcWork;
                var rcMonitorArea = monitorInfo.rcMonitor;

                // Maximize position is the work area's offset inside its monitor, and maximize
                // size is the work area's extent. Example: monitor (0,0,1920,1080) with work area
                // (0,40,1920,1080) gives position (0,40) and size 1920 by 1040.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }

            // Writes the adjusted values back into the buffer supplied with the message, where the
            // native caller reads them.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// DLL Import to get the monitor info for the passed window for setting the maximize bounds
        /// </summary>
        /// <param name="hMonitor">Monitory where the window is displayed.</param>
        /// <param name="lpmi">MONITORINFO supplied by Windows API.</param>
        /// <returns>bool value using the system method</returns>
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        /// <summary>
        /// DLL Import for the API method MonitorFromWindow
        /// </summary>
        /// <param name="handle">IntPtr value holding window handle</param>
        /// <param name="flags">integer flag for setting different monitor attributes</param>
        /// <returns>IntPtr of the monitor holding the window</returns>
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);

        #endregion

        /// <summary>
        /// Only asks the tray service to hide the tray; the window itself changes only through
        /// WhenTrayStateChanged, if the service raises TrayChanged.
        /// </summary>
        public void Activate()
        {
            trayService.HideTray();
        }

        /// <summary>
        /// Routes failures from three sources into the exception queue. Task and dispatcher
        /// exceptions are marked observed or handled so they do not end the process; the AppDomain
        /// handler has no such switch and only records the exception. Anything queued also blocks
        /// the automatic shutdown in WhenWorkStateChanged.
        /// </summary>
        void RegisterExceptionHandlers()
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, args) => exceptionQueueService.EnqueueException((Exception)args.ExceptionObject);
            TaskScheduler.UnobservedTaskException += (sender, args) =>
                                                     {
                                                         args.SetObserved();
                                                         exceptionQueueService.EnqueueException(args.Exception);
                                                     };
            Application.Current.DispatcherUnhandledException += (sender, args) =>
                                                                {
                                                                    args.Handled = true;
                                                                    exceptionQueueService.EnqueueException(args.Exception);
                                                                };
        }

        /// <summary>
        /// Cancelling keeps the window open while work runs; once IsWorking is false the close
        /// proceeds and ShowDialog in Run returns.
        /// </summary>
        void OnClosing(object sender, CancelEventArgs cancelEventArgs)
        {
            // If stil working, warn user
            if (IsWorking)
            {
                cancelEventArgs.Cancel = true;
                trayService.ShowTrayWithBalloonInfo();
            }
        }
        /// <summary>
        /// Written by WhenWorkStateChanged, possibly off the UI thread, and read by OnClosing.
        /// </summary>
        bool IsWorking { get; set; }
    }
}
