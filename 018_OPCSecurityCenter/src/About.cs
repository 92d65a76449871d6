/*
 * Shows an information dialog whose logo comes from the image path in the main form's settings,
 * falling back to a built-in image. The constructor must call InitializeComponent before
 * setCompanyImage, which writes to the picture box. The licence button passes the stored tag count
 * to a shared licence form and shows it modally.
 */
using ProductActivation;
using System;
using System.Windows.Forms;

namespace OPC_SecurityCenter
{
    public partial class About : Form
    {
        ///
        /// Variables
        /// 

        public Form1 main;
        private Form_ViewLicense m_FormViewLicense;
        public int m_NumCurrentTagUsed;

        ///
        /// Form
        /// 
        
        public About(Form1 _main, Form_ViewLicense m_FormViewLicense, int NumCurrentTagUsed)
        {
            this.InitializeComponent();

            this.main = _main;
            this.m_FormViewLicense = m_FormViewLicense;
            this.m_NumCurrentTagUsed = NumCurrentTagUsed;

            setCompanyImage(this.main.XMLInterface.objSettings.strPathImageLogo);

            this.Disposed += (s, e) =>
            {
                if (pictureBox_COMPANY_IMAGE.Image != null)
                    pictureBox_COMPANY_IMAGE.Image.Dispose();
            };
        }

        public void setCompanyImage(string _path)
        {
            string path = _path;
            bool pathOkay = false;

            if (path == "")
            {
                pictureBox_COMPANY_IMAGE.Image = Properties.Resources.BRADATO_COMPANY_IMAGE;
                pathOkay = true;
            }
            else
            {
                if ((System.IO.File.Exists(path) == true))
                {
                    try
                    {
                        // Any exception while loading the file is caught, leaving pathOkay false.
                        using (System.Drawing.Bitmap fileBmp = new System.Drawing.Bitmap(path))
                        {
                            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(fileBmp);
                            pictureBox_COMPANY_IMAGE.Image = bmp;
                        }
                        pathOkay = true;
                    }
                    catch
                    {
                    }
                }
            }
            // A missing or unreadable file also gets the built-in image, and its path is reset to
            // empty.
            if (pathOkay == false)
            {
                path = "";
                pictureBox_COMPANY_IMAGE.Image = Properties.Resources.BRADATO_COMPANY_IMAGE;
            }

            // The settings always end up holding either a path that loaded or an empty string.
            this.main.XMLInterface.objSettings.strPathImageLogo = path;
        }

        ///
        /// GUI
        /// 

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnLicense_Click(object sender, EventArgs e)
        {
            // Copied on every click, so the licence form shows the count given at construction.
            m_FormViewLicense.m_NumCurrentTagUsed = m_NumCurrentTagUsed;
            m_FormViewLicense.ShowDialog();
        }
    }
}
