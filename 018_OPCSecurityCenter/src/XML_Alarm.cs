/*
 * Holds one alarm mapping as two GUID strings, an alarm reference and the entity where that alarm
 * is active, with no check on either value.
 */
namespace OPC_SecurityCenter
{
    public class XML_Alarm
    {
        public string alarmGUID;    // Reference ID to get alarm parameters
        public string entityGUID;   // Current reference ID where alarm is active or RED STATUS

        /// <summary>
        /// Default create XML 
        /// </summary>
        /// <param name="_alarmGUID"></param>
        /// <param name="_entityGUID"></param>
        public XML_Alarm(string _alarmGUID, string _entityGUID)
        {
            alarmGUID = _alarmGUID;
            entityGUID = _entityGUID;
        }

        /// <summary>
        /// Create XML only with alarmGUID for alarm red status
        /// </summary>
        /// <param name="_alarmGUID"></param>
        public XML_Alarm(string _alarmGUID)
        {
            alarmGUID = _alarmGUID;
            // Set to an empty string rather than left null, so reading entityGUID always gives a
            // non-null string.
            entityGUID = "";
        }
    }
}
