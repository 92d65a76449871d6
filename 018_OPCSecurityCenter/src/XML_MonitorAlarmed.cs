/*
 * One MONITOR_ALARMED group of a subsystem as read: the logical id of a camera and the logical ids of the
 * monitors that show it (and the other cameras of the group) while it is alarmed.
 */
using System.Collections.Generic;

namespace OPC_SecurityCenter
{
    public class XML_MonitorAlarmed
    {
        public string logicalIdCamera;
        public List<string> listLogicalIdMonitors;

        public XML_MonitorAlarmed(string _logicalIdCamera, List<string> _listLogicalIdMonitors)
        {
            logicalIdCamera = _logicalIdCamera;
            listLogicalIdMonitors = _listLogicalIdMonitors;
        }
    }
}
