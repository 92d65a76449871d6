namespace OPC_SecurityCenter
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.GUI_menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GUI_loadConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GUI_updateConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configurationParametersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportOPCTAGsConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.serverToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GUI_startServerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GUI_stopServerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GUI_registerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GUI_unRegisterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.listEntityToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GUI_Button_Start = new System.Windows.Forms.Button();
            this.GUI_Button_Pause = new System.Windows.Forms.Button();
            this.GUI_Button_StatusUpdate = new System.Windows.Forms.Button();
            this.GUI_label_StatusPathConfiguration = new System.Windows.Forms.Label();
            this.GUI_label_PathConfiguration = new System.Windows.Forms.Label();
            this.GUI_dataGridViewStatistics = new System.Windows.Forms.DataGridView();
            this.GUI_columnStatisticsName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.GUI_columnStatisticsValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.GUI_ObjectListView = new BrightIdeasSoftware.TreeListView();
            this.olvName = new BrightIdeasSoftware.OLVColumn();
            this.olvValue = new BrightIdeasSoftware.OLVColumn();
            this.olvDescription = new BrightIdeasSoftware.OLVColumn();
            this.GUI_dataGridView_LOG = new System.Windows.Forms.DataGridView();
            this.GUI_columnLogDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.GUI_columnLogType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.GUI_columnLogSource = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.GUI_columnLogMessage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.GUI_label_Detail_LOG = new System.Windows.Forms.Label();
            this.GUI_comboBox_Detail_LOG = new System.Windows.Forms.ComboBox();
            this.GUI_button_empty_LOG = new System.Windows.Forms.Button();
            this.GUI_statusStrip = new System.Windows.Forms.StatusStrip();
            this.GUI_toolStripStatus_Data_Hour = new System.Windows.Forms.ToolStripStatusLabel();
            this.GUI_toolStripStatus_Clients = new System.Windows.Forms.ToolStripStatusLabel();
            this.GUI_toolStripStatus_NumberClientsConnected = new System.Windows.Forms.ToolStripStatusLabel();
            this.GUI_notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.GUI_contextMenuTray = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.GUI_startToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GUI_stopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configurationParametersToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.GUI_toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.GUI_openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog_Export_OPC_TAG = new System.Windows.Forms.SaveFileDialog();
            this.GUI_Timer_Connection = new System.Windows.Forms.Timer(this.components);
            this.GUI_Timer_Status = new System.Windows.Forms.Timer(this.components);
            this.GUI_Timer_Command = new System.Windows.Forms.Timer(this.components);
            this.GUI_TimerMonitorAlarmedCheck = new System.Windows.Forms.Timer(this.components);
            this.GUI_Timer_DEMO_Version = new System.Windows.Forms.Timer(this.components);
            this.GUI_Timer_Hour = new System.Windows.Forms.Timer(this.components);
            this.GUI_menuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GUI_dataGridViewStatistics)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GUI_dataGridView_LOG)).BeginInit();
            this.GUI_statusStrip.SuspendLayout();
            this.GUI_contextMenuTray.SuspendLayout();
            this.SuspendLayout();
            // 
            // GUI_menuStrip
            // 
            this.GUI_menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.serverToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.GUI_menuStrip.Location = new System.Drawing.Point(0, 0);
            this.GUI_menuStrip.Name = "GUI_menuStrip";
            this.GUI_menuStrip.Size = new System.Drawing.Size(984, 24);
            this.GUI_menuStrip.TabIndex = 0;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.GUI_loadConfigurationToolStripMenuItem,
            this.GUI_updateConfigurationToolStripMenuItem,
            this.configurationParametersToolStripMenuItem,
            this.exportOPCTAGsConfigurationToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "File";
            // 
            // GUI_loadConfigurationToolStripMenuItem
            // 
            this.GUI_loadConfigurationToolStripMenuItem.Name = "GUI_loadConfigurationToolStripMenuItem";
            this.GUI_loadConfigurationToolStripMenuItem.Text = "Load Configuration File...";
            this.GUI_loadConfigurationToolStripMenuItem.Click += new System.EventHandler(this.GUI_loadConfigurationToolStripMenuItem_Click);
            // 
            // GUI_updateConfigurationToolStripMenuItem
            // 
            this.GUI_updateConfigurationToolStripMenuItem.Name = "GUI_updateConfigurationToolStripMenuItem";
            this.GUI_updateConfigurationToolStripMenuItem.Text = "Download Configuration";
            this.GUI_updateConfigurationToolStripMenuItem.Click += new System.EventHandler(this.GUI_updateConfigurationToolStripMenuItem_Click);
            // 
            // configurationParametersToolStripMenuItem
            // 
            this.configurationParametersToolStripMenuItem.Name = "configurationParametersToolStripMenuItem";
            this.configurationParametersToolStripMenuItem.Text = "Configuration Parameters...";
            this.configurationParametersToolStripMenuItem.Click += new System.EventHandler(this.configurationParametersToolStripMenuItem_Click);
            // 
            // exportOPCTAGsConfigurationToolStripMenuItem
            // 
            this.exportOPCTAGsConfigurationToolStripMenuItem.Name = "exportOPCTAGsConfigurationToolStripMenuItem";
            this.exportOPCTAGsConfigurationToolStripMenuItem.Text = "Export OPC TAGs Configuration...";
            this.exportOPCTAGsConfigurationToolStripMenuItem.Click += new System.EventHandler(this.exportOPCTAGsConfigurationToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // serverToolStripMenuItem
            // 
            this.serverToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.GUI_startServerToolStripMenuItem,
            this.GUI_stopServerToolStripMenuItem,
            this.GUI_registerToolStripMenuItem,
            this.GUI_unRegisterToolStripMenuItem});
            this.serverToolStripMenuItem.Name = "serverToolStripMenuItem";
            this.serverToolStripMenuItem.Text = "OPC Server";
            // 
            // GUI_startServerToolStripMenuItem
            // 
            this.GUI_startServerToolStripMenuItem.Name = "GUI_startServerToolStripMenuItem";
            this.GUI_startServerToolStripMenuItem.Text = "Start";
            this.GUI_startServerToolStripMenuItem.Click += new System.EventHandler(this.GUI_startServerToolStripMenuItem_Click);
            // 
            // GUI_stopServerToolStripMenuItem
            // 
            this.GUI_stopServerToolStripMenuItem.Name = "GUI_stopServerToolStripMenuItem";
            this.GUI_stopServerToolStripMenuItem.Text = "Pause";
            this.GUI_stopServerToolStripMenuItem.Visible = false;
            this.GUI_stopServerToolStripMenuItem.Click += new System.EventHandler(this.GUI_stopServerToolStripMenuItem_Click);
            // 
            // GUI_registerToolStripMenuItem
            // 
            this.GUI_registerToolStripMenuItem.Name = "GUI_registerToolStripMenuItem";
            this.GUI_registerToolStripMenuItem.Text = "Register OPC Server";
            this.GUI_registerToolStripMenuItem.Click += new System.EventHandler(this.GUI_registerToolStripMenuItem_Click);
            // 
            // GUI_unRegisterToolStripMenuItem
            // 
            this.GUI_unRegisterToolStripMenuItem.Name = "GUI_unRegisterToolStripMenuItem";
            this.GUI_unRegisterToolStripMenuItem.Text = "Un-Register OPC Server";
            this.GUI_unRegisterToolStripMenuItem.Click += new System.EventHandler(this.GUI_unRegisterToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.listEntityToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Text = "View";
            // 
            // listEntityToolStripMenuItem
            // 
            this.listEntityToolStripMenuItem.Name = "listEntityToolStripMenuItem";
            this.listEntityToolStripMenuItem.Text = "List Entity...";
            this.listEntityToolStripMenuItem.Click += new System.EventHandler(this.listEntityToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Text = "About...";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // GUI_Button_Start
            // 
            this.GUI_Button_Start.Location = new System.Drawing.Point(12, 32);
            this.GUI_Button_Start.Name = "GUI_Button_Start";
            this.GUI_Button_Start.Size = new System.Drawing.Size(100, 28);
            this.GUI_Button_Start.TabIndex = 1;
            this.GUI_Button_Start.Text = "Start";
            this.GUI_Button_Start.Click += new System.EventHandler(this.GUI_Button_Start_Click);
            // 
            // GUI_Button_Pause
            // 
            this.GUI_Button_Pause.Location = new System.Drawing.Point(12, 32);
            this.GUI_Button_Pause.Name = "GUI_Button_Pause";
            this.GUI_Button_Pause.Size = new System.Drawing.Size(100, 28);
            this.GUI_Button_Pause.TabIndex = 2;
            this.GUI_Button_Pause.Text = "Pause";
            this.GUI_Button_Pause.Visible = false;
            this.GUI_Button_Pause.Click += new System.EventHandler(this.GUI_Button_Pause_Click);
            // 
            // GUI_Button_StatusUpdate
            // 
            this.GUI_Button_StatusUpdate.Location = new System.Drawing.Point(118, 32);
            this.GUI_Button_StatusUpdate.Name = "GUI_Button_StatusUpdate";
            this.GUI_Button_StatusUpdate.Size = new System.Drawing.Size(180, 28);
            this.GUI_Button_StatusUpdate.TabIndex = 3;
            this.GUI_Button_StatusUpdate.Text = "Download Configuration";
            this.GUI_Button_StatusUpdate.Click += new System.EventHandler(this.GUI_Button_StatusUpdate_Click);
            // 
            // GUI_label_StatusPathConfiguration
            // 
            this.GUI_label_StatusPathConfiguration.Location = new System.Drawing.Point(310, 38);
            this.GUI_label_StatusPathConfiguration.Name = "GUI_label_StatusPathConfiguration";
            this.GUI_label_StatusPathConfiguration.Size = new System.Drawing.Size(70, 18);
            this.GUI_label_StatusPathConfiguration.Text = "Not loaded";
            // 
            // GUI_label_PathConfiguration
            // 
            this.GUI_label_PathConfiguration.AutoEllipsis = true;
            this.GUI_label_PathConfiguration.Location = new System.Drawing.Point(386, 38);
            this.GUI_label_PathConfiguration.Name = "GUI_label_PathConfiguration";
            this.GUI_label_PathConfiguration.Size = new System.Drawing.Size(586, 18);
            // 
            // GUI_dataGridViewStatistics
            // 
            this.GUI_dataGridViewStatistics.AllowUserToAddRows = false;
            this.GUI_dataGridViewStatistics.AllowUserToDeleteRows = false;
            this.GUI_dataGridViewStatistics.ColumnHeadersVisible = false;
            this.GUI_dataGridViewStatistics.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.GUI_columnStatisticsName,
            this.GUI_columnStatisticsValue});
            this.GUI_dataGridViewStatistics.Location = new System.Drawing.Point(12, 66);
            this.GUI_dataGridViewStatistics.Name = "GUI_dataGridViewStatistics";
            this.GUI_dataGridViewStatistics.ReadOnly = true;
            this.GUI_dataGridViewStatistics.RowHeadersVisible = false;
            this.GUI_dataGridViewStatistics.Size = new System.Drawing.Size(960, 72);
            this.GUI_dataGridViewStatistics.TabIndex = 4;
            // 
            // GUI_columnStatisticsName
            // 
            this.GUI_columnStatisticsName.Name = "GUI_columnStatisticsName";
            this.GUI_columnStatisticsName.Width = 200;
            // 
            // GUI_columnStatisticsValue
            // 
            this.GUI_columnStatisticsValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.GUI_columnStatisticsValue.Name = "GUI_columnStatisticsValue";
            // 
            // GUI_ObjectListView
            // 
            this.GUI_ObjectListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.olvName,
            this.olvValue,
            this.olvDescription});
            this.GUI_ObjectListView.Location = new System.Drawing.Point(12, 144);
            this.GUI_ObjectListView.Name = "GUI_ObjectListView";
            this.GUI_ObjectListView.Size = new System.Drawing.Size(960, 300);
            this.GUI_ObjectListView.TabIndex = 5;
            // 
            // olvName
            // 
            this.olvName.AspectName = "Name";
            this.olvName.Text = "TAG";
            this.olvName.Width = 320;
            // 
            // olvValue
            // 
            this.olvValue.AspectName = "Value";
            this.olvValue.Text = "Value";
            this.olvValue.Width = 300;
            // 
            // olvDescription
            // 
            this.olvDescription.AspectName = "Description";
            this.olvDescription.Text = "Description";
            this.olvDescription.Width = 300;
            // 
            // GUI_dataGridView_LOG
            // 
            this.GUI_dataGridView_LOG.AllowUserToAddRows = false;
            this.GUI_dataGridView_LOG.AllowUserToDeleteRows = false;
            this.GUI_dataGridView_LOG.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.GUI_columnLogDate,
            this.GUI_columnLogType,
            this.GUI_columnLogSource,
            this.GUI_columnLogMessage});
            this.GUI_dataGridView_LOG.Location = new System.Drawing.Point(12, 480);
            this.GUI_dataGridView_LOG.Name = "GUI_dataGridView_LOG";
            this.GUI_dataGridView_LOG.ReadOnly = true;
            this.GUI_dataGridView_LOG.RowHeadersVisible = false;
            this.GUI_dataGridView_LOG.Size = new System.Drawing.Size(960, 200);
            this.GUI_dataGridView_LOG.TabIndex = 8;
            // 
            // GUI_columnLogDate
            // 
            this.GUI_columnLogDate.HeaderText = "Date";
            this.GUI_columnLogDate.Name = "GUI_columnLogDate";
            this.GUI_columnLogDate.Width = 140;
            // 
            // GUI_columnLogType
            // 
            this.GUI_columnLogType.HeaderText = "Type";
            this.GUI_columnLogType.Name = "GUI_columnLogType";
            this.GUI_columnLogType.Width = 70;
            // 
            // GUI_columnLogSource
            // 
            this.GUI_columnLogSource.HeaderText = "Source";
            this.GUI_columnLogSource.Name = "GUI_columnLogSource";
            this.GUI_columnLogSource.Width = 100;
            // 
            // GUI_columnLogMessage
            // 
            this.GUI_columnLogMessage.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.GUI_columnLogMessage.HeaderText = "Message";
            this.GUI_columnLogMessage.Name = "GUI_columnLogMessage";
            // 
            // GUI_label_Detail_LOG
            // 
            this.GUI_label_Detail_LOG.Location = new System.Drawing.Point(12, 455);
            this.GUI_label_Detail_LOG.Name = "GUI_label_Detail_LOG";
            this.GUI_label_Detail_LOG.Size = new System.Drawing.Size(90, 18);
            this.GUI_label_Detail_LOG.Text = "Detail LOG";
            // 
            // GUI_comboBox_Detail_LOG
            // 
            this.GUI_comboBox_Detail_LOG.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GUI_comboBox_Detail_LOG.Enabled = false;
            this.GUI_comboBox_Detail_LOG.Items.AddRange(new object[] {
            "LOW",
            "MEDIUM",
            "HIGH"});
            this.GUI_comboBox_Detail_LOG.Location = new System.Drawing.Point(108, 452);
            this.GUI_comboBox_Detail_LOG.Name = "GUI_comboBox_Detail_LOG";
            this.GUI_comboBox_Detail_LOG.Size = new System.Drawing.Size(100, 24);
            this.GUI_comboBox_Detail_LOG.TabIndex = 6;
            // 
            // GUI_button_empty_LOG
            // 
            this.GUI_button_empty_LOG.Location = new System.Drawing.Point(872, 450);
            this.GUI_button_empty_LOG.Name = "GUI_button_empty_LOG";
            this.GUI_button_empty_LOG.Size = new System.Drawing.Size(100, 26);
            this.GUI_button_empty_LOG.TabIndex = 7;
            this.GUI_button_empty_LOG.Text = "Clear LOG";
            this.GUI_button_empty_LOG.Click += new System.EventHandler(this.GUI_button_empty_LOG_Click);
            // 
            // GUI_statusStrip
            // 
            this.GUI_statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.GUI_toolStripStatus_Data_Hour,
            this.GUI_toolStripStatus_Clients,
            this.GUI_toolStripStatus_NumberClientsConnected});
            this.GUI_statusStrip.Location = new System.Drawing.Point(0, 689);
            this.GUI_statusStrip.Name = "GUI_statusStrip";
            this.GUI_statusStrip.Size = new System.Drawing.Size(984, 22);
            // 
            // GUI_toolStripStatus_Data_Hour
            // 
            this.GUI_toolStripStatus_Data_Hour.Name = "GUI_toolStripStatus_Data_Hour";
            this.GUI_toolStripStatus_Data_Hour.Size = new System.Drawing.Size(150, 17);
            // 
            // GUI_toolStripStatus_Clients
            // 
            this.GUI_toolStripStatus_Clients.Name = "GUI_toolStripStatus_Clients";
            this.GUI_toolStripStatus_Clients.Text = "OPC clients connected:";
            // 
            // GUI_toolStripStatus_NumberClientsConnected
            // 
            this.GUI_toolStripStatus_NumberClientsConnected.Name = "GUI_toolStripStatus_NumberClientsConnected";
            this.GUI_toolStripStatus_NumberClientsConnected.Text = "0";
            // 
            // GUI_notifyIcon
            // 
            this.GUI_notifyIcon.ContextMenuStrip = this.GUI_contextMenuTray;
            this.GUI_notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("GUI_notifyIcon.Icon")));
            this.GUI_notifyIcon.Text = "OPC-SecurityCenter";
            this.GUI_notifyIcon.Visible = true;
            this.GUI_notifyIcon.DoubleClick += new System.EventHandler(this.GUI_notifyIcon_DoubleClick);
            // 
            // GUI_contextMenuTray
            // 
            this.GUI_contextMenuTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.GUI_startToolStripMenuItem,
            this.GUI_stopToolStripMenuItem,
            this.configurationParametersToolStripMenuItem1,
            this.exitToolStripMenuItem1});
            this.GUI_contextMenuTray.Name = "GUI_contextMenuTray";
            // 
            // GUI_startToolStripMenuItem
            // 
            this.GUI_startToolStripMenuItem.Name = "GUI_startToolStripMenuItem";
            this.GUI_startToolStripMenuItem.Text = "Start";
            this.GUI_startToolStripMenuItem.Click += new System.EventHandler(this.GUI_startServerToolStripMenuItem_Click);
            // 
            // GUI_stopToolStripMenuItem
            // 
            this.GUI_stopToolStripMenuItem.Name = "GUI_stopToolStripMenuItem";
            this.GUI_stopToolStripMenuItem.Text = "Pause";
            this.GUI_stopToolStripMenuItem.Visible = false;
            this.GUI_stopToolStripMenuItem.Click += new System.EventHandler(this.GUI_stopServerToolStripMenuItem_Click);
            // 
            // configurationParametersToolStripMenuItem1
            // 
            this.configurationParametersToolStripMenuItem1.Name = "configurationParametersToolStripMenuItem1";
            this.configurationParametersToolStripMenuItem1.Text = "Configuration Parameters...";
            this.configurationParametersToolStripMenuItem1.Click += new System.EventHandler(this.configurationParametersToolStripMenuItem1_Click);
            // 
            // exitToolStripMenuItem1
            // 
            this.exitToolStripMenuItem1.Name = "exitToolStripMenuItem1";
            this.exitToolStripMenuItem1.Text = "Exit";
            this.exitToolStripMenuItem1.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // GUI_openFileDialog1
            // 
            this.GUI_openFileDialog1.Filter = "XML configuration|*.xml";
            // 
            // saveFileDialog_Export_OPC_TAG
            // 
            this.saveFileDialog_Export_OPC_TAG.DefaultExt = "csv";
            this.saveFileDialog_Export_OPC_TAG.Filter = "CSV file|*.csv";
            // 
            // GUI_Timer_Connection
            // 
            this.GUI_Timer_Connection.Interval = 2000;
            this.GUI_Timer_Connection.Tick += new System.EventHandler(this.GUI_Timer_Connection_Tick);
            // 
            // GUI_Timer_Status
            // 
            this.GUI_Timer_Status.Interval = 2000;
            this.GUI_Timer_Status.Tick += new System.EventHandler(this.GUI_Timer_Status_Tick);
            // 
            // GUI_Timer_Command
            // 
            this.GUI_Timer_Command.Interval = 500;
            this.GUI_Timer_Command.Tick += new System.EventHandler(this.GUI_Timer_Command_Tick);
            // 
            // GUI_TimerMonitorAlarmedCheck
            // 
            this.GUI_TimerMonitorAlarmedCheck.Interval = 60000;
            this.GUI_TimerMonitorAlarmedCheck.Tick += new System.EventHandler(this.GUI_TimerMonitorAlarmedCheck_Tick);
            // 
            // GUI_Timer_DEMO_Version
            // 
            this.GUI_Timer_DEMO_Version.Interval = 7200000;
            this.GUI_Timer_DEMO_Version.Tick += new System.EventHandler(this.GUI_Timer_DEMO_Version_Tick);
            // 
            // GUI_Timer_Hour
            // 
            this.GUI_Timer_Hour.Enabled = true;
            this.GUI_Timer_Hour.Interval = 1000;
            this.GUI_Timer_Hour.Tick += new System.EventHandler(this.GUI_Timer_Hour_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(984, 711);
            this.Controls.Add(this.GUI_Button_Start);
            this.Controls.Add(this.GUI_Button_Pause);
            this.Controls.Add(this.GUI_Button_StatusUpdate);
            this.Controls.Add(this.GUI_label_StatusPathConfiguration);
            this.Controls.Add(this.GUI_label_PathConfiguration);
            this.Controls.Add(this.GUI_dataGridViewStatistics);
            this.Controls.Add(this.GUI_ObjectListView);
            this.Controls.Add(this.GUI_label_Detail_LOG);
            this.Controls.Add(this.GUI_comboBox_Detail_LOG);
            this.Controls.Add(this.GUI_button_empty_LOG);
            this.Controls.Add(this.GUI_dataGridView_LOG);
            this.Controls.Add(this.GUI_statusStrip);
            this.Controls.Add(this.GUI_menuStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.GUI_menuStrip;
            this.Name = "Form1";
            this.Text = "OPC-SERVER Security Center";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Resize += new System.EventHandler(this.Form1_Resize);
            this.GUI_menuStrip.ResumeLayout(false);
            this.GUI_menuStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GUI_dataGridViewStatistics)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GUI_dataGridView_LOG)).EndInit();
            this.GUI_statusStrip.ResumeLayout(false);
            this.GUI_statusStrip.PerformLayout();
            this.GUI_contextMenuTray.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.MenuStrip GUI_menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem GUI_loadConfigurationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem GUI_updateConfigurationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configurationParametersToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportOPCTAGsConfigurationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem serverToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem GUI_startServerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem GUI_stopServerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem GUI_registerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem GUI_unRegisterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem listEntityToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.Button GUI_Button_Start;
        private System.Windows.Forms.Button GUI_Button_Pause;
        private System.Windows.Forms.Button GUI_Button_StatusUpdate;
        private System.Windows.Forms.Label GUI_label_StatusPathConfiguration;
        private System.Windows.Forms.Label GUI_label_PathConfiguration;
        private System.Windows.Forms.DataGridView GUI_dataGridViewStatistics;
        private System.Windows.Forms.DataGridViewTextBoxColumn GUI_columnStatisticsName;
        private System.Windows.Forms.DataGridViewTextBoxColumn GUI_columnStatisticsValue;
        private BrightIdeasSoftware.TreeListView GUI_ObjectListView;
        private BrightIdeasSoftware.OLVColumn olvName;
        private BrightIdeasSoftware.OLVColumn olvValue;
        private BrightIdeasSoftware.OLVColumn olvDescription;
        private System.Windows.Forms.DataGridView GUI_dataGridView_LOG;
        private System.Windows.Forms.DataGridViewTextBoxColumn GUI_columnLogDate;
        private System.Windows.Forms.DataGridViewTextBoxColumn GUI_columnLogType;
        private System.Windows.Forms.DataGridViewTextBoxColumn GUI_columnLogSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn GUI_columnLogMessage;
        private System.Windows.Forms.Label GUI_label_Detail_LOG;
        private System.Windows.Forms.ComboBox GUI_comboBox_Detail_LOG;
        private System.Windows.Forms.Button GUI_button_empty_LOG;
        private System.Windows.Forms.StatusStrip GUI_statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel GUI_toolStripStatus_Data_Hour;
        private System.Windows.Forms.ToolStripStatusLabel GUI_toolStripStatus_Clients;
        private System.Windows.Forms.ToolStripStatusLabel GUI_toolStripStatus_NumberClientsConnected;
        private System.Windows.Forms.NotifyIcon GUI_notifyIcon;
        private System.Windows.Forms.ContextMenuStrip GUI_contextMenuTray;
        private System.Windows.Forms.ToolStripMenuItem GUI_startToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem GUI_stopToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configurationParametersToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem1;
        private System.Windows.Forms.ToolTip GUI_toolTip1;
        private System.Windows.Forms.OpenFileDialog GUI_openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog_Export_OPC_TAG;
        private System.Windows.Forms.Timer GUI_Timer_Connection;
        private System.Windows.Forms.Timer GUI_Timer_Status;
        private System.Windows.Forms.Timer GUI_Timer_Command;
        private System.Windows.Forms.Timer GUI_TimerMonitorAlarmedCheck;
        private System.Windows.Forms.Timer GUI_Timer_DEMO_Version;
        private System.Windows.Forms.Timer GUI_Timer_Hour;
    }
}
