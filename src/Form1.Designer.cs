// Layout of the AE window: channel list, source label, result grid and analysis timer.
namespace AcousticEmissionPlugin
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used; stops following the AE system holder.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            AESystemHolder.Instance.SystemChanged -= AESystemHolder_SystemChanged;
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.clbChannels = new System.Windows.Forms.CheckedListBox();
            this.lblSource = new System.Windows.Forms.Label();
            this.dgvScalars = new System.Windows.Forms.DataGridView();
            this.colChannel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colHitRate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colEnergy = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tmrAnalysis = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dgvScalars)).BeginInit();
            this.SuspendLayout();
            // 
            // clbChannels
            // 
            this.clbChannels.CheckOnClick = true;
            this.clbChannels.Dock = System.Windows.Forms.DockStyle.Left;
            this.clbChannels.Name = "clbChannels";
            this.clbChannels.Width = 160;
            this.clbChannels.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbChannels_ItemCheck);
            // 
            // lblSource
            // 
            this.lblSource.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSource.Name = "lblSource";
            // 
            // dgvScalars
            // 
            this.dgvScalars.AllowUserToAddRows = false;
            this.dgvScalars.AutoGenerateColumns = false;
            this.dgvScalars.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colChannel,
            this.colHitRate,
            this.colEnergy});
            this.dgvScalars.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvScalars.Name = "dgvScalars";
            this.dgvScalars.ReadOnly = true;
            this.dgvScalars.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgvScalars_CellFormatting);
            // 
            // colChannel
            // 
            this.colChannel.DataPropertyName = "Input";
            this.colChannel.HeaderText = "Channel";
            this.colChannel.Name = "colChannel";
            // 
            // colHitRate
            // 
            this.colHitRate.DataPropertyName = "HitRate";
            this.colHitRate.HeaderText = "Hit Rate [1/s]";
            this.colHitRate.Name = "colHitRate";
            // 
            // colEnergy
            // 
            this.colEnergy.DataPropertyName = "Energy";
            this.colEnergy.HeaderText = "Energy";
            this.colEnergy.Name = "colEnergy";
            // 
            // tmrAnalysis
            // 
            this.tmrAnalysis.Enabled = true;
            this.tmrAnalysis.Interval = 1000;
            this.tmrAnalysis.Tick += new System.EventHandler(this.tmrAnalysis_Tick);
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(600, 300);
            this.Controls.Add(this.dgvScalars);
            this.Controls.Add(this.lblSource);
            this.Controls.Add(this.clbChannels);
            this.Name = "Form1";
            this.Text = "Acoustic Emission";
            ((System.ComponentModel.ISupportInitialize)(this.dgvScalars)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.CheckedListBox clbChannels;
        private System.Windows.Forms.Label lblSource;
        private System.Windows.Forms.DataGridView dgvScalars;
        private System.Windows.Forms.DataGridViewTextBoxColumn colChannel;
        private System.Windows.Forms.DataGridViewTextBoxColumn colHitRate;
        private System.Windows.Forms.DataGridViewTextBoxColumn colEnergy;
        private System.Windows.Forms.Timer tmrAnalysis;
    }
}
