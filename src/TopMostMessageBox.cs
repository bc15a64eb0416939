using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Utils
{
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(IntPtr ip)
        {
            Handle = ip;
        }

        public IntPtr Handle { get; private set; }
    }

    internal class TopmostForm : Form
    {
        public TopmostForm()
        {
            Size = new Size(1, 1);
            StartPosition = FormStartPosition.CenterScreen;

            // offscreen should not display the form when its get opened
            var rect = SystemInformation.VirtualScreen;
            // X and Y are built from Bottom and Right swapped, but both lie past the virtual
            // screen, so the 1x1 form still stays off screen.
            Location = new Point(rect.Bottom + 10, rect.Right + 10);

            ShowInTaskbar = false;
            FormBorderStyle = FormBorderStyle.None;
        }

        /// <summary>
        /// Painting no background leaves the tiny form invisible even if it is placed on screen.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            //do nothing so the form will not paint anything
        }
    }

    /// <summary>
    /// Top most message box helper
    /// For usage in Without GUI mode (msiexec -q  flag)
    /// </summary>
    public static class TopMostMessageBox
    {
        public static string MainWindowTitle { get; set; }

        /// <summary>
        /// The same as MessageBox.Show but makes sure that the msiexec exe is used as the parent msgbox
        /// the function logic is 
        /// -find the msiexec instance with main window title that matches MainWindowTitle
        /// -Open a dummy transparent off screen form with the handle as msiexec exe hwnd
        /// -invoke the ShowDialog on the dummy form, something will pop in the screen now it wont hide msiexec exe
        /// -invoke the original message box that now will have msiexec as its parent and not the process call it
        ///  usaully VS.exe or swtao.exe
        /// </summary>
        /// See the original MessageBox.Show documentation
        /// <returns></returns>
        public static DialogResult Show(string message)
        {
            return Show(message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        public static DialogResult Show(string message, string title)
        {
            return Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        public static DialogResult Show(string message, string title,
            MessageBoxButtons buttons,
            MessageBoxIcon icon = MessageBoxIcon.Information)
        {
            // SingleOrDefault throws if more than one msiexec window has the same title, and a
            // null MainWindowTitle matches only windows with a null title.
            var msiExecExe = Process.GetProcessesByName("msiexec").Where(x=> x.MainWindowTitle==MainWindowTitle).SingleOrDefault();
            DialogResult dialogResult = DialogResult.None;
            if (msiExecExe != null)
            {

                using (TopmostForm topmostForm = new TopmostForm())
                {
                    // The message box opens from Load so that it is modal to the hidden form,
                    // which is itself owned by the msiexec window.
                    topmostForm.Load += (a, e) =>
                    {
                        dialogResult = MessageBox.Show(topmostForm, message, title, buttons, icon);
                        // Disposing here closes the form, so ShowDialog returns as soon as the
                        // message box is answered.
                        topmostForm.Dispose();
                    };

                    var wrapper = new WindowWrapper(msiExecExe.MainWindowHandle);

                    topmostForm.ShowDialog(wrapper);
                }
            }
            else
            {
                // With no matching msiexec window, DefaultDesktopOnly shows the box on the active
                // desktop with no owner.
                dialogResult = MessageBox.Show(message, title, buttons, icon,
                    MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                
            }
            return dialogResult;
        }
    }
}
