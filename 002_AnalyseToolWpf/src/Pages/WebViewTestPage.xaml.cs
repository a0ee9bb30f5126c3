/*
 * Code-behind page that builds its XAML layout and opens a fixed web page in its browser control.
 */
using System;

namespace AnalyseToolWpf.Pages
{
    /// <summary>
    /// Interaktionslogik für WebViewTestPage.xaml
    /// </summary>
    public sealed partial class WebViewTestPage
    {
        public WebViewTestPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates the Browser element that this line
            // sets.
            Browser.Source = new Uri("https://analysis-web.example/analysetool/");
        }
    }
}
