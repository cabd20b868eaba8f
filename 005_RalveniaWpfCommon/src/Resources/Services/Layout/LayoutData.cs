using System;
using System.Xml.Linq;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;

namespace Ralvenia.Wpf.Common.Resources.Services.Layout
{
    /// <summary>
    /// One saved IDE layout: the docking arrangement of the dock site, the ribbon mode and whether
    /// the data logger is shown. It is stored as a small XML document.
    /// </summary>
    public class LayoutData
    {
        public string DockSiteLayout { get; private set; }
        public bool ShowClassicRibbonBar { get; private set; }
        public bool ShowDataLogger { get; private set; }

        /// <summary>Captures the current layout of the dock site.</summary>
        public LayoutData(DockSite dockSite, bool showClassicRibbonBar, bool showDataLogger)
            : this(new DockSiteLayoutSerializer().SaveToString(dockSite), showClassicRibbonBar, showDataLogger)
        {
        }

        private LayoutData(string dockSiteLayout, bool showClassicRibbonBar, bool showDataLogger)
        {
            DockSiteLayout = dockSiteLayout;
            ShowClassicRibbonBar = showClassicRibbonBar;
            ShowDataLogger = showDataLogger;
        }

        /// <summary>Applies the docking arrangement to the dock site.</summary>
        public void ApplyTo(DockSite dockSite)
        {
            if (!string.IsNullOrEmpty(DockSiteLayout))
            {
                new DockSiteLayoutSerializer().LoadFromString(DockSiteLayout, dockSite);
            }
        }

        public string Save()
        {
            var root = new XElement("Layout",
                new XAttribute(nameof(ShowClassicRibbonBar), ShowClassicRibbonBar),
                new XAttribute(nameof(ShowDataLogger), ShowDataLogger),
                new XElement("DockSite", DockSiteLayout ?? string.Empty));
            return root.ToString();
        }

        public static LayoutData Load(string text)
        {
            XElement root = XElement.Parse(text);
            return new LayoutData(
                (string)root.Element("DockSite"),
                (bool?)root.Attribute(nameof(ShowClassicRibbonBar)) ?? false,
                (bool?)root.Attribute(nameof(ShowDataLogger)) ?? false);
        }
    }
}
