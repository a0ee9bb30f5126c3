/*
 * Adds behaviors to WPF TextBox controls through attached properties: one binds an ICommand that
 * runs with the box's text when Return is pressed, another copies the text to the clipboard on
 * right-button release. Setting EnterCommand subscribes the box to its key and text events and to
 * the command's CanExecuteChanged. The subscribed delegate is kept in a private attached property
 * on that box so it can be removed when the command is replaced or cleared. ClearTextOnEnter is
 * read when Return is pressed, and DisableOnCanExecuteFalse is read on each UpdateIsEnabled call,
 * since neither has a change callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using static CodingSeb.Localization.Loc;

#nullable disable
namespace AnalyseToolWpf.Services
{
    // ENTER COMMAND

    public static class TextBoxBehaviors
    {
        public static readonly DependencyProperty EnterCommandProperty =
            DependencyProperty.RegisterAttached(
                "EnterCommand", typeof(ICommand), typeof(TextBoxBehaviors),
                new PropertyMetadata(null, OnEnterCommandChanged));

        public static void SetEnterCommand(DependencyObject element, ICommand value)
            => element.SetValue(EnterCommandProperty, value);

        public static ICommand GetEnterCommand(DependencyObject element)
            => (ICommand)element.GetValue(EnterCommandProperty);

        /// <summary>
        /// Holds, per TextBox, the exact delegate added to the command's CanExecuteChanged; a
        /// lambda can only be unsubscribed with that same instance, so it must be stored.
        /// </summary>
        private static readonly DependencyProperty CanExecuteHandlerProperty =
            DependencyProperty.RegisterAttached(
                "CanExecuteHandler", typeof(EventHandler), typeof(TextBoxBehaviors),
                new PropertyMetadata(null));

        private static void SetCanExecuteHandler(DependencyObject element, EventHandler value)
            => element.SetValue(CanExecuteHandlerProperty, value);

        private static EventHandler GetCanExecuteHandler(DependencyObject element)
            => (EventHandler)element.GetValue(CanExecuteHandlerProperty);

        private static void OnEnterCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not TextBox tb) return;

            // Detaching from the previous command first means that replacing one command with
            // another leaves a single subscription on each event.
            if (e.OldValue is ICommand oldCommand)
            {
                if (GetCanExecuteHandler(tb) is { } oldHandler)
                {
                    oldCommand.CanExecuteChanged -= oldHandler;
                    SetCanExecuteHandler(tb, null);
                }
                tb.PreviewKeyDown -= TextBox_PreviewKeyDown;
                tb.TextChanged -= TextBox_TextChanged;
            }

            // A null or non-command new value leaves the box with no handlers, and IsEnabled stays
            // at whatever was last set.
            if (e.NewValue is not ICommand newCommand) return;

            tb.PreviewKeyDown += TextBox_PreviewKeyDown;
            tb.TextChanged += TextBox_TextChanged;

            // The closure captures this box and this command, so a CanExecuteChanged from the
            // command refreshes only this box.
            EventHandler handler = (_, _) => UpdateIsEnabled(tb, newCommand);

            newCommand.CanExecuteChanged += handler;
            SetCanExecuteHandler(tb, handler);

            // Syncs the box with the command right away instead of waiting for the first event.
            UpdateIsEnabled(tb, newCommand);
        }

        // Clear text after Enter (default: true)
        public static readonly DependencyProperty ClearTextOnEnterProperty =
            DependencyProperty.RegisterAttached(
                "ClearTextOnEnter", typeof(bool), typeof(TextBoxBehaviors),
                new PropertyMetadata(true));

        public static void SetClearTextOnEnter(DependencyObject element, bool value)
            => element.SetValue(ClearTextOnEnterProperty, value);

        public static bool GetClearTextOnEnter(DependencyObject element)
            => (bool)element.GetValue(ClearTextOnEnterProperty);

        // Disable TextBox when CanExecute == false

        public static readonly DependencyProperty DisableOnCanExecuteFalseProperty =
            DependencyProperty.RegisterAttached(
                "DisableOnCanExecuteFalse", typeof(bool), typeof(TextBoxBehaviors),
                new PropertyMetadata(false));

        public static void SetDisableOnCanExecuteFalse(DependencyObject element, bool value)
            => element.SetValue(DisableOnCanExecuteFalseProperty, value);

        public static bool GetDisableOnCanExecuteFalse(DependencyObject element)
            => (bool)element.GetValue(DisableOnCanExecuteFalseProperty);

        // Helper methods

        private static void UpdateIsEnabled(TextBox tb, ICommand command)
        {
            if (tb == null || command == null) return;


            // CanExecuteChanged may be raised off the UI thread, where setting IsEnabled would
            // throw, so the call is queued on the box's dispatcher and this call returns.
            if (!tb.Dispatcher.CheckAccess())
            {
                tb.Dispatcher.InvokeAsync(() => UpdateIsEnabled(tb, command));
                return;
            }


            // The default is false, so unless a box opts in, its IsEnabled is never changed here.
            if (!GetDisableOnCanExecuteFalse(tb)) return;
            // No text is passed: a box disabled for its own text could never be typed into again.
            // The text is checked when Enter is pressed.
            tb.IsEnabled = command.CanExecute(null);
        }

        // Help: IsEnabled for Enter-push, but dont Execute

        private static void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = (TextBox)sender;
            var command = GetEnterCommand(tb);
            if (command == null) return;

            // Each edit re-evaluates CanExecute, because the command itself may not raise
            // CanExecuteChanged when its state changes.
            UpdateIsEnabled(tb, command);
        }

        // Enter - command execution

        private static void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // In WPF, Key.Return and Key.Enter are the same enum value, so this covers the Enter
            // key.
            if (e.Key != Key.Return) return;

            var tb = (TextBox)sender;
            if (tb.IsReadOnly) return;

            var command = GetEnterCommand(tb);
            if (command == null) return;

            // The text is read before Execute, so the command gets the typed value even when the
            // box is cleared afterwards.
            string text = tb.Text;
            bool clearText = GetClearTextOnEnter(tb);

            // Execution is gated on the actual text. For example, if CanExecute rejects empty
            // strings, Return in an empty box only refreshes IsEnabled and leaves the key
            // unhandled.
            if (command.CanExecute(text))
            {
                command.Execute(text);

                // Clear raises TextChanged, which calls UpdateIsEnabled as well.
                if (clearText)
                    tb.Clear();

                UpdateIsEnabled(tb, command);
                // Marking the key handled keeps Return from reaching the TextBox's own key
                // handling, such as adding a newline when AcceptsReturn is set.
                e.Handled = true;
            }
            else
            {
                UpdateIsEnabled(tb, command);
            }
        }



        public static readonly DependencyProperty RightButtonCopyProperty =
            DependencyProperty.RegisterAttached(
                "RightButtonCopy", typeof(bool), typeof(TextBoxBehaviors),
                new PropertyMetadata(false, OnRightButtonCopy));

        public static void SetRightButtonCopy(DependencyObject element, bool value)
            => element.SetValue(RightButtonCopyProperty, value);

        public static bool GetRightButtonCopy(DependencyObject element)
            => (bool)element.GetValue(RightButtonCopyProperty);

        private static void OnRightButtonCopy(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not TextBox tb) return;
            // Only a boolean new value is acted on; anything else leaves the current subscription
            // unchanged.
            if (e.NewValue is not bool isEnabled) return;

            // The handler is removed first, so false detaches it and true keeps a single one.
            tb.PreviewMouseRightButtonUp -= TextBox_PreviewMouseRightButtonUp;
            if (isEnabled)
                tb.PreviewMouseRightButtonUp += TextBox_PreviewMouseRightButtonUp;
        }

        private static void TextBox_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var tb = (TextBox)sender;
            // The copy is queued on the dispatcher, so the text is read when the queued action
            // runs, after the current mouse event finishes.
            tb.Dispatcher.InvokeAsync(() =>
            {
                Clipboard.SetText(tb.Text);

                // The clipboard is set even for blank text; only the notification is skipped.
                if (!string.IsNullOrWhiteSpace(tb.Text))
                {
                    // The message is the localized text for this key, with a fallback if no
                    // translation exists, followed by the copied text.
                    SnackBarHelper.ShowSnackBar("CopyBehavior", Tr("App.SnackBar.ClipboardSet", "Vágólapra másolva") + " : " + tb.Text, SnackBarMessageType.Info);
                }
            });
        }

    }
}
