using System;
using System.Collections.Generic;


namespace OPC_SecurityCenter
{
    class Config
    {
        /// <summary>
        /// Timer demo DEMO mode
        /// </summary>
        public const int _TIMER_DEMO_VERSION_INTERVAL = 7200000;// 7200000 =	1000 * 60 * 60 * 2	2 hour => Demo mode Session = 2 hour
        /// <summary>
        /// Enable the loading of the Protocol. Enable the Protocol table.
        /// </summary>
        public const bool _IS_ENABLE_PROTOCOL = true;
        /// <summary>
        /// Variable that manage the level of detail of the log.
        /// </summary>
        public const enumLOGdetail _IS_LOG_VERBOSE = enumLOGdetail.Medium;//Log detail level
        /// <summary>
        /// _MAX_BYTE_LOG_FILE =  (1024 * 1024 * 19.53)  = 20480000    //  19.53 MB
        /// </summary>
        public const long _MAX_BYTE_LOG_FILE = 20480000;
        /// <summary>
        /// Default main form dimension.
        /// </summary>
        public const int _WIDTH_NORMAL = 666;
        /// <summary>
        /// Default main form dimension.
        /// </summary>
        public const int _HEIGHT_NORMAL = 210;
        /// <summary>
        /// Main form miniminum dimension.
        /// </summary>
        public const int _WIDTH_MIN = 300;
        /// <summary>
        /// Main form miniminum dimension.
        /// </summary>
        public const int _HEIGHT_MIN = 180;
        /// <summary>
        /// Main label.
        /// </summary>
        public const string _TitleForm = "OPC-SERVER Security Center";
        /// <summary>
        /// Demo label.
        /// </summary>
        public const string _TitleFormDEMO = "DEMO mode";


        public const int _ID_INTOUTPUT_COMMAND_SETMASKOUTPUT = 8;

        /// <summary>
        /// SerialPortState return values
        /// </summary>
        /// 
        public const int _OK = 0;   // OK
        public const int _ERROR_SERIALPORT_NOT_FOUND = -11;   // Serial not found
        public const int _ERROR_SERIALPORT_NOT_OPEN = -12;   // Serial not open
        public const int _ERROR_SERIALPORT_NAME_PORT_NOT_SUPPORTED = -13;   // Serial not supported
        public const int _ERROR_SERIALPORT_ERROR_SEND = -14;   // serial Error in send

        /// <summary>
        /// TCPPortState return values
        /// </summary>
        /// 
        public const int _ERROR_TCP_NOT_FOUND = -21;   // TCP not found
        public const int _ERROR_TCP_NOT_OPEN = -22;   // TCP not open
        public const int _ERROR_TCP_IP_NOT_SUPPORTED = -23;   // TCP not supported
        public const int _ERROR_TCP_ERROR_SEND = -24;   // TCP Error in send

        /// <summary>
        /// Main label.
        /// </summary>
        public const string _Title = "OPC-SecurityCenter";
        /// <summary>
        /// Description text.
        /// </summary>
        public const string _Description = "Contoso OPC Server - Security Center";
        /// <summary>
        /// Configuration.
        /// </summary>
        public const string _Configuration = "";
        /// <summary>
        /// Company name.
        /// </summary>
        public const string _Company = "Contoso Systems";
        /// <summary>
        /// Product name.
        /// </summary>
        public const string _Product = "OPC Server Security Center (SDK v5.7)";
        /// <summary>
        /// Product version.
        /// </summary>
        public const string _Copyright = "Copyright ©  2018";
        /// <summary>
        /// Product trademark.
        /// </summary>
        public const string _Trademark = "";
        /// <summary>
        /// Culture.
        /// </summary>
        public const string _Culture = "";
        /// <summary>
        /// Version.
        /// </summary>
        public const string _Version = "1.5.0.1";


        /// <summary>
        /// Number ZONE.
        /// </summary>
        public const int _NUM_FIBRO_CHANNEL_FOR_SUBSYSTEM = 2;

        // *******************************************************************************************
        //  Tag
        // *******************************************************************************************
        //Number Tags.
        /// <summary>
        /// Number OF TAGs "SETTINGS".
        /// </summary>
        public const int _NUM_TAGs_SETTINGS = 3;
        /// <summary>
        /// Number OF TAGs "SUBSYSTEM".
        /// </summary>
        public const int _NUM_TAGs_SUBSYSTEM = 3;




        /// <summary>
        /// Security Center - NUMBER OF TAGS: n° "Partition" PER Partition.
        /// </summary>
        public const int _SECURITYCENTER_NUM_TAG_SUBSYSTEM = 3;
        /// <summary>
        /// Security Center - NUMBER OF TAGS: n° "Entity" PER Partition.
        /// </summary>
        public const int _SECURITYCENTER_NUM_TAG_ENTITY = 2;
        /// <summary>
        /// Security Center - NUMBER OF TAGS: n° "Camera" PER Partition.
        /// </summary>
        public const int _SECURITYCENTER_NUM_TAG_CAMERA = 6;
        /// <summary>
        /// Security Center - NUMBER OF TAGS: n° "Macro" PER Partition.
        /// </summary>
        public const int _SECURITYCENTER_NUM_TAG_MACRO = 1;
        /// <summary>
        /// Security Center - NUMBER OF TAGS: n° "Monitor Alarmed" PER Partition.
        /// </summary>
        public const int _SECURITYCENTER_NUM_TAG_MONITOR_ALARMED_TILE = 1;// Added for X Cameras alarmed
        /// <summary>
        /// Max number of ROWS in the log.
        /// </summary>
        public const int _NUM_MAX_ROWs_LOG = 100;



        // *******************************************************************************************
        //  SETTINGS Config
        // *******************************************************************************************
        //Frequence Riconnection and other
        /// <summary>
        /// Max value Frequency Reconnection [in secs].
        /// </summary>
        public const int _NUM_MAX_SUBSYSTEM_RECONNECTION_FREQUENCY = 3600;
        /// <summary>
        /// Min value Frequency Reconnection [in secs].
        /// </summary>
        public const int _NUM_MIN_SUBSYSTEM_RECONNECTION_FREQUENCY = 1;
        /// <summary>
        /// Max value System Status Update [in secs].
        /// </summary>
        public const int _NUM_MAX_SUBSYSTEM_SYSTEM_STATUS_UPDATE = 3600;
        /// <summary>
        /// Min value System Status Update [in secs].
        /// </summary>
        public const int _NUM_MIN_SUBSYSTEM_SYSTEM_STATUS_UPDATE = -1; // -1 = ONLY 1 time
        /// <summary>
        /// Max value number RETRY CONNECTION POLLING.
        /// </summary>
        public const int _NUM_MAX__NUM_RETRY_POLLING = 50;
        /// <summary>
        /// MIN value number RETRY CONNECTION POLLING.
        /// </summary>
        public const int _NUM_MIN__NUM_RETRY_POLLING = 1;
        /// <summary>
        /// More value Detail Level LOG.
        /// </summary>
        public const int _NUM_MAX_SUBSYSTEM_DETAIL_LOG = 3;
        /// <summary>
        /// MIN value Detail LOG.
        /// </summary>
        public const int _NUM_MIN_SUBSYSTEM_DETAIL_LOG = 1;
        /// <summary>
        /// Max value number of TCP/IP Connection defined into OPC Server.
        /// </summary>
        public const int _NUM_MAX_SUBSYSTEM_CONFIG = 10;// new: this Protocol manage 1 TCP/IP connection or COM Connection. Max Value of TCP/IP Connection define by License.
        /// <summary>
        /// Min value number of TCP/IP Connection defined into OPC Server.
        /// </summary>
        public const int _NUM_MIN_SUBSYSTEM_CONFIG = 1;
        /// <summary>
        /// Max value number of RTU Connection defined into OPC Server.
        /// </summary>
        public const int _NUM_MAX_RTU_CONFIG = 16;// Max value number of Instances (RTU) on a single subsystem.
        /// <summary>
        /// Min value number of RTU Connection defined into OPC Server.
        /// </summary>
        public const int _NUM_MIN_RTU_CONFIG = 1;// Min value number of Instances (RTU) on a single subsystem.
        // *******************************************************************************************
        //  OPC GENERIC INFO
        // *******************************************************************************************
        /// <summary>
        /// Number GUID OPC.
        /// </summary>
        public const string _GUID_S4S_OPC_SecurityCenter = "460761AD-5320-48F9-9140-E3D7120F81CE";
        // *******************************************************************************************
        //  OPC SERVER INFO
        // *******************************************************************************************
        /// <summary>
        /// Description OPC.
        /// </summary>
        public const string _DESCR_OPC = "Contoso OPC Server - Security Center";
        /// <summary>
        /// NAME LOG.
        /// </summary>
        public const string _NAME_LOG = "OPC-SecurityCenter.txt";
        /// <summary>
        /// NAME OPC.
        /// </summary>
        public const string _NAME_OPC = "S4S.OPC-SecurityCenter";
        /// <summary>
        /// NAME OPC COMPLETE.
        /// </summary>
        public const string _NAME_OPC_EXE = "OPC-SecurityCenter.exe";
        /// <summary>
        /// Name server.
        /// </summary>
        public const string _NAME_SERVER = "OPC-SecurityCenter";//in xml file.
        /// <summary>
        /// PATH LOG OPC.
        /// </summary>
        public const string _PATH_LOG_OPC = "c:\\" + _NAME_OPC + ".txt";
        /// <summary>
        /// VENDOR INFO OPC.
        /// </summary>
        public const string _VENDOR_INFO = "Contoso OPC Server - Security Center";
        // *******************************************************************************************
        //  LOG NAME
        // *******************************************************************************************
        /// <summary>
        /// NAME LOG FILE.
        /// </summary>
        public const string _NAME_LOG_FILE = @"//LOG//OPC_SecurityCenter_LOG_";
        /// <summary>
        /// NAME LOG FILE ERROR.
        /// </summary>
        public const string _NAME_LOG_FILE_ERROR = @"//LOG//Error_OPC_SecurityCenter_LOG_";
        /// <summary>
        /// NAME LOG DIRECTORY.
        /// </summary>
        public const string _NAME_LOG_DIRECTORY_OPC_LOG = @"//LOG";
        /// <summary>
        /// LOG LOW.
        /// </summary>
        public const string _LOG_LOW = "LOW";
        /// <summary>
        /// LOG MEDIUM.
        /// </summary>
        public const string _LOG_MEDIUM = "MEDIUM";
        /// <summary>
        /// LOG HIGH.
        /// </summary>
        public const string _LOG_HIGH = "HIGH";
        /// <summary>
        /// LOG LOW VALUE.
        /// </summary>
        public const string _LOG_LOW_VALUE = "1";
        /// <summary>
        /// LOG MEDIUM VALUE.
        /// </summary>
        public const string _LOG_MEDIUM_VALUE = "2";
        /// <summary>
        /// LOG HIGH VALUE.
        /// </summary>
        public const string _LOG_HIGH_VALUE = "3";
        /// <summary>
        /// SOURCE OPC SERVER.
        /// </summary>
        public const string _SOURCE_OPC_SERVER = "OPC Server";

