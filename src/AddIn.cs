/*
 * Plugs the acoustic-emission view into the host application's ribbon. LoadAddIn builds a tab with
 * three buttons, and the host later asks CreateControl for the view by its type GUID. GetForm
 * creates a single Form1 lazily, and the buttons and CreateControl all share it. Show docks that
 * form. Export writes the form's processed block results for each active channel to a
 * tab-separated text file. Analyze opens a recorded trace file and installs it as the current
 * system through AESystemHolder, which disposes the previous one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Elsys.AddIn;
using Elsys.AddIn.Host;
using Elsys.Controls;
using Elsys.Experiment;
using Elsys.HdfFiles;
using Elsys.Interfaces.Layout;

namespace AcousticEmissionPlugin
{
    /// <summary>
    /// Exported through MEF as an IAddIn. The metadata names the add-in and gives the minimum host
    /// version it expects.
    /// </summary>
    [Guid("D7BF7478-9ED3-4760-ABEA-703A80804AB6")]
    [Export(typeof(IAddIn))]
    [ExportMetadata("Name", "AE-Plugin")]
    [ExportMetadata("ProductName", "TranAX")]
    [ExportMetadata("MinVersion", "4.1.1.2054")]
    public class AddIn : IAddIn, IDisposable
    {
        #region Fields

        private RibbonTab _aeTab;
        private RibbonPanel _aePanel;
        private RibbonButton _rbtShowAePlugin;
        private RibbonButton _rbtExportData;
        private RibbonButton _rbtAnalyzeFile;
        private Form1 _form;
       
        /// <summary>
        /// Filled in by MEF composition. LoadAddIn and the show button do nothing while it is null.
        /// </summary>
        [Import(typeof(IHost))]
        private IHost _host;

        #endregion                

        #region Properties

        public IHost Host
        {
            get { return _host; }
        }

        #endregion

        #region Event Methods                

        /// <summary>
        /// Asks the host to dock the shared form as a single window, described by the AddIn and
        /// Form1 types.
        /// </summary>
        private void _rbtShowAePlugin_Click(object sender, EventArgs e)
        {
            if (Host != null)
            {
                Host.CreateSingleDockableWindow(
                    ResAcousticEmission.AcousticEmissionPlugin,
                    GetForm(),
                    _host.GetCustomDescription(typeof(AddIn), typeof (Form1)));
            }

        }

        private void _rbtExportData_Click(object sender, EventArgs e)
        {
            
            Form1 aeForm = GetForm();
            // Holds the form's per-channel results. Active channels with no entry here are skipped
            // when writing.
            ConcurrentDictionary<IAEChannel, List<BlockData>> blockInfos = aeForm.BlocksProcessed;

            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Filter = "Text File (*.txt)|*.txt";
                if (sfd.ShowDialog(aeForm) == DialogResult.OK)
                {
                    // The StreamWriter overwrites any existing file at the chosen path.
                    using (StreamWriter fw = new StreamWriter(sfd.FileName))
                    {
                        // Loops over the active inputs rather than the dictionary, so only active
                        // channels are written, in the order GetActiveInputs returns them. Each
                        // section is a channel line, a column header line, then one tab-separated
                        // row per block: number, start time, trigger time, energy.
                        foreach (IAEChannel channel in aeForm.GetActiveInputs())
                        {
                            if (blockInfos.ContainsKey(channel))
                            {
                                List<BlockData> channelDataBlks = blockInfos[channel];
                                // A null name is written as empty, so the channel line still
                                // appears.
                                fw.WriteLine("Channel: " + (channel.Name ?? ""));
                                fw.WriteLine("Blk No\tStart Time\tTrigger Time [s]\tEnergy");

                                foreach (BlockData data in channelDataBlks)
                                {
                                    fw.WriteLine($"{data.BlockNr}\t{data.DateTime}\t{data.TriggerTime}\t{data.Energy}");
                                }
                            }
                        }
                    }
                }
            }
        }

        private void _rbtAnalyzeFile_Click(object sender, EventArgs e)
        {
            Form1 aeForm = GetForm();
            
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                string filter = ExperimentHandle.CombineFileFilters(true, "Trace File (*.tpc5)|*.tpc5", 
                    "BDF File (*.bdf)|*.bdf");

                openFileDialog.Filter = filter;
                openFileDialog.FilterIndex = 3;

                if (openFileDialog.ShowDialog(aeForm) == DialogResult.OK)
                {
                    // The handle is passed to FileChannelSystem, which owns it from then on. The
                    // handle is disposed when that system is later replaced in AESystemHolder.
                    Tpc5FileReadHandle handle =
                        Tpc5FileManager.OpenFileForRead(openFileDialog.FileName, false, null, false);
                    
                    // Setting System disposes the previously held system and raises SystemChanged.
                    AESystemHolder.Instance.System = new FileChannelSystem(handle);                                      
                }
            }
        }        

        #endregion

        #region Methods

        public void Dispose()
        {            
        }

        /// <summary>
        /// Builds the ribbon UI only once the host is present. The tab is kept in a field so
        /// RemoveAddIn can remove the same instance later.
        /// </summary>
        public void LoadAddIn()
        {
            if (Host != null)
            {
                _aeTab = new RibbonTab {Text = ResAcousticEmission.AcousticEmissionPlugin};
               
                _aePanel = new RibbonPanel {Text = "Controls"};
                _aeTab.Panels.Add(_aePanel);

                _rbtShowAePlugin = new RibbonButton
                {
                    Text = "AE Plugin",
                    Image = ResAcousticEmission.AcousticEmission_32x32,
                    SmallImage = ResAcousticEmission.AcousticEmission_16x16,                    
                };

                _rbtShowAePlugin.Click += _rbtShowAePlugin_Click;

                _rbtExportData = new RibbonButton
                {
                    Text = "Export Data",
                    Image = ResAcousticEmission.ExportTraces_32x32,
                    SmallImage = ResAcousticEmission.ExportTraces_16x16
                };

                _rbtExportData.Click += _rbtExportData_Click;

                _rbtAnalyzeFile = new RibbonButton()
                {
                    Text = "Analyze File",
                    Image = ResAcousticEmission.LoadFile_32x32,
                    SmallImage = ResAcousticEmission.LoadFile_16x16,
                };

                _rbtAnalyzeFile.Click += _rbtAnalyzeFile_Click;
                

                _aePanel.Items.Add(_rbtShowAePlugin);   
                _aePanel.Items.Add(_rbtExportData);
                _aePanel.Items.Add(_rbtAnalyzeFile);

                Host.Ribbon.Tabs.Add(_aeTab);
            }
                        
        }

        /// <summary>
        /// Lazily creates the one Form1 shared by the ribbon buttons and CreateControl, passing
        /// this add-in to it.
        /// </summary>
        Form1 GetForm()
        {
            if (_form == null)
            {
                _form = new Form1(this);
            }

            return _form;
        }

        public void RemoveAddIn()
        {
            Host.Ribbon.Tabs.Remove(_aeTab);
        }

        /// <summary>
        /// Restores the view by uid. Only the default string form of Form1's type GUID matches:
        /// lowercase and hyphenated, compared case-sensitively. Any other uid yields a null control
        /// and a null title.
        /// </summary>
        public Control CreateControl(string uid, out string title)
        {
            if (uid.Equals(typeof(Form1).GUID.ToString()))
            {
                Form1 form = GetForm();

                title = ResAcousticEmission.AcousticEmissionPlugin;

                return form;
            }

            title = null;

            return null;
        } 

       /// <summary>
       /// Also applies a saved layout. The XML reaches SetXmlLayout only when the control
       /// implements ICustomerLayout, with an empty string as the first argument. An unknown uid
       /// still returns null.
       /// </summary>
       public Control CreateControl(string uid, out string title, string xmlLayout)
       {
           Control control = CreateControl(uid, out title);

           if (control == null)
               return null;

           if (control is ICustomerLayout)
           {
               ((ICustomerLayout)control).SetXmlLayout("", xmlLayout);
           }

           return control;

           
       }

        #endregion
    }
}
