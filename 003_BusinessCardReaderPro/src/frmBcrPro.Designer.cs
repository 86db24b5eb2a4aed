using System;
using System.Windows.Forms;

namespace BusinessCardReaderPro
{
    partial class frmBcrPro
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// System tray icon.
        /// </summary>
        private NotifyIcon niBcr;

        /// <summary>
        /// Context menu for the system tray icon.
        /// </summary>
        private ContextMenuStrip cmsNiBcr;

        /// <summary>
        /// Exit context menu item.
        /// </summary>
        private ToolStripMenuItem tsmiExit;
        private ToolStripMenuItem autoOpenInOutlookToolStripMenuItem;
        private ToolStripMenuItem autoCopyToDocumentsDirectoryToolStripMenuItem;

        /// <summary>
        /// Main timer for scanning BCRs.
        /// </summary>
        private Timer timer;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem autoExportToCSVFileToolStripMenuItem;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmBcrPro));
            this.niBcr = new System.Windows.Forms.NotifyIcon(this.components);
            this.cmsNiBcr = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.autoOpenInOutlookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.autoExportToCSVFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.autoCopyToDocumentsDirectoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiExit = new System.Windows.Forms.ToolStripMenuItem();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.cmsNiBcr.SuspendLayout();
            this.SuspendLayout();
            // 
            // niBcr
            // 
            this.niBcr.ContextMenuStrip = this.cmsNiBcr;
            this.niBcr.Icon = ((System.Drawing.Icon)(resources.GetObject("niBcr.Icon")));
            this.niBcr.Text = "Velbeza Business Card Reader";
            this.niBcr.Visible = true;
            // 
            // cmsNiBcr
            // 
            this.cmsNiBcr.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.autoOpenInOutlookToolStripMenuItem,
            this.autoExportToCSVFileToolStripMenuItem,
            this.autoCopyToDocumentsDirectoryToolStripMenuItem,
            this.toolStripSeparator2,
            this.aboutToolStripMenuItem,
            this.toolStripSeparator1,
            this.tsmiExit});
            this.cmsNiBcr.Name = "cmsNiBcr";
            this.cmsNiBcr.Size = new System.Drawing.Size(262, 126);
            // 
            // autoOpenInOutlookToolStripMenuItem
            // 
            this.autoOpenInOutlookToolStripMenuItem.CheckOnClick = true;
            this.autoOpenInOutlookToolStripMenuItem.Name = "autoOpenInOutlookToolStripMenuItem";
            this.autoOpenInOutlookToolStripMenuItem.Size = new System.Drawing.Size(261, 22);
            this.autoOpenInOutlookToolStripMenuItem.Text = "Auto-Open in Outlook";
            this.autoOpenInOutlookToolStripMenuItem.CheckedChanged += new System.EventHandler(this.autoOpenInOutlookToolStripMenuItem_CheckedChanged);
            // 
            // autoExportToCSVFileToolStripMenuItem
            // 
            this.autoExportToCSVFileToolStripMenuItem.CheckOnClick = true;
            this.autoExportToCSVFileToolStripMenuItem.Name = "autoExportToCSVFileToolStripMenuItem";
            this.autoExportToCSVFileToolStripMenuItem.Size = new System.Drawing.Size(261, 22);
            this.autoExportToCSVFileToolStripMenuItem.Text = "Auto-Export to CSV file";
            this.autoExportToCSVFileToolStripMenuItem.CheckedChanged += new System.EventHandler(this.autoExportToCSVFileToolStripMenuItem_CheckedChanged);
            // 
            // autoCopyToDocumentsDirectoryToolStripMenuItem
            // 
            this.autoCopyToDocumentsDirectoryToolStripMenuItem.CheckOnClick = true;
            this.autoCopyToDocumentsDirectoryToolStripMenuItem.Name = "autoCopyToDocumentsDirectoryToolStripMenuItem";
            this.autoCopyToDocumentsDirectoryToolStripMenuItem.Size = new System.Drawing.Size(261, 22);
            this.autoCopyToDocumentsDirectoryToolStripMenuItem.Text = "Auto-Copy to Documents directory";
            this.autoCopyToDocumentsDirectoryToolStripMenuItem.CheckedChanged += new System.EventHandler(this.autoCopyToDocumentsDirectoryToolStripMenuItem_CheckedChanged);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(258, 6);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(261, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(258, 6);
            // 
            // tsmiExit
            // 
            this.tsmiExit.Name = "tsmiExit";
            this.tsmiExit.Size = new System.Drawing.Size(261, 22);
            this.tsmiExit.Text = "Quit";
            this.tsmiExit.Click += new System.EventHandler(this.tsmiExit_Click);
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Interval = 1000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // frmBcrPro
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(433, 224);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmBcrPro";
            this.ShowInTaskbar = false;
            this.Text = "Selviza Business Card Reader Pro";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.frmBcrPro_Load);
            this.cmsNiBcr.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