        /// <summary>
        /// SOURCE DRIVER.
        /// </summary>
        public const string _SOURCE_DRIVER = "SecurityCenter";
        public const string _SOURCE_WTOPCSvr = "WTOPCSvr";

        // *******************************************************************************************
        //  BUTTON INFO
        // *******************************************************************************************
        /// <summary>
        /// SIMULATION BUTTON.
        /// </summary>
        public const string _BUTTON_SIMULATION = "Simulation";
        /// <summary>
        /// REAL DATA BUTTON.
        /// </summary>
        public const string _BUTTON_REAL_DATA = "Real Data";
        /// <summary>
        /// TIMER SIMULATION.
        /// </summary>
        public const int _TIMER_SIMULATION = 3000;
        /// <summary>
        /// TEXT ERROR.
        /// </summary>
        public const string _ERROR = "Error";
        /// <summary>
        /// TEXT EXIT.
        /// </summary>
        public const string _EXIT = "Are you sure you want to close the application?";
        /// <summary>
        /// TEXT CLEAR LOG.
        /// </summary>
        public const string _RESTART_SERVER = "ATTENTION! The new configuration includes the change of parameters needed to create the static number of opc tags. If you load the new configuration, the system will stop the server and recreate the tags, then re-enable the functionality. Are you sure you want to change the configuration?";
        public const string _CLEAR_LOG = "Are you sure you want to clear all application's Log?";
        /// <summary>
        /// TEXT PATH INCORRECT.
        /// </summary>
        public const string _PATH_INCORECT = "Incorect absolute Path";
        /// <summary>
        /// TEXT QUESTION.
        /// </summary>
        public const string _QUESTION = "Question";
        /// <summary>
        /// REGISTRATION INFO.
        /// </summary>
        public const string _REGISTRATION = "Registration: ";
        /// <summary>
        /// DELETE REGISTRATION INFO.
        /// </summary>
        public const string _REGISTRATION_DELETE = "Delete registration: ";
        /// <summary>
        /// Request to Download Configuration.
        /// </summary>
        public const string _UPDATE_ALL_STATUS = "Are you sure you want Download Configuration?";
        /// <summary>
        /// Request to Save new System Configuration.
        /// </summary>
        public const string _UPDATE_SYSTEM_CONFIGURATION = "Are you sure you want Save new System Configuration?";


        // *******************************************************************************************
        //  COMMON INFO
        // *******************************************************************************************
        /// <summary>
        /// TEXT CONNECTION.
        /// </summary>
        public const string _CONNECT_IN_PROGRESS = "Connection in progress";
        /// <summary>
        /// TEXT CONNECTED.
        /// </summary>
        public const string _CONNECTED = "Connected";
        /// <summary>
        /// TEXT DIS-CONNECTED.
        /// </summary>
        public const string _DISCONNECTED = "Disconnected";
        /// <summary>
        /// TEXT ERROR MEMORY ALLOCATION.
        /// </summary>
        public const string _ERROR_MEMORY_ALLOCATION = "Memory Allocation Error";
        /// <summary>
        /// TEXT NO SERVER CONFIGURED.
        /// </summary>
        public const string _NO_SERVER_CONFIGURED = "No server configured";


        /// <summary>
        /// Messagio: Servizio avviato.
        /// </summary>
        public const string _MSG_INFO_SERVICE_STARTED = "Service started.";
        /// <summary>
        /// Messagio: loading XML Configuration.
        /// </summary>
        public const string _MSG_INFO_LOADING_CONFIGURATION = "Loading XML Configuration";
        /// <summary>
        /// Messagio: Loaded and initialized Settings.
        /// </summary>
        public const string _MSG_INFO_LOAD_SETTINGS = "Loaded and initialized: SETTINGS, successfully.";



        /// <summary>
        /// Messagio: Initialization OPC Server Session.
        /// </summary>
        public const string _MSG_INFO_INITIALIZATION = "OPC Server Session Initialization";
        /// <summary>
        /// Messagio: Number SUBSYSTEM Configured = {0}, Max. Number SUBSYSTEM = {1}.
        /// </summary>
        public const string _MSG_INFO_NUMSUBSYSTEM_VS_MAXNUMSUBSYSTEM = "Number SUBSYSTEM Configured = {0}, Max. Number SUBSYSTEM = {1}.";
        /// <summary>
        /// Messagio: Initiating OPC comunication.
        /// </summary>
        public const string _MSG_INFO_INITIALIZATION_WTOPSVR = "Initiating OPC comunication.";
        /// <summary>
        /// Message: LOG LOW.
        /// </summary>
        public const string _MSG_INFO_LOG_LOW = "Changed the level of detail of the Log: LOW detail.";
        /// <summary>
        /// Message: LOG MEDIUM.
        /// </summary>
        public const string _MSG_INFO_LOG_MEDIUM = "Changed the level of detail of the Log: MEDIUM detail.";
        /// <summary>
        /// Message: LOG HIGH.
        /// </summary>
        public const string _MSG_INFO_LOG_HIGH = "Changed the level of detail of the Log: HIGH detail.";
        /// <summary>
        /// Message: STARTING UPDATE.
        /// </summary>
        public const string _MSG_INFO_STARTING_UPDATE = "Starting Update System Status";

