/*
 * Runs xunit tests one at a time on a single background STA thread, with helpers to open a sample
 * document as the add-in's host, read its check results, and find or click controls. Run queues
 * the test on that thread and blocks until it finishes, rethrowing any exception with its original
 * stack. A Dialogs timer ticks through the message loop of the thread that creates it, such as the
 * loop a modal dialog runs. It answers each newly shown modal form in the order its steps were
 * given.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using CadStandIn;
using DorvoRia.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorvoRia.Core.Tests
{
    /// <summary>Runs every test's forms on one STA thread, so the add-in's shared windows keep their thread.</summary>
    public static class Ui
    {
        private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

        static Ui()
        {
            // The thread drains Work for as long as the process lives, running one action at a
            // time, so tests never overlap and every form is created and used on this same thread.
            Thread t = new Thread(() => { foreach (Action a in Work.GetConsumingEnumerable()) a(); });
            // As a background thread it does not keep the process alive after the runner ends.
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }

        public static void Run(Action test)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                // The exception is caught here because an unhandled one would end the worker
                // thread and the process; done is set in finally so the caller's Wait always
                // returns.
                Work.Add(() => { try { test(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            // Capture and Throw rethrow on the caller's thread and keep the original stack trace.
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static string Sample(string name)
        {
            // Climbs five directories from the build output folder, so the result depends on how
            // deep that folder sits.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/CadStandIn/samples", name);
        }

        /// <summary>Opens a document in the stand-in and makes it the add-in's host; clears earlier results.</summary>
        public static StandInForm Open(string path)
        {
            AppState.Results.Clear();
            StandInForm host = new StandInForm(path);
            AppState.Host = host;
            return host;
        }

        public static List<CheckResult> Rows(string id) { return AppState.Results.Where(r => r.CheckID == id).ToList(); }

        public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                T hit = c as T;
                if (hit != null && match(hit)) return hit;
                // Depth-first: a control's children are searched before its next sibling, and the
                // first match in that order is returned.
                hit = Find(c, match);
                if (hit != null) return hit;
            }
            return null;
        }

        /// <summary>
        /// Find returns null when no button has this text, and PerformClick then throws a
        /// NullReferenceException.
        /// </summary>
        public static void Click(Form f, string text) { Find<Button>(f, b => b.Text == text).PerformClick(); }
    }

    /// <summary>Answers the modal dialogs that open while it lives, in order, from a timer on the UI thread.</summary>
    public sealed class Dialogs : IDisposable
    {
        private readonly Queue<Action<Form>> answers;
        private readonly HashSet<Form> handled = new HashSet<Form>();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        public readonly List<string> Seen = new List<string>();

        public Dialogs(params Action<Form>[] steps)
        {
            answers = new Queue<Action<Form>>(steps);
            timer.Interval = 50;
            timer.Tick += (s, e) => Answer();
            timer.Start();
        }

        private void Answer()
        {
            // A form is matched only once; handled stops a dialog that is still closing from being
            // answered again.
            Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Modal && x.Visible && !handled.Contains(x));
            if (f == null) return;
            handled.Add(f);
            FieldInfo msg = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            // Records the private msgbox_text field when the form's type declares one, otherwise
            // the window title.
            Seen.Add(msg != null ? (string)msg.GetValue(f) : f.Text);
            // Dialogs beyond the given steps are cancelled.
            if (answers.Count > 0) answers.Dequeue()(f); else f.DialogResult = DialogResult.Cancel;
        }

        public static Action<Form> Press(DialogResult r) { return f => f.DialogResult = r; }

        public static Action<Form> Input(string value)
        {
            // Types into the first TextBox found by the depth-first search, then closes the dialog
            // with OK.
            return f => { Ui.Find<TextBox>(f, t => true).Text = value; f.DialogResult = DialogResult.OK; };
        }

        public void Dispose() { timer.Stop(); timer.Dispose(); }
    }
}
