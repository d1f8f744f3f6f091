// Stand-in for DevExpress WinForms: appearances, tooltips, option enums and data-controller
// settings, kept to the members the project uses.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    /// <summary>
    /// Imitates DevExpress appearance, tooltip, data and bar settings as plain property holders.
    /// The static defaults (AppearanceObject.DefaultFont, ToolTipController.DefaultController,
    /// BarAndDockingController.Default) are single shared instances. TextOptions turns its two
    /// alignments into WinForms TextFormatFlags, always adding word wrap and treating Default as
    /// left and top.
    /// </summary>
    public enum DefaultBoolean { True, False, Default }

    public enum HorzAlignment { Default, Near, Center, Far }

    public enum VertAlignment { Default, Top, Center, Bottom }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }

        internal TextFormatFlags Flags
        {
            get
            {
                TextFormatFlags flags = TextFormatFlags.WordBreak;
                flags |= HAlignment == HorzAlignment.Center ? TextFormatFlags.HorizontalCenter : HAlignment == HorzAlignment.Far ? TextFormatFlags.Right : TextFormatFlags.Left;
                flags |= VAlignment == VertAlignment.Center ? TextFormatFlags.VerticalCenter : VAlignment == VertAlignment.Bottom ? TextFormatFlags.Bottom : TextFormatFlags.Top;
                return flags;
            }
        }
    }

    public class AppearanceOptions
    {
        public bool UseTextOptions { get; set; }
    }

    /// <summary>The look of a part of a control; DefaultFont is what new controls take.</summary>
    public class AppearanceObject
    {
        public static Font DefaultFont { get; set; } = Control.DefaultFont;

        public Color ForeColor { get; set; }
        public Font Font { get; set; }
        public TextOptions TextOptions { get; } = new TextOptions();
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }

    /// <summary>Rich tooltip content; the stand-in shows the plain ToolTip text.</summary>
    public class SuperToolTip
    {
    }

    public class ToolTipController
    {
        public static ToolTipController DefaultController { get; } = new ToolTipController();

        public AppearanceObject Appearance { get; } = new AppearanceObject();

        internal ToolTip ToolTip { get; } = new ToolTip();
    }
}

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }

    public static class CurrencyDataController
    {
        /// <summary>When set, bound data changed from other threads is not reported as an error.</summary>
        public static bool DisableThreadingProblemsDetection { get; set; }
    }
}

namespace DevExpress.XtraBars
{
    using DevExpress.Utils;

    public class BarAndDockingController
    {
        public static BarAndDockingController Default { get; } = new BarAndDockingController();

        public BarAppearances AppearancesBar { get; } = new BarAppearances();
    }

    public class BarAppearances
    {
        public Font ItemsFont { get; set; }
        public AppearanceObject MainMenu { get; } = new AppearanceObject();
        public AppearanceObject Bar { get; } = new AppearanceObject();
        public StateAppearances BarAppearance { get; } = new StateAppearances();
    }

    public class StateAppearances
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
        public AppearanceObject Hovered { get; } = new AppearanceObject();
        public AppearanceObject Pressed { get; } = new AppearanceObject();
    }
}