        /// <summary>
        /// Message: Starting Timer Connection Management.
        /// </summary>
        public const string _MSG_INFO_TIMER_CONNECTION_START = "Starting Timer Connection Management";
        /// <summary>
        /// Message: Stopping Timer Connection Management.
        /// </summary>
        public const string _MSG_INFO_TIMER_CONNECTION_STOP = "Stopping Timer Connection Management";
        /// <summary>
        /// Message: Starting Timer Status Management.
        /// </summary>
        public const string _MSG_INFO_TIMER_STATUS_START = "Starting Timer Status Management";
        /// <summary>
        /// Message: Stopping Timer Status Management.
        /// </summary>
        public const string _MSG_INFO_TIMER_STATUS_STOP = "Stopping Timer Status Management";
        /// <summary>
        /// Messsage: Error XML Object loading. Please correct the error or delete the file [{0}]
        /// </summary>
        public const string _MSG_ERROR_XML_OBJECT_LOADING = "Error XML Object loading. Please correct the error or delete the file [{0}]";
        /// <summary>
        /// Message: Service no started.
        /// </summary>
        public const string _MSG_ERROR_SERVICE_STARTED = "Service no started.";
        /// <summary>
        /// Message: Error dll loading: check presence file: WTOPCSvr.dll, S4S_OPC_Library.dll, ... .
        /// </summary>
        public const string _MSG_ERROR_DLL_LOADING = "Error dll loading. Check file presence: WTOPCSvr.dll, S4S_OPC_Library.dll, into the folder where the application runs. ";
        /// <summary>
        /// Message: Error COMMAND
        /// </summary>
        public const string _MSG_ERROR_COMMAND_NO_VALID = "COMMAND: no valid";



        /// <summary>
        /// Message: Delete SUBSYSTEM
        /// </summary>
        public const string _MSG_ATTENTION_SUBSYSTEM_DELETE_WITHOUT_RANGE = "Delete SUBSYSTEM {0}, is possible to manage only {1} SUBSYSTEM(s).";
        /// <summary>
        /// Message: Manage SUBSYSTEM
        /// </summary>
        public const string _MSG_ATTENTION_SUBSYSTEM_MANAGED_AFTER_DELETION = "Managed {0} SUBSYSTEM(s).";

        /// <summary>
        /// Message: DEMO MODE START.
        /// </summary>
        public const string _MSG_DEMO_SESSION_START_1 = "Some required OPC-SecurityCenter licenses are not installed.";
        /// <summary>
        /// Message: DEMO MODE TIMEOUT EXPIRED
        /// </summary>
        public const string _MSG_DEMO_SESSION_START_2 = "OPC-Server will run in DEMO mode for 2 hour.";
        /// <summary>
        /// Message: DEMO MODE TIMEOUT EXPIRED.
        /// </summary>
        public const string _MSG_DEMO_SESSION_ELAPSED_1 = "DEMO mode timeout has expired.";
        /// <summary>
        /// Message: CLOSE OPC
        /// </summary>
        public const string _MSG_DEMO_SESSION_ELAPSED_2 = "OPC-Server is shutting down.";
        /// <summary>
        /// Message: LICENSED MODE.
        /// </summary>
        public const string _MSG_LICENSED_SESSION_1 = "Product Licenses are installed correctly.";
        /// <summary>
        /// Message: LICENSED MODE - 2.
        /// </summary>
        public const string _MSG_LICENSED_SESSION_2 = "Product Licensed by Contoso.";



        // *******************************************************************************************
        //  XML name and path
        // *******************************************************************************************
        /// <summary>
        /// Name FILE XML.
        /// </summary>
        public const string _NAME_XML = "Configurator.xml";

        // ===========================================================================================
        //  TAGs INFO
        // ===========================================================================================
        //  STYPE TAG
        public const int _ICON_SELECTION = 0;
        public const int _ICON_TAG = 1;
        public const int _ICON_WRITE = 2;
        public const int _ICON_SETTINGS = 3;
        public const int _ICON_RED = 4;
        public const int _ICON_GREEN = 5;
        public const int _ICON_CAMERA = 6;
        public const int _ICON_MICROPHONE = 7;
        public const int _ICON_INPUT = 8;
        public const int _ICON_OUTPUT = 9;
        public const int _ICON_SPEAKER = 10;
        public const int _ICON_NO_DEVICE = 11;
        public const int _ICON_PARTITION = 12;
        public const int _ICON_ZONE = 13;
        public const int _ICON_FIBRE_CHANNEL = 14;
        public const int _ICON_POINTS = 15;
        public const int _ICON_SCENARI = 16;
        public const int _ICON_AREA = 17;
        public const int _ICON_MACRO = 18;

        public const int _numberXMLElement = 13;// in number --> (13): n. element xml file.

        //  ParmasNetSDK
        /// <summary>
        /// TYPE CONNECTION: COM.
        /// </summary>
        public const string _SUBSYSTEM_CONNECTION_TYPE_SERIAL_COM = "0";
        /// <summary>
        /// TYPE CONNECTION: TCP/IP.
        /// </summary>
        public const string _SUBSYSTEM_CONNECTION_TYPE_TCP = "1";

        /// <summary>
        /// PROTOCOL LON VERSION.
        /// </summary>
        public const string _SUBSYSTEM_PROTOCOL_LON_VERSION_OTS3 = "OTS3";// new: comunication protocol: LON BUS: by OTS3
        public const string _SUBSYSTEM_PROTOCOL_LON_VERSION_OTS2 = "OTS2";

        /// <summary>
        /// DEFAULT VALUE OF TAG READ and WRITE in xml file.
        /// </summary>
        public const string _XML_DEFAULT_SETTINGS_RECONNECTION_FREQUENCY = "2";// in secs --> 2 = 2000 ms
        public const string _XML_DEFAULT_SETTINGS_SYSTEM_STATUS_UPDATE = "-1"; // in secs -->  -1 = ONLY 1 time
        public const string _XML_DEFAULT_SETTINGS__NUM_RETRY_POLLING = "5"; // number
        public const string _XML_DEFAULT_SETTINGS_DETAIL_LOG = "1"; //union: 1= LOW, 2= MEDIUM,  3= HIGH
        // DEFAULT VALUE OF TAG WRITE in xml file.
        public const string _XML_DEFAULT_SETTINGS_DEFAULT_VALUE_TAG = "-1"; // number integer?
        public const string _XML_DEFAULT_SETTINGS_DEFAULT_VALUE_PATH_IMAGE_LOGO = "";
        public const string _XML_DEFAULT_SETTINGS_DEFAULT_VALUE_ALARM_PREALARM = "0"; // integer
        public const string _XML_DEFAULT_SETTINGS_DEFAULT_VALUE_ACK_RESET = "0"; // integer
        public const char _XML_DEFAULT_SETTINGS_DEFAULT_VALUE_CSV_EXPORT_DELIMITER = ';'; // S=[,] or S=[;] o S=[|]
        public const string _XML_DEFAULT_SETTINGS_DEFAULT_FULL_EXPORT = "0"; // bool => 0=bool False

        /// <summary>
        /// DEFAULT VALUE: Monitor Alarmed | ID Camera [0 = no camera]
        /// </summary>
        public const string _XML_OPC_PROTOCOL_IDcameraDefaultMonitorAlarmed = "0";
        /// <summary>
        /// DEFAULT VALUE: Monitor Alarmed | Max Number Camera Monitor Alarmed/_XML_OPC_PROTOCOL_MaxNumberCameraMonitorAlarmed [1 = default]
        /// </summary>
        public const string _XML_OPC_PROTOCOL_MaxNumberCameraMonitorAlarmed = "1";
        /// <summary>
        /// DEFAULT VALUE: Monitor Alarmed | Delay Camera Alarmed Cyclical ms [5000 = default]
        /// </summary>
        public const string _XML_OPC_PROTOCOL_DelayCameraAlarmedCyclical = "5000";
        /// <summary>
        /// DEFAULT VALUE: Monitor Alarmed | Delay Monitor Alarmed Check secs [1 = default]
        /// </summary>
        public const string _XML_OPC_PROTOCOL_DelayMonitorAlarmedCheck = "1";
        /// <summary>
        /// ITEM: OPC Delimiter;
        /// </summary>
        public const string _XML_DEFAULT_OPC_PROTOCOL_Delimiter = ".";
        /// <summary>
        /// ITEM: OPC NAME;
        /// </summary>
        public const string _XML_DEFAULT_OPC_PROTOCOL_OPC_name = "S4S.OPC-SecurityCenter";
        /// <summary>
        /// ITEM: OPC DESCRIPTION;
        /// </summary>
        public const string _XML_DEFAULT_OPC_PROTOCOL_OPC_description = "Contoso OPC Server - SecurityCenter";
        /// <summary>
        /// ITEM: OPC QUALITY;
        /// </summary>
        public const string _XML_DEFAULT_OPC_PROTOCOL_OPC_quality = "0";// sono possibili questi valori: {OFF=0, STALE=1, ON=2}.
        /// <summary>
        /// ITEM: OPC MAX NUM SUBSYSTEM;
        /// </summary>
        public const string _XML_DEFAULT_OPC_PROTOCOL_MaxNumberSUBSYSTEM = "1";

