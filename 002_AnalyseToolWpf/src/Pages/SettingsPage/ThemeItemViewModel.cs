/*
 * Preview data for one application theme in the theme picker. The named constructor looks the
 * theme up through ThemeManager and turns five of its colors into solid brushes. The class raises
 * no change notifications, so values set after binding do not refresh the view.
 */
using System.Windows.Media;
using System.IO.Compression;
using System.Windows;
using AnalyseTool.Resources;
using AnalyseToolWpf.Services;
using AnalyseToolWpf.Workers;
using AnalyseToolWpf.Controls;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.PopUps;
using AnalyseToolWpf.Pages.OrderSearchPage;
using CodingSeb.Localization;
using MaterialDesignThemes.Wpf;

namespace AnalyseToolWpf.Pages.SettingsPage
{
    public class ThemeItemViewModel
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public Brush Primary { get; set; }
        public Brush Secondary { get; set; }
        public Brush CardBackground { get; set; }
        public string LocalizationPath { get; set; }

        public ThemeItemViewModel()
        {
            
        }
        public ThemeItemViewModel(string themeName)
        {
            var theme = ThemeManager.GetThemeDeclaration(new PaletteHelper(), themeName);
            // Nullable colors fall back to Transparent; the primary and secondary mid colors are
            // used as they are.
            Background = new SolidColorBrush(theme.ToolBars.Background.Color ?? Colors.Transparent);
            Foreground = new SolidColorBrush(theme.Foreground.Color ?? Colors.Transparent);
            Primary = new SolidColorBrush(theme.PrimaryMid.Color);
            Secondary = new SolidColorBrush(theme.SecondaryMid.Color);
            CardBackground = new SolidColorBrush(theme.Cards.Background.Color ?? Colors.Transparent);
            Name = themeName;
            DisplayName = themeName;
            // A theme named Dark, for example, gets the key
            // Pages.Settings.Application.ThemeTypes.Dark.
            LocalizationPath = $"Pages.Settings.Application.ThemeTypes.{themeName}";
        }
    }
}
