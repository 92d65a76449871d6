namespace OPC_SecurityCenter
{
    partial class About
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(About));
            this.OPC_GUI_label_Version = new System.Windows.Forms.Label();
            this.GUI_Button_Close = new System.Windows.Forms.Button();
            this.OPC_GUI_label_Company_Description = new System.Windows.Forms.Label();
            this.EVI_GUI_Label_SDK = new System.Windows.Forms.Label();
            this.pictureBox_COMPANY_IMAGE = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label_Version = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.GUI_button_ViewLicense = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_COMPANY_IMAGE)).BeginInit();
            this.SuspendLayout();
            // 
            // OPC_GUI_label_Version
            // 
            this.OPC_GUI_label_Version.AutoSize = true;
            this.OPC_GUI_label_Version.Location = new System.Drawing.Point(489, 403);
            this.OPC_GUI_label_Version.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.OPC_GUI_label_Version.Name = "OPC_GUI_label_Version";
            this.OPC_GUI_label_Version.Size = new System.Drawing.Size(40, 17);
            this.OPC_GUI_label_Version.TabIndex = 16;
            this.OPC_GUI_label_Version.Text = "1.0.0";
            // 
            // GUI_Button_Close
            // 
            this.GUI_Button_Close.Image = ((System.Drawing.Image)(resources.GetObject("GUI_Button_Close.Image")));
            this.GUI_Button_Close.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.GUI_Button_Close.Location = new System.Drawing.Point(492, 460);
            this.GUI_Button_Close.Margin = new System.Windows.Forms.Padding(4);
            this.GUI_Button_Close.Name = "GUI_Button_Close";
            this.GUI_Button_Close.Size = new System.Drawing.Size(100, 28);
            this.GUI_Button_Close.TabIndex = 15;
            this.GUI_Button_Close.Text = "Close";
            this.GUI_Button_Close.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.GUI_Button_Close.UseVisualStyleBackColor = true;
            this.GUI_Button_Close.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // OPC_GUI_label_Company_Description
            // 
            this.OPC_GUI_label_Company_Description.AutoSize = true;
            this.OPC_GUI_label_Company_Description.Location = new System.Drawing.Point(292, 134);
            this.OPC_GUI_label_Company_Description.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.OPC_GUI_label_Company_Description.Name = "OPC_GUI_label_Company_Description";
            this.OPC_GUI_label_Company_Description.Size = new System.Drawing.Size(217, 17);
            this.OPC_GUI_label_Company_Description.TabIndex = 13;
            this.OPC_GUI_label_Company_Description.Text = "BRADATO - Siemens Technical Partner";
            // 
            // EVI_GUI_Label_SDK
            // 
            this.EVI_GUI_Label_SDK.Location = new System.Drawing.Point(16, 242);
            this.EVI_GUI_Label_SDK.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.EVI_GUI_Label_SDK.Name = "EVI_GUI_Label_SDK";
            this.EVI_GUI_Label_SDK.Size = new System.Drawing.Size(567, 58);
            this.EVI_GUI_Label_SDK.TabIndex = 21;
            this.EVI_GUI_Label_SDK.Text = "The OPC Server is a Windows-based application that allows OPC compatible clients," +
    " such as SCADA systems, to connect to Security Center.";
            // 
            // pictureBox_COMPANY_IMAGE
            // 
            this.pictureBox_COMPANY_IMAGE.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox_COMPANY_IMAGE.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox_COMPANY_IMAGE.Image")));
            this.pictureBox_COMPANY_IMAGE.Location = new System.Drawing.Point(0, 0);
            this.pictureBox_COMPANY_IMAGE.Margin = new System.Windows.Forms.Padding(4);
            this.pictureBox_COMPANY_IMAGE.Name = "pictureBox_COMPANY_IMAGE";
            this.pictureBox_COMPANY_IMAGE.Size = new System.Drawing.Size(607, 161);
            this.pictureBox_COMPANY_IMAGE.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox_COMPANY_IMAGE.TabIndex = 31;
            this.pictureBox_COMPANY_IMAGE.TabStop = false;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(62, 165);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(467, 70);
            this.label1.TabIndex = 32;
            this.label1.Text = "OPC SERVER for Security Center";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label_Version
            // 
            this.label_Version.AutoSize = true;
            this.label_Version.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Version.Location = new System.Drawing.Point(426, 403);
            this.label_Version.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label_Version.Name = "label_Version";
            this.label_Version.Size = new System.Drawing.Size(48, 17);
            this.label_Version.TabIndex = 33;
            this.label_Version.Text = "Version:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(16, 313);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(567, 90);
            this.label2.TabIndex = 34;
            this.label2.Text = "The server communicates with the Security Center system through a single software" +
    " development kit (SDK).";
            // 
            // GUI_button_ViewLicense
            // 
            this.GUI_button_ViewLicense.Image = ((System.Drawing.Image)(resources.GetObject("GUI_button_ViewLicense.Image")));
            this.GUI_button_ViewLicense.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.GUI_button_ViewLicense.Location = new System.Drawing.Point(356, 460);
            this.GUI_button_ViewLicense.Margin = new System.Windows.Forms.Padding(4);
            this.GUI_button_ViewLicense.Name = "GUI_button_ViewLicense";
            this.GUI_button_ViewLicense.Size = new System.Drawing.Size(128, 28);
            this.GUI_button_ViewLicense.TabIndex = 35;
            this.GUI_button_ViewLicense.Text = "View License";
            this.GUI_button_ViewLicense.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.GUI_button_ViewLicense.UseVisualStyleBackColor = true;
            this.GUI_button_ViewLicense.Click += new System.EventHandler(this.btnLicense_Click);
            // 
            // About
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(605, 501);
            this.Controls.Add(this.GUI_button_ViewLicense);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label_Version);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox_COMPANY_IMAGE);
            this.Controls.Add(this.EVI_GUI_Label_SDK);
            this.Controls.Add(this.OPC_GUI_label_Version);
            this.Controls.Add(this.GUI_Button_Close);
            this.Controls.Add(this.OPC_GUI_label_Company_Description);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Information";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_COMPANY_IMAGE)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button GUI_Button_Close;
        private System.Windows.Forms.Label OPC_GUI_label_Company_Description;
        internal System.Windows.Forms.Label EVI_GUI_Label_SDK;
        private System.Windows.Forms.PictureBox pictureBox_COMPANY_IMAGE;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label_Version;
        internal System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button GUI_button_ViewLicense;
        public System.Windows.Forms.Label OPC_GUI_label_Version;
    }
}