        // *******************************************************************************************
        //  DEFAULT VALUE SubSystem  -- array table SubSystem --(n element)
        // *******************************************************************************************
        /// <summary>
        /// ITEM: SUBSYSTEM ID;
        /// </summary>
        public const string _XML_DEFAULT_SUBSYSTEM_ID = "1";
        /// <summary>
        /// ITEM: SUBSYSTEM DESCRIPTION;
        /// </summary>
        public const string _XML_DEFAULT_SUBSYSTEM_Description = "EXAMPLE";

        /// <summary>
        /// ITEM: CONNECTION TYPE;  0 = SERIAL; 1 =TCP/IP;
        /// </summary>
        public const string _XML_DEFAULT_SUBSYSTEM_CONNECTION_TYPE = "1";//xml file: "SERIAL" con 0,    TCP/IP con 1 

        /// <summary>
        /// ITEM: SERIAL PORT <BAUDRATE>;
        /// </summary>
        public const string _XML_DEFAULT_SUBSYSTEM_SERIAL_PORT_BAUDRATE = "19200";
        /// <summary>
        /// ITEM: SERIAL PORT <PARITY>;
        /// </summary>
        public const string _XML_DEFAULT_SUBSYSTEM_SERIAL_PORT_PARITY = "None";
        /// <summary>
        /// ITEM: SERIAL PORT <STOPBITS>;
        /// </summary>
        public const string _XML_DEFAULT_SUBSYSTEM_SERIAL_PORT_STOPBITS = "One";
        /// <summary>
        /// ITEM: SERIAL PORT <DATABITS>;
        /// </summary>
        public const string _XML_DEFAULT_SUBSYSTEM_SERIAL_PORT_DATABITS = "8";
        /// <summary>
        /// ITEM: SERIAL PORT <PORTNAME>;
        /// </summary>
        public const string _XML_DEFAULT_SUBSYSTEM_SERIAL_PORT_PORTNAME = "COM1";
        /// <summary>
        /// ITEM: SERIAL PORT <HANDSHAKE>;
        /// </summary>
        public const string _XML_DEFAULT_SUBSYSTEM_SERIAL_PORT_HANDSHAKE = "None";
        /// <summary>
        /// ITEM: SERIAL PORT <DTR_ENABLE>;
        /// </summary>
        public const string _XML_DEFAULT_SUBSYSTEM_SERIAL_PORT_DTR_ENABLE = "true";

        /// <summary>
        /// ITEM: TCP IP;
        /// </summary>
        public const string _XML_DEFAULT_SUBSYSTEM_TCP_IP = "127.0.0.1";	// Esempio.

        ///<summary>
        ///ITEM: Username Security Center
        ///</summary>
        public const string _XML_DEFAULT_SUBSYSTEM_TCP_USERNAME = "admin";
        ///<summary>
        ///ITEM: Password Security Center
        ///</summary>
        public const string _XML_DEFAULT_SUBSYSTEM_TCP_PASSWORD = "";
        // *******************************************************************************************
        //  DEFAULT VALUE scenari  -- array table scenari --(n element)
        // *******************************************************************************************
        /// <summary>
        /// ITEM: SCENARIO ID.
        /// </summary>
        public const string _XML_DEFAULT_SCENARI_ID = "1";
        /// <summary>
        /// ITEM: SCENARIO ON: Command On.
        /// </summary>
        public const string _XML_DEFAULT_SCENARI_SCENARIO_ON = "1";	// Esempio.
        /// <summary>
        /// ITEM: SCENARIO OFF: Command Off.
        /// </summary>
        public const string _XML_DEFAULT_SCENARI_SCENARIO_OFF = "1";	// Esempio.
        /// <summary>
        /// ITEM: SCENARIO MONITOR: PATH o SCENARIO READ BACK.
        /// </summary>
        public const string _XML_DEFAULT_SCENARI_MONITOR = "1";	// Esempio.
        // *******************************************************************************************
        //  DEFAULT VALUE identify alarm for security center -- OPC TAG SecurityCenter_ALARM --(n element)
        // *******************************************************************************************
        /// <summary>
        /// ITEM: ALARM GUID
        /// </summary>
        public const string _XML_DEFAULT_ALARM_GUID = "";
        /// <summary>
        /// ITEM: ALARM ENTITY GUID
        /// </summary>
        public const string _XML_DEFAULT_ALARM_ENTITY_GUID = "";

        /// <summary>
        /// ITEM: DEFAULT MONITOR ALARMED ID CAMERA
        /// </summary>
        public const string _XML_DEFAULT_MONITOR_ALARMED_ID_CAMERA = "1";	//[ID Camera]="1". Esempio.
        /// <summary>
        /// ITEM: DEFAULT MONITOR ALARMED ID MONITOR
        /// </summary>
        public const string _XML_DEFAULT_MONITOR_ALARMED_ID_MONITOR = "1";	//[ID Omnicast]="1". Esempio.




        // *******************************************************************************************
        //  LON BUS GENERIC INFO
        // *******************************************************************************************
        /// <summary>
        /// ITEM: PROTOCOL;
        /// </summary>
        public const string _XML_DEFAULT_SUBSYSTEM_LON_PROTOCOL_VERSION = "OTS3";
        /// <summary>
        /// ITEM: ID DEVICE.
        /// </summary>
        public const string _XML_DEFAULT_SUBSYSTEM_LON_ID = "2";//int value


        // *******************************************************************************************
        //  LON BUS INFO
        // *******************************************************************************************
        /// <summary>
        /// ITEM: Num of Output.
        /// </summary>
        public const string _XML_DEFAULT_SUBSYSTEM_OUTPUT_NUM = "10";//int value
        /// <summary>
        /// ITEM: Num of Input.
        /// </summary>
        public const string _XML_DEFAULT_SUBSYSTEM_INPUT_NUM = "4";//int value
        /// <summary>
        /// ITEM: Num of Fibro.
        /// </summary>
        public const string _XML_DEFAULT_SUBSYSTEM_FIBRO_CHANNEL_NUM = "1";//int value



        /// <summary>
        /// ITEM: PATH CSV FILE ZONE.
        /// </summary>
        public const string _XML_DEFAULT_SUBSYSTEM_PATH_CSV_ZONE = (@"C:\OPC-SecurityCenter\Zone.csv");


        // *******************************************************************************************
        //  XML tag name
        // *******************************************************************************************
        #region TAG XML
		//1° level.
		/// <summary>
        /// TAG XML: SETTINGS.
        /// </summary>
        public const string _TAG_XML_SETTINGS = "SETTINGS";
		//2° level.
		/// <summary>
        /// TAG XML: Frequency Riconnection.
        /// </summary>
        public const string _TAG_XML_SETTINGS_RECONNECTION_FREQUENCY = "SYSTEM_STATUS_UPDATE";
        /// <summary>
        /// TAG XML: System Status Update.
        /// </summary>
        public const string _TAG_XML_SETTINGS_SYSTEM_STATUS_UPDATE = "RECONNECTION_FREQUENCY";
        /// <summary>
        /// TAG XML: RETRY POLLING CONNECTION.
        /// </summary>
        public const string _TAG_XML_SETTINGS__NUM_RETRY_POLLING = "NUM_RETRY_POLLING";
        /// <summary>
        /// TAG XML: Detail Log.
        /// </summary>
        public const string _TAG_XML_SETTINGS_DETAIL_LOG = "DETAIL_LOG";
        /// <summary>
        /// TAG XML: Default value TAG.
        /// </summary>
        public const string _TAG_XML_SETTINGS_DEFAULT_VALUE_TAG = "DEFAULT_VALUE_TAG";
        /// <summary>
        /// TAG XML: Default value PATH LOGO COMPANY.
        /// </summary>
        public const string _TAG_XML_SETTINGS_PATH_COMPANY_IMAGE = "PATH_COMPANY_IMAGE";
        /// <summary>
        /// TAG XML: Default value ALARM PREALARM BEHAVIOR.
        /// </summary>
        public const string _TAG_XML_SETTINGS_ALARM_PREALARM = "ALARM_PREALARM_BEHAVIOR";
        /// <summary>
        /// TAG XML: Default value ACK RESET BEHAVIOR.
        /// </summary>
        public const string _TAG_XML_SETTINGS_ACK_RESET = "ACK_RESET_BEHAVIOR";
        /// <summary>
        /// TAG CSV File: EXPORT FILE SEPARATOR
        /// </summary>
        public const string _TAG_XML_SETTINGS_CSV_EXPORT_DELIMITER = "DELIMITER_CSV_EXPORT_FILE";
        /// <summary>
        /// Export only full module
        /// </summary>
        public const string _TAG_XML_SETTINGS_CSV_EXPORT_FULL = "FULL_EXPORT_FILE";
        /// <summary>
        /// Monitor Alarmed Max Number Camera Alarmed
        /// </summary>
        //Added for X Cameras
        public const string _XML_TAG_MAX_NUMBER_CAMERA_MONITOR_ALARMED = "MaxNumberCameraMonitorAlarmed";
        /// <summary>
        /// Monitor Alarmed ID Camera Default Alarmed
        /// </summary>
        public const string _XML_TAG_ID_CAMERA_DEFAULT_MONITOR_ALARMED = "IDCameraDefaultMonitorAlarmed";
        /// <summary>
        /// Monitor Alarmed Delay Camera Alarmed Cyclical
        /// </summary>
        public const string _XML_TAG_DELAY_CAMERA_ALARMED_CYCLICAL = "DelayCameraAlarmedCyclical";
        /// <summary>
        /// Monitor Alarmed Delay Monitor Alarmed Check
        /// </summary>
        public const string _XML_TAG_DELAY_MONITOR_ALARMED_CHECK = "DelayMonitorAlarmedCheck";

