/*
 * Small WinForms helpers: suspending and resuming a control's painting through the Win32
 * WM_SETREDRAW message, centring one form over another, and running an action on a control's UI
 * thread.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GALLAREN.Utils
{
    public static class ControlHelper
    {

        private const int WM_SETREDRAW = 0x000B;
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);

        public static void SuspendDrawing(Control parent)
        {
            // Reading Handle creates the control's window handle if it does not exist yet.
            SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
        }

        public static void ResumeDrawing(Control parent)
        {
            SendMessage(parent.Handle, WM_SETREDRAW, true, 0);
            // Refresh repaints everything that was skipped while redraw was off.
            parent.Refresh();
        }


        public static System.Drawing.Point CentreChildWindow(Form parent, Form child)
        {
            return new System.Drawing.Point(parent.Location.X + (parent.Width / 2) - (child.Width / 2),
                                             parent.Location.Y + (parent.Height / 2) - (child.Height / 2));
        }



        public static void InvokeIfRequired(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                // BeginInvoke only queues the action, so an off-thread caller continues before it
                // runs, while on the UI thread the action runs at once.
                control.BeginInvoke(action);
            }
            else
            {
                action.Invoke();
            }
        }
    }
}
