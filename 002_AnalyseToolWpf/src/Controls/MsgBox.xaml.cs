/*
 * MsgBoxArgs carries what the MsgBox window shows. The window takes its title, text and icon from
 * them and builds one button per entry of the chosen set. Each click sets DialogResult to that
 * button's value, which closes a window opened with ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MaterialDesignThemes.Wpf;

namespace AnalyseToolWpf.Controls
{
    /// <summary>
    /// What a message box shows: caption, message, icon type and the set of buttons.
    /// </summary>
    public class MsgBoxArgs
    {
        public string Caption { get; set; } = string.Empty;
        public string Message { get; set; } = string.Empty;
        public MsgBoxType Type { get; set; } = MsgBoxType.None;
        public MsgBoxButtons Buttons { get; set; } = MsgBoxButtons.Ok;
    }

    /// <summary>
    /// A modal message box. DialogResult is true for Ok or Yes, false for No or Cancel.
    /// </summary>
    public partial class MsgBox : Window
    {
        public MsgBox(MsgBoxArgs args, Window? owner = null)
        {
            InitializeComponent();
            Title = args.Caption;
            MessageText.Text = args.Message;
            // A window that has never been shown cannot become Owner, so a hidden owner is skipped
            // and the box opens unowned.
            if (owner is { IsVisible: true }) Owner = owner;

            (TypeIcon.Kind, TypeIcon.Foreground) = args.Type switch
            {
                MsgBoxType.Warning => (PackIconKind.Alert, Brushes.Orange),
                MsgBoxType.Error => (PackIconKind.CloseCircle, Brushes.Red),
                MsgBoxType.Question => (PackIconKind.HelpCircle, Brushes.SteelBlue),
                _ => (PackIconKind.Information, Brushes.SteelBlue),
            };
            // None still gets the information icon from the switch's default arm, but it is
            // collapsed here.
            TypeIcon.Visibility = args.Type == MsgBoxType.None ? Visibility.Collapsed : Visibility.Visible;

            // Each entry pairs a label with a result; No and Cancel both yield false, so callers
            // see only OK/Yes versus the rest.
            var buttons = args.Buttons switch
            {
                MsgBoxButtons.YesCancel => new[] { ("Igen", true), ("Mégse", false) },
                MsgBoxButtons.YesNo => new[] { ("Igen", true), ("Nem", false) },
                MsgBoxButtons.OkCancel => new[] { ("OK", true), ("Mégse", false) },
                MsgBoxButtons.YesNoCancel => new[] { ("Igen", true), ("Nem", false), ("Mégse", false) },
                MsgBoxButtons.NoCancel => new[] { ("Nem", false), ("Mégse", false) },
                _ => new[] { ("OK", true) },
            };
            foreach (var (text, result) in buttons)
            {
                var button = new Button { Content = text, MinWidth = 70, Margin = new Thickness(4, 0, 0, 0) };
                // Each lambda captures its own result from the deconstructed loop variable.
                button.Click += (_, _) => DialogResult = result;
                ButtonsPanel.Children.Add(button);
            }
        }
    }
}
