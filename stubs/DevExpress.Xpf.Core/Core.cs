// Stand-in for DevExpress WPF core (DevExpress.Xpf.Core), which no registry serves here and Mono can't run: the
// window, theme registration and layout helpers the client uses, on top of plain WPF.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]
[assembly: XmlnsPrefix("http://schemas.devexpress.com/winfx/2008/xaml/core", "dx")]

namespace DevExpress.Xpf.Core
{
    /// <summary>DevExpress' themed window: a plain WPF window here.</summary>
    public class DXWindow : Window
    {
        public bool ShowTitle { get; set; }
    }

    /// <summary>A registered theme: its name and where its resources are.</summary>
    public class Theme
    {
        private static readonly List<Theme> themes = new List<Theme>();

        public Theme(string name, string resourcePath)
            : this(name, resourcePath, null, null, null, null)
        {
        }

        public Theme(string name, string resourcePath, string category)
            : this(name, resourcePath, category, null, null, null)
        {
        }

        /// <summary>A theme named name whose resource dictionary is at resourcePath (a pack path).</summary>
        public Theme(string name, string resourcePath, string category, Uri smallGlyph, Uri largeGlyph, Uri svgGlyph)
        {
            this.Name = name;
            this.FullName = name;
            this.ResourcePath = resourcePath;
            this.Category = category;
        }

        public string ResourcePath { get; private set; }

        public string Name { get; private set; }

        public string FullName { get; set; }

        public string AssemblyName { get; set; }

        public string Category { get; private set; }

        public static IEnumerable<Theme> Themes
        {
            get { return themes.AsReadOnly(); }
        }

        public static void RegisterTheme(Theme theme)
        {
            if (theme == null) throw new ArgumentNullException("theme");
            if (themes.Exists(t => t.Name == theme.Name))
            {
                throw new ArgumentException("A theme with the name " + theme.Name + " is already registered.");
            }
            themes.Add(theme);
        }

        public static Theme FindTheme(string name)
        {
            return themes.Find(t => t.Name == name);
        }
    }

    /// <summary>The theme the whole application uses, by name.</summary>
    public static class ApplicationThemeHelper
    {
        public static string ApplicationThemeName { get; set; }
    }

    /// <summary>How grid columns are sized to their content.</summary>
    public enum BestFitMode
    {
        Default,
        AllRows,
        VisibleRows,
        DistinctValues,
        Smart
    }
}

namespace DevExpress.Xpf.Core.Native
{
    public static class LayoutHelper
    {
        /// <summary>Finds a descendant (visual or logical) of the element with the given name.</summary>
        public static FrameworkElement FindElementByName(FrameworkElement treeRoot, string name)
        {
            if (treeRoot == null) return null;
            if (treeRoot.Name == name) return treeRoot;

            int count = VisualTreeHelper.GetChildrenCount(treeRoot);
            for (int i = 0; i < count; i++)
            {
                var found = FindElementByName(VisualTreeHelper.GetChild(treeRoot, i) as FrameworkElement, name);
                if (found != null) return found;
            }
            foreach (object child in LogicalTreeHelper.GetChildren(treeRoot))
            {
                var found = FindElementByName(child as FrameworkElement, name);
                if (found != null) return found;
            }
            return null;
        }
    }
}
