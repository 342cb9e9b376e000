/*
 * Maps a function name to an AlarmType by exact, case-sensitive match on five fixed names, each
 * mapped to a patient signal alarm type.
 */
namespace Veltelio
{
    public static class AlarmUtils
    {
        public static AlarmType GetAlarmTypeByFunctionName(string functionName)
        {
            // Unknown is returned for any other name, including null, because a null string falls
            // to the default case.
            var alarmType = AlarmType.Unknown;

            switch (functionName)
            {
                case "ZoneAlarmState":
                    alarmType = AlarmType.PatientSignalAlarmState;
                    break;
                case "ZoneAlarmPresent":
                    alarmType = AlarmType.PatientSignalAlarmPresent;
                    break;
                case "ZoneAlarmNormal":
                    alarmType = AlarmType.PatientSignalAlarmNormal;
                    break;
                case "ZoneAlarmEmergency":
                    alarmType = AlarmType.PatientSignalAlarmEmergency;
                    break;
                case "ZoneAlarmAssistance":
                    alarmType = AlarmType.PatientSignalAlarmAssistance;
                    break;
                default:
                    break;
            }

            return alarmType;
        }
    }
}
