// Stand-in for Telerik UI for Xamarin's RadTreeView (Telerik.XamarinForms.DataControls), written for this
// repo; not Telerik's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Telerik.XamarinForms.DataControls.TreeView.Commands;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls
{
    /// <summary>
    /// A tree of the ItemsSource items. Each item is shown through the descriptor whose TargetType
    /// matches it: its text is the DisplayMemberPath property, its children the ItemsSourcePath
    /// property. Nothing is drawn; the visible rows are <see cref="VisibleNodes"/>, and
    /// <see cref="Expand"/>, <see cref="Collapse"/>, <see cref="Toggle"/> and <see cref="Tap"/> act
    /// as a touch would.
    /// </summary>
    public class RadTreeView : View
    {
        private static readonly string[] LoadCommandIds = { "LoadChildren", "LoadOnDemand" };
        private static readonly string[] TapCommandIds = { "ItemTap", "Tap" };

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadTreeView),
                propertyChanged: (b, o, n) => ((RadTreeView)b).OnItemsSourceChanged());

        private readonly Dictionary<object, NodeState> _states = new Dictionary<object, NodeState>(new SameObject());
        private readonly List<Action> _unsubscribe = new List<Action>();
        private IReadOnlyList<TreeViewNode> _nodes = new TreeViewNode[0];

        public RadTreeView()
        {
            var commands = new ObservableCollection<TreeViewUserCommand>();
            commands.CollectionChanged += (s, e) =>
            {
                foreach (TreeViewUserCommand command in e.NewItems ?? new TreeViewUserCommand[0])
                    SetInheritedBindingContext(command, BindingContext);
            };
            Commands = commands;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public IList<TreeViewDescriptor> Descriptors { get; } = new List<TreeViewDescriptor>();

        public IList<TreeViewUserCommand> Commands { get; }

        /// <summary>The rows shown: depth first, children only under expanded nodes.</summary>
        public IReadOnlyList<TreeViewNode> VisibleNodes => _nodes;

        /// <summary>Raised after <see cref="VisibleNodes"/> has been rebuilt.</summary>
        public event EventHandler NodesChanged;

        /// <summary>
        /// Expands the item's node. If its children are not loaded yet and a "LoadChildren" or
        /// "LoadOnDemand" command can execute, that command runs and the node shows as loading until
        /// the app calls Finish() on the context.
        /// </summary>
        public void Expand(object item)
        {
            if (item == null)
                return;
            var state = StateOf(item);
            if (state.IsExpanded || state.IsLoading || ChildrenPath(item) == null)
                return;

            var context = LoadContextIfEnabled(item, state, out var command);
            if (context != null)
            {
                state.IsLoading = true;
                Rebuild();
                command.Execute(context);
                return;
            }

            state.IsExpanded = true;
            Rebuild();
        }

        public void Collapse(object item)
        {
            if (item != null && _states.TryGetValue(item, out var state) && state.IsExpanded)
            {
                state.IsExpanded = false;
                Rebuild();
            }
        }

        public void Toggle(object item)
        {
            if (item != null && _states.TryGetValue(item, out var state) && state.IsExpanded)
                Collapse(item);
            else
                Expand(item);
        }

        /// <summary>
        /// Runs the "ItemTap" or "Tap" command with the item; unless that command suppresses the
        /// default action, the node is then expanded or collapsed.
        /// </summary>
        public void Tap(object item)
        {
            var userCommand = FindCommand(TapCommandIds);
            var context = new TreeViewItemCommandContext(item);
            if (userCommand?.Command != null && userCommand.Command.CanExecute(context))
                userCommand.Command.Execute(context);
            if (userCommand == null || !userCommand.SuppressDefaultCommand)
                Toggle(item);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var command in Commands)
                SetInheritedBindingContext(command, BindingContext);
        }

        private void OnItemsSourceChanged()
        {
            _states.Clear();
            Rebuild();
        }

        private void FinishLoading(object item)
        {
            // A context from before ItemsSource was replaced finds no state and changes nothing.
            if (item == null || !_states.TryGetValue(item, out var state) || !state.IsLoading)
                return;
            state.IsLoading = false;
            state.IsLoaded = true;
            state.IsExpanded = true;
            Rebuild();
        }

        private TreeViewLoadOnDemandCommandContext LoadContextIfEnabled(object item, NodeState state,
            out System.Windows.Input.ICommand command)
        {
            command = FindCommand(LoadCommandIds)?.Command;
            if (state.IsLoaded || command == null)
                return null;
            var context = new TreeViewLoadOnDemandCommandContext(item, () => FinishLoading(item));
            return command.CanExecute(context) ? context : null;
        }

        private TreeViewUserCommand FindCommand(string[] ids)
        {
            return Commands.FirstOrDefault(c => ids.Contains(c.Id));
        }

        private void Rebuild()
        {
            foreach (var unsubscribe in _unsubscribe)
                unsubscribe();
            _unsubscribe.Clear();

            var nodes = new List<TreeViewNode>();
            var source = ItemsSource;
            WatchCollection(source);
            if (source != null)
            {
                foreach (var item in source)
                    AddNode(nodes, item, 0);
            }

            _nodes = nodes;
            NodesChanged?.Invoke(this, EventArgs.Empty);
        }

        private void AddNode(List<TreeViewNode> nodes, object item, int level)
        {
            if (item == null)
                return;
            var descriptor = DescriptorOf(item);
            var state = StateOf(item);
            var childrenPath = descriptor?.ItemsSourcePath;
            var children = childrenPath == null ? null : ReadProperty(item, childrenPath) as IEnumerable;
            var loadEnabled = childrenPath != null && LoadContextIfEnabled(item, state, out _) != null;
            var isLeaf = childrenPath == null || (!loadEnabled && !state.IsLoading && !HasAny(children));

            var text = descriptor?.DisplayMemberPath != null
                ? ReadProperty(item, descriptor.DisplayMemberPath)?.ToString()
                : item.ToString();

            nodes.Add(new TreeViewNode(item, level, text ?? "", state.IsExpanded, state.IsLoading, isLeaf, loadEnabled));

            if (childrenPath != null && item is INotifyPropertyChanged notifying)
            {
                PropertyChangedEventHandler handler = (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == childrenPath)
                        Rebuild();
                };
                notifying.PropertyChanged += handler;
                _unsubscribe.Add(() => notifying.PropertyChanged -= handler);
            }

            if (state.IsExpanded && children != null)
            {
                WatchCollection(children);
                foreach (var child in children)
                    AddNode(nodes, child, level + 1);
            }
        }

        private void WatchCollection(IEnumerable collection)
        {
            if (collection is INotifyCollectionChanged observable)
            {
                NotifyCollectionChangedEventHandler handler = (s, e) => Rebuild();
                observable.CollectionChanged += handler;
                _unsubscribe.Add(() => observable.CollectionChanged -= handler);
            }
        }

        private NodeState StateOf(object item)
        {
            if (!_states.TryGetValue(item, out var state))
                _states[item] = state = new NodeState();
            return state;
        }

        private string ChildrenPath(object item) => DescriptorOf(item)?.ItemsSourcePath;

        private TreeViewDescriptor DescriptorOf(object item)
        {
            if (item == null)
                return null;
            var type = item.GetType();
            return Descriptors.FirstOrDefault(d => d.TargetType == type)
                   ?? Descriptors.FirstOrDefault(d => d.TargetType != null && d.TargetType.IsInstanceOfType(item));
        }

        private static object ReadProperty(object item, string name)
        {
            return item?.GetType().GetProperty(name)?.GetValue(item);
        }

        private static bool HasAny(IEnumerable children)
        {
            if (children == null)
                return false;
            foreach (var _ in children)
                return true;
            return false;
        }

        private sealed class NodeState
        {
            public bool IsExpanded;
            public bool IsLoading;
            public bool IsLoaded;
        }

        private sealed class SameObject : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) => ReferenceEquals(x, y);

            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}
