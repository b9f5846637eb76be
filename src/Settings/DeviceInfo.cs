/*
 * Holds the device's identity: UID, type and version strings and the activation code, all starting
 * empty.
 */
using static GALLAREN.Communication.Protocol;

namespace GALLAREN.Settings
{
    public class DeviceInfo
    {
        public Data<string> UID;
        public Data<string> DeviceType;
        public Data<string> Version;
        public Data<ActivationCode> Activation;

        public DeviceInfo()
        {
            UID = new("UID", string.Empty);
            DeviceType = new("Device Type", string.Empty);
            Version = new("Version", string.Empty);
            Activation = new("Activation", ActivationCode.NONE);
        }

        /// <summary>
        /// Only flags the fields empty; their last values stay until they are set again.
        /// </summary>
        public void Reset()
        {
            UID.SetEmpty();
            DeviceType.SetEmpty();
            Version.SetEmpty();
            Activation.SetEmpty();
        }
    }
}
