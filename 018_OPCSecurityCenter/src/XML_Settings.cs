/*
 * The SETTINGS of the configuration file as read, in text form; OPC_Settings converts them. A new object
 * holds the defaults of Config.
 */
namespace OPC_SecurityCenter
{
    public class XML_Settings
    {
        public string strReconnectionFrequency;     // seconds between connection checks
        public string strStatusUpdate_ms;           // seconds between status updates, -1 = only once
        public enumLOGdetail enumLoGDetail;
        public string strDefault_Value_TAG;         // value of a tag whose state is unknown
        public string strPathImageLogo;             // logo of the About window, "" = built-in
        public char strCSVexportDelimiter;
        public string strExport_Full;               // 1 = full tag export
        public string maxCameraMonitorAlarmed;
        public string logicalIdCameraDefaultMonitorAlarmed;
        public string delayCameraAlarmedCyclical;
        public string delayMonitorAlarmedCheck;

        public XML_Settings()
        {
            strReconnectionFrequency = Config._XML_DEFAULT_SETTINGS_RECONNECTION_FREQUENCY;
            strStatusUpdate_ms = Config._XML_DEFAULT_SETTINGS_SYSTEM_STATUS_UPDATE;
            enumLoGDetail = (enumLOGdetail)System.Convert.ToInt32(Config._XML_DEFAULT_SETTINGS_DETAIL_LOG);
            strDefault_Value_TAG = Config._XML_DEFAULT_SETTINGS_DEFAULT_VALUE_TAG;
            strPathImageLogo = Config._XML_DEFAULT_SETTINGS_DEFAULT_VALUE_PATH_IMAGE_LOGO;
            strCSVexportDelimiter = Config._XML_DEFAULT_SETTINGS_DEFAULT_VALUE_CSV_EXPORT_DELIMITER;
            strExport_Full = Config._XML_DEFAULT_SETTINGS_DEFAULT_FULL_EXPORT;
            maxCameraMonitorAlarmed = Config._XML_OPC_PROTOCOL_MaxNumberCameraMonitorAlarmed;
            logicalIdCameraDefaultMonitorAlarmed = Config._XML_OPC_PROTOCOL_IDcameraDefaultMonitorAlarmed;
            delayCameraAlarmedCyclical = Config._XML_OPC_PROTOCOL_DelayCameraAlarmedCyclical;
            delayMonitorAlarmedCheck = Config._XML_OPC_PROTOCOL_DelayMonitorAlarmedCheck;
        }
    }
}
