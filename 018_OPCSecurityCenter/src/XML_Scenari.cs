/*
 * One SCENARIO of a subsystem as read: its tag id, the logical ids of the entities shown when it is
 * switched on and off, and the logical id of the monitor that shows them.
 */
namespace OPC_SecurityCenter
{
    public class XML_Scenari
    {
        public string strID;
        public string strScenariOnID;
        public string strScenariOffID;
        public string strMonitorID;

        public XML_Scenari(string _strID, string _strScenariOnID, string _strScenariOffID, string _strMonitorID)
        {
            strID = _strID;
            strScenariOnID = _strScenariOnID;
            strScenariOffID = _strScenariOffID;
            strMonitorID = _strMonitorID;
        }
    }
}
