// Stand-in for MaterialDesignThemes.Wpf: SnackbarMessageQueue queues messages and a Snackbar bound
// to it shows them in turn, each for its duration, on its Background inside its Padding.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    public class SnackbarMessageQueueItem
    {
        internal SnackbarMessageQueueItem(object content, object actionContent, Action<object> actionHandler, object actionArgument, TimeSpan duration, bool neverDuplicate)
        {
            Content = content;
            ActionContent = actionContent;
            ActionHandler = actionHandler;
            ActionArgument = actionArgument;
            Duration = duration;
            NeverConsiderToBeDuplicate = neverDuplicate;
        }

        public object Content { get; }
        internal object ActionContent { get; }
        internal Action<object> ActionHandler { get; }
        internal object ActionArgument { get; }
        internal TimeSpan Duration { get; }
        internal bool NeverConsiderToBeDuplicate { get; }
    }

    public class SnackbarMessageQueue
    {
        private readonly TimeSpan _duration;
        private readonly List<SnackbarMessageQueueItem> _pending = new();
        private SnackbarMessageQueueItem _showing;
        private Snackbar _snackbar;
        private bool _running;

        public SnackbarMessageQueue(TimeSpan messageDuration) => _duration = messageDuration;

        /// <summary>A message equal to the one shown or waiting is dropped.</summary>
        public bool DiscardDuplicates { get; set; }

        /// <summary>The messages still waiting to be shown.</summary>
        public IReadOnlyList<SnackbarMessageQueueItem> QueuedMessages
        {
            get { lock (_pending) return _pending.ToArray(); }
        }

        public void Enqueue(object content) => Enqueue(content, null, null, null, false, false, null);

        public void Enqueue(object content, object actionContent, Action actionHandler)
            => Enqueue(content, actionContent, actionHandler == null ? null : _ => actionHandler(), null, false, false, null);

        public void Enqueue(object content, object actionContent, Action<object> actionHandler, object actionArgument,
                            bool promote, bool neverConsiderToBeDuplicate, TimeSpan? durationOverride = null)
        {
            var item = new SnackbarMessageQueueItem(content, actionContent, actionHandler, actionArgument, durationOverride ?? _duration, neverConsiderToBeDuplicate);
            lock (_pending)
            {
                if (DiscardDuplicates && !neverConsiderToBeDuplicate && IsDuplicate(item)) return;
                if (promote) _pending.Insert(0, item);
                else _pending.Add(item);
            }
            Pump();
        }

        public void Clear()
        {
            lock (_pending) _pending.Clear();
        }

        private bool IsDuplicate(SnackbarMessageQueueItem item)
        {
            bool Same(SnackbarMessageQueueItem other) => other != null && Equals(other.Content, item.Content) && Equals(other.ActionContent, item.ActionContent);
            return Same(_showing) || _pending.Exists(Same);
        }

        internal void Attach(Snackbar snackbar)
        {
            _snackbar = snackbar;
            Pump();
        }

        /// <summary>Shows the waiting messages one after the other while a Snackbar is attached.</summary>
        private async void Pump()
        {
            if (_running || _snackbar == null) return;
            _running = true;
            try
            {
                while (_snackbar != null)
                {
                    lock (_pending)
                    {
                        if (_pending.Count == 0) break;
                        _showing = _pending[0];
                        _pending.RemoveAt(0);
                    }
                    var snackbar = _snackbar;
                    // In this stub, showing and hiding only switch Visibility, and the wait does
                    // not pause while the mouse is over the bar, as it does in Material Design in
                    // XAML.
                    await snackbar.Dispatcher.InvokeAsync(() => snackbar.Show(_showing));
                    await Task.Delay(_showing.Duration);
                    await snackbar.Dispatcher.InvokeAsync(snackbar.Hide);
                }
            }
            finally
            {
                _showing = null;
                _running = false;
            }
        }
    }

    /// <summary>Shows the messages of its MessageQueue, with the action button when one is given.</summary>
    public class Snackbar : ContentControl
    {
        public static readonly DependencyProperty MessageQueueProperty = DependencyProperty.Register(
            nameof(MessageQueue), typeof(SnackbarMessageQueue), typeof(Snackbar),
            new PropertyMetadata(null, (d, e) => (e.NewValue as SnackbarMessageQueue)?.Attach((Snackbar)d)));

        /// <summary>Draws the Background behind the content, inside the Padding.</summary>
        static Snackbar()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Snackbar), new FrameworkPropertyMetadata(typeof(Snackbar)));
            TemplateProperty.OverrideMetadata(typeof(Snackbar), new FrameworkPropertyMetadata(new ControlTemplate(typeof(Snackbar)) { VisualTree = border }));
        }

        /// <summary>
        /// This stub starts collapsed and appears only through Show. Material Design in XAML's
        /// Snackbar instead uses its IsActive property and slides the message in.
        /// </summary>
        public Snackbar() => Visibility = Visibility.Collapsed;

        public SnackbarMessageQueue MessageQueue
        {
            get => (SnackbarMessageQueue)GetValue(MessageQueueProperty);
            set => SetValue(MessageQueueProperty, value);
        }

        internal void Show(SnackbarMessageQueueItem item)
        {
            var panel = new DockPanel();
            if (item.ActionContent != null)
            {
                var action = new Button { Content = item.ActionContent, Margin = new Thickness(8, 0, 0, 0) };
                // The action hides the bar here, but the pump still waits out the rest of the
                // duration before the next message.
                action.Click += (_, _) => { item.ActionHandler?.Invoke(item.ActionArgument); Hide(); };
                DockPanel.SetDock(action, Dock.Right);
                panel.Children.Add(action);
            }
            panel.Children.Add(new ContentPresenter { Content = item.Content, VerticalAlignment = VerticalAlignment.Center });
            Content = panel;
            Visibility = Visibility.Visible;
        }

        internal void Hide()
        {
            Visibility = Visibility.Collapsed;
            Content = null;
        }
    }
}
