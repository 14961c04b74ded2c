// Stand-in for the host's SDK: the add-in contracts, ribbon, layout and experiment helpers and the
// property-change base class, with only the members the add-in calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Elsys.Controls;

namespace Elsys.AddIn
{
    /// <summary>
    /// What the host calls on every add-in it loads.
    /// </summary>
    public interface IAddIn
    {
        void LoadAddIn();
        void RemoveAddIn();
        Control CreateControl(string uid, out string title, string xmlLayout);
    }
}

namespace Elsys.AddIn.Host
{
    /// <summary>
    /// What the host offers to its add-ins.
    /// </summary>
    public interface IHost
    {
        Ribbon Ribbon { get; }
        void CreateSingleDockableWindow(string title, Control control, string description);
        string GetCustomDescription(Type addInType, Type controlType);
    }
}

namespace Elsys.Controls
{
    public class Ribbon
    {
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();
    }

    public class RibbonTab
    {
        public string Text { get; set; }
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public string Text { get; set; }
        public List<RibbonButton> Items { get; } = new List<RibbonButton>();
    }

    public class RibbonButton : ToolStripButton
    {
        public Image SmallImage { get; set; }
    }
}

namespace Elsys.Interfaces.Layout
{
    /// <summary>
    /// A control whose state the host saves and restores as XML.
    /// </summary>
    public interface ICustomerLayout
    {
        void SetXmlLayout(string name, string xml);
    }
}

namespace Elsys.Experiment
{
    public static class ExperimentHandle
    {
        /// <summary>
        /// Joins dialog filters ("Text|patterns") into one filter string; with
        /// <paramref name="addAllSupported"/> an entry covering all their patterns comes first.
        /// </summary>
        public static string CombineFileFilters(bool addAllSupported, params string[] filters)
        {
            string patterns = string.Join(";", filters.Select(f => f.Split('|')[1]));
            IEnumerable<string> all = addAllSupported
                ? new[] { $"All Supported Files ({patterns})|{patterns}" }.Concat(filters)
                : filters;
            return string.Join("|", all);
        }
    }
}

namespace Elsys.Utils
{
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the field and raises PropertyChanged with the caller's property name when the value
        /// changed.
        /// </summary>
        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
