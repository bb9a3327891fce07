using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace ExternalAccountancy.Tests
{
    /// <summary>
    /// Runs a piece of the program on an STA thread with a message loop and acts on the windows it
    /// opens: each tick hands the open forms to the script until the script returns true.
    /// </summary>
    internal static class UiDriver
    {
        public static void Run(Action program, Func<Form[], bool> script, int timeoutMs = 60000)
        {
            Exception error = null;
            Thread t = new Thread(() =>
            {
                OwnSynchronizationContext();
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
                try { program(); }
                catch (Exception ex) { error ??= ex; }
                timer.Stop();
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            if (!t.Join(timeoutMs))
            {
                t.Abort();
                throw new TimeoutException("The program did not end in time.");
            }
            if (error != null)
                throw new Exception("UI script failed", error);
        }

        /// <summary>
        /// Mono's WinForms posts every SynchronizationContext callback (a BackgroundWorker's
        /// progress and completion) through one control made by the first thread that made any
        /// control; a run on a later thread gives it a control of its own, or it would never see
        /// them. .NET has no such field and needs nothing.
        /// </summary>
        private static void OwnSynchronizationContext()
        {
            FieldInfo field = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static);
            if (field == null) return;
            Control control = new Control();
            control.CreateControl();
            field.SetValue(null, control);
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
