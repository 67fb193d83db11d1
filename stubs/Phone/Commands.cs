// Phone host stand-in (the phone, its OS and the Xamarin.Forms renderers), not a real platform:
// the typed "touches" — each command acts on the numbered elements of the last screen the way a
// finger (and the Android renderers) would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Telerik.XamarinForms.DataControls;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Phone
{
    internal sealed class Commands
    {
        public const string Help =
            "commands:\n" +
            "  tap N                 tap element N (button, image button, toolbar item, check box, tree node, link)\n" +
            "  type N TEXT           type TEXT into entry N (replaces its text)\n" +
            "  pick N ITEM           choose ITEM (its text, or its 1-based position) in picker N\n" +
            "  date N yyyy-MM-dd     set date picker N\n" +
            "  check N               toggle check box (or switch) N\n" +
            "  select N K            select item K (1-based, or its text) of collection view N\n" +
            "  tab N                 switch to tab N\n" +
            "  back                  the back button\n" +
            "  pull                  pull to refresh the page's refresh view\n" +
            "  search TEXT           type TEXT into the Shell search box\n" +
            "  choose N              choose search suggestion N\n" +
            "  answer [BUTTON|TEXT]  answer the open alert / action sheet / prompt; alone it cancels\n" +
            "  expand N              expand or collapse tree node N\n" +
            "  open N                tap tree node N\n" +
            "  link N                follow web view link N\n" +
            "  files PATH...         what the next camera / gallery / file picker returns (none: cancel)\n" +
            "  net on|off            connectivity change\n" +
            "  go ROUTE              Shell.GoToAsync(ROUTE)\n" +
            "  wait MS               let MS milliseconds pass\n" +
            "  screen                show the screen again\n" +
            "  quit                  leave";

        private readonly PhoneHost _host;

        public Commands(PhoneHost host) => _host = host;

        /// <summary>Runs one command on the UI loop; returns a message for the user, or null.</summary>
        public string Run(string line, ScreenState screen)
        {
            var trimmed = (line ?? "").Trim();
            if (trimmed.Length == 0)
                return null;
            var space = trimmed.IndexOf(' ');
            var verb = (space < 0 ? trimmed : trimmed.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : trimmed.Substring(space + 1).Trim();

            // An open dialog is modal: the page under it takes no touches; back cancels the dialog.
            var dialog = _host.TopDialog;
            if (dialog != null)
            {
                switch (verb)
                {
                    case "back":
                        return _host.AnswerDialog(null);
                    case "tap":
                    case "type":
                    case "pick":
                    case "date":
                    case "check":
                    case "select":
                    case "tab":
                    case "pull":
                    case "search":
                    case "choose":
                    case "expand":
                    case "open":
                    case "link":
                        return $"{(dialog.Kind == DialogKind.ActionSheet ? "an action sheet" : dialog.Kind == DialogKind.Alert ? "an alert" : "a prompt")} is open: answer it first (or back to cancel it)";
                }
            }

            switch (verb)
            {
                case "help":
                case "?":
                    return Help;
                case "screen":
                    return null;
                case "tap":
                    return Tap(Target(screen, rest, out var error) ?? throw new CommandException(error));
                case "type":
                {
                    var (target, text) = TargetAndText(screen, rest);
                    return Type(target, text);
                }
                case "pick":
                {
                    var (target, text) = TargetAndText(screen, rest);
                    return Pick(target, text);
                }
                case "date":
                {
                    var (target, text) = TargetAndText(screen, rest);
                    return SetDate(target, text);
                }
                case "check":
                    return Check(Target(screen, rest, out var checkError) ?? throw new CommandException(checkError));
                case "select":
                {
                    var (target, text) = TargetAndText(screen, rest);
                    return Select(target, text);
                }
                case "tab":
                    return Tab(screen, rest);
                case "back":
                    return Back();
                case "pull":
                    return Pull(screen);
                case "search":
                    return Search(screen, Unquote(rest));
                case "choose":
                    return Choose(screen, rest);
                case "answer":
                    return _host.AnswerDialog(Unquote(rest));
                case "expand":
                case "open":
                {
                    var target = Target(screen, rest, out var treeError) ?? throw new CommandException(treeError);
                    if (target.Kind != TargetKind.TreeNode)
                        return $"[{target.Number}] is not a tree node";
                    var tree = (RadTreeView)target.Element;
                    if (verb == "expand")
                        tree.Toggle(target.Item);
                    else
                        tree.Tap(target.Item);
                    return null;
                }
                case "link":
                {
                    var target = Target(screen, rest, out var linkError) ?? throw new CommandException(linkError);
                    if (target.Kind != TargetKind.Link)
                        return $"[{target.Number}] is not a link";
                    return FollowLink(target);
                }
                case "files":
                    return Files(rest);
                case "net":
                    return Net(rest);
                case "go":
                    if (rest.Length == 0)
                        return "go needs a route";
                    if (Shell.Current == null)
                        return "the app shows no Shell";
                    Fire(() => Shell.Current.GoToAsync(Unquote(rest)));
                    return null;
                case "quit":
                case "exit":
                    _host.QuitRequested = true;
                    return null;
                default:
                    return $"unknown command \"{verb}\" (help lists them)";
            }
        }

        private async void Fire(Func<Task> action)
        {
            try
            {
                await action();
            }
            catch (Exception ex)
            {
                _host.ReportError(ex);
            }
        }

        private static ScreenTarget Target(ScreenState screen, string text, out string error)
        {
            error = null;
            var first = text.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? "";
            if (!int.TryParse(first.Trim('[', ']', '#'), out var number))
            {
                error = "expected an element number, got \"" + first + "\"";
                return null;
            }
            var target = screen.Find(number);
            if (target == null)
                error = $"there is no element [{number}] on the screen";
            return target;
        }

        private static (ScreenTarget, string) TargetAndText(ScreenState screen, string rest)
        {
            var target = Target(screen, rest, out var error) ?? throw new CommandException(error);
            var parts = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            return (target, parts.Length > 1 ? Unquote(parts[1].Trim()) : "");
        }

        private static string Unquote(string text)
        {
            text = text ?? "";
            if (text.Length >= 2 && ((text[0] == '"' && text[text.Length - 1] == '"') || (text[0] == '\'' && text[text.Length - 1] == '\'')))
                return text.Substring(1, text.Length - 2);
            return text;
        }

        private string Tap(ScreenTarget target)
        {
            switch (target.Kind)
            {
                case TargetKind.ToolbarItem:
                {
                    var item = (ToolbarItem)target.Element;
                    if (!item.IsEnabled)
                        return $"[{target.Number}] is disabled; nothing happens";
                    ((IMenuItemController)item).Activate();
                    return null;
                }
                case TargetKind.SearchBox:
                    return "use: search TEXT";
                case TargetKind.TreeNode:
                    ((RadTreeView)target.Element).Tap(target.Item);
                    return null;
                case TargetKind.Link:
                    return FollowLink(target);
            }

            var element = (VisualElement)target.Element;
            if (!IsEffectivelyEnabled(element))
                return $"[{target.Number}] is disabled; nothing happens";
            switch (element)
            {
                case Button _:
                case ImageButton _:
                    var controller = (IButtonController)element;
                    controller.SendPressed();
                    controller.SendReleased();
                    controller.SendClicked();
                    return null;
                case CheckBox _:
                case Switch _:
                    return Check(target);
                case Entry _:
                case Editor _:
                    return $"use: type {target.Number} TEXT";
                case Picker _:
                    return $"use: pick {target.Number} ITEM";
                case DatePicker _:
                    return $"use: date {target.Number} yyyy-MM-dd";
                case ItemsView _:
                case ListView _:
                    return $"use: select {target.Number} K";
            }
            if (SendTapGesture(element))
                return null;
            return $"[{target.Number}] does not react to a tap";
        }

        private static readonly MethodInfo SendTapped =
            typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        /// <summary>Taps the nearest TapGestureRecognizer on the element or an ancestor (as a touch would reach it).</summary>
        private static bool SendTapGesture(Element element)
        {
            for (var current = element; current != null && !(current is Page); current = current.Parent)
            {
                if (current is View view)
                {
                    var gesture = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (gesture != null && SendTapped != null)
                    {
                        SendTapped.Invoke(gesture, new object[] { view });
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool IsEffectivelyEnabled(VisualElement element)
        {
            for (Element current = element; current != null; current = current.Parent)
            {
                if (current is VisualElement visual && !visual.IsEnabled)
                    return false;
            }
            return true;
        }

        private string Type(ScreenTarget target, string text)
        {
            if (target.Kind == TargetKind.SearchBox)
                return SetQuery((SearchHandler)target.Element, text);
            switch (target.Element)
            {
                case InputView input when input is Entry || input is Editor:
                    if (!IsEffectivelyEnabled(input) || input.IsReadOnly)
                        return $"[{target.Number}] does not take text (disabled or read-only)";
                    if (input.MaxLength >= 0 && text.Length > input.MaxLength)
                        text = text.Substring(0, input.MaxLength);
                    SetFocused(input, true);
                    ((IElementController)input).SetValueFromRenderer(InputView.TextProperty, text);
                    SetFocused(input, false);
                    return null;
                case SearchBar searchBar:
                    ((IElementController)searchBar).SetValueFromRenderer(InputView.TextProperty, text);
                    return null;
                default:
                    return $"[{target.Number}] is not a text entry";
            }
        }

        private static readonly BindablePropertyKey IsFocusedKey =
            typeof(VisualElement).GetField("IsFocusedPropertyKey", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(null) as BindablePropertyKey;

        /// <summary>What the renderer reports when the keyboard focus enters or leaves a view (Focused / Unfocused events).</summary>
        private static void SetFocused(VisualElement element, bool focused)
        {
            if (IsFocusedKey != null && element.IsFocused != focused)
                ((IElementController)element).SetValueFromRenderer(IsFocusedKey, focused);
        }

        private string Pick(ScreenTarget target, string text)
        {
            if (!(target.Element is Picker picker))
                return $"[{target.Number}] is not a picker";
            if (!IsEffectivelyEnabled(picker))
                return $"[{target.Number}] is disabled; nothing happens";
            var items = picker.Items.ToList();
            var index = items.IndexOf(text);
            if (index < 0)
                index = items.FindIndex(i => string.Equals(i, text, StringComparison.CurrentCultureIgnoreCase));
            if (index < 0 && int.TryParse(text, out var position) && position >= 1 && position <= items.Count)
                index = position - 1;
            if (index < 0)
                return $"picker [{target.Number}] has no item \"{text}\" (items: {string.Join(" | ", items)})";
            ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, index);
            return null;
        }

        private string SetDate(ScreenTarget target, string text)
        {
            if (!(target.Element is DatePicker picker))
                return $"[{target.Number}] is not a date picker";
            if (!IsEffectivelyEnabled(picker))
                return $"[{target.Number}] is disabled; nothing happens";
            if (!DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                return "expected a date as yyyy-MM-dd, got \"" + text + "\"";
            if (date < picker.MinimumDate.Date || date > picker.MaximumDate.Date)
                return $"the date picker only offers {picker.MinimumDate:yyyy-MM-dd} to {picker.MaximumDate:yyyy-MM-dd}";
            ((IElementController)picker).SetValueFromRenderer(DatePicker.DateProperty, date);
            return null;
        }

        private string Check(ScreenTarget target)
        {
            switch (target.Element)
            {
                case CheckBox checkBox:
                    if (!IsEffectivelyEnabled(checkBox))
                        return $"[{target.Number}] is disabled; nothing happens";
                    ((IElementController)checkBox).SetValueFromRenderer(CheckBox.IsCheckedProperty, !checkBox.IsChecked);
                    return null;
                case Switch toggle:
                    if (!IsEffectivelyEnabled(toggle))
                        return $"[{target.Number}] is disabled; nothing happens";
                    ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                    return null;
                default:
                    return $"[{target.Number}] is not a check box";
            }
        }

        private string Select(ScreenTarget target, string text)
        {
            switch (target.Element)
            {
                case ItemsView itemsView:
                {
                    var items = (itemsView.ItemsSource ?? new object[0]).Cast<object>().ToList();
                    var index = FindItem(items, text, item => ScreenWriter.ItemText(itemsView.ItemTemplate, item, null, itemsView));
                    if (index < 0)
                        return $"collection view [{target.Number}] has no item \"{text}\" ({items.Count} items)";
                    if (!(itemsView is SelectableItemsView selectable) || selectable.SelectionMode == SelectionMode.None)
                        return $"collection view [{target.Number}] does not select items";
                    if (!IsEffectivelyEnabled(selectable))
                        return $"[{target.Number}] is disabled; nothing happens";
                    var item = items[index];
                    if (selectable.SelectionMode == SelectionMode.Single)
                    {
                        ((IElementController)selectable).SetValueFromRenderer(SelectableItemsView.SelectedItemProperty, item);
                    }
                    else
                    {
                        var selected = selectable.SelectedItems.ToList();
                        if (!selected.Remove(item))
                            selected.Add(item);
                        selectable.UpdateSelectedItems(selected);
                    }
                    return null;
                }
                case ListView listView:
                {
                    var items = (listView.ItemsSource ?? new object[0]).Cast<object>().ToList();
                    var index = FindItem(items, text, item => ScreenWriter.ItemText(listView.ItemTemplate, item, null, listView));
                    if (index < 0)
                        return $"list view [{target.Number}] has no item \"{text}\"";
                    listView.NotifyRowTapped(index, null);
                    return null;
                }
                default:
                    return $"[{target.Number}] is not a collection view";
            }
        }

        private static int FindItem(List<object> items, string text, Func<object, string> describe)
        {
            if (int.TryParse(text, out var position) && position >= 1 && position <= items.Count)
                return position - 1;
            var index = items.FindIndex(i => describe(i) == text);
            if (index < 0)
                index = items.FindIndex(i => string.Equals(describe(i), text, StringComparison.CurrentCultureIgnoreCase));
            return index;
        }

        private static string Tab(ScreenState screen, string rest)
        {
            if (screen.Tabs.Count == 0)
                return "the page has no tabs";
            if (!int.TryParse(rest, out var number) || number < 1 || number > screen.Tabs.Count)
                return $"tab needs a number from 1 to {screen.Tabs.Count}";
            screen.Tabs[number - 1]();
            return null;
        }

        private string Back()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
                return "nothing is shown";
            if (_host.SearchOpenFor != null)
            {
                // Back first closes the search results that are dropped down.
                _host.SearchOpenFor = null;
                return "closed the search results";
            }
            var modal = main.Navigation.ModalStack;
            if (modal.Count > 0)
            {
                if (modal[modal.Count - 1].SendBackButtonPressed())
                    return null;
                Fire(() => main.Navigation.PopModalAsync());
                return null;
            }
            var page = Renderer.VisiblePage();
            if (page != null && !(main is Shell) && main.SendBackButtonPressed())
                return null;
            if (main is Shell shell)
            {
                if (page != null && page.SendBackButtonPressed())
                    return null;
                var section = shell.CurrentItem?.CurrentItem;
                if (section != null && section.Stack.Count > 1)
                {
                    Fire(() => shell.GoToAsync(".."));
                    return null;
                }
            }
            return "nothing to go back to (on a phone, back would now leave the app)";
        }

        private static string Pull(ScreenState screen)
        {
            var page = screen.Page == null ? null : Renderer.InnerPage(screen.Page);
            var refresh = page == null ? null : Renderer.Walk(page).OfType<RefreshView>().FirstOrDefault(IsShown);
            if (refresh == null)
                return "there is nothing to pull on this page";
            if (!IsEffectivelyEnabled(refresh))
                return "the refresh view is disabled; nothing happens";
            if (refresh.IsRefreshing)
                return "it is already refreshing";
            ((IElementController)refresh).SetValueFromRenderer(RefreshView.IsRefreshingProperty, true);
            return null;
        }

        private static bool IsShown(VisualElement element)
        {
            for (Element current = element; current != null; current = current.Parent)
            {
                if (current is VisualElement visual && !visual.IsVisible)
                    return false;
            }
            return true;
        }

        private string Search(ScreenState screen, string text)
        {
            if (screen.Search == null)
                return "the page has no search box";
            return SetQuery(screen.Search, text);
        }

        private string SetQuery(SearchHandler handler, string text)
        {
            if (!handler.IsSearchEnabled)
                return "the search box is disabled";
            handler.Query = text;
            _host.SearchOpenFor = string.IsNullOrEmpty(text) ? null : handler;
            return null;
        }

        private string Choose(ScreenState screen, string rest)
        {
            if (screen.Search == null)
                return "the page has no search box";
            if (screen.Suggestions.Count == 0)
                return "no suggestions are shown";
            if (!int.TryParse(rest, out var number) || number < 1 || number > screen.Suggestions.Count)
                return $"choose needs a number from 1 to {screen.Suggestions.Count}";
            _host.SearchOpenFor = null;
            ((ISearchHandlerController)screen.Search).ItemSelected(screen.Suggestions[number - 1]);
            return null;
        }

        private string FollowLink(ScreenTarget target)
        {
            if (target.Element is Telerik.XamarinForms.PdfViewer.RadPdfViewer pdf)
            {
                // Unless the app handles the tap, the viewer opens the link outside the app.
                if (!pdf.TapLink(new Uri(target.Url)))
                    _host.Print("opened " + target.Url);
                return null;
            }
            var driver = _host.WebViewDriverOf((WebView)target.Element);
            if (driver == null)
                return "the web view is not loaded";
            driver.Follow(target.Url);
            return null;
        }

        private string Files(string rest)
        {
            var paths = SplitArguments(rest).Select(p => Path.GetFullPath(p.StartsWith("~/") ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), p.Substring(2)) : p)).ToList();
            var missing = paths.Where(p => !File.Exists(p)).ToList();
            if (missing.Count > 0)
                return "no such file: " + string.Join(", ", missing);
            DeviceStandIn.PendingFiles.Clear();
            DeviceStandIn.PendingFiles.AddRange(paths);
            return paths.Count == 0
                ? "no files queued: the next picker returns nothing (as if cancelled)"
                : $"queued {paths.Count} file{(paths.Count == 1 ? "" : "s")} for the next camera / gallery / file picker";
        }

        private string Net(string rest)
        {
            switch (rest.ToLowerInvariant())
            {
                case "on":
                    _host.NetworkOn = true;
                    DeviceStandIn.SetNetwork(NetworkAccess.Internet);
                    return null;
                case "off":
                    _host.NetworkOn = false;
                    DeviceStandIn.SetNetwork(NetworkAccess.None);
                    return null;
                default:
                    return "use: net on | net off";
            }
        }

        internal static List<string> SplitArguments(string text)
        {
            var result = new List<string>();
            var current = new StringBuilder();
            char quote = '\0';
            var any = false;
            foreach (var c in text ?? "")
            {
                if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                    else
                        current.Append(c);
                }
                else if (c == '"' || c == '\'')
                {
                    quote = c;
                    any = true;
                }
                else if (char.IsWhiteSpace(c))
                {
                    if (current.Length > 0 || any)
                        result.Add(current.ToString());
                    current.Clear();
                    any = false;
                }
                else
                {
                    current.Append(c);
                }
            }
            if (current.Length > 0 || any)
                result.Add(current.ToString());
            return result;
        }
    }

    internal sealed class CommandException : Exception
    {
        public CommandException(string message) : base(message) { }
    }
}
