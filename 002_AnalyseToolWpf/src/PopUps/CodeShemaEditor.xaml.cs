/*
 * Edits the name and value of a code schema in a popup. SetDefault fills both boxes and can pass
 * names that must be refused. The save handler checks the input and then raises SaveInvoke, and
 * the listener reads the entered text through GetValue. Back only closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using AnalyseToolWpf.Workers;
using MaterialDesignThemes.Wpf;

namespace AnalyseToolWpf.PopUps;

public partial class CodeShemaEditor
{
    public CodeShemaEditor()
    {
        InitializeComponent();
    }
    /// <summary>
    /// Starts empty, so no name is refused until SetDefault gets a non-null list.
    /// </summary>
    private List<string> _blackList = [];
    public event EventHandler SaveInvoke;
    public void SetDefault(string name, string value, List<string> blackList = null)
    {
        Dispatcher.Invoke(() =>
        {
            ShemaNameBox.Text = name;
            ShemaValueBox.Text = value;
        });
        // A null argument keeps the previous list rather than clearing it.
        if (blackList != null) _blackList = blackList;
    }
    public CodeShema GetValue()
    {
        var name = string.Empty;
        var value = string.Empty;
        // Dispatcher.Invoke runs the reads synchronously on the UI thread, so GetValue works from
        // other threads.
        Dispatcher.Invoke(() =>
        {
            name = ShemaNameBox.Text;
            value = ShemaValueBox.Text;
        });
        return new CodeShema { Name = name, Shema = value };
    }

    private void SaveButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
    {
        Dispatcher.Invoke(() =>
        {
            // The checks stop at the first failure, so a blank name leaves the value box's error
            // flag as it was.
            if (string.IsNullOrWhiteSpace(ShemaNameBox.Text))
            {
                ValidationAssist.SetHasError(ShemaNameBox, true);
                return;
            }

            ValidationAssist.SetHasError(ShemaNameBox, false);
            if (string.IsNullOrWhiteSpace(ShemaValueBox.Text))
            {
                ValidationAssist.SetHasError(ShemaValueBox, true);
                return;
            }

            ValidationAssist.SetHasError(ShemaValueBox, false);
            if (string.IsNullOrEmpty(ShemaNameBox.Text) || string.IsNullOrEmpty(ShemaValueBox.Text))
                return;
            if (_blackList is { Count: > 0 })
            {
                // The match is exact and case-sensitive: "abc" in the list blocks "abc" but not
                // "ABC" or "abc ".
                if (_blackList.Contains(ShemaNameBox.Text))
                {
                    ValidationAssist.SetHasError(ShemaNameBox, true);
                    return;
                }
            }

            // No data travels with the event; handlers call GetValue.
            SaveInvoke?.Invoke(this, EventArgs.Empty);
        });
    }

    private void BackButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
    {
        StaticSettings.ClosePopUp();
    }
}
