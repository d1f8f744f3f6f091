// Stand-in for DevExpress WinForms: skins, registered from a skin assembly's SkinInfo1 and its
// resources, and the look and feel that picks the active one.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using DevExpress.LookAndFeel;

namespace DevExpress.Skins
{
    public class SkinImage
    {
        public Image Image { get; internal set; }
    }

    public class SkinElement
    {
        public SkinImage Image { get; } = new SkinImage();
    }

    public class Skin
    {
        internal readonly Dictionary<string, SkinElement> Elements = new Dictionary<string, SkinElement>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The element of that name, or null where the skin has none.</summary>
        public SkinElement this[string name] => Elements.TryGetValue(name, out SkinElement element) ? element : null;
    }

    public class SkinManager
    {
        public static SkinManager Default { get; } = new SkinManager();

        internal static bool FormSkinsEnabled { get; private set; }

        internal readonly Dictionary<string, Skin> Skins = new Dictionary<string, Skin>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Lets forms draw with the active skin.</summary>
        public static void EnableFormSkins()
        {
            FormSkinsEnabled = true;
        }

        /// <summary>
        /// Registers the skins of an assembly: each type's SkinInfo1 gives a skin name and a
        /// resource prefix, and every image resource under that prefix becomes the element named
        /// by the rest of its name (skin_x.Button.png is the element Button).
        /// </summary>
        public void RegisterAssembly(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes())
            {
                PropertyInfo info = type.GetProperty("SkinInfo1");
                if (info == null || !(info.GetValue(Activator.CreateInstance(type)) is string[] skinInfo) || skinInfo.Length < 2)
                {
                    continue;
                }

                Skin skin = new Skin();
                foreach (string resource in assembly.GetManifestResourceNames())
                {
                    if (!resource.StartsWith(skinInfo[1], StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    SkinElement element = new SkinElement();
                    using (Stream stream = assembly.GetManifestResourceStream(resource))
                    using (Image image = Image.FromStream(stream))
                    {
                        element.Image.Image = new Bitmap(image);
                    }
                    skin.Elements[Path.GetFileNameWithoutExtension(resource.Substring(skinInfo[1].Length))] = element;
                }
                Skins[skinInfo[0]] = skin;
            }
        }

        internal static Image ActiveImage(string element) => CommonSkins.GetSkin(UserLookAndFeel.Default)[element]?.Image.Image;
    }

    public static class CommonSkins
    {
        public const string SkinButton = "Button";

        /// <summary>
        /// The default skin, active while no registered skin is: as DevExpress's own default skin,
        /// it has a Button element, here with a blank placeholder image.
        /// </summary>
        private static readonly Skin DefaultSkin = NewDefaultSkin();

        /// <summary>The active skin of that look and feel; the default skin where none is registered.</summary>
        public static Skin GetSkin(UserLookAndFeel lookAndFeel)
        {
            return lookAndFeel.SkinName != null && SkinManager.Default.Skins.TryGetValue(lookAndFeel.SkinName, out Skin skin) ? skin : DefaultSkin;
        }

        private static Skin NewDefaultSkin()
        {
            Skin skin = new Skin();
            SkinElement button = new SkinElement();
            button.Image.Image = new Bitmap(16, 48);
            skin.Elements[SkinButton] = button;
            return skin;
        }
    }
}

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();

        internal string SkinName { get; private set; }

        public void SetSkinStyle(string skinName)
        {
            SkinName = skinName;
        }
    }
}

namespace DevExpress.UserSkins
{
    public static class BonusSkins
    {
        /// <summary>Registers the bonus skin library; the stand-in ships no bonus skins.</summary>
        public static void Register()
        {
        }
    }
}
