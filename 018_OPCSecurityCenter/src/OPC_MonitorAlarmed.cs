/*
 * Turns one XML camera-to-monitors mapping into integer logical ids and takes the maximum cameras
 * per monitor from the settings.
 */
using System;
using System.Collections.Generic;
using System.Timers;

namespace OPC_SecurityCenter
{
    public class OPC_MonitorAlarmed
    {
        public int logicalIdCamera;
        public List<int> listLogicalIdMonitors;
        public int numberMaxCameraOnMonitor;

        public List<int> m_ListIDCamera;



        public OPC_MonitorAlarmed(XML_MonitorAlarmed _XML_MonitorAlarmed, OPC_Settings _opcSettings)
        {
            try
            {
                // Any conversion exception leaves the camera id at -1.
                logicalIdCamera = Convert.ToInt32(_XML_MonitorAlarmed.logicalIdCamera);
            }
            catch { logicalIdCamera = -1; }

            listLogicalIdMonitors = new List<int>();
            for (int i = 0; i < _XML_MonitorAlarmed.listLogicalIdMonitors.Count; i++)
            {
                // Monitor entries that fail conversion are skipped silently, so the list can be
                // shorter than the XML list.
                try
                {
                    int logicalIdMonitor = Convert.ToInt32(_XML_MonitorAlarmed.listLogicalIdMonitors[i]);
                    listLogicalIdMonitors.Add(logicalIdMonitor);
                }
                catch { }
            }
            numberMaxCameraOnMonitor = _opcSettings.maxCameraMonitorAlarmed;

            
            m_ListIDCamera = new List<int>();

        }

    }
}
