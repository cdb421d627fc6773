using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MiteVex.Tests
{
    /// <summary>
    /// Answers the program's windows and message boxes from the test side: a timer on the test's
    /// thread (it keeps ticking inside modal loops) waits for the next expected window, records it
    /// and acts on it.
    /// </summary>
    internal sealed class DialogDriver : IDisposable
    {
        readonly Queue<KeyValuePair<Func<Form, bool>, Action<Form>>> steps = new Queue<KeyValuePair<Func<Form, bool>, Action<Form>>>();
        readonly Timer timer = new Timer { Interval = 100 };
        public readonly List<string> Messages = new List<string>();
        public readonly List<Type> FormsSeen = new List<Type>();
        bool pending;
        readonly HashSet<Form> answered = new HashSet<Form>();
        readonly DateTime deadline = DateTime.Now.AddMinutes(1);

        public DialogDriver()
        {
            timer.Tick += (s, e) => Step();
            timer.Start();
        }

        public bool Done { get { return steps.Count == 0; } }

        public DialogDriver On<T>(Action<T> act) where T : Form
        {
            steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f is T, f => act((T)f)));
            return this;
        }

        /// <summary>Records the next message box's text and closes it.</summary>
        public DialogDriver OnMessage()
        {
            // A box still closing is not the next one.
            steps.Enqueue(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => MessageText(f) != null && !answered.Contains(f), f =>
            {
                answered.Add(f);
                Messages.Add(MessageText(f));
                f.Close();
            }));
            return this;
        }

        void Step()
        {
            Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
            // A test whose windows never come ends by closing them, and fails instead of hanging.
            if (DateTime.Now > deadline)
                Application.OpenForms.Cast<Form>().Reverse().ToList().ForEach(f => f.Close());
            if (pending || top == null || steps.Count == 0 || !steps.Peek().Key(top))
                return;
            FormsSeen.Add(top.GetType());
            // Run after this tick: Mono's timer does not tick again inside its own handler, and the
            // action may open a modal window that the next steps answer.
            Action<Form> act = steps.Dequeue().Value;
            pending = true;
            top.BeginInvoke((MethodInvoker)(() => { pending = false; act(top); }));
        }

        static string MessageText(Form f)
        {
            FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return text == null ? null : (string)text.GetValue(f);
        }

        public static T Get<T>(object o, string field)
        {
            Type type = o.GetType();
            while (type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance) == null)
                type = type.BaseType;
            return (T)type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
