using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace ExternalAccountancy.Tests
{
    /// <summary>
    /// Runs a piece of the program on the STA thread of the runs with a message loop and acts on the
    /// windows it opens: each tick hands the open forms to the script until the script returns true.
    /// </summary>
    internal static class UiDriver
    {
        /// <summary>
        /// Every run goes to one STA thread that outlives the runs: Mono's WinForms marshals
        /// SynchronizationContext posts (a BackgroundWorker's progress and completion) to the thread
        /// of its first message loop, so a program run on a later thread would never see them.
        /// </summary>
        private static readonly BlockingCollection<Action> runs = new BlockingCollection<Action>();
        private static Thread uiThread;

        public static void Run(Action program, Func<Form[], bool> script, int timeoutMs = 60000)
        {
            Exception error = null;
            var finished = new ManualResetEventSlim();
            if (uiThread == null)
            {
                uiThread = new Thread(() => { foreach (Action run in runs.GetConsumingEnumerable()) run(); }) { IsBackground = true };
                uiThread.SetApartmentState(ApartmentState.STA);
                uiThread.Start();
            }
            runs.Add(() =>
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
                bool done = false;
                timer.Tick += (s, e) =>
                {
                    if (done) return;
                    try
                    {
                        done = script(Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToArray());
                    }
                    catch (Exception ex)
                    {
                        error ??= ex;
                        done = true;
                        foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Close();
                    }
                };
                timer.Start();
                // The pointer stays off the program's windows: X would otherwise send a window
                // destroyed under it a crossing event that the next run's message loop meets.
                Cursor.Position = new System.Drawing.Point(0, 0);
                try { program(); }
                catch (Exception ex) { error ??= ex; }
                timer.Stop();
                finished.Set();
            });
            if (!finished.Wait(timeoutMs))
            {
                uiThread.Abort();
                uiThread = null;
                throw new TimeoutException("The program did not end in time.");
            }
            if (error != null)
                throw new Exception("UI script failed", error);
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>All texts shown on a form, its own title included; Mono's message box draws its
        /// text itself and keeps it in a private field.</summary>
        public static string Texts(Control c)
        {
            object boxText = c.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(c);
            return c.Text + "\n" + boxText + "\n" + string.Join("\n", c.Controls.Cast<Control>().Select(Texts));
        }
    }
}
