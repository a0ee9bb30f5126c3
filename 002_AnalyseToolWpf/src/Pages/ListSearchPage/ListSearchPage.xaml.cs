/*
 * Keeps a line-number gutter in step with a search text box: each text change rebuilds the gutter,
 * each scroll copies the box's vertical offset to it, and `SetListTextBox` loads lines from any
 * thread through the dispatcher.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using AnalyseToolQueryExtension;
using AnalyseToolWpf.DataObjects;
using MaterialDesignThemes.Wpf;

namespace AnalyseToolWpf.Pages.ListSearchPage
{
    /// <summary>
    /// ListSearchPage.xaml 的交互逻辑
    /// </summary>
    public partial class ListSearchPage : UserControl
    {
        private ListSearchPageViewModel Model => DataContext as ListSearchPageViewModel;
        public ListSearchPage()
        {
            InitializeComponent();
        }

        private void SearchTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateLineNumbers();
        }
        private void SearchTextBox_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            Dispatcher?.Invoke(new Action(() =>
            {
                TextBoxLineNumbers.ScrollToVerticalOffset(SearchTextBox.VerticalOffset);
            }));
        }
        private void UpdateLineNumbers()
        {
            string[] lines = SearchTextBox.Text.Split('\n');
            // Splitting an empty string still yields one element, so empty text is treated as zero
            // lines to leave the gutter empty.
            int totalLines = string.IsNullOrEmpty(SearchTextBox.Text) ? 0 : lines.Length;

            StringBuilder lineNumbers = new StringBuilder();
            int lineno = 1;
            for (int i = 1; i <= totalLines; i++)
            {
                // Blank or whitespace-only lines get a blank gutter entry and do not advance the
                // count, so "a\n\nb" shows 1, blank, 2.
                if (string.IsNullOrWhiteSpace(lines[i - 1]))
                {
                    lineNumbers.AppendLine(" ");
                }
                else
                {
                    lineNumbers.AppendLine(lineno.ToString());
                    lineno += 1;

                }
            }
            TextBoxLineNumbers.Text = lineNumbers.ToString();
            SearchTextBox.Text = SearchTextBox.Text ?? "";
        }

        public void SetListTextBox(string[] lines)
        {
            Dispatcher?.Invoke(new Action(() =>
            {
                // Joining with "\n" matches the split above, and setting `Text` raises
                // `TextChanged`, which rebuilds the gutter.
                SearchTextBox.Text = string.Join("\n", lines);
            }));
        }

        private void ViewPopUpButton_OnClick(object sender, RoutedEventArgs e)
        {
            ViewPopUpBox.IsPopupOpen = true;
        }
    }
}
