// Stand-in for the host program: loads the add-ins of its folder with MEF, shows their ribbon tabs,
// docks their windows, evaluates formula calls and restores a window from a saved layout.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Elsys.AddIn;
using Elsys.AddIn.Host;
using Elsys.Controls;
using Elsys.FormulaInterface;

namespace StandInHost
{
    public class HostForm : Form, IHost
    {
        #region Fields

        private readonly TabControl _windows = new TabControl { Dock = DockStyle.Fill };
        private readonly TextBox _formula = new TextBox { Dock = DockStyle.Left, Width = 400 };
        private readonly Label _result = new Label { Dock = DockStyle.Fill };

        #endregion

        #region Constructor

        /// <summary>
        /// Loads the add-ins; with a window uid and a layout file as arguments, restores that
        /// window as a saved workspace does.
        /// </summary>
        public HostForm(string[] args)
        {
            Text = "Host (stand-in)";
            Width = 900;
            Height = 600;
            var ribbon = new TabControl { Dock = DockStyle.Top, Height = 70 };
            var evaluate = new Button { Text = "=", Dock = DockStyle.Left, Width = 40 };
            evaluate.Click += (s, e) => _result.Text = Evaluate(_formula.Text)?.ToString() ?? "unknown function";
            var formulaBar = new Panel { Dock = DockStyle.Top, Height = 24 };
            formulaBar.Controls.AddRange(new Control[] { _result, evaluate, _formula });
            Controls.AddRange(new Control[] { _windows, formulaBar, ribbon });

            // The add-ins are built as .exe files here.
            var container = new CompositionContainer(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "*.exe"));
            container.ComposeExportedValue<IHost>(this);
            AddIns = container.GetExportedValues<IAddIn>().ToList();
            AddIns.ForEach(a => a.LoadAddIn());

            foreach (RibbonTab tab in Ribbon.Tabs)
            {
                var page = new TabPage(tab.Text);
                foreach (RibbonPanel panel in tab.Panels)
                {
                    var strip = new ToolStrip();
                    strip.Items.Add(new ToolStripLabel(panel.Text));
                    strip.Items.AddRange(panel.Items.ToArray());
                    page.Controls.Add(strip);
                }

                ribbon.TabPages.Add(page);
            }

            foreach (IAddIn addIn in args.Length == 2 ? AddIns : new List<IAddIn>())
            {
                Control control = addIn.CreateControl(args[0], out string title, File.ReadAllText(args[1]));
                if (control != null)
                {
                    CreateSingleDockableWindow(title, control, GetCustomDescription(addIn.GetType(), control.GetType()));
                }
            }
        }

        #endregion

        #region Properties

        public Ribbon Ribbon { get; } = new Ribbon();

        public List<IAddIn> AddIns { get; }

        #endregion

        #region Methods

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new HostForm(args));
        }

        /// <summary>
        /// Docks the control under the title; asked again for the same title, shows the one it has.
        /// </summary>
        public void CreateSingleDockableWindow(string title, Control control, string description)
        {
            TabPage page = _windows.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Text == title);
            if (page == null)
            {
                page = new TabPage(title) { ToolTipText = description };
                if (control is Form form)
                {
                    form.TopLevel = false;
                    form.FormBorderStyle = FormBorderStyle.None;
                }

                control.Dock = DockStyle.Fill;
                page.Controls.Add(control);
                control.Show();
                _windows.TabPages.Add(page);
            }

            _windows.SelectedTab = page;
        }

        public string GetCustomDescription(Type addInType, Type controlType)
        {
            return $"{controlType.FullName} of {addInType.FullName}";
        }

        /// <summary>
        /// Evaluates a call such as <c>aeGetValue("1", 0)</c> with the formula function of that name
        /// (any case) of the loaded add-ins; quoted arguments are strings, the others numbers.
        /// Null when no function has the name.
        /// </summary>
        public IpValue Evaluate(string formula)
        {
            Match call = Regex.Match(formula, @"^\s*(\w+)\s*\((.*)\)\s*$");
            TFuncRec function = AddIns.SelectMany(a => a.GetType().Assembly.GetTypes())
                .Where(t => t.IsSubclassOf(typeof(AbstractMathFunction)) && !t.IsAbstract)
                .SelectMany(t => ((AbstractMathFunction)Activator.CreateInstance(t)).Functions)
                .FirstOrDefault(f => call.Success && string.Equals(f.Name, call.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
            if (function == null)
                return null;

            IpValue[] args = Regex.Matches(call.Groups[2].Value, "\"([^\"]*)\"|[^,\\s]+").Cast<Match>()
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : (IpValue)double.Parse(m.Value, CultureInfo.InvariantCulture))
                .ToArray();
            return function.Function(null, "", args);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            foreach (IAddIn addIn in AddIns)
            {
                addIn.RemoveAddIn();
                (addIn as IDisposable)?.Dispose();
            }

            base.OnFormClosed(e);
        }

        #endregion
    }
}
