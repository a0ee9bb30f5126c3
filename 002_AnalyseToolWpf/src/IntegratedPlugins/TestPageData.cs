/*
 * Builds a navigation entry from a plugin assembly loaded from a fixed file path. The named plugin
 * type is created through reflection, and its name, menu icon or text, and page content are copied
 * from its first contract page item.
 */
using AnalyseToolWpf.DataObjects;
using System;
using AnalyseToolPluginContracts;
using System.Reflection;
using System.Linq;
using System.Windows.Controls;
using MaterialDesignThemes.Wpf;
using PageData = AnalyseToolWpf.DataObjects.PageData;

namespace AnalyseToolWpf.IntegratedPlugins
{
    public class TestPageData : PageData
    {
        public TestPageData()
        {
            var asm = Assembly.LoadFrom(@"C:\Users\devuser\Documents\ObneVio\AtTestPlugin\bin\Debug\AtTestPlugin.dll"); 
            // If the type is absent, GetType returns null and the instance creation below throws,
            // so the constructor fails.
            var type = asm.GetType("AtTestPlugin.TestPlugin");
            var plugin = (IAnalyseToolPlugin)Activator.CreateInstance(type);

            // The check matches the exact runtime type, so subclasses are skipped. With no match,
            // pageData is null, and MenuItemText and PageContent stay null.
            var pageData = (AnalyseToolPluginContracts.PageData)plugin.Contents.FirstOrDefault(pg => pg.GetType() == typeof(AnalyseToolPluginContracts.PageData));

            Name = plugin.Name;
            DisplayName = plugin.Name;


            if (pageData?.MenuItem.MenuItemText != null
                && pageData.MenuItem.MenuItemText.Contains("Icon."))
            {
                // Every "Icon." is removed and the remainder is parsed as an icon name, so
                // "Icon.Cog" becomes Cog. An unknown name sets the icon to null.
                MenuItemIcon = Enum.TryParse(pageData.MenuItem.MenuItemText.Replace("Icon.", ""), out PackIconKind icon)
                    ? icon : null;
            }
            else
            {
                MenuItemText = pageData?.MenuItem.MenuItemText;
            }

            PageContent = pageData?.PageContent;
        }
    }
}
