/*
 * Builds a menu page from a plugin assembly loaded from a fixed path, taking the plugin's name,
 * menu icon or text, and page content.
 */
using AnalyseToolPluginContracts;
using AnalyseToolWpf.DataObjects;
using MaterialDesignThemes.Wpf;
using System;
using System.Linq;
using System.Reflection;

namespace AnalyseToolWpf.PagesData
{
    public class TestPageData : AnalyseToolWpf.DataObjects.PageData
    {
        public TestPageData()
        {
            var assembly = Assembly.LoadFrom("C:\\Users\\user01\\Documents\\PluginDev\\AtTestPlugin\\bin\\Debug\\AtTestPlugin.dll");

            Type? type = assembly.GetType("AtTestPlugin.TestPlugin");
            var instance = (IAnalyseToolPlugin) Activator.CreateInstance(type);
            // Only contents whose runtime type is exactly PageData match, not subclasses; with
            // none, MenuItemText and PageContent end up null.
            var pluginPageContent = (AnalyseToolPluginContracts.PageData)instance.Contents.FirstOrDefault(pg => pg.GetType() == typeof(AnalyseToolPluginContracts.PageData));


            Name = instance.Name;
            DisplayName = instance.Name;

            var cmenuText = pluginPageContent?.MenuItem.MenuItemText;
            if (cmenuText != null && cmenuText.Contains("Icon."))
            {
                // "Icon.Cog" becomes "Cog" and parses to PackIconKind.Cog; an unknown name leaves
                // the icon null.
                MenuItemIcon = Enum.TryParse(cmenuText.Replace("Icon.", ""), out PackIconKind result) ? result : null;
            }
            else
            {
                MenuItemText = cmenuText;
            }

            PageContent = pluginPageContent?.PageContent;
        }
    }
}