        /// <summary>
        /// TAG XML: OPC tag.
        /// </summary>
        public const string _TAG_XML_OPC_PROPERTY = "OPC_PROTOCOL";
        /// <summary>
        /// TAG XML: NAME OPC Delimiter.
        /// </summary>
        public const string _TAG_XML_OPC_PROPERTY_DELIMITER = "Delimiter";
        /// <summary>
        /// TAG XML: NAME OPC.
        /// </summary>
        public const string _TAG_XML_OPC_PROPERTY_NAME = "OPC_name";
        /// <summary>
        /// TAG XML: DESCRIPTION OPC.
        /// </summary>
        public const string _TAG_XML_OPC_PROPERTY_DESCRIPTION = "OPC_description";
        /// <summary>
        /// TAG XML: QUALITY OPC.
        /// </summary>
        public const string _TAG_XML_OPC_PROPERTY_QUALITY = "OPC_quality_Behavior";
        /// <summary>
        /// TAG XML: MAX NUM SUBSYSTEM.
        /// </summary>
        public const string _TAG_XML_OPC_PROPERTY_MAX_NUM_SUBSYSTEM = "Maximum_number_SUBSYSTEM";

        /// <summary>
        /// TAG XML: SUBSYSTEM.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM = "SUBSYSTEM";	//1 riga per ogni subSystem (quante ne specifico nel xml)
        /// <summary>
        /// TAG XML: ID SUBSYSTEM.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_ID = "ID";
        /// <summary>
        /// TAG XML: SUBSYSTEM DESCRIPTION.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_DESCRIPTION = "Description";
        /// <summary>
        /// TAG XML: TAG NAME.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_TAG_NAME = "TAG_Name";
        /// <summary>
        /// TAG XML: SCENARIO.
        /// </summary>
        public const string _TAG_XML_SCENARI = "SCENARIO";
        /// <summary>
        /// TAG XML: ID SCENARIO.
        /// </summary>
        public const string _TAG_XML_SCENARI_ID = "ID";
        /// <summary>
        /// TAG XML: SCENARIO ON.
        /// </summary>
        public const string _TAG_XML_SCENARI_SCENARIO_ON = "ScenarioON_LantedorID";
        /// <summary>
        /// TAG XML: SCENARIO OFF.
        /// </summary>
        public const string _TAG_XML_SCENARI_SCENARIO_OFF = "ScenarioOFF_LantedorID";
        /// <summary>
        /// TAG XML: MONITOR.
        /// </summary>
        public const string _TAG_XML_SCENARI_MONITOR = "Monitor_LantedorID";


        /// <summary>
        /// TAG XML: ALARM.
        /// </summary>
        /// 
        public const string _TAG_XML_ALARM = "ALARM";
        /// <summary>
        /// TAG XML: ALARM GUID.
        /// </summary>
        public const string _TAG_XML_ALARM_GUID = "AlarmGUID";
        /// <summary>
        /// TAG XML: ALARM ENTITY GUID.
        /// </summary>
        public const string _TAG_XML_ALARM_ENTITY_GUID = "EntityGUID";

        public const string _TAG_XML_MONITOR_ALARMED = "MONITOR_ALARMED";
        /// <summary>
        /// TAG XML: MONITOR_ALARMED CAMERA ID.
        /// </summary>
        public const string _TAG_XML_MONITOR_ALARMED_CAMERA_ID = "ID";
        /// <summary>
        /// TAG XML: MONITOR_ALARMED MONITOR ID.
        /// </summary>
        public const string _TAG_XML_MONITOR_ALARMED_MONITOR_ID = "OmnicastID";
        /// <summary>
        /// TAG XML: MONITOR_ALARMED MONITOR IDs (Not Single but Multiple)
        /// </summary>
        public const string _TAG_XML_MONITOR_ALARMED_MONITOR_IDS = "OmnicastID_";


        // *******************************************************************************************
        //  
        // *******************************************************************************************
        /// <summary>
        /// TAG XML: SUBSYSTEM DATA INTERFACE MODULE.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_DATA_INTERFACE_MODULE = "DataInterfaceModule";
		/// <summary>
		/// TAG XML: SUBSYSTEM USER CODE.
		/// </summary>
		public const string _TAG_XML_SUBSYSTEM_USER_CODE = "UserCode";


        /// <summary>
        /// TAG XML: CONNECTION TYPE.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_CONNECTION_TYPE = "Connection_Type"; // yes: SERIAL or TCP/IP


        /// <summary>
        /// TAG XML: SERIAL PORT <BAUDRATE>.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_SERIALPORT_BAUDRATE = "BaudRate";
        /// <summary>
        /// TAG XML: SERIAL PORT <PARITY>.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_SERIALPORT_PARITY = "Parity";
        /// <summary>
        /// TAG XML: SERIAL PORT <STOP BITS>.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_SERIALPORT_STOPBITS = "StopBits";
        /// <summary>
        /// TAG XML: SERIAL PORT <DATA BITS>.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_SERIALPORT_DATABITS = "DataBits";
        /// <summary>
        /// TAG XML: SERIAL PORT <PORT NAME>.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_SERIALPORT_PORTNAME = "PortName";
        /// <summary>
        /// TAG XML: SERIAL PORT <HANDSHAKE>.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_SERIALPORT_HANDSHAKE = "Handshake";
        /// <summary>
        /// TAG XML: SERIAL PORT <DTR_ENABLE>.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_SERIALPORT_DTR_ENABLE = "DtrEnable";


        /// <summary>
        /// TAG XML: TCP/IP Adress.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_TCP_IP = "IP";	// Esempio.
        /// <summary>
        /// TAG XML: TCP/IP.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_TCP_USERNAME_MISTAKE = "UserNme"; // Misspelled: UserNme. Corretto in: "UserName".

        ///<summary>
        ///ITEM:TAG_XML Username Security Center
        ///</summary>
        public const string _TAG_XML_SUBSYSTEM_TCP_USERNAME = "UserName";
        ///<summary>
        ///ITEM:TAG_XML Password Security Center
        ///</summary>
        public const string _TAG_XML_SUBSYSTEM_TCP_PASSWORD = "Password";	// Esempio.


        /// <summary>
        /// TAG XML: PROTOCOL.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_LON_PROTOCOL_VERSION = "LON_PROTOCOL_VERSION"; // yes: OTS2 or OTS3
        /// <summary>
        /// TAG XML: LON ID.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_LON_ID = "LON_ID"; // integer.

        /// <summary>
        /// TAG XML: ID DEVICE.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_NUM_OUTPUT = "NumOutputs";	// 1, 2, 3, 4 .... 12, 16.
        /// <summary>
        /// TAG XML: Num OF Input.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_NUM_INPUT = "NumInputs";	// 1, 2, 3, 4 .... 12, 16.
        /// <summary>
        /// TAG XML: Num OF Fibro.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_NUM_FIBRO_CHANNEL = "NumFibroChannel"; // 1, 2 (non non sappiamo questo valore quanto endi deve arrivare).
        /// <summary>
        /// TAG XML: Enable Data Trasmission.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_ENABLE_DATA_TRASMISSION = "EnableDataTrasmission";

