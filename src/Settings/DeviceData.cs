/*
 * Holds the live readings reported by the device, each a Data value that starts empty with a zero
 * default. Reset marks them all empty again but leaves their stored values in place.
 */
namespace GALLAREN.Settings
{
    public class DeviceData
    {
        public Data<int> HFDepth_mm;
        public Data<int> LFDepth_mm;
        public Data<double> Temperature_K;
        public Data<double> SupplyVoltage_V;
        public Data<int> TotalRuntime_s;
        public Data<double> ActualPingRate_Hz;
        public Data<uint> PowerStatus;

        public DeviceData()
        {
            // Each label serves as both name and label, since Data passes one string to both.
            HFDepth_mm = new("HF Depth", 0);
            LFDepth_mm = new("LF Depth", 0);
            Temperature_K = new("Temperature", 0);
            SupplyVoltage_V = new("Voltage", 0);
            TotalRuntime_s = new("Total Runtime", 0);
            ActualPingRate_Hz = new("Actual Ping Rate", 0);
            PowerStatus = new("Power Status", 0);
        }

        public void Reset()
        {
            HFDepth_mm.SetEmpty();
            LFDepth_mm.SetEmpty();
            Temperature_K.SetEmpty();
            SupplyVoltage_V.SetEmpty();
            TotalRuntime_s.SetEmpty();
            ActualPingRate_Hz.SetEmpty();
            PowerStatus.SetEmpty();
        }
    }
}
