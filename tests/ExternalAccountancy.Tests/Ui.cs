using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using ExternalAccountancy.Forms;

namespace ExternalAccountancy.Tests
{
    /// <summary>
    /// Drives the running program from the test's thread: waits for its windows and acts on them on
    /// the program's thread (Post for what opens a modal window, Get for the rest).
    /// </summary>
    internal sealed class Ui
    {
        /// <summary>A control of the program's thread, whatever windows it shows.</summary>
        private Control invoker;

        /// <summary>
        /// Runs the program and the script. The program's dialogs are left to the finalizer, which
        /// on Mono can't dispose a form whose thread has ended: the forms seen and the forms they
        /// own are kept from it.
        /// </summary>
        public static void Run(Action<Ui> script)
        {
            Exception error = null;
            var seen = new HashSet<Form>();
            var ui = new Ui();
            var ready = new ManualResetEventSlim();
            var program = new Thread(() =>
            {
                // Mono posts every WinForms await continuation to one control made on the first UI
                // thread of the process; each run of the program has a thread of its own.
                ui.invoker = new Control();
                ui.invoker.CreateControl();
                typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, ui.invoker);
                ready.Set();
                try { Program.Main(); } catch (Exception ex) { error = ex; }
            });
            program.SetApartmentState(ApartmentState.STA);
            program.Start();
            ready.Wait();
            var watcher = new System.Threading.Timer(_ => { lock (seen) seen.UnionWith(Forms()); }, null, 0, 50);
            try
            {
                script(ui);
            }
            finally
            {
                foreach (Form f in Forms().AsEnumerable().Reverse())
                {
                    Try(() => f.BeginInvoke((Action)(() => f.Close())) != null);
                    for (int i = 0; i < 50 && Forms().Contains(f); i++)
                        Thread.Sleep(100);
                }
                if (!program.Join(30000))
                    program.Abort();
                watcher.Dispose();
                lock (seen)
                    for (var forms = seen.ToList(); forms.Count > 0; forms = forms.SelectMany(f => f.OwnedForms).ToList())
                        forms.ForEach(GC.SuppressFinalize);
            }
            if (error != null)
                throw new Exception("The program failed", error);
        }

        /// <summary>
        /// Hands the open windows to the step on the program's thread every 200 ms until it returns
        /// true; it is handed them on while a step of its own waits on a modal window.
        /// </summary>
        public void Until(Func<Form[], bool> step, int timeoutMs = 60000)
        {
            var done = new ManualResetEventSlim();
            Exception error = null;
            Post(invoker, () =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    try { if (!done.IsSet && step(Forms())) done.Set(); }
                    catch (Exception ex) { error ??= ex; done.Set(); }
                    if (done.IsSet) timer.Stop();
                };
                timer.Start();
            });
            if (!done.Wait(timeoutMs))
                throw new TimeoutException("The step did not end in time.");
            if (error != null)
                throw new Exception("UI step failed", error);
        }

        /// <summary>A file dialog (Mono's own form): the path given as the file name, then Open or Save.</summary>
        public void FileDialog(string path)
        {
            Form dialog = Wait<Form>(f => f.GetType().Name == "DialogForm");
            Post(dialog, () =>
            {
                dialog.Controls.OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox)).Text = path;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
            });
            for (int i = 0; i < 100 && Forms().Contains(dialog); i++)
                Thread.Sleep(100);
        }

        public T Wait<T>(Func<T, bool> when = null, int timeoutMs = 30000) where T : Form
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(timeoutMs); DateTime.Now < end; Thread.Sleep(100))
            {
                T form = Forms().OfType<T>().FirstOrDefault(f => when == null || Try(() => when(f)));
                if (form != null)
                    return form;
            }
            throw new TimeoutException($"No {typeof(T).Name}; shown: " + string.Join(" | ", Forms().Select(f => Get(f, () => Texts(f)))));
        }

        /// <summary>A message box (Mono's own form): its text; answers it with the button of that result (Mono's captions).</summary>
        public string Answer(DialogResult result, int timeoutMs = 30000)
        {
            Form box = Wait<Form>(f => f.GetType().Name == "MessageBoxForm", timeoutMs);
            string text = Get(box, () => Texts(box));
            Post(box, () => box.Controls.OfType<Button>().First(b => b.Text == result.ToString()).PerformClick());
            return text;
        }

        public MainForm Start()
        {
            LoginForm login = Wait<LoginForm>();
            Post(login, () =>
            {
                Find<TextBox>(login, "txtLogin").Text = "admin";
                Find<TextBox>(login, "txtPassword").Text = "admin";
                Find<Button>(login, "btnOK").PerformClick();
            });
            MainForm main = Wait<MainForm>();
            Until(forms => Shown(main));
            return main;
        }

        /// <summary>
        /// Whether the main window has shown: its first screen has loaded its list. A close before
        /// that runs inside the screen's Application.DoEvents (its first paint), and Mono's main
        /// message loop then never ends.
        /// </summary>
        public static bool Shown(MainForm main) => Grid(Find<TabControl>(main, "tabScreens").SelectedTab).DataSource != null;

        /// <summary>Shows the screen's tab page; the screen loads on its first paint.</summary>
        public T Screen<T>(MainForm main, string page) where T : Control
        {
            return Get(main, () =>
            {
                TabControl tabs = Find<TabControl>(main, "tabScreens");
                tabs.SelectedTab = tabs.TabPages[page];
                return tabs.SelectedTab.Controls.OfType<T>().Single();
            });
        }

        public static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        /// <summary>All texts shown on a form, its own title included; Mono's message box draws its
        /// text itself and keeps it in a private field.</summary>
        public static string Texts(Control c)
        {
            object boxText = c.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(c);
            return c.Text + "\n" + boxText + "\n" + string.Join("\n", c.Controls.Cast<Control>().Select(Texts));
        }

        /// <summary>An item of the context menu of the grid.</summary>
        public static ToolStripItem Menu(Control parent, string name) =>
            parent.Controls.Find("dgList", true).OfType<GridControl>().Single().ContextMenuStrip.Items.Find(name, true).Single();

        /// <summary>Enter on a cell of the grid: what the cell's button does.</summary>
        public static void Cell(Control parent, int row, string column)
        {
            DataGridView grid = Grid(parent);
            grid.CurrentCell = grid[column, row];
            Key(grid, Keys.Enter);
        }

        public static DataGridView Grid(Control parent) => parent.Controls.Find("dgList", true).OfType<GridControl>().Single().Controls.OfType<DataGridView>().Single();

        public void Post(Control c, Action action) => c.BeginInvoke(action);

        public T Get<T>(Control c, Func<T> value)
        {
            IAsyncResult call = c.BeginInvoke(value);
            if (!call.AsyncWaitHandle.WaitOne(20000))
                throw new TimeoutException("The program's thread did not answer.");
            return (T)c.EndInvoke(call);
        }

        /// <summary>A click on a link label's link.</summary>
        public static void Link(LinkLabel label) =>
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(label, new object[] { new LinkLabelLinkClickedEventArgs(label.Links[0]) });

        /// <summary>A key pressed on a control, as its key handlers see it.</summary>
        public static void Key(Control c, Keys key) =>
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new KeyEventArgs(key) });

        private static bool Try(Func<bool> condition)
        {
            try { return condition(); }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ArgumentException || ex is NullReferenceException) { return false; }
        }

        public static Form[] Forms()
        {
            try { return Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.IsHandleCreated && !f.IsDisposed).ToArray(); }
            catch (InvalidOperationException) { return new Form[0]; }
        }
    }
}
