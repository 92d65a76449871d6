/*
 * The core of the main window: the objects that the other pieces share (the OPC and XML interfaces, the
 * directory client, the tag handles, the tree data, the queues, flags and windows), the start and close of
 * the program, the log, the tray icon, the menus, and the OPC toolkit's write callback, which queues a
 * client's write for the command timer. At the start the configuration file beside the program is read into
 * memory, the session is initialised (licence, tags, tree) and publishing starts; the connection timer then
 * keeps the directory logged on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using dorronor.BRADATO.OPC.Library;
using Lantedor.Sdk;
using Lantedor.Sdk.Entities;
using ProductActivation;
using WtOPCsvr_Library;

namespace OPC_SecurityCenter
{
    public partial class Form1 : Form
    {
        public OPC_Interface OPCInterface;
        public XML_Interface XMLInterface;
        public Engine _sdk;
        public LicenseState OPC_LicenseState = LicenseState.None;

        private uint[] TagHandle;
        private List<ObjNode> list_TreeData;
        private List<TAG_UPDATE> list_TAG_Update_Tree;
        private List<OPC_Command> queue_OPC_Command;

        private Guid GUID_S4S_OPC_FibroLaser = new Guid(Config._GUID_S4S_OPC_SecurityCenter);
        private enumLOGdetail LOGdetail = Config._IS_LOG_VERBOSE;
        private string OPC_Delimiter = Config._XML_DEFAULT_OPC_PROTOCOL_Delimiter;
        private int OPC_TagCount;
        private int OPC_numberTag;
        private DateTime OPC_StartTime = DateTime.Now;
        private int numberClientConnected;
        private int licenceNumTAGS;

        private bool OPC_FirstAccess = true;
        private bool OPC_isSotopedUpdate = true;
        private bool OPC_isIconTrayState;
        private bool isSimulationMode;
        private bool lock_TreeCreation;
        private bool lock_TAG_MakerUpdate;
        private bool lock_TimerConnection;
        private bool lock_TimerStatusUpdate;
        private bool lock_TimerCommand;
        private bool lock_TimerHourGUI;
        private bool lockTimerDEMOversion;

        private Form_ViewLicense m_FormViewLicense;
        private About m_FormAbout;
        // The configuration dialog is the one window that changes the system configuration and its values.
        private FormConnectionParameters m_FormConnectionParameters;
        private Form m_FormSystemConfiguration;
        private Form m_FormChangeValue;

        public Form1()
        {
            InitializeComponent();

            OPCInterface = new OPC_Interface();
            XMLInterface = new XML_Interface();
            XMLInterface.strPathXMLFile = Path.Combine(Application.StartupPath, Config._NAME_XML);
            list_TreeData = new List<ObjNode>();
            list_TAG_Update_Tree = new List<TAG_UPDATE>();
            queue_OPC_Command = new List<OPC_Command>();

            GUI_dataGridViewStatistics.Rows.Add("Number of OPC TAGs", "");
            GUI_dataGridViewStatistics.Rows.Add("Start time", "");
            GUI_dataGridViewStatistics.Rows.Add("Running time", "");

            m_FormViewLicense = new Form_ViewLicense("<PACKAGE_ID>", "<PACKAGE_ID>", "OPC-SecurityCenter", Config._Version, 0);
            m_FormConnectionParameters = new FormConnectionParameters();
            m_FormSystemConfiguration = m_FormConnectionParameters;
            m_FormChangeValue = m_FormConnectionParameters;

            _sdk = new Engine();
            _sdk.LoggedOn += new EventHandler<LoggedOnEventArgs>(_sdk_LoggedOn);
            _sdk.LogonFailed += new EventHandler<LogonFailedEventArgs>(_sdk_LogonFailed);
            _sdk.EventReceived += new EventHandler<EventReceivedEventArgs>(_sdk_EventReceived);
            _sdk.ActionReceived += new EventHandler<ActionReceivedEventArgs>(_sdk_ActionReceived);
            _sdk.UnhandledException += new UnhandledExceptionEventHandler(_sdk_UnhandledException);

            WtOPCsvr_DLL.EnableWriteNotification(new WtOPCsvr_DLL.WriteNotificationHandler(OPC_WriteCallback));
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            OPC_LOG(enumImageLOG.Info, "OPC Server", Config._MSG_INFO_LOADING_CONFIGURATION);
            OPC_Update_XMLdate_to_OPCdate(false);
            OPC_Initialization();
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            GUI_Timer_Connection.Stop();
            GUI_Timer_Status.Stop();
            GUI_Timer_Command.Stop();
            GUI_TimerMonitorAlarmedCheck.Stop();
            GUI_Timer_DEMO_Version.Stop();
            OPC_DisconnectOPCClient();
            OPC_Tags_Delete();
            if (_sdk.IsConnected)
            {
                _sdk.LogOff();
            }
            GUI_notifyIcon.Visible = false;
        }

        /// <summary>
        /// Write callback of the OPC toolkit: a client's write waits in the queue for the command timer.
        /// </summary>
        private void OPC_WriteCallback(uint hItem, object value)
        {
            lock (queue_OPC_Command)
            {
                queue_OPC_Command.Add(new OPC_Command(hItem, value));
            }
        }

        /// <summary>
        /// Adds a line to the application's log (newest first, at most Config._NUM_MAX_ROWs_LOG lines) and to the console.
        /// </summary>
        public void OPC_LOG(enumImageLOG type, string source, string messaggio)
        {
            if (GUI_dataGridView_LOG.InvokeRequired)
            {
                GUI_dataGridView_LOG.BeginInvoke(new DelegateOPC_LOGnormal(OPC_LOG), type, source, messaggio);
            }
            else
            {
                OPC_LOG(DateTime.Now, type, source, messaggio);
            }
        }

        private void OPC_LOG(DateTime dateTime, enumImageLOG type, string source, string messaggio)
        {
            if (GUI_dataGridView_LOG.InvokeRequired)
            {
                GUI_dataGridView_LOG.BeginInvoke(new DelegateOPC_LOG(OPC_LOG), dateTime, type, source, messaggio);
                return;
            }
            Console.WriteLine("{0} [{1}] {2}: {3}", dateTime, type, source, messaggio.Trim());
            GUI_dataGridView_LOG.Rows.Insert(0, dateTime.ToString(), type.ToString(), source, messaggio.Trim());
            if (type == enumImageLOG.Error)
            {
                GUI_dataGridView_LOG.Rows[0].DefaultCellStyle.ForeColor = Color.Red;
            }
            while (GUI_dataGridView_LOG.Rows.Count > Config._NUM_MAX_ROWs_LOG)
            {
                GUI_dataGridView_LOG.Rows.RemoveAt(GUI_dataGridView_LOG.Rows.Count - 1);
            }
            GUI_dataGridView_LOG.FirstDisplayedScrollingRowIndex = 0;
        }

        private void GUI_setIconTrayState(enumIconTrayState state)
        {
            switch (state)
            {
                case enumIconTrayState.play:
                    GUI_notifyIcon.Text = Config._Title + ": running";
                    break;
                case enumIconTrayState.stop:
                    GUI_notifyIcon.Text = Config._Title + ": stopped";
                    break;
                case enumIconTrayState.waitDisconnectionClient:
                    GUI_notifyIcon.Text = Config._Title + ": disconnecting the clients";
                    break;
            }
        }

        /// <summary>
        /// Hides the main window; the tray icon shows it again.
        /// </summary>
        private void OPC_HideForm()
        {
            Hide();
        }

        /// <summary>
        /// Finds the entity of that logical id among the subsystem's cameras, sequences, zones, maps and areas:
        /// its index in the list of its type and its type. 0 when found, -1 otherwise.
        /// </summary>
        private int SecurityCenter_getIndexFromLogicalID(int indexSUBSYSTEM, int logicalId, ref int indexEntity, ref EntityType entityType)
        {
            OPC_SUBSYSTEM subsystem = OPCInterface.listSUBSYSTEM[indexSUBSYSTEM];
            IReadOnlyList<Entity>[] lists = { subsystem.listCamera, subsystem.listCameraSequence, subsystem.listZone, subsystem.listMap, subsystem.listArea };
            foreach (IReadOnlyList<Entity> list in lists)
            {
                for (int index = 0; index < list.Count; index++)
                {
                    if (list[index].LogicalId == logicalId)
                    {
                        indexEntity = index;
                        entityType = list[index].EntityType;
                        return 0;
                    }
                }
            }
            return -1;
        }

        #region Menu
        private void GUI_loadConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OPC_LoadConfiguration();
        }

        private void GUI_updateConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OPC_Update_XMLdate_to_OPCdateWithControl();
        }

        private void GUI_registerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OPC_Register();
        }

        private void GUI_unRegisterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OPC_UnRegister();
        }

        private void GUI_startServerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GUI_Button_Start_Click(sender, e);
        }

        private void GUI_stopServerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GUI_Button_Pause_Click(sender, e);
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            m_FormAbout = new About(this, m_FormViewLicense, OPC_numberTag);
            m_FormAbout.ShowDialog();
            m_FormAbout.Dispose();
            m_FormAbout = null;
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OPC_Close();
        }

        private void GUI_notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            Show();
            WindowState = FormWindowState.Normal;
        }
        #endregion Menu
    }
}
