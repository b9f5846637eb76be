/*
 * Owns the device info, live data, common settings and one settings group per channel, and tracks
 * whether the device is ready. Reset empties every group and then clears the ready flag;
 * SetInitialised raises it once the caller has filled the groups. The query methods read Info and
 * Data for per-channel activation, USB port detection and version bounds through
 * DataHelper.CompareVersion, where any failure counts as not met.
 */
using GALLAREN.Communication;
using GALLAREN.Utils;
using System;
using System.Diagnostics;
using static GALLAREN.Communication.Protocol;

namespace GALLAREN.Settings
{
    public class SettingsManager
    {
        public readonly DeviceInfo Info;
        public readonly DeviceData Data;
        public readonly ESCommonSettings Common;
        public readonly ESSingleSettings HF;
        public readonly ESSingleSettings LF;

        // Communicates the 'Device Ready' status to all listeners.
        private bool _initialised;

        public event Action<bool>? InitialisedChanged;

        public bool Initialised
        {
            get => _initialised;
            // Raises InitialisedChanged on every assignment, even when the value does not change.
            private set
            {
                _initialised = value;
                InitialisedChanged?.Invoke(value);
            }
        }

        public SettingsManager()
        {
            // Assigning the field directly skips the event in the constructor.
            _initialised = false;
            Info = new();
            Data = new();
            Common = new();
            HF = new(ESID.HIGH);
            LF = new(ESID.LOW);
        }


        public void Reset()
        {
            Info.Reset();
            Data.Reset();
            Common.Reset();
            HF.Reset();
            LF.Reset();
            // Cleared last, so listeners told the device is not ready already see every group
            // empty.
            Initialised = false;
        }

        public void SetInitialised()
        {
            Initialised = true;
        }

        public bool ESIsActivated(ESID esID)
        {
            // An empty activation gives false whatever code is stored; otherwise DUAL enables both
            // channels and each single code enables only its own.
            if (Info.Activation.Empty)
            {
                return false;
            }
            else
            {
                switch (esID)
                {
                    case ESID.HIGH:
                        return Info.Activation.Value == ActivationCode.HF_ONLY || Info.Activation.Value == ActivationCode.DUAL;
                    case ESID.LOW:
                        return Info.Activation.Value == ActivationCode.LF_ONLY || Info.Activation.Value == ActivationCode.DUAL;
                    default:
                        return false;
                }
            }
        }


        public bool IsUSBDevice()
        {
            // Uses PowerStatus.Value as it stands, without checking Empty.
            var portType = Protocol.GetCOMPortID(Data.PowerStatus.Value);
            return portType == COMPortIDs.USB_1 || portType == COMPortIDs.USB_2;
        }


        public bool MinVersionRequirement(string minVersion)
        {
            // With no version read yet, the minimum counts as not met.
            if (Info.Version.Value == string.Empty)
            {
                return false;
            }

            try
            {
                // A null result and an exception both fall through to false; a non-negative
                // comparison counts as meeting the minimum.
                if (DataHelper.CompareVersion(Info.Version.Value, minVersion) is int i)
                {
                    return i >= 0;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Minimum version requirement check [{Info.Version.Value} >= {minVersion}] failed: {ex}");
            }
            return false;
        }

        
        public bool MaxVersionRequirement(string maxVersion)
        {
            try
            {
                // The version goes to CompareVersion as it stands; zero or below passes, while
                // null or an exception gives false.
                if (DataHelper.CompareVersion(Info.Version.Value, maxVersion) is int i)
                {
                    return i <= 0;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Maximum version requirement check [{Info.Version.Value} <= {maxVersion}] failed: {ex}");
            }
            return false;
        }


        public bool VersionRangeRequirement(string minVersion, string maxVersion)
        {
            // Both bounds are inclusive, and && skips the maximum check whenever the minimum check
            // fails.
            return MinVersionRequirement(minVersion) && MaxVersionRequirement(maxVersion);
        }
    }
}
