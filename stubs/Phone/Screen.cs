// Phone host stand-in (the phone, its OS and the Xamarin.Forms renderers), not a real platform:
// the phone's "screen" as text — the current page with a number on each element a finger can reach,
// then any open dialog.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.ImageEditor;
using Telerik.XamarinForms.PdfViewer;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace Phone
{
    public enum TargetKind
    {
        Element,
        ToolbarItem,
        SearchBox,
        TreeNode,
        Link,
    }

    /// <summary>A numbered thing on the screen.</summary>
    public sealed class ScreenTarget
    {
        internal ScreenTarget(int number, TargetKind kind, object element, object item = null, string url = null)
        {
            Number = number;
            Kind = kind;
            Element = element;
            Item = item;
            Url = url;
        }

        public int Number { get; }
        public TargetKind Kind { get; }

        /// <summary>The Forms element (or ToolbarItem, SearchHandler, RadTreeView, WebView).</summary>
        public object Element { get; }

        /// <summary>The tree node's item.</summary>
        public object Item { get; }

        /// <summary>The link's absolute URL.</summary>
        public string Url { get; }
    }

    /// <summary>One rendering of the screen: its text and what its numbers, tabs and suggestions refer to.</summary>
    public sealed class ScreenState
    {
        internal ScreenState(string text, IReadOnlyList<ScreenTarget> targets, Page page, IReadOnlyList<Action> tabs,
            SearchHandler search, IReadOnlyList<object> suggestions)
        {
            Text = text;
            Targets = targets;
            Page = page;
            Tabs = tabs;
            Search = search;
            Suggestions = suggestions;
        }

        public string Text { get; }
        public IReadOnlyList<ScreenTarget> Targets { get; }
        public Page Page { get; }
        internal IReadOnlyList<Action> Tabs { get; }
        public SearchHandler Search { get; }
        public IReadOnlyList<object> Suggestions { get; }

        public ScreenTarget Find(int number) => Targets.FirstOrDefault(t => t.Number == number);
    }

    internal sealed class ScreenWriter
    {
        private const int MaxItems = 60;
        private const int MaxWebText = 600;
        private const int MaxLabel = 400;

        private readonly PhoneHost _host;
        private readonly Renderer _renderer;
        private readonly StringBuilder _text = new StringBuilder();
        private readonly List<ScreenTarget> _targets = new List<ScreenTarget>();
        private Dictionary<string, string> _glyphKeys;

        public ScreenWriter(PhoneHost host, Renderer renderer)
        {
            _host = host;
            _renderer = renderer;
        }

        public ScreenState Render()
        {
            _text.Clear();
            _targets.Clear();
            var tabs = new List<Action>();
            var suggestions = new List<object>();
            SearchHandler search = null;

            var page = Renderer.VisiblePage();
            if (page == null)
            {
                Line("(nothing is shown yet)");
            }
            else
            {
                var inner = Renderer.InnerPage(page);
                var isModal = Application.Current?.MainPage?.Navigation?.ModalStack?.Contains(page) == true;
                Line("== " + (FirstNonEmpty(page.Title, inner.Title) ?? "(untitled " + page.GetType().Name + ")") + " ==" +
                     (isModal ? " (modal)" : ""));

                WriteShellTabs(tabs);
                WriteTabs(page, tabs);
                WriteToolbar(page, inner);
                search = WriteSearch(page, inner, suggestions);
                if (inner is ContentPage content && content.Content != null)
                    WriteElement(content.Content, "");
                else if (!(inner is ContentPage))
                    foreach (var child in ((IElementController)inner).LogicalChildren.OfType<View>())
                        WriteElement(child, "");
            }

            WriteDialogs();
            return new ScreenState(_text.ToString(), _targets.ToArray(), page, tabs, search, suggestions);
        }

        private void WriteShellTabs(List<Action> tabs)
        {
            if (!(Application.Current?.MainPage is Shell shell) || shell.CurrentItem == null)
                return;
            var sections = shell.CurrentItem.Items.Where(s => s.IsVisible).ToList();
            if (sections.Count < 2)
                return;
            var parts = new List<string>();
            foreach (var section in sections)
            {
                tabs.Add(() => shell.CurrentItem.CurrentItem = section);
                var title = section.Title ?? section.CurrentItem?.Title ?? section.Route;
                parts.Add(tabs.Count + " " + (section == shell.CurrentItem.CurrentItem ? "[" + title + "]" : title));
            }
            Line("tabs: " + string.Join(" | ", parts));
        }

        private void WriteTabs(Page page, List<Action> tabs)
        {
            if (!(page is TabbedPage tabbed) || tabbed.Children.Count == 0)
                return;
            var parts = new List<string>();
            foreach (var child in tabbed.Children)
            {
                var target = child;
                tabs.Add(() => SelectTab(tabbed, target));
                var title = string.IsNullOrEmpty(child.Title) ? child.GetType().Name : child.Title;
                parts.Add(tabs.Count + " " + (child == tabbed.CurrentPage ? "[" + title + "]" : title));
            }
            Line("tabs: " + string.Join(" | ", parts));
        }

        /// <summary>What a tab switch does on Android: the old tab disappears, the new one appears.</summary>
        internal static void SelectTab(TabbedPage tabbed, Page target)
        {
            var old = tabbed.CurrentPage;
            if (old == target)
                return;
            old?.SendDisappearing();
            tabbed.CurrentPage = target;
            target.SendAppearing();
        }

        private void WriteToolbar(Page page, Page inner)
        {
            var items = page.ToolbarItems.ToList();
            // Shell shows the displayed page's items; a tab's own items are shown too, so they can be reached.
            if (inner != page)
                items.AddRange(inner.ToolbarItems.Where(i => !items.Contains(i)));
            foreach (var item in items)
            {
                var number = Add(TargetKind.ToolbarItem, item);
                var text = FirstNonEmpty(item.Text, GlyphName(item.IconImageSource)) ?? "(icon)";
                Line($"[{number}] Toolbar: {text}{(item.IsEnabled ? "" : " (disabled)")}");
            }
        }

        private SearchHandler WriteSearch(Page page, Page inner, List<object> suggestions)
        {
            var handler = Shell.GetSearchHandler(page) ?? (inner != page ? Shell.GetSearchHandler(inner) : null);
            if (handler == null || handler.SearchBoxVisibility == SearchBoxVisibility.Hidden)
                return null;
            var number = Add(TargetKind.SearchBox, handler);
            Line($"[{number}] Search: \"{handler.Query ?? ""}\"" +
                 (string.IsNullOrEmpty(handler.Placeholder) ? "" : $" (placeholder \"{handler.Placeholder}\")") +
                 (handler.IsSearchEnabled ? "" : " (disabled)"));
            var list = ((ISearchHandlerController)handler).ListProxy;
            // The results drop down while the user types in the box; choosing one closes it.
            if (handler.ShowsResults && _host.SearchOpenFor == handler && list != null && list.Count > 0)
            {
                Line("    suggestions (choose N):");
                foreach (var item in list)
                {
                    suggestions.Add(item);
                    if (suggestions.Count <= MaxItems)
                        Line($"      {suggestions.Count}. {ItemText(handler.ItemTemplate, item, handler.DisplayMemberName, null)}");
                }
                if (suggestions.Count > MaxItems)
                    Line($"      … {suggestions.Count - MaxItems} more");
            }
            return handler;
        }

        private void WriteElement(Element element, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;

            switch (element)
            {
                case Label label:
                {
                    var text = LabelText(label);
                    if (!string.IsNullOrWhiteSpace(text))
                        Line($"[{Add(TargetKind.Element, label)}] Label: {Shorten(OneLine(text), MaxLabel)}");
                    return;
                }
                case Entry entry:
                    Line($"[{Add(TargetKind.Element, entry)}] Entry{Quoted(entry.Placeholder)}: \"{(entry.IsPassword ? new string('•', (entry.Text ?? "").Length) : entry.Text ?? "")}\"" +
                         (entry.IsPassword ? " (password)" : "") + Disabled(entry) + ReadOnly(entry.IsReadOnly));
                    return;
                case Editor editor:
                    Line($"[{Add(TargetKind.Element, editor)}] Editor{Quoted(editor.Placeholder)}: \"{OneLine(editor.Text ?? "")}\"" + Disabled(editor) + ReadOnly(editor.IsReadOnly));
                    return;
                case SearchBar searchBar:
                    Line($"[{Add(TargetKind.Element, searchBar)}] SearchBar{Quoted(searchBar.Placeholder)}: \"{searchBar.Text ?? ""}\"" + Disabled(searchBar));
                    return;
                case Picker picker:
                {
                    var items = picker.Items.ToList();
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? "\"" + items[picker.SelectedIndex] + "\"" : "nothing";
                    Line($"[{Add(TargetKind.Element, picker)}] Picker{Quoted(picker.Title)}: {selected} selected; items: " +
                         (items.Count == 0 ? "(none)" : string.Join(" | ", items.Take(MaxItems)) + (items.Count > MaxItems ? $" | … {items.Count - MaxItems} more" : "")) +
                         Disabled(picker));
                    return;
                }
                case DatePicker datePicker:
                    Line($"[{Add(TargetKind.Element, datePicker)}] DatePicker: {datePicker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}" +
                         $" (from {datePicker.MinimumDate:yyyy-MM-dd} to {datePicker.MaximumDate:yyyy-MM-dd})" + Disabled(datePicker));
                    return;
                case Button button:
                    Line($"[{Add(TargetKind.Element, button)}] Button: {FirstNonEmpty(button.Text, GlyphName(button.ImageSource)) ?? "(no text)"}" + Disabled(button));
                    return;
                case ImageButton imageButton:
                    Line($"[{Add(TargetKind.Element, imageButton)}] ImageButton: {ImageButtonName(imageButton)}" + Disabled(imageButton));
                    return;
                case CheckBox checkBox:
                    Line($"[{Add(TargetKind.Element, checkBox)}] CheckBox: {(checkBox.IsChecked ? "[x]" : "[ ]")}" + Disabled(checkBox));
                    return;
                case Switch toggle:
                    Line($"[{Add(TargetKind.Element, toggle)}] Switch: {(toggle.IsToggled ? "on" : "off")}" + Disabled(toggle));
                    return;
                case ItemsView itemsView:
                    WriteItemsView(itemsView);
                    return;
                case ListView listView:
                    WriteListView(listView);
                    return;
                case RadTreeView tree:
                    WriteTree(tree);
                    return;
                case RadPdfViewer pdf:
                    Line($"[{Add(TargetKind.Element, pdf)}] PdfViewer: " +
                         (pdf.LoadError != null ? $"{pdf.SourceDescription}: error: {pdf.LoadError}"
                             : pdf.SourceDescription == null ? "(no document)"
                             : $"{pdf.SourceDescription}, {pdf.PageCount} page{(pdf.PageCount == 1 ? "" : "s")}"));
                    foreach (var uri in pdf.Links)
                        Line($"[{Add(TargetKind.Link, pdf, null, uri.ToString())}]   link: {uri}");
                    return;
                case RadImageEditor imageEditor:
                    Line($"[{Add(TargetKind.Element, imageEditor)}] ImageEditor: " +
                         (!imageEditor.LoadTask.IsCompleted ? "(loading)"
                             : imageEditor.LoadError != null ? "error: " + imageEditor.LoadError
                             : imageEditor.ImageWidth == 0 ? "(no image)"
                             : $"image {imageEditor.ImageWidth}x{imageEditor.ImageHeight}"));
                    return;
                case WebView webView:
                    WriteWebView(webView);
                    return;
                case Image image:
                {
                    var source = ImageSourceText(image.Source);
                    if (source != null)
                        Line($"(image: {source})");
                    return;
                }
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Line("(activity indicator running)");
                    return;
                case RadBusyIndicator busy:
                    if (busy.IsBusy)
                        Line("(busy indicator running)");
                    break;
                case RefreshView refresh:
                    if (refresh.IsRefreshing)
                        Line("(refreshing)");
                    break;
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
                WriteElement(child, indent);
        }

        private void WriteItemsView(ItemsView itemsView)
        {
            var items = (itemsView.ItemsSource ?? new object[0]).Cast<object>().ToList();
            var number = Add(TargetKind.Element, itemsView);
            var selectable = itemsView as SelectableItemsView;
            var selected = new HashSet<object>();
            if (selectable?.SelectedItem != null)
                selected.Add(selectable.SelectedItem);
            foreach (var item in (IEnumerable)selectable?.SelectedItems ?? new object[0])
                selected.Add(item);
            Line($"[{number}] {itemsView.GetType().Name}: {items.Count} item{(items.Count == 1 ? "" : "s")}" +
                 (selectable != null && selectable.SelectionMode != SelectionMode.None ? " (select N K)" : "") + Disabled(itemsView));
            if (items.Count == 0 && itemsView.EmptyView is string empty)
                Line("      " + empty);
            for (var i = 0; i < items.Count && i < MaxItems; i++)
                Line($"    {(selected.Contains(items[i]) ? ">" : " ")} {i + 1}. {ItemText(itemsView.ItemTemplate, items[i], null, itemsView)}");
            if (items.Count > MaxItems)
                Line($"      … {items.Count - MaxItems} more");
        }

        private void WriteListView(ListView listView)
        {
            var items = (listView.ItemsSource ?? new object[0]).Cast<object>().ToList();
            Line($"[{Add(TargetKind.Element, listView)}] ListView: {items.Count} item{(items.Count == 1 ? "" : "s")} (select N K)");
            for (var i = 0; i < items.Count && i < MaxItems; i++)
                Line($"    {(Equals(listView.SelectedItem, items[i]) ? ">" : " ")} {i + 1}. {ItemText(listView.ItemTemplate, items[i], null, listView)}");
        }

        private void WriteTree(RadTreeView tree)
        {
            var nodes = tree.VisibleNodes;
            Line($"[{Add(TargetKind.Element, tree)}] TreeView: {nodes.Count} row{(nodes.Count == 1 ? "" : "s")} (expand N / open N)");
            foreach (var node in nodes)
            {
                var number = Add(TargetKind.TreeNode, tree, node.Item);
                var marker = node.IsLoading ? "…" : node.IsExpanded ? "▾" : node.IsLeaf ? "·" : "▸";
                Line($"[{number}]   {new string(' ', 2 * node.Level)}{marker} {OneLine(node.Text)}" + (node.IsLoading ? " (loading)" : ""));
            }
        }

        private void WriteWebView(WebView webView)
        {
            var number = Add(TargetKind.Element, webView);
            var driver = _renderer.DriverOf(webView);
            if (driver == null || (driver.Url == null && driver.Html == null && !driver.IsLoading))
            {
                Line($"[{number}] WebView: (blank)");
                return;
            }
            Line($"[{number}] WebView: {driver.Url ?? "(html)"}" + (driver.IsLoading ? " (loading)" : "") +
                 (driver.Error != null ? " error: " + driver.Error : ""));
            var text = driver.Text;
            if (!string.IsNullOrEmpty(text))
                Line("      text: " + Shorten(text, MaxWebText));
            foreach (var link in driver.Links)
            {
                var linkNumber = Add(TargetKind.Link, webView, null, link.Url);
                Line($"[{linkNumber}]   link: {FirstNonEmpty(link.Text) ?? "(no text)"} -> {link.Url}");
            }
        }

        private void WriteDialogs()
        {
            foreach (var dialog in _host.OpenDialogs)
            {
                switch (dialog.Kind)
                {
                    case DialogKind.Alert:
                        Line($"-- alert: {Quoted2(dialog.Title)}{(dialog.Message == null ? "" : " " + Quoted2(OneLine(dialog.Message)))} buttons: {Buttons(dialog)}");
                        break;
                    case DialogKind.ActionSheet:
                        Line($"-- action sheet: {Quoted2(dialog.Title)} buttons: {Buttons(dialog)}");
                        break;
                    case DialogKind.Prompt:
                        Line($"-- prompt: {Quoted2(dialog.Title)}{(dialog.Message == null ? "" : " " + Quoted2(OneLine(dialog.Message)))}" +
                             (string.IsNullOrEmpty(dialog.Placeholder) ? "" : $" (placeholder \"{dialog.Placeholder}\")") +
                             (string.IsNullOrEmpty(dialog.InitialValue) ? "" : $" (text \"{dialog.InitialValue}\")") +
                             $" buttons: {Buttons(dialog)} (answer TEXT, or answer alone to cancel)");
                        break;
                }
            }
        }

        private string ImageSourceText(ImageSource source)
        {
            switch (source)
            {
                case null:
                    return null;
                case FileImageSource file:
                    return string.IsNullOrEmpty(file.File) ? null : file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                case FontImageSource font:
                    return GlyphName(font);
                case StreamImageSource _:
                    return "(stream)";
                default:
                    return source.GetType().Name;
            }
        }

        private static string Buttons(Dialog dialog) => string.Join(" ", dialog.Buttons.Select(b => "[" + b + "]"));

        /// <summary>An item shown through its template: the texts of the template's labels, joined.</summary>
        internal static string ItemText(DataTemplate template, object item, string displayMember, BindableObject container)
        {
            if (item == null)
                return "(null)";
            try
            {
                if (template is DataTemplateSelector selector)
                    template = selector.SelectTemplate(item, container);
                if (template != null)
                {
                    var content = template.CreateContent();
                    var view = content as View ?? (content as ViewCell)?.View;
                    if (content is TextCell textCell)
                    {
                        textCell.BindingContext = item;
                        return OneLine(string.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrWhiteSpace(t))));
                    }
                    if (view != null)
                    {
                        view.BindingContext = item;
                        var texts = VisibleLabels(view).Select(LabelText).Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
                        if (texts.Count > 0)
                            return OneLine(string.Join(" | ", texts));
                    }
                }
                if (!string.IsNullOrEmpty(displayMember))
                {
                    var value = item.GetType().GetProperty(displayMember)?.GetValue(item);
                    if (value != null)
                        return OneLine(value.ToString());
                }
            }
            catch (Exception ex)
            {
                return OneLine(item.ToString()) + " (template failed: " + ex.GetType().Name + ")";
            }
            return OneLine(item.ToString());
        }

        private static IEnumerable<Label> VisibleLabels(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            if (element is Label label)
            {
                yield return label;
                yield break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var inner in VisibleLabels(child))
                    yield return inner;
        }

        internal static string LabelText(Label label)
        {
            if (label.FormattedText != null && label.FormattedText.Spans.Count > 0)
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            return label.Text;
        }

        private string ImageButtonName(ImageButton button)
        {
            var name = GlyphName(button.Source);
            var command = BindingPath(button, ImageButton.CommandProperty);
            if (name != null && command != null)
                return name + " (" + command + ")";
            return name ?? command ?? (button.Command != null ? "(command)" : "(image)");
        }

        /// <summary>The app resource key of a font glyph (e.g. IconCamera), else the glyph's code, or the image file.</summary>
        private string GlyphName(ImageSource source)
        {
            switch (source)
            {
                case FontImageSource font when !string.IsNullOrEmpty(font.Glyph):
                    if (_glyphKeys == null)
                        _glyphKeys = CollectGlyphKeys();
                    return _glyphKeys.TryGetValue(font.Glyph, out var key)
                        ? key
                        : "glyph " + string.Join("", font.Glyph.Select(c => "U+" + ((int)c).ToString("X4")));
                case FileImageSource file when !string.IsNullOrEmpty(file.File):
                    return file.File;
                default:
                    return null;
            }
        }

        private static Dictionary<string, string> CollectGlyphKeys()
        {
            var keys = new Dictionary<string, string>();
            void Collect(ResourceDictionary dictionary)
            {
                if (dictionary == null)
                    return;
                foreach (var pair in dictionary)
                {
                    if (pair.Value is string value && value.Length > 0 && value.Length <= 2 && !keys.ContainsKey(value) &&
                        (pair.Key.StartsWith("Icon", StringComparison.Ordinal) || value.All(c => c >= '\uE000' || char.IsSurrogate(c))))
                        keys[value] = pair.Key;
                }
                foreach (var merged in dictionary.MergedDictionaries)
                    Collect(merged);
            }
            Collect(Application.Current?.Resources);
            return keys;
        }

        private static readonly MethodInfo GetContextMethod =
            typeof(BindableObject).GetMethod("GetContext", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>The path of a (non-compiled) binding on the property, if there is one.</summary>
        private static string BindingPath(BindableObject target, BindableProperty property)
        {
            try
            {
                var context = GetContextMethod?.Invoke(target, new object[] { property });
                var binding = context?.GetType().GetField("Binding", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(context);
                return (binding as Binding)?.Path;
            }
            catch
            {
                return null;
            }
        }

        private int Add(TargetKind kind, object element, object item = null, string url = null)
        {
            var number = _targets.Count + 1;
            _targets.Add(new ScreenTarget(number, kind, element, item, url));
            return number;
        }

        private void Line(string text) => _text.Append(text).Append('\n');

        private static string Disabled(VisualElement element) => element.IsEnabled ? "" : " (disabled)";

        private static string ReadOnly(bool readOnly) => readOnly ? " (read-only)" : "";

        private static string Quoted(string text) => string.IsNullOrEmpty(text) ? "" : " \"" + text + "\"";

        private static string Quoted2(string text) => "\"" + (text ?? "") + "\"";

        internal static string OneLine(string text) =>
            text == null ? "" : string.Join(" / ", text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None).Select(s => s.Trim()).Where(s => s.Length > 0));

        private static string Shorten(string text, int max) =>
            text.Length <= max ? text : text.Substring(0, max) + $" … ({text.Length} characters)";

        private static string FirstNonEmpty(params string[] values) => values.FirstOrDefault(v => !string.IsNullOrWhiteSpace(v));
    }
}
