/*
 * The OPC_PROTOCOL part of the configuration file as read, in text form: the tag delimiter, the server's
 * name and description, and the quality behaviour (enumOPC_Quality). A new object holds the defaults of Config.
 */
namespace OPC_SecurityCenter
{
    public class XML_OPC_Property
    {
        public string strDelimiter;
        public string strOPC_name;
        public string strOPC_description;
        public string strOPC_quality;

        public XML_OPC_Property()
        {
            strDelimiter = Config._XML_DEFAULT_OPC_PROTOCOL_Delimiter;
            strOPC_name = Config._XML_DEFAULT_OPC_PROTOCOL_OPC_name;
            strOPC_description = Config._XML_DEFAULT_OPC_PROTOCOL_OPC_description;
            strOPC_quality = Config._XML_DEFAULT_OPC_PROTOCOL_OPC_quality;
        }
    }
}
