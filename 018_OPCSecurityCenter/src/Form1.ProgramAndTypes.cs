/*
 * Holds the helper types and the entry point used by the partial Form1 class. Program.Main runs
 * Form1 on an STA thread. ObjNode forms a tree through its own Children lists. PropertyTAG records
 * a value's tree position and the OPC tag index and license, configured and type states that
 * OPC_Tags_Maker stamps on it each pass, and TAG_UPDATE pairs such a property with a value.
 * OPC_Property and OPC_Settings hold server naming and settings, the latter parsed from
 * XML_Settings strings with fallbacks for four fields. TagsProperty describes one OPC tag, and
 * TCP_Msg_Recived carries received bytes with their sender.
 */
using BrightIdeasSoftware;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace OPC_SecurityCenter
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Static, so every Form1 instance shares this one lock. OPC_Tags_Maker holds it for a
        /// whole creation or update pass, so code taking the same object never sees listTags or
        /// TagHandle half built.
        /// </summary>
        private static Object Lock_TAG_OPC = new Object();

        /// <summary>
        ///  Il delegate serve al framework .NET per adeguare la funzione
        /// </summary>
        /// <param name="type"></param>
        /// <param name="source"></param>
        /// <param name="messaggio"></param>
        private delegate void DelegateOPC_LOG(DateTime dateTime, enumImageLOG type, string source, string messaggio);
        /// <summary>
        /// Same shape as DelegateOPC_LOG but without the timestamp, for log calls that take no time
        /// of their own.
        /// </summary>
        private delegate void DelegateOPC_LOGnormal(enumImageLOG type, string source, string messaggio);

        /// <summary>
        /// A ComboBox with no DisplayMember shows each item's ToString, so this item displays Text
        /// while Value carries whatever object the caller attached.
        /// </summary>
        private class ComboboxItem
        {
            public string Text { get; set; }
            public object Value { get; set; }

            public override string ToString()
            {
                return Text;
            }
        }

        #region DelegateTreeView
        /// <summary>
        /// Questi delegate servono ad adeguare le funzioni in modo da magiare tra thread
        /// </summary>
        private delegate void DelegateOPC_TreeViewMaker();

        #endregion DelegateTreeView
    }

    /// <summary>
    /// State for one socket read: buffer is a fixed 256-byte area allocated with the object, sb can
    /// gather text across several reads, and workSocket stays null until a caller assigns it.
    /// </summary>
    public class StateObject
    {
        // Client  socket.
        // buffer size.
        // Receive buffer.
        // Received data string.

        public const int BufferSize = 256;

        public StringBuilder sb = new StringBuilder();
        public byte[] buffer = new byte[BufferSize];
        public Socket workSocket = null;
    }

    /// <summary>
    /// Questa classe serve per memorizzare la costruzione dell'Albero
    /// </summary>
    public class ObjNode
    {
        public int indexSUBSYSTEM { get; private set; }
        public int indexFibroChannel { get; private set; }
        public int indexZone { get; private set; }
        public int intOutput { get; private set; }
        public int intInput { get; private set; }
        public int IconName;
        public string Name { get; private set; }
        public string Value;
        public string Description;
        public enumTypeTAGstate_License isLicensed { get; private set; }
        public enumTypeTAGstate_Configured isConfigured { get; private set; }
        public enumTypeTAGstate_Type isTAG { get; private set; }

        /// <summary>
        /// Created empty in the constructor and never replaced, since the setter is private, so
        /// callers add children to this list rather than swap it out.
        /// </summary>
        public List<ObjNode> Children { get; private set; }

        /// <summary>
        /// Every argument is stored as given, with no checks; Value, Description and IconName stay
        /// publicly writable afterwards, while the rest can only be set here.
        /// </summary>
        public ObjNode(
            int _indexSUBSYSTEM,
            int _indexFibroChannel,
            int _indexZone,
            int _intOutput,
            int _intInput,
            int _IconName,
            string _Name,
            string _Value,
            string _Description,
            enumTypeTAGstate_License _isLicensed,
            enumTypeTAGstate_Configured _isConfigured,
            enumTypeTAGstate_Type _isTAG
            )
        {
            indexSUBSYSTEM = _indexSUBSYSTEM;
            indexFibroChannel = _indexFibroChannel;
            indexZone = _indexZone;
            intOutput = _intOutput;
            intInput = _intInput;
            IconName = _IconName;
            Name = _Name;
            Value = _Value;
            Description = _Description;
            isLicensed = _isLicensed;
            isConfigured = _isConfigured;
            isTAG = _isTAG;
            Children = new List<ObjNode>();
        }
    }

    /// <summary>
    /// Both values are fixed at construction; changing an alarm means building a new instance.
    /// </summary>
    public class AlarmClass
    {
        public ZoneMessageType type { get; private set; }
        public short indexZone { get; private set; }

        public AlarmClass(ZoneMessageType _type, short _indexZone)
        {
            type = _type;
            indexZone = _indexZone;
        }

        /// <summary>
        /// Copies both values, so the new alarm shares nothing with the one passed in.
        /// </summary>
        public AlarmClass(AlarmClass alarm)
        {
            type = alarm.type;
            indexZone = alarm.indexZone;
        }
    }

    public class PropertyTAG
    {
        public int indexTAG { get; private set; }
        public int indexTREE_Root { get; private set; }
        public int indexTREE_Children1 { get; private set; }
        public int indexTREE_Children2 { get; private set; }
        public int indexTREE_Children3 { get; private set; }
        public int indexTREE_Children4 { get; private set; }
        public string TREE_Description { get; private set; }
        public enumTypeTAGstate_License isLicensed { get; private set; }
        public enumTypeTAGstate_Configured isConfigured { get; private set; }
        public enumTypeTAGstate_Type isTAG { get; private set; }
        public short TREE_IconName { get; private set; }

        /// <summary>
        /// Goes through SetInit, so a default instance has every index at -1, an empty description
        /// and all three states Unknown.
        /// </summary>
        public PropertyTAG()
        {
            SetInit();
        }

        /// <summary>
        /// The three state properties are not set here and keep their enum's zero value until
        /// set_IndexOPC_TAG or set_Update_TAG assigns them. The icon defaults to -1 when omitted.
        /// </summary>
        public PropertyTAG(
            int _indexTAG,
            int _indexTREE_Root,
            int _indexTREE_Children1,
            int _indexTREE_Children2,
            int _indexTREE_Children3,
            int _indexTREE_Children4,
            string _TREE_Description,
            short _TREE_IconName = -1
            )
        {
            indexTAG = _indexTAG;
            indexTREE_Root = _indexTREE_Root;
            indexTREE_Children1 = _indexTREE_Children1;
            indexTREE_Children2 = _indexTREE_Children2;
            indexTREE_Children3 = _indexTREE_Children3;
            indexTREE_Children4 = _indexTREE_Children4;
            TREE_Description = _TREE_Description;
            TREE_IconName = _TREE_IconName;
        }

        /// <summary>
        /// Costruttore di copia
        /// </summary>
        /// <param name="_PropertyTAG"></param>
        public PropertyTAG(PropertyTAG _PropertyTAG)
        {
            // Only the indices, description and icon are copied; the copy's license, configured
            // and type states stay at their enum's zero value.
            indexTAG = _PropertyTAG.indexTAG;
            indexTREE_Root = _PropertyTAG.indexTREE_Root;
            indexTREE_Children1 = _PropertyTAG.indexTREE_Children1;
            indexTREE_Children2 = _PropertyTAG.indexTREE_Children2;
            indexTREE_Children3 = _PropertyTAG.indexTREE_Children3;
            indexTREE_Children4 = _PropertyTAG.indexTREE_Children4;
            TREE_Description = _PropertyTAG.TREE_Description;
            TREE_IconName = _PropertyTAG.TREE_IconName;
        }

        /// <summary>
        /// Resets every field, including the tag index and the three states. The -1 values stay
        /// until set_TREE_Property or set_IndexOPC_TAG fills them in.
        /// </summary>
        public void SetInit()
        {
            indexTAG = -1;
            indexTREE_Root = -1;
            indexTREE_Children1 = -1;
            indexTREE_Children2 = -1;
            indexTREE_Children3 = -1;
            indexTREE_Children4 = -1;
            TREE_Description = "";
            isLicensed = enumTypeTAGstate_License.Unknown;
            isConfigured = enumTypeTAGstate_Configured.Unknown;
            isTAG = enumTypeTAGstate_Type.Unknown;
            TREE_IconName = -1;
        }

        /// <summary>
        /// Setta le proprietà relative ai parametri di posizionamento nell'albero
        /// </summary>
        /// <param name="_indexTREE_Root"></param>
        /// <param name="_indexTREE_Children1"></param>
        /// <param name="_indexTREE_Children2"></param>
        public void set_TREE_Property(int _indexTREE_Root, int _indexTREE_Children1, int _indexTREE_Children2, int _indexTREE_Children3, int _indexTREE_Children4, string _TREE_Description, short _TREE_IconName = -1)
        {
            // Changes only the tree position, description and icon; indexTAG and the three states
            // are left as they were.
            indexTREE_Root = _indexTREE_Root;
            indexTREE_Children1 = _indexTREE_Children1;
            indexTREE_Children2 = _indexTREE_Children2;
            indexTREE_Children3 = _indexTREE_Children3;
            indexTREE_Children4 = _indexTREE_Children4;
            TREE_Description = _TREE_Description;
            TREE_IconName = _TREE_IconName;
        }

        /// <summary>
        /// Setta le proprietà relative ai parametri di identificazione dell'hardware relativo al TAG OPC
        /// </summary>
        public void set_IndexOPC_TAG(int _indexTAG, enumTypeTAGstate_License _isLicensed, enumTypeTAGstate_Configured _isConfigured, enumTypeTAGstate_Type _isTAG)
        {
            // OPC_Tags_Maker calls this on every creation and update pass with its running
            // tagCounter, so indexTAG follows the tag's position in listTags and TagHandle.
            indexTAG = _indexTAG;
            isLicensed = _isLicensed;
            isConfigured = _isConfigured;
            isTAG = _isTAG;
        }

        /// <summary>
        /// Replaces the three states while keeping indexTAG.
        /// </summary>
        public void set_Update_TAG(enumTypeTAGstate_License _isLicensed, enumTypeTAGstate_Configured _isConfigured, enumTypeTAGstate_Type _isTAG)
        {
            isLicensed = _isLicensed;
            isConfigured = _isConfigured;
            isTAG = _isTAG;
        }

        public int get_IndexOPC_TAG()
        {
            return (indexTAG);
        }

        /// <summary>
        /// Returns indexTAG, the same value as get_IndexOPC_TAG, not the isLicensed state.
        /// </summary>
        public int get_Licence_OPCTAG()
        {
            return (indexTAG);
        }
    }

    /// <summary>
    /// Classe per gestire la struttura TAG
    /// </summary>
    public class TAG_UPDATE
    {
        /// <summary>
        /// Holds the reference passed in, so later set_ calls on that PropertyTAG show through
        /// here.
        /// </summary>
        public PropertyTAG propertyTAG;
        public object value;

        public TAG_UPDATE(PropertyTAG _propertyTAG, object _value)
        {
            propertyTAG = _propertyTAG;
            value = _value;
        }
    }

    /// <summary>
    /// Classe per la gestione .csv delle proprietà del nodo OPC Server
    /// </summary>
    public class OPC_Property
    {
        public string strDelimiter;
        public string strOPC_name;
        public string strOPC_description;
        public short intOPC_quality;

        /// <summary>
        /// The "." delimiter is what OPC_Tags_Maker copies into OPC_Delimiter to join tag path
        /// levels, such as "SETTINGS.License_State".
        /// </summary>
        public OPC_Property()
        {
            strDelimiter = ".";
            strOPC_name = "BRADATO.OPC-SecurityCenter";
            strOPC_description = "BRADATO OPC Server - SecurityCenter";
            intOPC_quality = Convert.ToInt16("0");
        }

        /// <summary>
        /// Convert.ToInt16 turns a null quality string into 0 but throws on text that is not a
        /// number or lies outside -32768 to 32767, and the exception leaves this constructor.
        /// </summary>
        public OPC_Property(string _strDelimiter, string _strOPC_name, string _strOPC_description, string strOPC_quality)
        {
            strDelimiter = _strDelimiter;
            strOPC_name = _strOPC_name;
            strOPC_description = _strOPC_description;
            intOPC_quality = Convert.ToInt16(strOPC_quality);
        }
    }

    /// <summary>
    /// Classe per la serializazzione su XML
    /// </summary>
    public class OPC_Settings
    {
        public int intReconnectionFrequency;
        public PropertyTAG intReconnectionFrequencyProperty;
        public int intStatusUpdate_ms;
        public PropertyTAG intStatusUpdate_msProperty;
        public int intDefault_Value_TAG;

        public LicenseState enumLicenseState;
        public PropertyTAG intLicenseStateProperty;
        public char strCSVexportDelimiter;
        public short intExport_Full;
        public short maxCameraMonitorAlarmed;
        public short logicalIdCameraDefaultMonitorAlarmed;
        public short delayCameraAlarmedCyclical;
        public short delayMonitorAlarmedCheck;

        /// <summary>
        /// The four monitor and camera fields are not assigned here and stay 0, unlike the 1, 0,
        /// 5000 and 1 fallbacks used by the XML constructor.
        /// </summary>
        public OPC_Settings()
        {
            intReconnectionFrequency = Convert.ToInt32("2");
            intStatusUpdate_ms = Convert.ToInt32("-1");
            intDefault_Value_TAG = Convert.ToInt32("-1");
            enumLicenseState = LicenseState.None;
            intReconnectionFrequencyProperty = new PropertyTAG();
            intStatusUpdate_msProperty = new PropertyTAG();
            intLicenseStateProperty = new PropertyTAG();
            strCSVexportDelimiter = ';';
            intExport_Full = Convert.ToInt16("0");
        }

        /// <summary>
        /// The first five conversions are unguarded, so a bad value in any of them throws out of
        /// the constructor. The last four fall back on any failure: a delayCameraAlarmedCyclical of
        /// 40000 exceeds the Int16 maximum of 32767, overflows, and becomes 5000. A null value
        /// converts to 0 without an exception, so it never reaches the fallback.
        /// </summary>
        public OPC_Settings(XML_Settings xmlSettings)
        {
            intReconnectionFrequency = Convert.ToInt32(xmlSettings.strReconnectionFrequency);
            intStatusUpdate_ms = Convert.ToInt32(xmlSettings.strStatusUpdate_ms);
            intDefault_Value_TAG = Convert.ToInt32(xmlSettings.strDefault_Value_TAG);
            intReconnectionFrequencyProperty = new PropertyTAG();
            intStatusUpdate_msProperty = new PropertyTAG();
            intLicenseStateProperty = new PropertyTAG();
            strCSVexportDelimiter = xmlSettings.strCSVexportDelimiter;
            intExport_Full = Convert.ToInt16(xmlSettings.strExport_Full);
            try
            {
                maxCameraMonitorAlarmed = Convert.ToInt16(xmlSettings.maxCameraMonitorAlarmed);
            }
            catch
            {
                maxCameraMonitorAlarmed = Convert.ToInt16("1");
            }
            try
            {
                logicalIdCameraDefaultMonitorAlarmed = Convert.ToInt16(xmlSettings.logicalIdCameraDefaultMonitorAlarmed);
            }
            catch
            {
                logicalIdCameraDefaultMonitorAlarmed = Convert.ToInt16("0");
            }
            try
            {
                delayCameraAlarmedCyclical = Convert.ToInt16(xmlSettings.delayCameraAlarmedCyclical);
            }
            catch
            {
                delayCameraAlarmedCyclical = Convert.ToInt16("5000");
            }
            try
            {
                delayMonitorAlarmedCheck = Convert.ToInt16(xmlSettings.delayMonitorAlarmedCheck);
            }
            catch
            {
                delayMonitorAlarmedCheck = Convert.ToInt16("1");
            }
        }

        public void set_LicenseState(LicenseState state)
        {
            enumLicenseState = state;
        }

        /// <summary>
        /// Yields the enum's underlying number as Int16, which OPC_Tags_Maker publishes as the
        /// License_State tag; a value outside the Int16 range would throw.
        /// </summary>
        public short get_LicenseState()
        {
            return Convert.ToInt16(enumLicenseState);
        }
    }

    static class Program
    {
        /// <summary>
        /// Punto di ingresso principale dell'applicazione.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Both settings must be applied before the first window is created; Run then blocks
            // until Form1 closes.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }

    public class TagsProperty
    {
        /// <summary>
        /// Indice della tabella Tags
        /// </summary>
        public int intIndexTags;

        /// <summary>
        /// Sistema (indice della tabella subsys)
        /// </summary>
        public int indexSUBSYSTEM;

        /// <summary>
        /// Entyity del tag
        /// </summary>
        public int indexEntity;

        /// <summary>
        /// Il monitor che il tag rappresenta (può essere un canale)
        /// </summary>
        public int keyMonitor;

        /// <summary>
        /// Il tile che il tag rappresenta
        /// </summary>
        public int keyTile;

        /// <summary>
        /// Se è un input identifica di quale dispositivo è stato assegnato
        /// </summary>
        public int intInput;

        /// <summary>
        /// Identifica se l'OPC server può scrivere o solo leggere
        /// </summary>
        public TypeTAG enumIsWrite;

        /// <summary>
        /// Il nome del tag
        /// </summary>
        public string fullTagName;

        /// <summary>
        /// La descrizione del tag
        /// </summary>
        public string description;

        /// <summary>
        /// Identifica il tipo di tag rispetto alla tabella
        /// </summary>
        public int typeOfTag;

        /// <summary>
        /// Identifica che in che forma ritorna il TAG
        /// DWORD o BOOL
        /// </summary>
        public enumTypeVariable ValueType;

        /// <summary>
        /// Every index starts at -1 and both strings empty. ValueType is not set and keeps its
        /// enum's zero value. OPC_Tags_Maker builds entries with only intIndexTags, then fills the
        /// rest; keyMonitor stays -1 except on monitor tile tags.
        /// </summary>
        public TagsProperty()
        {
            intIndexTags = -1;
            indexSUBSYSTEM = -1;
            indexEntity = -1;
            keyMonitor = -1;
            keyTile = -1;
            intInput = -1;
            enumIsWrite = TypeTAG.NoCommandTag;
            fullTagName = String.Empty;
            description = String.Empty;
            typeOfTag = -1;
        }
    }

    internal class TCP_Msg_Recived
    {
        public byte[] message;
        public int recv;
        public IPEndPoint remoteIpEndPoint;

        /// <summary>
        /// All three values are stored as given: message is the caller's array, not a copy, and
        /// recv is not checked against its length.
        /// </summary>
        public TCP_Msg_Recived(byte[] _message, int _recv, IPEndPoint _remoteIpEndPoint)
        {
            message = _message;
            recv = _recv;
            remoteIpEndPoint = _remoteIpEndPoint;
        }
    }
}
