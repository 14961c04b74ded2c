// Tests of the AE window's jobs: analysing a trace file and a live device, restoring a layout, and
// the holder of the current AE system.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AcousticEmissionPlugin;
using Elsys.HdfFiles;
using Elsys.TpcAccess;
using Elsys.TpcAccess.Enumerations;
using Elsys.TransPC.Devices;
using Elsys.TransPC.Devices.Api2;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AcousticEmissionPlugin.Tests
{
    public partial class AeWindowTests : IDisposable
    {
        /// <summary>
        /// Channel A: block 0 has another sample rate than block 1, so it is the ECR dual block.
        /// Channel B is scaled by 10, which the raw values used for the energy ignore.
        /// </summary>
        public const string TraceFile = @"# two channels
channel A 1
block 2026-01-01T00:00:00Z 1 0.0 0 9 9
block 2026-01-01T00:00:01Z 4 1.0 0 1 1
block 2026-01-01T00:00:02Z 4 2.0 1 5 2 2
channel B 10
block 2026-01-01T00:00:00Z 4 0.25 0 1 2
";

        public static IAESystem OpenTrace(string text)
        {
            // Writes the text to a fresh temporary file and opens it for reading, so each call
            // gives a separate system over its own copy.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return new FileChannelSystem(Tpc5FileManager.OpenFileForRead(path, false, null, false));
        }

        /// <summary>
        /// Installs the sample trace as the current system before the window is built, checks both
        /// listed channels and runs the analysis, so the returned window holds results for A and B.
        /// The host tests also call it.
        /// </summary>
        public static Form1 AnalyzedTrace()
        {
            AESystemHolder.Instance.System = OpenTrace(TraceFile);
            var form = new Form1();
            CheckedListBox channels = form.Controls.OfType<CheckedListBox>().Single();
            channels.SetItemChecked(0, true);
            channels.SetItemChecked(1, true);
            form.AnalyzeBlocks();
            return form;
        }

        /// <summary>
        /// xUnit calls this after every test. It resets the static holders and the main window,
        /// which all tests share, so no system, device or window leaks into the next test.
        /// </summary>
        public void Dispose()
        {
            Form1.MainForm?.Dispose();
            AESystemHolder.Instance.System = null;
            TpcSystemHolder.TheTpcSystem.Devices.Clear();
        }

        [Fact]
        public void AnalyzeTraceFile()
        {
            Form1 form = AnalyzedTrace();

            // Three blocks are read for A, but only blocks 1 and 2 come out, because block 0 is
            // the dual block. The accumulated energy is the running sum: 0.5, then 0.5 + 2.0 =
            // 2.5.
            var a = form.BlocksProcessed[form.GetActiveInputs()[0]];
            Assert.Equal(new[] { 1, 2 }, a.Select(b => b.BlockNr));
            Assert.Equal(new[] { 1.0, 2.0 }, a.Select(b => b.TriggerTime));
            Assert.Equal(new[] { 0.5, 2.0 }, a.Select(b => b.Energy));
            Assert.Equal(new[] { 0.5, 2.5 }, a.Select(b => b.AccEnergy));
            Assert.Equal(new[] { 1.25 }, form.BlocksProcessed[form.GetActiveInputs()[1]].Select(b => b.Energy));

            // Each grid row pairs a channel name with the numbers in cells 1 and 2, and A's row
            // comes first.
            DataGridView grid = form.Controls.OfType<DataGridView>().Single();
            Assert.Equal("A", grid.Rows[0].Cells[0].FormattedValue);
            Assert.Equal(new object[] { 2.0, 2.5, 0.0, 1.25 },
                grid.Rows.Cast<DataGridViewRow>().SelectMany(r => new[] { r.Cells[1].Value, r.Cells[2].Value }));

            // Replacing the holder's system must leave the window with no active inputs, so no
            // channel of the old system is kept.
            AESystemHolder.Instance.System = OpenTrace("BDF\0\u0001binary");
            Assert.Empty(form.GetActiveInputs());
        }

        [Fact]
        public void AnalyzeLiveDevice()
        {
            var device = new Device { DeviceIndex = 1 };
            var board = new Board { BoardAddress = 2, ClusterNumber = 3 };
            device.Boards.Add(board);
            // The key 3 matches the board's cluster number, which puts this board into ECR dual
            // mode. As a result, only two of the three recorded blocks give an energy.
            TpcSystemHolder.TheTpcSystem.OperationModes[3] = TimeBaseMode.ECRDual;
            var active = new Input { Device = device, Board = board, InputIndex = 0 };
            active.AmplifierSettings.InputMode = InputMode.Active;
            board.Inputs.Add(active);
            board.Inputs.Add(new Input { Device = device, Board = board, InputIndex = 1 });
            for (int i = 0; i < 3; i++)
            {
                var block = new RecordedDataBlock { BlockNumber = i, Input = active };
                block.TMetaData.SampleRateHertz = 2;
                block.TMetaData.TriggerTimeSeconds = i;
                block.Data[DataType.TestSignal] = new double[] { i, 1 };
                active.RecordedBlocks.Add(block);
            }

            TpcSystemHolder.Connect(device);
            AESystemHolder.Instance.System = new TpcChannelSystem();
            var form = new Form1();
            // The layout checks list index 0 before the analysis, so only that channel is
            // analysed.
            form.SetXmlLayout("", "<AEPluginLayout><SelectedChannels><int>0</int></SelectedChannels></AEPluginLayout>");
            form.AnalyzeBlocks();

            IAEChannel channel = Assert.Single(form.GetActiveInputs());
            Assert.Equal("121", channel.Name);
            Assert.Equal(new[] { 1.0, 2.5 }, form.BlocksProcessed[channel].Select(b => b.Energy));

            // A new device makes the system rebuild its lists; the window lists the new channel
            // objects, checks index 0 again and analyses them afresh.
            TpcSystemHolder.Connect(new Device { DeviceIndex = 2 });
            form.AnalyzeBlocks();
            IAEChannel rebuilt = Assert.Single(form.GetActiveInputs());
            Assert.NotSame(channel, rebuilt);
            // After the rebuild only the new channel object holds results. Its accumulated energy
            // is 1.0, then 1.0 + 2.5 = 3.5, so the sums start again from zero.
            Assert.Equal(new[] { 1.0, 3.5 }, Assert.Single(form.BlocksProcessed).Value.Select(b => b.AccEnergy));
        }

        [Fact]
        public void RestoreLayout()
        {
            AESystemHolder.Instance.System = OpenTrace(TraceFile);
            const string xml = "<AEPluginLayout><SelectedChannels><int>1</int></SelectedChannels></AEPluginLayout>";

            // The add-in builds the window only for the window type's GUID, passed as a string,
            // and restores the checked channels from the XML. An empty GUID yields null.
            var form = Assert.IsType<Form1>(new AddIn().CreateControl(typeof(Form1).GUID.ToString(), out string title, xml));

            Assert.Equal("Acoustic Emission (Plugin)", title);
            Assert.Equal(new[] { 1 }, form.Controls.OfType<CheckedListBox>().Single().CheckedIndices.Cast<int>());
            Assert.Null(new AddIn().CreateControl(Guid.Empty.ToString(), out title, xml));
        }

        [Fact]
        public void HolderDisposesReplacedSystem()
        {
            IAESystem first = OpenTrace(TraceFile);
            AESystemHolder.Instance.System = first;
            int raised = 0;
            EventHandler count = (s, e) => raised++;
            AESystemHolder.Instance.SystemChanged += count;

            // Assigning the system already held neither raises the event nor invalidates that
            // system.
            AESystemHolder.Instance.System = first;
            Assert.Equal(0, raised);
            Assert.True(first.IsValid);

            // A different system raises the event once and invalidates the one it replaces. The
            // handler is removed before the checks, so the shared holder keeps no reference to
            // this test's counter.
            AESystemHolder.Instance.System = OpenTrace(TraceFile);
            AESystemHolder.Instance.SystemChanged -= count;
            Assert.Equal(1, raised);
            Assert.False(first.IsValid);
        }
    }
}
