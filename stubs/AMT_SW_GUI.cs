// Stand-in for the maker's WinForms controls: a plain button, a modal window that runs work on
// a BackgroundWorker and closes when it ends, and an error message box.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AMT_SW_GUI
{
    public class AMT_OuterButton : Button
    {
        public AMT_OuterButton(IContainer container)
        {
            container?.Add(this);
        }
    }

    public class ProgressWindow : Form
    {
        private readonly BackgroundWorker _worker = new BackgroundWorker();
        private readonly Action<BackgroundWorker, DoWorkEventArgs, object[]> _action;
        private readonly object[] _args;

        public ProgressWindow(Action<BackgroundWorker, DoWorkEventArgs, object[]> action, object[] args, string title, string message, bool marquee, bool cancelable)
        {
            _action = action;
            _args = args;
            Text = title;
            Width = 360;
            Height = 120;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = cancelable;
            Controls.Add(new ProgressBar { Dock = DockStyle.Bottom, Style = marquee ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks });
            Controls.Add(new Label { Dock = DockStyle.Fill, Text = message });
            _worker.WorkerSupportsCancellation = cancelable;
            _worker.DoWork += (sender, e) => _action(_worker, e, _args);
            _worker.RunWorkerCompleted += (sender, e) =>
            {
                ExceptionCaught = e.Error;
                Close();
            };
            Shown += (sender, e) => _worker.RunWorkerAsync();
        }

        /// <summary>What the work threw, or null.</summary>
        public Exception ExceptionCaught { get; private set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _worker.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public static class MessageManager
    {
        public static void ShowErrorMessage(string text, string title)
        {
            MessageBox.Show(text, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
