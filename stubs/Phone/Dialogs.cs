// Phone host stand-in (the phone, its OS and the Xamarin.Forms renderers), not a real platform:
// the alerts, action sheets and prompts a page asks for (Forms sends them as MessagingCenter
// messages to the platform); the host keeps the open ones and the "answer" command closes them.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public enum DialogKind
    {
        Alert,
        ActionSheet,
        Prompt,
    }

    /// <summary>An open dialog, as shown on the screen.</summary>
    public sealed class Dialog
    {
        private readonly Action<string, bool> _complete;

        internal Dialog(DialogKind kind, string title, string message, IReadOnlyList<string> buttons, string placeholder,
            string initialValue, Action<string, bool> complete)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = buttons;
            Placeholder = placeholder;
            InitialValue = initialValue;
            _complete = complete;
        }

        public DialogKind Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }
        public string Placeholder { get; }
        public string InitialValue { get; }

        /// <summary>answer: the button or text, or null to cancel.</summary>
        internal void Complete(string answer, bool cancelled) => _complete(answer, cancelled);
    }

    internal sealed class Dialogs
    {
        private readonly PhoneHost _host;
        private readonly object _gate = new object();
        private readonly List<Dialog> _open = new List<Dialog>();

        public Dialogs(PhoneHost host) => _host = host;

        public IReadOnlyList<Dialog> Open
        {
            get { lock (_gate) return _open.ToArray(); }
        }

        public Dialog Top
        {
            get { lock (_gate) return _open.LastOrDefault(); }
        }

        public void Subscribe()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) =>
            {
                var buttons = new List<string>();
                if (args.Accept != null) buttons.Add(args.Accept);
                if (args.Cancel != null) buttons.Add(args.Cancel);
                Add(new Dialog(DialogKind.Alert, args.Title, args.Message, buttons, null, null,
                    (answer, cancelled) => args.SetResult(!cancelled && args.Accept != null && answer == args.Accept)));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) =>
            {
                var buttons = new List<string>();
                if (args.Destruction != null) buttons.Add(args.Destruction);
                buttons.AddRange((args.Buttons ?? Enumerable.Empty<string>()).Where(b => b != null));
                if (args.Cancel != null) buttons.Add(args.Cancel);
                Add(new Dialog(DialogKind.ActionSheet, args.Title, null, buttons, null, null,
                    (answer, cancelled) => args.SetResult(cancelled ? null : answer)));
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) =>
            {
                var buttons = new List<string>();
                if (args.Accept != null) buttons.Add(args.Accept);
                if (args.Cancel != null) buttons.Add(args.Cancel);
                Add(new Dialog(DialogKind.Prompt, args.Title, args.Message, buttons, args.Placeholder, args.InitialValue,
                    (answer, cancelled) => args.SetResult(cancelled ? null : answer)));
            });
        }

        public void Unsubscribe()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
        }

        private void Add(Dialog dialog)
        {
            lock (_gate)
                _open.Add(dialog);
        }

        /// <summary>
        /// Answers the top dialog. Alert: a button text (Accept gives true); sheet: a button text;
        /// prompt: the text typed. Empty answer cancels. Returns an error text, or null when done.
        /// </summary>
        public string Answer(string answer)
        {
            var dialog = Top;
            if (dialog == null)
                return "no dialog is open";
            var cancelled = string.IsNullOrEmpty(answer);
            if (!cancelled && dialog.Kind != DialogKind.Prompt)
            {
                var button = dialog.Buttons.FirstOrDefault(b => b == answer)
                             ?? dialog.Buttons.FirstOrDefault(b => string.Equals(b, answer, StringComparison.CurrentCultureIgnoreCase));
                if (button == null && int.TryParse(answer, out var index) && index >= 1 && index <= dialog.Buttons.Count)
                    button = dialog.Buttons[index - 1];
                if (button == null)
                    return "the dialog has no button \"" + answer + "\" (buttons: " + string.Join(", ", dialog.Buttons) + ")";
                answer = button;
            }
            lock (_gate)
                _open.Remove(dialog);
            dialog.Complete(cancelled ? null : answer, cancelled);
            return null;
        }

        public void Clear()
        {
            lock (_gate)
                _open.Clear();
        }
    }
}
