// The AE window: channel list, block analysis and the results that export and formulas read.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using AcousticEmissionPlugin.Layout;
using Elsys.Interfaces.Layout;

namespace AcousticEmissionPlugin
{
    /// <summary>
    /// The AE window: lists the active inputs of the current AE system, analyses the blocks of the
    /// checked ones and holds the results that the export and the formulas read. The fixed GUID is
    /// the uid under which a saved layout restores it.
    /// </summary>
    [Guid("F2053EF1-D637-4D2B-B13D-B9C550045AD7")]
    public partial class Form1 : Form, ICustomerLayout
    {
        #region Fields

        private AEPluginLayout _layout = new AEPluginLayout();
        private IList<IAEChannel> _activeInputs = new List<IAEChannel>();
        private readonly Dictionary<IAEChannel, int> _nextBlock = new Dictionary<IAEChannel, int>();
        private readonly BindingList<ScalarRow> _rows = new BindingList<ScalarRow>();

        #endregion

        #region Constructor

        public Form1()
        {
            InitializeComponent();
            MainForm = this;
            dgvScalars.DataSource = _rows;

            if (AESystemHolder.Instance.System == null)
            {
                AESystemHolder.Instance.System = new TpcChannelSystem();
            }

            AESystemHolder.Instance.SystemChanged += AESystemHolder_SystemChanged;
            RebuildChannels();
        }

        public Form1(AddIn addIn) : this()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The AE window created last; the formulas read its results.
        /// </summary>
        public static Form1 MainForm { get; private set; }

        /// <summary>
        /// The analysed blocks of each channel, in the order they were analysed.
        /// </summary>
        public ConcurrentDictionary<IAEChannel, List<BlockData>> BlocksProcessed { get; } =
            new ConcurrentDictionary<IAEChannel, List<BlockData>>();

        #endregion

        #region Event Methods

        private void AESystemHolder_SystemChanged(object sender, EventArgs e)
        {
            RebuildChannels();
        }

        /// <summary>
        /// Keeps the layout's selected indices and the grid's rows in step with the checks.
        /// </summary>
        private void clbChannels_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            IAEChannel channel = ((ChannelItem)clbChannels.Items[e.Index]).Input;
            _layout.SelectedChannels.Remove(e.Index);
            _rows.Remove(_rows.FirstOrDefault(r => r.Input == channel));

            if (e.NewValue == CheckState.Checked)
            {
                _layout.SelectedChannels.Add(e.Index);
                var row = new ScalarRow(channel, 0, 0);
                UpdateRow(row);
                _rows.Add(row);
            }
        }

        private void dgvScalars_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.Value is IAEChannel channel)
            {
                e.Value = channel.Name;
            }
        }

        private void tmrAnalysis_Tick(object sender, EventArgs e)
        {
            AnalyzeBlocks();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The channels listed in the window: the active inputs of the current system.
        /// </summary>
        public IList<IAEChannel> GetActiveInputs()
        {
            return _activeInputs;
        }

        /// <summary>
        /// Applies the channel selection of a layout saved as the XmlSerializer form of
        /// AEPluginLayout; an empty layout applies nothing.
        /// </summary>
        public void SetXmlLayout(string name, string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return;

            _layout = (AEPluginLayout)new XmlSerializer(typeof(AEPluginLayout)).Deserialize(new StringReader(xml));
            ApplyChecks();
        }

        /// <summary>
        /// Analyses every block of each checked channel not yet looked at. A block's energy is the
        /// sum of v * v / sample rate from its trigger sample to its end; ECR dual blocks are
        /// skipped.
        /// </summary>
        public void AnalyzeBlocks()
        {
            IAESystem system = AESystemHolder.Instance.System;
            if (system != null && system.GetAllInputs(true) != _activeInputs)
            {
                RebuildChannels();
            }

            foreach (ScalarRow row in _rows)
            {
                IAEChannel channel = row.Input;
                List<BlockData> blocks = BlocksProcessed.GetOrAdd(channel, c => new List<BlockData>());
                _nextBlock.TryGetValue(channel, out int blockNr);

                for (; blockNr < channel.NrOfRecordedBlocks; blockNr++)
                {
                    IAEBlock block = channel.GetBlock(blockNr);
                    if (block.IsEcrDual)
                        continue;

                    double[] data = block.GetData(DataConvertType.Volt);
                    double energy = 0;
                    for (long i = block.TriggerSample; i < data.Length; i++)
                    {
                        energy += data[i] * data[i] / block.SampleRateHertz;
                    }

                    double accEnergy = energy + (blocks.Count > 0 ? blocks[blocks.Count - 1].AccEnergy : 0);
                    blocks.Add(new BlockData(block.BlockNumber, block.StartTime, block.TriggerTimeSeconds, energy, accEnergy));
                }

                _nextBlock[channel] = blockNr;
                UpdateRow(row);
            }
        }

        /// <summary>
        /// Sets the row's energy to the channel's accumulated energy and its hit rate to the number
        /// of blocks per second between the first and the last trigger.
        /// </summary>
        private void UpdateRow(ScalarRow row)
        {
            if (!BlocksProcessed.TryGetValue(row.Input, out List<BlockData> blocks) || blocks.Count == 0)
                return;

            double time = blocks[blocks.Count - 1].TriggerTime - blocks[0].TriggerTime;
            row.Energy = blocks[blocks.Count - 1].AccEnergy;
            row.HitRate = time > 0 ? blocks.Count / time : 0;
        }

        /// <summary>
        /// Lists the current system's active inputs afresh, drops the results of the old list and
        /// checks the layout's indices again.
        /// </summary>
        private void RebuildChannels()
        {
            IAESystem system = AESystemHolder.Instance.System;
            _activeInputs = system?.GetAllInputs(true) ?? new List<IAEChannel>();
            BlocksProcessed.Clear();
            _nextBlock.Clear();
            _rows.Clear();
            clbChannels.Items.Clear();
            foreach (IAEChannel channel in _activeInputs)
            {
                clbChannels.Items.Add(new ChannelItem(channel));
            }

            ApplyChecks();
            lblSource.Text = system != null && system.IsValid ? $"{system.Source}: {system.NrOfBlks} blocks" : "";
        }

        /// <summary>
        /// Checks the listed channels whose indices the layout holds; indices beyond the list stay
        /// in the layout for a longer list.
        /// </summary>
        private void ApplyChecks()
        {
            var selected = new List<int>(_layout.SelectedChannels);
            for (int i = 0; i < clbChannels.Items.Count; i++)
            {
                clbChannels.SetItemChecked(i, selected.Contains(i));
            }

            _layout.SelectedChannels = selected;
        }

        #endregion
    }
}
