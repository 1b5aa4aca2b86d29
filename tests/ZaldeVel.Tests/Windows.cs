using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZaldeVel.Tests
{
    /// <summary>
    /// Runs code that shows a modal window on a window thread of its own (the tests run under
    /// Xvfb), reads what the window says and answers it as a user would.
    /// </summary>
    public static class Windows
    {
        public static string Answer(Action show, Func<Form, bool> answer = null)
        {
            var before = OpenForms();
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try { show(); }
                catch (Exception e) { failure = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            for (var i = 0; i < 100; i++)
            {
                var shown = OpenForms().Except(before).FirstOrDefault(f => f.Visible);
                if (shown != null)
                {
                    var text = (string)shown.Invoke((Func<string>)(() => Text(shown)));
                    shown.Invoke((Action)(() =>
                    {
                        if (answer == null || !answer(shown)) shown.Close();
                    }));
                    Assert.True(thread.Join(10000), "the window's code went on");
                    if (failure != null) throw failure;
                    return text;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("No window was shown");
        }

        /// <summary>
        /// Clicks the button with that text.
        /// </summary>
        public static bool Click(Form form, string button)
        {
            Controls(form).OfType<Button>().First(b => b.Text == button).PerformClick();
            return true;
        }

        private static Form[] OpenForms()
        {
            lock (Application.OpenForms) return Application.OpenForms.Cast<Form>().ToArray();
        }

        /// <summary>
        /// The window's title and controls' text; Mono's message box keeps its text in a field.
        /// </summary>
        private static string Text(Control control)
        {
            var fields = control.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly)
                .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(control));
            return string.Join("\n", new[] { control.Text }.Concat(fields).Concat(Controls(control).Select(c => c.Text)));
        }

        private static System.Collections.Generic.IEnumerable<Control> Controls(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (var grandChild in Controls(child)) yield return grandChild;
            }
        }
    }
}
