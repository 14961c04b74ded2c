// Tests of the add-in as the stand-in host loads it: its ribbon and its formula functions.
using System.Linq;
using Elsys.Controls;
using StandInHost;
using Xunit;

namespace AcousticEmissionPlugin.Tests
{
    public partial class AeWindowTests
    {
        [Fact]
        public void HostLoadsRibbonAndDocksWindow()
        {
            // Starts the host with no command-line arguments, which loads the add-in and its
            // ribbon.
            using (var host = new HostForm(new string[0]))
            {
                RibbonTab tab = Assert.Single(host.Ribbon.Tabs);
                Assert.Equal("Acoustic Emission (Plugin)", tab.Text);
                RibbonPanel panel = Assert.Single(tab.Panels);
                Assert.Equal("Controls", panel.Text);
                Assert.Equal(new[] { "AE Plugin", "Export Data", "Analyze File" }, panel.Items.Select(b => b.Text));

                // Clicking the first button opens the window, which ends up inside a container
                // titled with the add-in's name.
                panel.Items[0].PerformClick();
                Assert.Equal("Acoustic Emission (Plugin)", Form1.MainForm.Parent.Text);

                // Removing the add-in also takes its tab off the ribbon.
                host.AddIns.Single().RemoveAddIn();
                Assert.Empty(host.Ribbon.Tabs);
            }
        }

        [Fact]
        public void HostEvaluatesFormulas()
        {
            using (var host = new HostForm(new string[0]))
            {
                // Runs the shared trace analysis so the formulas below have results for channel A.
                AnalyzedTrace();
                const string first = "{blockNr: 1, triggerTime: 1, energy: 0.5, dateTime: 01/01/2026 00:00:01, accEnergy: 0.5}";
                const string second = "{blockNr: 2, triggerTime: 2, energy: 2, dateTime: 01/01/2026 00:00:02, accEnergy: 2.5}";

                // Function names and channel names match regardless of case. Index 0 is the first
                // processed block, which is block 1, because block 0 is skipped.
                Assert.Equal(first, host.Evaluate("aeGetValue(\"a\", 0)").ToString());
                Assert.Equal("[" + first + ", " + second + "]", host.Evaluate("AEGETVALUES(\"A\")").ToString());
                Assert.Equal(second, host.Evaluate("aeGetLastValue(\"A\")").ToString());
                // An unknown channel, or an index past the two results, gives NaN rather than an
                // error.
                Assert.Equal("NaN", host.Evaluate("aeGetValue(\"Z\", 0)").ToString());
                Assert.Equal("NaN", host.Evaluate("aeGetValue(\"A\", 2)").ToString());
            }
        }
    }
}
