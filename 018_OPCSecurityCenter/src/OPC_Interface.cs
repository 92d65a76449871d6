/*
 * Holds the top-level state of the OPC interface: the tag list, the subsystem list, settings, an
 * OPC property object, the uploaded XML's path and date, and host name and address fields. The
 * constructor only allocates empty collections and objects and blanks the strings, while HostIP
 * and dateXMLUploaded keep their defaults until other code fills them.
 */
using System;
using Lantedor.Sdk;
using System.Collections.Generic;
using System.Windows.Forms;
using Lantedor.Sdk.Entities;
using Lantedor.Sdk.Queries;
using System.Deployment;
using System.Net;

namespace OPC_SecurityCenter
{
    public class OPC_Interface
    {
        public List<TagsProperty> listTags;

        public List<OPC_SUBSYSTEM> listSUBSYSTEM; //A List of a new object type "OPC_SUBSYSTEM"

        public OPC_Settings objSettings;

        public OPC_Property objOPC_Property;

        public DateTime dateXMLUploaded;

        public PropertyTAG dateXMLUploadedProperty;

        public string strPathXMLFile;
        public string HostName;
        public string HostIPaddress;
        public IPAddress[] HostIP;

        public OPC_Interface()
        {
            listTags = new List<TagsProperty>();

            listSUBSYSTEM = new List<OPC_SUBSYSTEM>();

            objSettings = new OPC_Settings();

            objOPC_Property = new OPC_Property();

            strPathXMLFile = string.Empty;
            HostName = string.Empty;
            HostIPaddress = string.Empty;
            dateXMLUploadedProperty = new PropertyTAG();
        }

        /// <summary>
        /// Counts subsystems whose ConfiguredFromXML is Configured with a linear scan; an empty
        /// list gives 0, and a subsystem still NotConfigured is not counted.
        /// </summary>
        public int getNumberSUBSYSTEMConfigured()
        {
            int intNumberSUBSYSTEMConfigured = 0;

            for (var i = 0; i < listSUBSYSTEM.Count; i++)
            {
                if (listSUBSYSTEM[i].ConfiguredFromXML == SUBSYSTEMConfigured.Configured)
                {
                    intNumberSUBSYSTEMConfigured = intNumberSUBSYSTEMConfigured + 1;
                }
            }

            return intNumberSUBSYSTEMConfigured;
        }
    }
}