        /// <summary>
        /// TAG XML: Path File Zone.
        /// </summary>
        public const string _TAG_XML_SUBSYSTEM_PATH_CSV_ZONE = "PathCSVZone";
        #endregion TAG XML

        // *******************************************************************************************
        //  XML GENERIC INFO STRUCT
        // *******************************************************************************************
        /// <summary>
        /// TAG SETTINGS.
        /// </summary>
        public const string _TAG_SETTINGS = "SETTINGS";
        /// <summary>
        /// TAG CAMERA.
        /// </summary>
        public const string _TAG_CAMERA = "ENTITY";
        /// <summary>
        /// TAG ZONE
        /// </summary>
        public const string _TAG_ZONE = "Zone";
        /// <summary>
        /// TAG AREA
        /// </summary>
        public const string _TAG_AREA = "Area";
        /// <summary>
        /// TAG MACRO.
        /// </summary>
        public const string _TAG_MACRO = "MACRO";
        // *******************************************************************************************
        //  GENERIC INFO TAG
        // *******************************************************************************************
        #region TAG INFO
        // -------------------------------------------------------------------------------------------
        //  GENERIC MODULE INFO: NO DEVICE - 1 TAG
        // -------------------------------------------------------------------------------------------
        /// <summary>
        /// TAG SETTINGS: RECONNECTION FREQUENCY.
        /// </summary>
        public const string _TAG_SETTINGS_RECONNECTION_FREQUENCY = "System_status_update[s]";
        /// <summary>
        /// TAG SETTINGS: RECONNECTION FREQUENCY - DESCRIPTION.
        /// </summary>
        public const string _TAG_SETTINGS_RECONNECTION_FREQUENCY_DESC = "System_status_update[s]";
        /// <summary>
        /// TAG SETTINGS: RECONNECTION FREQUENCY - TYPE.
        /// </summary>
        public const int _TAG_SETTINGS_RECONNECTION_FREQUENCY_TYPE_TAG = 10;
        /// <summary>
        /// TAG SETTINGS: DATE of XML UPLOADED.
        /// </summary>
        public const string _TAG_SETTINGS_DATE_XML_UPLOADED = "Date_XML_Upload";
        /// <summary>
        /// TAG SETTINGS: DATE of XML UPLOADED - DESCRIPTION.
        /// </summary>
        public const string _TAG_SETTINGS_DATE_XML_UPLOADED_DESC = "Date_XML_Upload";
        /// <summary>
        /// TAG SETTINGS: DATE of XML UPLOADED - TYPE.
        /// </summary>
        public const int _TAG_SETTINGS_DATE_XML_UPLOADED_TYPE_TAG = 0;
        /// <summary>
        /// TAG XML: LICENSE STATE.
        /// </summary>
        public const string _TAG_SETTINGS_LICENSE_STATE = "License_State";
        /// <summary>
        /// TAG XML: LICENSE STATE DESCRIPTION.
        /// </summary>
        public const string _TAG_SETTINGS_LICENSE_STATE_DES = "License_State";
        /// <summary>
        /// TAG XML: LICENSE STATE TYPE.
        /// </summary>
        public const int _TAG_SETTINGS_LICENSE_STATE_TYPE_TAG = 0;

        // -------------------------------------------------------------------------------------------
        //  generic info for all Module: PARTITION - 2 TAGs
        // -------------------------------------------------------------------------------------------
        public const string _TAG_SUBSYSTEM = "SUBSYSTEM";
        public const string _TAG_SUBSYSTEM_CONFIGURED = "Configured";
        public const string _TAG_SUBSYSTEM_CONFIGURED_DES = "Configured";
        public const int _TAG_SUBSYSTEM_CONFIGURED_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_ID = "ID";
        public const string _TAG_SUBSYSTEM_ID_DES = "ID";
        public const int _TAG_SUBSYSTEM_ID_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_DESCRIPTION = "Description";
        public const string _TAG_SUBSYSTEM_DESCRIPTION_DES = "Description";
        public const int _TAG_SUBSYSTEM_DESCRIPTION_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_SERIALPORT_STATE = "PortState";
        public const string _TAG_SUBSYSTEM_SERIALPORT_STATE_DES = "PortState";
        public const int _TAG_SUBSYSTEM_SERIALPORT_STATE_TYPE_TAG = 0;
        #endregion TAG INFO
        #region LANTEDOR TAG SUBSYSTEM

        // -------------------------------------------------------------------------------------------
        //  SECURITY CENTER INFO
        //  NO REVISIONED
        // -------------------------------------------------------------------------------------------
        public const string _TAG_SUBSYSTEM_CONNECTION = "Connection";
        public const string _TAG_SUBSYSTEM_CONNECTION_DES = "Connection";
        public const int _TAG_SUBSYSTEM_CONNECTION_TYPE_TAG = 1;

        public const string _TAG_SUBSYSTEM_SOFTWARE_VERSIONE = "SoftwareVersion";
        public const string _TAG_SUBSYSTEM_SOFTWARE_VERSIONE_DES = "SoftwareVersion";
        public const int _TAG_SUBSYSTEM_SOFTWARE_VERSIONE_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_COTROLLER_ADDRESS = "ControllerAddress";
        public const string _TAG_SUBSYSTEM_COTROLLER_ADDRESS_DES = "ControllerAddress";
        public const int _TAG_SUBSYSTEM_COTROLLER_ADDRESS_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_MEASUREMENT_STATE = "MeasurementState";
        public const string _TAG_SUBSYSTEM_MEASUREMENT_STATE_DES = "MeasurementState";
        public const int _TAG_SUBSYSTEM_MEASUREMENT_STATE_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_NO_FIBRE_BREAK = "FibreBreak";
        public const string _TAG_SUBSYSTEM_NO_FIBRE_BREAK_DES = "FibreBreak";
        public const int _TAG_SUBSYSTEM_NO_FIBRE_BREAK_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_OUTPUT = "Output";
        public const string _TAG_SUBSYSTEM_OUTPUT_DES = "Output";
        public const int _TAG_SUBSYSTEM_OUTPUT_TYPE_TAG = 6;

        public const string _TAG_SUBSYSTEM_SCENARI = "Scenario";
        public const string _TAG_SUBSYSTEM_SCENARI_DES = "Scenario";
        public const int _TAG_SUBSYSTEM_SCENARI_TYPE_TAG = 6;

        public const string _TAG_SUBSYSTEM_MONITOR_ALARMED = "MonitorAlarmed";
        public const string _TAG_SUBSYSTEM_MONITOR_ALARMED_DES = "MonitorAlarmed";
        public const int _TAG_SUBSYSTEM_MONITOR_ALARMED_TYPE_TAG = 6;

        public const string _TAG_SUBSYSTEM_MONITOR_ALARMED_TILE = "Tile";

        public const string _TAG_SUBSYSTEM_ENTITY_NAME = "Name";
        public const string _TAG_SUBSYSTEM_ENTITY_NAME_DES = "Name";
        public const int _TAG_SUBSYSTEM_ENTITY_NAME_TYPE_TAG = 6;

        public const string _TAG_SUBSYSTEM_CAMERA_RUNNINGE = "Running";
        public const string _TAG_SUBSYSTEM_CAMERA_RUNNINGE_DES = "Running";
        public const int _TAG_SUBSYSTEM_CAMERA_RUNNING_TYPE_TAG = 6;

        public const string _TAG_SUBSYSTEM_CAMERA_RECORDING_STATE = "RecordingState";
        public const string _TAG_SUBSYSTEM_CAMERA_RECORDING_STATE_DES = "RecordingState";
        public const int _TAG_SUBSYSTEM_CAMERA_RECORDING_STATE_TYPE_TAG = 6;

        public const string _TAG_SUBSYSTEM_CAMERA_MOTION_STATE = "MotionState";
        public const string _TAG_SUBSYSTEM_CAMERA_MOTION_STATE_DES = "MotionState";
        public const int _TAG_SUBSYSTEM_CAMERA_MOTION_STATE_TYPE_TAG = 6;

        public const string _TAG_SUBSYSTEM_MACRO_STATE = "State";
        public const string _TAG_SUBSYSTEM_MACRO_STATE_DES = "State";
        public const int _TAG_SUBSYSTEM_MACRO_STATE_TYPE_TAG = 6;

        public const string _TAG_SUBSYSTEM_CAMERA_ALARM_STATE = "AlarmedState";
        public const string _TAG_SUBSYSTEM_CAMERA_ALARM_STATE_DES = "AlarmedState";
        public const int _TAG_SUBSYSTEM_CAMERA_ALARM_STATEM_TYPE_TAG = 6;

