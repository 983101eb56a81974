using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace HousingUtilitiesApp.Tests
{
    /// <summary>
    /// Answers the windows that open while a test runs a modal loop. Each message box is recorded as
    /// "caption: text" and closed with its Yes button where it has one, else its first button; any
    /// other window goes to the test's handler, which returns true once it has dealt with it.
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        public readonly List<string> Shown = new List<string>();
        private readonly Func<Form, bool> handler;
        private readonly HashSet<Form> handled = new HashSet<Form>();
        private readonly Timer timer = new Timer { Interval = 50 };

        public Dialogs(Func<Form, bool> handler = null)
        {
            this.handler = handler;
            timer.Tick += (sender, e) => Answer();
            timer.Start();
        }

        private void Answer()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (handled.Contains(form))
                    continue;
                if (form.GetType().Name == "MessageBoxForm")
                {
                    handled.Add(form);
                    object text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    Shown.Add(form.Text + ": " + text);
                    form.Controls.OfType<Button>().OrderBy(b => b.DialogResult == DialogResult.Yes ? 0 : 1).First().PerformClick();
                }
                else if (handler != null && handler(form))
                {
                    handled.Add(form);
                }
            }
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
