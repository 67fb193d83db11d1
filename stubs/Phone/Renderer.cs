// Phone host stand-in (the phone, its OS and the Xamarin.Forms renderers), not a real platform:
// what the renderers would do between turns of the UI loop — build the visible Shell content, mark
// shown elements platform-enabled (so their dialogs are delivered), start web view loads and watch
// image editor loads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Telerik.XamarinForms.ImageEditor;
using Xamarin.Forms;

namespace Phone
{
    internal sealed class Renderer
    {
        private readonly PhoneHost _host;
        private readonly ConditionalWeakTable<WebView, WebViewDriver> _webViews = new ConditionalWeakTable<WebView, WebViewDriver>();
        private readonly ConditionalWeakTable<RadImageEditor, object> _editors = new ConditionalWeakTable<RadImageEditor, object>();

        private readonly ConditionalWeakTable<ShellContent, Exception> _failedContent = new ConditionalWeakTable<ShellContent, Exception>();

        private Page _lastVisible;
        private bool _lastVisibleWasModal;

        public Renderer(PhoneHost host) => _host = host;

        public WebViewDriver DriverOf(WebView view) => _webViews.TryGetValue(view, out var driver) ? driver : null;

        /// <summary>The page the user sees: the top modal page, else the Shell's current page (or MainPage).</summary>
        public static Page VisiblePage()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
                return null;
            var modal = main.Navigation?.ModalStack;
            if (modal != null && modal.Count > 0)
                return modal[modal.Count - 1];
            if (main is Shell shell)
                return shell.CurrentPage;
            return main;
        }

        /// <summary>The innermost page shown: through TabbedPage / NavigationPage / FlyoutPage.</summary>
        public static Page InnerPage(Page page)
        {
            while (true)
            {
                switch (page)
                {
                    case TabbedPage tabbed when tabbed.CurrentPage != null:
                        page = tabbed.CurrentPage;
                        continue;
                    case NavigationPage navigation when navigation.CurrentPage != null:
                        page = navigation.CurrentPage;
                        continue;
                    case FlyoutPage flyout when flyout.Detail != null:
                        page = flyout.Detail;
                        continue;
                    default:
                        return page;
                }
            }
        }

        /// <summary>One renderer pass; returns true if it changed anything.</summary>
        public bool Pass()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
                return false;
            var changed = false;
            if (main is Shell shell)
            {
                changed |= Enable(shell);
                var section = shell.CurrentItem?.CurrentItem;
                var content = section?.CurrentItem;
                if (content != null)
                {
                    var controller = (IShellContentController)content;
                    if (controller.Page == null && !_failedContent.TryGetValue(content, out _))
                    {
                        changed = true;
                        try
                        {
                            controller.GetOrCreateContent();
                        }
                        catch (Exception ex)
                        {
                            // The page could not be built: report it once, not on every pass.
                            _failedContent.Add(content, ex);
                            _host.ReportError(ex);
                        }
                    }
                }
                if (section != null)
                {
                    foreach (var page in section.Stack)
                    {
                        if (page != null)
                            changed |= Realize(page);
                    }
                }
                if (content != null && ((IShellContentController)content).Page is Page root)
                    changed |= Realize(root);
            }
            else
            {
                changed |= Realize(main);
            }

            var modals = main.Navigation?.ModalStack ?? (IReadOnlyList<Page>)new Page[0];
            foreach (var modal in modals)
                changed |= Realize(modal);

            changed |= SendAppearingOutsideShell(main, modals);
            return changed;
        }

        /// <summary>
        /// Shell sends Appearing/Disappearing for its own pages; a modal page coming or going, or a
        /// MainPage that is not a Shell, gets them from the renderer, as on Android.
        /// </summary>
        private bool SendAppearingOutsideShell(Page main, IReadOnlyList<Page> modals)
        {
            var visibleIsModal = modals.Count > 0;
            var visible = visibleIsModal ? modals[modals.Count - 1] : main is Shell shell ? shell.CurrentPage : main;
            if (ReferenceEquals(visible, _lastVisible))
                return false;
            // Shell navigation between its own pages: Forms sends the events itself.
            var shellOnly = main is Shell && !visibleIsModal && !_lastVisibleWasModal;
            var previous = _lastVisible;
            _lastVisible = visible;
            _lastVisibleWasModal = visibleIsModal;
            if (shellOnly)
                return false;
            previous?.SendDisappearing();
            visible?.SendAppearing();
            return true;
        }

        private bool Realize(Element root)
        {
            var changed = false;
            foreach (var element in Walk(root))
            {
                changed |= Enable(element);
                if (element is WebView webView && !_webViews.TryGetValue(webView, out _))
                {
                    var driver = new WebViewDriver(_host, webView);
                    _webViews.Add(webView, driver);
                    driver.Attach();
                    changed = true;
                }
                else if (element is RadImageEditor editor)
                {
                    // A new Source starts a new load: watch each LoadTask once.
                    if (!_editors.TryGetValue(editor, out var watched) || !ReferenceEquals(watched, editor.LoadTask))
                    {
                        _editors.AddOrUpdate(editor, editor.LoadTask);
                        _host.Watch(editor.LoadTask);
                    }
                }
            }
            return changed;
        }

        private static bool Enable(Element element)
        {
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
            {
                visual.IsPlatformEnabled = true;
                return true;
            }
            return false;
        }

        /// <summary>The element and its logical descendants, depth first (children of pages included).</summary>
        public static IEnumerable<Element> Walk(Element root)
        {
            var stack = new Stack<Element>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                var element = stack.Pop();
                yield return element;
                var children = ((IElementController)element).LogicalChildren;
                for (var i = children.Count - 1; i >= 0; i--)
                {
                    if (children[i] != null)
                        stack.Push(children[i]);
                }
            }
        }
    }
}
