/*
 * Holds the plugin's data and display types and its Windows Forms entry point: BlockData is a
 * read-only per-block record, ChannelItem labels a channel for lists, and Program starts Form1.
 */
using System;
using System.Windows.Forms;


namespace AcousticEmissionPlugin
{
    public class BlockData
    {
        public BlockData(int blockNr, DateTime dateTime, double triggerTime, double energy, double accEnergy)
        {
            this.BlockNr = blockNr;
            this.DateTime = dateTime;
            this.TriggerTime = triggerTime;
            this.Energy = energy;
            this.AccEnergy = accEnergy;
        }

        public int BlockNr { get; private set; }
        public DateTime DateTime { get; private set; }
        public double TriggerTime { get; private set; }
        public double Energy { get; private set; }
        public double AccEnergy { get; private set; }
    }
    public class ChannelItem
    {
        public ChannelItem(IAEChannel input)
        {
            this.Input = input;
        }

        public IAEChannel Input { get; private set;  }
        public string Text
        {
            get
            {
                // A null channel name yields an empty string, and unlike ToString no file suffix
                // is added.
                return Input.Name ?? "";
            }
        }

        public override string ToString()
        {
            // File-backed channels get a " - File" suffix; if their name is null the result is
            // just " - File".
            if (Input is FileAEChannel)
                return Input.Name + " - File";
            return Input.Name ?? "";
        }
    }
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before the first window is created, so it has to come before
            // Application.Run.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