        public const string _TAG_SUBSYSTEM_CAMERA_MANUAL_ALARM = "ManualAlarm";
        public const string _TAG_SUBSYSTEM_CAMERA_MANUAL_ALARM_DES = "ManualAlarm";
        public const int _TAG_SUBSYSTEM_CAMERA_MANUAL_ALARM_TYPE_TAG = 6;

        public const string _TAG_SUBSYSTEM_EXPLOSION_PROTECTION = "ExplosionProtection";
        public const string _TAG_SUBSYSTEM_EXPLOSION_PROTECTION_DES = "ExplosionProtection";
        public const int _TAG_SUBSYSTEM_EXPLOSION_PROTECTION_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_KEY_SWITCH = "TestMode";
        public const string _TAG_SUBSYSTEM_KEY_SWITCH_DES = "TestMode";
        public const int _TAG_SUBSYSTEM_KEY_SWITCH_TYPE_TAG = 6;

        public const string _TAG_SUBSYSTEM_SYSTEM_FAULT_OUTPUT = "SystemFault";
        public const string _TAG_SUBSYSTEM_SYSTEM_FAULT_OUTPUT_DES = "SystemFault";
        public const int _TAG_SUBSYSTEM_SYSTEM_FAULT_OUTPUT_TYPE_TAG = 5;

        public const string _TAG_SUBSYSTEM_COMMON_ALARM_OUTPUT = "CommonAlarm";
        public const string _TAG_SUBSYSTEM_COMMON_ALARM_OUTPUT_DES = "CommonAlarm";
        public const int _TAG_SUBSYSTEM_COMMON_ALARM_OUTPUT_TYPE_TAG = 2;

        public const string _TAG_SUBSYSTEM_INTERNAL_DEVICE_TEMPERATURE = "InternalDeviceTemperature";
        public const string _TAG_SUBSYSTEM_INTERNAL_DEVICE_TEMPERATURE_DES = "InternalDeviceTemperature";
        public const int _TAG_SUBSYSTEM_INTERNAL_DEVICE_TEMPERATURE_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_INTERNAL_DEVICE_HUMIDITY = "InternalDeviceHumidity";
        public const string _TAG_SUBSYSTEM_INTERNAL_DEVICE_HUMIDITY_DES = "InternalDeviceHumidity";
        public const int _TAG_SUBSYSTEM_INTERNAL_DEVICE_HUMIDITY_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_POWER_SUPPLY_DC_INPUT_VOLTAGE = "PowerSupplyDCinputVoltag";
        public const string _TAG_SUBSYSTEM_POWER_SUPPLY_DC_INPUT_VOLTAGE_DES = "PowerSupplyDCinputVoltag";
        public const int _TAG_SUBSYSTEM_POWER_SUPPLY_DC_INPUT_VOLTAGE_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_CLOCK_SYNC = "ClockSynchronised";
        public const string _TAG_SUBSYSTEM_CLOCK_SYNC_DES = "ClockSynchronised";
        public const int _TAG_SUBSYSTEM_CLOCK_SYNC_TYPE_TAG = 7;

        public const string _TAG_SUBSYSTEM_CONFIGURATION_ALIGNED = "ConfigurationAligned";
        public const string _TAG_SUBSYSTEM_CONFIGURATION_ALIGNED_DES = "ConfigurationAligned";
        public const int _TAG_SUBSYSTEM_CONFIGURATION_ALIGNED_TYPE_TAG = 7;

        public const string _TAG_SUBSYSTEM_LAST_UPDATE = "LastUpdate";
        public const string _TAG_SUBSYSTEM_LAST_UPDATE_DES = "LastUpdate";
        public const int _TAG_SUBSYSTEM_LAST_UPDATE_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_COMMAND = "Command";
        public const string _TAG_SUBSYSTEM_COMMAND_DES = "Command";
        public const int _TAG_SUBSYSTEM_COMMAND_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_FIBRE_CHANNEL = "FIBRO_CHANNEL";

        public const string _TAG_SUBSYSTEM_FIBRE_CHANNEL_CONNECTION = "Connection";
        public const string _TAG_SUBSYSTEM_FIBRE_CHANNEL_CONNECTION_DES = "Connection";
        public const int _TAG_SUBSYSTEM_FIBRE_CHANNEL_CONNECTION_TYPE_TAG = 1;

        public const string _TAG_SUBSYSTEM_FIBRE_CHANNEL_NO_FIBRE_BREAK = "FibreBreak";
        public const string _TAG_SUBSYSTEM_FIBRE_CHANNEL_NO_FIBRE_BREAK_DES = "FibreBreak";
        public const int _TAG_SUBSYSTEM_FIBRE_CHANNEL_NO_FIBRE_BREAK_TYPE_TAG = 5;

        public const string _TAG_SUBSYSTEM_FIBRE_ALARM_POSITIONS = "FibreAlarmPositions";
        public const string _TAG_SUBSYSTEM_FIBRE_ALARM_POSITIONS_DES = "FibreAlarmPositions";
        public const int _TAG_SUBSYSTEM_FIBRE_ALARM_POSITIONS_TYPE_TAG = 8;

        public const string _TAG_SUBSYSTEM_FIBRE_CHANNEL_FIRE_MAGNITUDE = "FireMagnitude";
        public const string _TAG_SUBSYSTEM_FIBRE_CHANNEL_FIRE_MAGNITUDE_DES = "FireMagnitude";
        public const int _TAG_SUBSYSTEM_FIBRE_CHANNEL_FIRE_MAGNITUDE_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_FIBRE_CHANNEL_FIRE_DIRECTION = "FireDirection";
        public const string _TAG_SUBSYSTEM_FIBRE_CHANNEL_FIRE_DIRECTION_DES = "FireDirection";
        public const int _TAG_SUBSYSTEM_FIBRE_CHANNEL_FIRE_DIRECTION_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_FIBRE_CHANNEL_CONFIGURATION_ALIGNED = "ConfigurationAligned";
        public const string _TAG_SUBSYSTEM_FIBRE_CHANNEL_CONFIGURATION_ALIGNED_DES = "ConfigurationAligned";
        public const int _TAG_SUBSYSTEM_FIBRE_CHANNEL_CONFIGURATION_ALIGNED_TYPE_TAG = 7;

        public const string _TAG_SUBSYSTEM_FIBRE_CHANNEL_COMMAND = "Command";
        public const string _TAG_SUBSYSTEM_FIBRE_CHANNEL_COMMAND_DES = "Command";
        public const int _TAG_SUBSYSTEM_FIBRE_CHANNEL_COMMAND_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_FIBRE_CHANNEL_POINTS = "TEMPERATURE_DATA";
        public const string _TAG_SUBSYSTEM_FIBRE_CHANNEL_POINT = "Meter";
        public const string _TAG_SUBSYSTEM_FIBRE_CHANNEL_POINT_DES = "Meter";
        public const int _TAG_SUBSYSTEM_FIBRE_CHANNEL_POINT_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_ZONE = "ZONE";

        public const string _TAG_SUBSYSTEM_ZONE_INDEX = "Index";
        public const string _TAG_SUBSYSTEM_ZONE_INDEX_DES = "Index";
        public const int _TAG_SUBSYSTEM_ZONE_INDEX_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_ZONE_NAME = "Name";
        public const string _TAG_SUBSYSTEM_ZONE_NAME_DES = "Name";
        public const int _TAG_SUBSYSTEM_ZONE_NAME_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_ZONE_START = "Start";
        public const string _TAG_SUBSYSTEM_ZONE_START_DES = "Start";
        public const int _TAG_SUBSYSTEM_ZONE_START_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_ZONE_END = "End";
        public const string _TAG_SUBSYSTEM_ZONE_END_DES = "End";
        public const int _TAG_SUBSYSTEM_ZONE_END_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_ZONE_TEMP_MAX = "TemperatureMaximum";
        public const string _TAG_SUBSYSTEM_ZONE_TEMP_MAX_DES = "TemperatureMaximum";
        public const int _TAG_SUBSYSTEM_ZONE_TEMP_MAX_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_ZONE_TEMP_AVG = "TemperatureAverage";
        public const string _TAG_SUBSYSTEM_ZONE_TEMP_AVG_DES = "TemperatureAverage";
        public const int _TAG_SUBSYSTEM_ZONE_TEMP_AVG_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_ZONE_TEMP_MIN = "TemperatureMinimum";
        public const string _TAG_SUBSYSTEM_ZONE_TEMP_MIN_DES = "TemperatureMinimum";
        public const int _TAG_SUBSYSTEM_ZONE_TEMP_MIN_TYPE_TAG = 0;

