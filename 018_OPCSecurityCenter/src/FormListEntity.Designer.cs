namespace OPC_SecurityCenter
{
    partial class FormListEntity
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormListEntity));
            this.dataGridViewListEntity = new System.Windows.Forms.DataGridView();
            this.ID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Type = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Description = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.checkBox_Sequence = new System.Windows.Forms.CheckBox();
            this.checkBox_Monitor = new System.Windows.Forms.CheckBox();
            this.checkBox_Camera = new System.Windows.Forms.CheckBox();
            this.checkBox_Zone = new System.Windows.Forms.CheckBox();
            this.checkBoxArea = new System.Windows.Forms.CheckBox();
            this.groupBox_ListType = new System.Windows.Forms.GroupBox();
            this.button_ExportCSV = new System.Windows.Forms.Button();
            this.checkBox_Alarm = new System.Windows.Forms.CheckBox();
            this.checkBox_Map = new System.Windows.Forms.CheckBox();
            this.saveFileDialog_ListExport = new System.Windows.Forms.SaveFileDialog();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.checkBox_Macro = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewListEntity)).BeginInit();
            this.groupBox_ListType.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridViewListEntity
            // 
            this.dataGridViewListEntity.AllowUserToAddRows = false;
            this.dataGridViewListEntity.AllowUserToDeleteRows = false;
            this.dataGridViewListEntity.AllowUserToOrderColumns = true;
            this.dataGridViewListEntity.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewListEntity.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridViewListEntity.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.Raised;
            this.dataGridViewListEntity.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewListEntity.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ID,
            this.Type,
            this.Description});
            this.dataGridViewListEntity.Location = new System.Drawing.Point(12, 115);
            this.dataGridViewListEntity.Name = "dataGridViewListEntity";
            this.dataGridViewListEntity.ReadOnly = true;
            this.dataGridViewListEntity.RowHeadersWidth = 10;
            this.dataGridViewListEntity.RowTemplate.Height = 24;
            this.dataGridViewListEntity.Size = new System.Drawing.Size(750, 301);
            this.dataGridViewListEntity.TabIndex = 0;
            // 
            // ID
            // 
            this.ID.HeaderText = "ID";
            this.ID.Name = "ID";
            this.ID.ReadOnly = true;
            // 
            // Type
            // 
            this.Type.HeaderText = "Type";
            this.Type.Name = "Type";
            this.Type.ReadOnly = true;
            this.Type.Width = 150;
            // 
            // Description
            // 
            this.Description.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Description.HeaderText = "Name";
            this.Description.Name = "Description";
            this.Description.ReadOnly = true;
            // 
            // checkBox_Sequence
            // 
            this.checkBox_Sequence.AutoSize = true;
            this.checkBox_Sequence.Checked = true;
            this.checkBox_Sequence.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_Sequence.Location = new System.Drawing.Point(7, 63);
            this.checkBox_Sequence.Margin = new System.Windows.Forms.Padding(4);
            this.checkBox_Sequence.Name = "checkBox_Sequence";
            this.checkBox_Sequence.Size = new System.Drawing.Size(94, 21);
            this.checkBox_Sequence.TabIndex = 9;
            this.checkBox_Sequence.Text = "Sequence";
            this.checkBox_Sequence.UseVisualStyleBackColor = true;
            this.checkBox_Sequence.CheckedChanged += new System.EventHandler(this.checkBox_Input_CheckedChanged);
            // 
            // checkBox_Monitor
            // 
            this.checkBox_Monitor.AutoSize = true;
            this.checkBox_Monitor.Checked = true;
            this.checkBox_Monitor.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_Monitor.Location = new System.Drawing.Point(127, 34);
            this.checkBox_Monitor.Margin = new System.Windows.Forms.Padding(4);
            this.checkBox_Monitor.Name = "checkBox_Monitor";
            this.checkBox_Monitor.Size = new System.Drawing.Size(77, 21);
            this.checkBox_Monitor.TabIndex = 8;
            this.checkBox_Monitor.Text = "Monitor";
            this.checkBox_Monitor.UseVisualStyleBackColor = true;
            this.checkBox_Monitor.CheckedChanged += new System.EventHandler(this.checkBox_Microphone_CheckedChanged);
            // 
            // checkBox_Camera
            // 
            this.checkBox_Camera.AutoSize = true;
            this.checkBox_Camera.Checked = true;
            this.checkBox_Camera.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_Camera.Location = new System.Drawing.Point(7, 34);
            this.checkBox_Camera.Margin = new System.Windows.Forms.Padding(4);
            this.checkBox_Camera.Name = "checkBox_Camera";
            this.checkBox_Camera.Size = new System.Drawing.Size(79, 21);
            this.checkBox_Camera.TabIndex = 7;
            this.checkBox_Camera.Text = "Camera";
            this.checkBox_Camera.UseVisualStyleBackColor = true;
            this.checkBox_Camera.CheckedChanged += new System.EventHandler(this.checkBox_Camera_CheckedChanged);
            // 
            // checkBox_Zone
            // 
            this.checkBox_Zone.AutoSize = true;
            this.checkBox_Zone.Checked = true;
            this.checkBox_Zone.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_Zone.Location = new System.Drawing.Point(127, 63);
            this.checkBox_Zone.Margin = new System.Windows.Forms.Padding(4);
            this.checkBox_Zone.Name = "checkBox_Zone";
            this.checkBox_Zone.Size = new System.Drawing.Size(63, 21);
            this.checkBox_Zone.TabIndex = 6;
            this.checkBox_Zone.Text = "Zone";
            this.checkBox_Zone.UseVisualStyleBackColor = true;
            this.checkBox_Zone.CheckedChanged += new System.EventHandler(this.checkBox_Output_CheckedChanged);
            // 
            // checkBoxArea
            // 
            this.checkBoxArea.AutoSize = true;
            this.checkBoxArea.Checked = true;
            this.checkBoxArea.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxArea.Location = new System.Drawing.Point(245, 34);
            this.checkBoxArea.Margin = new System.Windows.Forms.Padding(4);
            this.checkBoxArea.Name = "checkBoxArea";
            this.checkBoxArea.Size = new System.Drawing.Size(60, 21);
            this.checkBoxArea.TabIndex = 5;
            this.checkBoxArea.Text = "Area";
            this.checkBoxArea.UseVisualStyleBackColor = true;
            this.checkBoxArea.CheckedChanged += new System.EventHandler(this.checkBox_Speaker_CheckedChanged);
            // 
            // groupBox_ListType
            // 
            this.groupBox_ListType.Controls.Add(this.checkBox_Macro);
            this.groupBox_ListType.Controls.Add(this.button_ExportCSV);
            this.groupBox_ListType.Controls.Add(this.checkBox_Alarm);
            
            this.groupBox_ListType.Controls.Add(this.checkBox_Camera);
            this.groupBox_ListType.Controls.Add(this.checkBoxArea);
            this.groupBox_ListType.Controls.Add(this.checkBox_Map);
            this.groupBox_ListType.Controls.Add(this.checkBox_Zone);
            this.groupBox_ListType.Controls.Add(this.checkBox_Sequence);
            this.groupBox_ListType.Controls.Add(this.checkBox_Monitor);
            
            this.groupBox_ListType.Location = new System.Drawing.Point(12, 12);
            this.groupBox_ListType.Name = "groupBox_ListType";
            this.groupBox_ListType.Size = new System.Drawing.Size(750, 97);
            this.groupBox_ListType.TabIndex = 12;
            this.groupBox_ListType.TabStop = false;
            this.groupBox_ListType.Text = "Entity Type List";
            // 
            // button_ExportCSV
            // 
            this.button_ExportCSV.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_ExportCSV.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_ExportCSV.Image = ((System.Drawing.Image)(resources.GetObject("button_ExportCSV.Image")));
            this.button_ExportCSV.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button_ExportCSV.Location = new System.Drawing.Point(622, 34);
            this.button_ExportCSV.Margin = new System.Windows.Forms.Padding(4);
            this.button_ExportCSV.Name = "button_ExportCSV";
            this.button_ExportCSV.Size = new System.Drawing.Size(121, 28);
            this.button_ExportCSV.TabIndex = 17;
            this.button_ExportCSV.Text = "Export";
            this.button_ExportCSV.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.button_ExportCSV.UseVisualStyleBackColor = true;
            this.button_ExportCSV.Click += new System.EventHandler(this.button_ExportCSV_Click);
            // 
            // checkBox_Alarm
            // 
            this.checkBox_Alarm.AutoSize = true;
            this.checkBox_Alarm.Checked = true;
            this.checkBox_Alarm.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_Alarm.Location = new System.Drawing.Point(361, 34);
            this.checkBox_Alarm.Margin = new System.Windows.Forms.Padding(4);
            this.checkBox_Alarm.Name = "checkBox_Alarm";
            this.checkBox_Alarm.Size = new System.Drawing.Size(66, 21);
            this.checkBox_Alarm.TabIndex = 11;
            this.checkBox_Alarm.Text = "Alarm";
            this.checkBox_Alarm.UseVisualStyleBackColor = true;
            this.checkBox_Alarm.CheckedChanged += new System.EventHandler(this.checkBox_Alarm_CheckedChanged);
            // 
            // checkBox_Map
            // 
            this.checkBox_Map.AutoSize = true;
            this.checkBox_Map.Checked = true;
            this.checkBox_Map.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_Map.Location = new System.Drawing.Point(245, 63);
            this.checkBox_Map.Margin = new System.Windows.Forms.Padding(4);
            this.checkBox_Map.Name = "checkBox_Map";
            this.checkBox_Map.Size = new System.Drawing.Size(57, 21);
            this.checkBox_Map.TabIndex = 10;
            this.checkBox_Map.Text = "Map";
            this.checkBox_Map.UseVisualStyleBackColor = true;
            this.checkBox_Map.CheckedChanged += new System.EventHandler(this.checkBox_Screen_CheckedChanged);
            // 
            // saveFileDialog_ListExport
            // 
            this.saveFileDialog_ListExport.Filter = "Export List Entity (*.csv)|*.csv";
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.HeaderText = "ID";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.HeaderText = "Type";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.Width = 150;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn3.HeaderText = "Name";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            // 
            // checkBox_Macro
            // 
            this.checkBox_Macro.AutoSize = true;
            this.checkBox_Macro.Checked = true;
            this.checkBox_Macro.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox_Macro.Location = new System.Drawing.Point(361, 63);
            this.checkBox_Macro.Margin = new System.Windows.Forms.Padding(4);
            this.checkBox_Macro.Name = "checkBox_Macro";
            this.checkBox_Macro.Size = new System.Drawing.Size(69, 21);
            this.checkBox_Macro.TabIndex = 18;
            this.checkBox_Macro.Text = "Macro";
            this.checkBox_Macro.UseVisualStyleBackColor = true;
            this.checkBox_Macro.CheckedChanged += new System.EventHandler(this.checkBox_Macro_CheckedChanged);
            // 
            // FormListEntity
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(774, 428);
            this.Controls.Add(this.groupBox_ListType);
            this.Controls.Add(this.dataGridViewListEntity);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormListEntity";
            this.Text = "List Entity";
            this.Load += new System.EventHandler(this.FormListEntity_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewListEntity)).EndInit();
            this.groupBox_ListType.ResumeLayout(false);
            this.groupBox_ListType.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        public System.Windows.Forms.DataGridView dataGridViewListEntity;
        public System.Windows.Forms.CheckBox checkBox_Sequence;
        public System.Windows.Forms.CheckBox checkBox_Monitor;
        public System.Windows.Forms.CheckBox checkBox_Camera;
        public System.Windows.Forms.CheckBox checkBox_Zone;
        public System.Windows.Forms.CheckBox checkBoxArea;
        private System.Windows.Forms.GroupBox groupBox_ListType;
        private System.Windows.Forms.DataGridViewTextBoxColumn ID;
        private System.Windows.Forms.DataGridViewTextBoxColumn Type;
        private System.Windows.Forms.DataGridViewTextBoxColumn Description;
        public System.Windows.Forms.CheckBox checkBox_Map;
        public System.Windows.Forms.CheckBox checkBox_Alarm;
        private System.Windows.Forms.Button button_ExportCSV;
        private System.Windows.Forms.SaveFileDialog saveFileDialog_ListExport;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        public System.Windows.Forms.CheckBox checkBox_Macro;
    }
}
