using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GarvoDex.Tests
{
    /// <summary>Answers the modal dialogs and message boxes that the program shows, from a Windows Forms timer on the UI thread (never another thread).</summary>
    static class Dialogs
    {
        /// <summary>A message box's text (Mono's MessageBoxForm keeps it in msgbox_text), or another dialog's caption.</summary>
        public static string TextOf(Form f) =>
            f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(f) as string ?? f.Text;

        /// <summary>Runs work; each modal form that opens meanwhile is closed with what answer gives for it (Yes when no answer is given; None leaves it open).
        /// With until, messages are then pumped until it holds for the texts seen (work done on another thread), at most a minute. Returns the captions and texts seen, in order.</summary>
        public static List<(string Caption, string Text)> Answering(Action work, Func<Form, DialogResult> answer = null, Func<List<(string Caption, string Text)>, bool> until = null)
        {
            var shown = new List<(string, string)>();
            var answered = new HashSet<Form>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && answered.Add(f)).ToList())
                {
                    shown.Add((f.Text, TextOf(f)));
                    f.DialogResult = answer?.Invoke(f) ?? DialogResult.Yes;
                }
            };
            timer.Start();
            try
            {
                work();
                for (var end = DateTime.Now.AddMinutes(1); until != null && !until(shown) && DateTime.Now < end; System.Threading.Thread.Sleep(20)) Application.DoEvents();
            }
            finally { timer.Dispose(); }
            return shown;
        }
    }
}
