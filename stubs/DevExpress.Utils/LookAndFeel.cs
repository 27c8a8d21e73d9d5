// Stand-in for DevExpress.LookAndFeel and DevExpress.Skins (DevExpress 19.1): no registry serves
// DevExpress and Mono has none. Skins and look-and-feel settings are recorded and reported back, and
// the registered skin assemblies are listed; they change nothing visible on the Windows Forms controls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin, Default = Skin }

    /// <summary>The look of a control: a style and a skin name, or those of the default look and feel.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class UserLookAndFeel
    {
        static readonly UserLookAndFeel defaultLookAndFeel = new UserLookAndFeel(null) { useDefaultLookAndFeel = false, skinName = Skins.SkinManager.DefaultSkinName };

        string skinName;
        LookAndFeelStyle style = LookAndFeelStyle.Skin;
        bool useDefaultLookAndFeel = true;
        bool useWindowsXPTheme;

        public UserLookAndFeel(object owner) { Owner = owner; }

        /// <summary>The application-wide look and feel that controls follow while UseDefaultLookAndFeel is on.</summary>
        public static UserLookAndFeel Default { get { return defaultLookAndFeel; } }

        public object Owner { get; private set; }

        /// <summary>The look and feel in force: this one, or the default one while UseDefaultLookAndFeel is on.</summary>
        public UserLookAndFeel ActiveLookAndFeel { get { return useDefaultLookAndFeel && this != defaultLookAndFeel ? defaultLookAndFeel : this; } }

        public string SkinName { get { return skinName; } set { skinName = value; OnChanged(); } }
        public LookAndFeelStyle Style { get { return style; } set { style = value; OnChanged(); } }
        public bool UseDefaultLookAndFeel { get { return useDefaultLookAndFeel; } set { useDefaultLookAndFeel = value; OnChanged(); } }
        public bool UseWindowsXPTheme { get { return useWindowsXPTheme; } set { useWindowsXPTheme = value; OnChanged(); } }

        /// <summary>Selects a skin by name and makes this look and feel follow it.</summary>
        public void SetSkinStyle(string skinName)
        {
            this.skinName = skinName;
            style = LookAndFeelStyle.Skin;
            useWindowsXPTheme = false;
            if (this != defaultLookAndFeel) useDefaultLookAndFeel = false;
            OnChanged();
        }

        public void SetStyle(LookAndFeelStyle style, bool useWindowsXPTheme, bool useDefaultLookAndFeel)
        {
            this.style = style;
            this.useWindowsXPTheme = useWindowsXPTheme;
            this.useDefaultLookAndFeel = useDefaultLookAndFeel;
            OnChanged();
        }

        public void SetStyle(LookAndFeelStyle style, bool useWindowsXPTheme, bool useDefaultLookAndFeel, string skinName)
        {
            this.skinName = skinName;
            SetStyle(style, useWindowsXPTheme, useDefaultLookAndFeel);
        }

        public void SetUltraFlatStyle() { SetStyle(LookAndFeelStyle.UltraFlat, false, false); }

        public void Assign(UserLookAndFeel source)
        {
            if (source == null) return;
            skinName = source.skinName; style = source.style;
            useDefaultLookAndFeel = source.useDefaultLookAndFeel; useWindowsXPTheme = source.useWindowsXPTheme;
            OnChanged();
        }

        /// <summary>Look-and-feel changes show nothing different on the Windows Forms controls.</summary>
        void OnChanged() { }
    }
}

namespace DevExpress.Skins
{
    /// <summary>A skin that a skin assembly provides: its name and where its resources start.</summary>
    public class SkinContainer
    {
        internal SkinContainer(string skinName) { SkinName = skinName; }
        public string SkinName { get; private set; }
        public override string ToString() { return SkinName; }
    }

    public class SkinContainerCollection : ReadOnlyCollection<SkinContainer>
    {
        internal SkinContainerCollection(IList<SkinContainer> list) : base(list) { }
        public SkinContainer this[string name] { get { return this.FirstOrDefault(s => s.SkinName == name); } }
    }

    /// <summary>The skins the application knows: the stand-in's own plain one and those of the registered assemblies.</summary>
    public class SkinManager
    {
        /// <summary>Name of the plain look the stand-in controls have when no other skin is chosen.</summary>
        public const string DefaultSkinName = "DevExpress Style";

        readonly List<SkinContainer> skins = new List<SkinContainer>();

        SkinManager()
        {
            skins.Add(new SkinContainer(DefaultSkinName));
            Skins = new SkinContainerCollection(skins);
        }

        public static SkinManager Default { get; } = new SkinManager();

        public SkinContainerCollection Skins { get; private set; }

        /// <summary>Skinned form frames; accepted, the forms keep their Windows Forms frames.</summary>
        public static void EnableFormSkins() { }

        /// <summary>
        /// Registers the skins a skin assembly describes. A skin assembly describes its skins with public
        /// classes whose string[] properties named SkinInfo... hold { skin name, resource prefix }.
        /// A skin already known by that name is not added twice.
        /// </summary>
        public void RegisterAssembly(Assembly assembly)
        {
            if (assembly == null) throw new ArgumentNullException(nameof(assembly));
            foreach (Type type in assembly.GetExportedTypes())
            {
                if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) continue;
                PropertyInfo[] infos = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.Name.StartsWith("SkinInfo", StringComparison.Ordinal) && p.PropertyType == typeof(string[]) && p.GetIndexParameters().Length == 0)
                    .ToArray();
                if (infos.Length == 0) continue;
                object description = Activator.CreateInstance(type);
                foreach (PropertyInfo info in infos.OrderBy(p => p.Name, StringComparer.Ordinal))
                {
                    string[] value = (string[])info.GetValue(description, null);
                    if (value == null || value.Length == 0 || string.IsNullOrEmpty(value[0])) continue;
                    if (skins.Any(s => s.SkinName == value[0])) continue;
                    skins.Add(new SkinContainer(value[0]));
                }
            }
        }
    }
}
