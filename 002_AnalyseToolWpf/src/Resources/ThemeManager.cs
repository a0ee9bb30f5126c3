using MaterialDesignThemes.Wpf;

namespace AnalyseTool.Resources
{
    /// <summary>
    /// The app's themes, "Light" and "Dark": the Material Design base theme of the name, in the
    /// palette's primary and secondary colours.
    /// </summary>
    public static class ThemeManager
    {
        public static Theme GetThemeDeclaration(PaletteHelper paletteHelper, string themeName)
        {
            var current = paletteHelper.GetTheme();
            var theme = new Theme { PrimaryMid = current.PrimaryMid, SecondaryMid = current.SecondaryMid };
            theme.SetBaseTheme(themeName == "Dark" ? BaseTheme.Dark : BaseTheme.Light);
            return theme;
        }

        /// <summary>Makes the named theme the application's theme.</summary>
        public static void Apply(string themeName)
        {
            var paletteHelper = new PaletteHelper();
            paletteHelper.SetTheme(GetThemeDeclaration(paletteHelper, themeName));
        }
    }
}