        public const string _TAG_SUBSYSTEM_ZONE_ALARM = "Alarm";
        public const string _TAG_SUBSYSTEM_ZONE_ALARM_DES = "Alarm";
        public const int _TAG_SUBSYSTEM_ZONE_ALARM_TYPE_TAG = 2;

        public const string _TAG_SUBSYSTEM_ZONE_PREALARM = "Prealarm";
        public const string _TAG_SUBSYSTEM_ZONE_PREALARM_DES = "Prealarm";
        public const int _TAG_SUBSYSTEM_ZONE_PREALARM_TYPE_TAG = 3;

        public const string _TAG_SUBSYSTEM_ZONE_FAULT = "Fault";
        public const string _TAG_SUBSYSTEM_ZONE_FAULT_DES = "Fault";
        public const int _TAG_SUBSYSTEM_ZONE_FAULT_TYPE_TAG = 4;

        public const string _TAG_SUBSYSTEM_ZONE_ZONE_ALARM_POSITIONS = "ZoneAlarmPositions";
        public const string _TAG_SUBSYSTEM_ZONE_ZONE_ALARM_POSITIONS_DES = "ZoneAlarmPositions";
        public const int _TAG_SUBSYSTEM_ZONE_ZONE_ALARM_POSITIONS_TYPE_TAG = 0;
        #endregion LANTEDOR TAG SUBSYSTEM
        #region TAG VALUE

        /// ------------------------------------------------------------------------------------------- 
        /// TAG VALUE     
        /// -------------------------------------------------------------------------------------------
        /// <summary>
        /// TAG SUBSYTEM ID UNKNOWN VALUE
        /// </summary>
        public const int _TAG_VALUE_SUBSYSTEM_ID_UNKNOWN = -1;
        /// <summary>
        /// TAG SUBSYTEM ID UNLICENSED VALUE
        /// </summary>
        public const int _TAG_VALUE_SUBSYSTEM_ID_UNLICENSED = -100;
        /// <summary>
        /// TAG SUBSYTEM DESCRIPTION UNKNOWN VALUE
        /// </summary>
        public const string _TAG_VALUE_SUBSYSTEM_DESCRIPTION_UNKNOWN = "Unknown";
        /// <summary>
        /// TAG SUBSYTEM DESCRIPTION UNLICENSED VALUE
        /// </summary>
        public const string _TAG_VALUE_SUBSYSTEM_DESCRIPTION_UNLICENSED = "UnLicensed";
        /// <summary>
        /// TAG SUBSYSTEM IP UNKNOWN
        /// </summary>
        public const string _TAG_VALUE_SUBSYSTEM_IP_UNKNOWN = "Unknown";
        /// <summary>
        /// TAG SUBSYSTEM USER UNKNOWN
        /// </summary>
        public const string _TAG_VALUE_SUBSYSTEM_USER_UNKNOWN = "Unknown";
        /// <summary>
        /// TAG SUBSYSTEM LAST UPDATE VALUE
        /// </summary>
        public const string _TAG_VALUE_SUBSYSTEM_LAST_UPDATE = "Unknown";
        /// <summary>
        /// TAG SUBSYSTEM LAST UPDATE UNLICENSED VALUE
        /// </summary>
        public const string _TAG_VALUE_SUBSYSTEM_LAST_UPDATE_UNLICENSED = "UnLicensed";
        /// <summary>
        /// TAG SIGNAL STATE UNKNOWN VALUE
        /// </summary>
        public const Int16 _TAG_VALUE_SUBSYSTEM_ENTITY_SIGNAL_STATE_UNKNOWN = -1;
        /// <summary>
        /// TAG SIGNAL STATE FALSE VALUE
        /// </summary>
        public const Int16 _TAG_VALUE_SUBSYSTEM_ENTITY_SIGNAL_STATE_FALSE = 1;
        /// <summary>
        /// TAG SIGNAL STATE TRUE VALUE
        /// </summary>
        public const Int16 _TAG_VALUE_SUBSYSTEM_ENTITY_SIGNAL_STATE_TRUE = 2;
        /// <summary>
        /// TAG STRING UNKNOWN VALUE
        /// </summary>
        public const string _TAG_VALUE_STR_UNKNOWN = "Unknown";
        #endregion TAG VALUE


        //---------------------------------------------------------------------
        // CSV file
        //---------------------------------------------------------------------
        #region CSV import
        //---------------------------------------------------------------------
        //ALARM CONFIG FILE
        //---------------------------------------------------------------------
        public const string CSV_ALARM_CONFIG_col1 = "Alarm Logical Id";
        public const string CSV_ALARM_CONFIG_col2 = "Entity Logical Id";
        public const string CSV_ALARM_CONFIG_col3 = "Entity Type";
        #endregion

        #region CSV export

        //---------------------------------------------------------------------
        // List entity FILE
        //---------------------------------------------------------------------
        #region CSV LIST ENTITY
        public const string CSV_LIST_ENTITY_col1 = "Logical Id";
        public const string CSV_LIST_ENTITY_col2 = "Type";
        public const string CSV_LIST_ENTITY_col3 = "Name";
        public const string CSV_LIST_ENTITY_col4 = "Description";
        public const string CSV_LIST_ENTITY_col5 = "GUID";

        #endregion

        //---------------------------------------------------------------------
        // List opc tag FILE
        //---------------------------------------------------------------------
        #region CSV LIST OPC TAGS
        public const string CSV_OP_TAG_col1 = "Full Tag name";
        public const string CSV_OP_TAG_col2 = "Tag description text";
        public const string CSV_OP_TAG_col3 = "OPC Class";
        #endregion
        public const int index_Datagrid_OPC_TAG_Path = 0;
        public const int index_Datagrid_OPC_TAG_Name = 1;
        public const int index_Datagrid_OPC_Class = 2;
        //---------------------------------------------------------------------
        // ZONE FILE
        //---------------------------------------------------------------------
        #region DATI E NOMI COLONNE VARIABILI
        /// <summary>
        /// ticket db column name: FIBRE_CHANNEL 
        /// </summary>
        public const string CSVcol1 = "FIBRE_CHANNEL";
        /// <summary>
        /// ticket db column name: ZONE_INDEX
        /// </summary>
        public const string CSVcol2 = "ZONE_INDEX";
        /// <summary>
        /// ticket db column name: ZONE_NAME
        /// </summary>
        public const string CSVcol3 = "ZONE_NAME";
        /// <summary>
        /// ticket db column name: ZONE_START
        /// </summary>
        public const string CSVcol4 = "ZONE_START";
        /// <summary>
        /// ticket db column name: ZONE_END
        /// </summary>
        public const string CSVcol5 = "ZONE_END";
        /// <summary>
        /// ticket db column name: ALARM_ID
        /// </summary>
        public const string CSVcol6 = "ALARM_ID";
        /// <summary>
        /// ticket db column name: FAULT_ID
        /// </summary>
        public const string CSVcol7 = "FAULT_ID";
        public const int index_Datagrid_FIBRE_CHANNEL = 0;
        public const int index_Datagrid_ZONE_INDEX = 1;
        public const int index_Datagrid_ZONE_NAME = 2;
        public const int index_Datagrid_ZONE_START = 3;
        public const int index_Datagrid_ZONE_END = 4;
        #endregion
        #region CAPTION TABLE
        /// <summary>
        /// CAPTION: Fibre Channel 
        /// </summary>
        public const string Textcol1 = "Fibre Channel";
        /// <summary>
        /// CAPTION: Zone Index
        /// </summary>
        public const string Textcol2 = "Zone Index";
        /// <summary>
        /// CAPTION: Zone Name
        /// </summary>
        public const string Textcol3 = "Zone Name";
        /// <summary>
        /// CAPTION: Zone Start
        /// </summary>
        public const string Textcol4 = "Zone Start";
        /// <summary>
        /// CAPTION: Zone End
        /// </summary>
        public const string Textcol5 = "Zone End";
        /// <summary>
        /// CAPTION: Alarm ID
        /// </summary>
        public const string Textcol6 = "Alarm ID";
        /// <summary>
        /// CAPTION: Fault ID
        /// </summary>
        public const string Textcol7 = "Fault ID";
        #endregion

        #endregion CSV import

    }
}
