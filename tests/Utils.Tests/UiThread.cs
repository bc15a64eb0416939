using System;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Utils.Tests
{
    /// <summary>
    /// The one thread with a message loop that the tests' windows run on: Mono's WinForms serves
    /// the first thread that opens a window, as a desktop program's main thread.
    /// </summary>
    static class UiThread
    {
        static readonly Lazy<Control> _host = new Lazy<Control>(() =>
        {
            Control host = null;
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                host = new Control();
                _ = host.Handle;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            return host;
        });

        public static void Run(Action work)
        {
            Exception error = null;
            var done = new ManualResetEvent(false);
            _host.Value.BeginInvoke(new Action(() =>
            {
                try { work(); }
                catch (Exception ex) { error = ex; }
                finally { done.Set(); }
            }));
            Assert.True(done.WaitOne(60000), "the window did not close");
            if (error != null) throw new Exception("on the window's thread", error);
        }
    }
}
