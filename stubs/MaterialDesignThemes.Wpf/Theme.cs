// Stand-in for MaterialDesignThemes.Wpf: the theme colours (Light and Dark base themes) and
// PaletteHelper, which puts a theme's brushes into the application resources under the names the
// Material Design dictionaries use (MaterialDesignPaper, MaterialDesignBody, ...).
using System.Windows;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public enum BaseTheme
    {
        Light,
        Dark,
    }

    public struct ColorReference
    {
        public ColorReference(Color? color) => Color = color;
        public Color? Color { get; set; }
    }

    public struct ColorPair
    {
        public ColorPair(Color color) => Color = color;
        public Color Color { get; set; }
    }

    public class ThemeSurface
    {
        public ColorReference Background { get; set; }
    }

    public class Theme
    {
        public ColorReference Background { get; set; }
        public ColorReference Foreground { get; set; }
        public ColorPair PrimaryMid { get; set; } = new ColorPair(Color.FromRgb(0x67, 0x3A, 0xB7));
        public ColorPair SecondaryMid { get; set; } = new ColorPair(Color.FromRgb(0xCD, 0xDC, 0x39));
        public ThemeSurface Cards { get; } = new ThemeSurface();
        public ThemeSurface ToolBars { get; } = new ThemeSurface();
    }

    public static class ThemeExtensions
    {
        /// <summary>
        /// Sets only the paper, body, card and toolbar colours; the library's base themes set many
        /// more, such as dividers and validation colours.
        /// </summary>
        public static void SetBaseTheme(this Theme theme, BaseTheme baseTheme)
        {
            bool dark = baseTheme == BaseTheme.Dark;
            theme.Background = new ColorReference(dark ? Color.FromRgb(0x30, 0x30, 0x30) : Color.FromRgb(0xFA, 0xFA, 0xFA));
            theme.Foreground = new ColorReference(dark ? Colors.White : Color.FromArgb(0xDD, 0, 0, 0));
            theme.Cards.Background = new ColorReference(dark ? Color.FromRgb(0x42, 0x42, 0x42) : Colors.White);
            theme.ToolBars.Background = new ColorReference(dark ? Color.FromRgb(0x21, 0x21, 0x21) : Color.FromRgb(0xF5, 0xF5, 0xF5));
        }
    }

    public class PaletteHelper
    {
        private static Theme _current;

        /// <summary>
        /// The theme is kept in a static field and starts out light, whereas the library's
        /// PaletteHelper reads it from the application resources.
        /// </summary>
        public Theme GetTheme()
        {
            if (_current == null)
            {
                _current = new Theme();
                _current.SetBaseTheme(BaseTheme.Light);
            }
            return _current;
        }

        public void SetTheme(Theme theme)
        {
            _current = theme;
            var resources = Application.Current?.Resources;
            if (resources == null) return;
            resources["MaterialDesignPaper"] = Brush(theme.Background.Color);
            resources["MaterialDesignBody"] = Brush(theme.Foreground.Color);
            resources["MaterialDesignCardBackground"] = Brush(theme.Cards.Background.Color);
            resources["MaterialDesignToolBarBackground"] = Brush(theme.ToolBars.Background.Color);
            resources["PrimaryHueMidBrush"] = Brush(theme.PrimaryMid.Color);
            resources["SecondaryHueMidBrush"] = Brush(theme.SecondaryMid.Color);
        }

        private static SolidColorBrush Brush(Color? color) => new(color ?? Colors.Transparent);
    }
}
