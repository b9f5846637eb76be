/*
 * Runs the host side of an echo-sounder session: it connects settings objects, a message queue to
 * the device, and two background loops. When the connection comes up, settings and echo buffers
 * are cleared and the loops start. The request loop identifies the device, loads its settings with
 * their limits, then polls status and settings in a fixed round-robin until the link fails or is
 * cancelled, and finally disconnects. The unsolicited loop drains incoming packets into echogram
 * buffers or depth readings. User commits on any setting become queued set commands, whose
 * completion handlers reconcile UI and device values, log results, optionally reconnect and
 * optionally auto-save.
 */
using GALLAREN.Communication;
using GALLAREN.Settings;
using GALLAREN.Utils;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using static GALLAREN.Communication.Protocol;

namespace GALLAREN
{
    /* MessageLog Global Levels
        INFO: Connection/Disconnection requests
        WARNING: Resync with device
        SUCCESS: Operations completed flawlessly (saving, factory reseting, ...)
        ERROR: Operations failed (save, factory reest, seting setting value, ...)
    */

    public class App
    {
        /// <summary>
        /// Drives RequestDataTask. It is started only when listen-only mode is off, and it is
        /// stopped on disconnect before the unsolicited handler.
        /// </summary>
        private readonly TaskHandler _requestDataTaskHandler;

        /// <summary>
        /// Drives UnsolicitedDataTask. It is started on every successful connection, whether or not
        /// listen-only mode is on.
        /// </summary>
        private readonly TaskHandler _unsolicitedDataTaskHandler;

        /// <summary>
        /// Holds the device-reported values, the values the user is editing, the limits and the
        /// live readings that every handler in this class reads and writes.
        /// </summary>
        public readonly SettingsManager Settings;

        /// <summary>
        /// Queue and link to the device. Every command in this class goes through
        /// TryEnqueueMessage, and incoming unsolicited packets are pulled with TryDequeueData.
        /// </summary>
        public readonly  CommunicationManager Comm;

        /// <summary>
        /// Receives high-channel echogram packets from WriteEchoData (channel 'H'). It is reset on
        /// each new connection together with the low-channel buffer.
        /// </summary>
        public EchosQueue HFEchoDataBuf;
        public EchosQueue LFEchoDataBuf;

        /// <summary>
        /// Settings and Comm must exist before the subscriptions below, because the handlers are
        /// attached to their members. The task handlers are only built here; nothing starts until
        /// ConnectionChanged reports a connection.
        /// </summary>
        public App()
        {
            Settings = new SettingsManager();

            Comm = new CommunicationManager();
            // Connection state is the only trigger that starts or stops the background tasks.
            Comm.ConnectionChanged += OnConn_ConnectionChanged;

            _requestDataTaskHandler = new TaskHandler("Data Requester", RequestDataTask);
            _unsolicitedDataTaskHandler = new TaskHandler("Unsolicited Data Handler", UnsolicitedDataTask);

            HFEchoDataBuf = new EchosQueue();
            LFEchoDataBuf = new EchosQueue(); 

            // A change in the device's output format or in either channel's enabled flag clears
            // both depth readouts, so a depth decoded under the old configuration is not left on
            // screen.
            Settings.Common.OutputFormatCode.DeviceValueChanged += OnOutputFormat_DeviceValueChanged;
            Settings.HF.Enabled.DeviceValueChanged += OnHFEnabled_DeviceValueChanged;
            Settings.LF.Enabled.DeviceValueChanged += OnLFEnabled_DeviceValueChanged;

            // Save and factory reset are sent only when the settings layer raises these requests;
            // they are not tied to any single setting.
            Settings.Common.SaveSettingsRequested += OnRequest_SaveSettings;
            Settings.Common.FactoryResetRequested += OnRequest_FactoryReset;

            // Common settings use the two-argument handler, which picks the command by comparing
            // the sender with each common setting.
            Settings.Common.MaxDepth_mm.ValueCommitted += OnSetting_ValueCommitted;
            Settings.Common.PingRate_Hz.ValueCommitted += OnSetting_ValueCommitted;
            Settings.Common.SoundVelocity_mm_s.ValueCommitted += OnSetting_ValueCommitted;
            Settings.Common.OutputFormatCode.ValueCommitted += OnSetting_ValueCommitted;
            Settings.Common.BaudRateCode.ValueCommitted += OnSetting_ValueCommitted;
            Settings.Common.RS232EchogramMode.ValueCommitted += OnSetting_ValueCommitted;

            // The lambdas add the channel id so one handler can serve both sub-sensors. HIGH is
            // paired with Settings.HF here and LOW with Settings.LF below.
            Settings.HF.Enabled.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.HIGH, s, v);
            Settings.HF.ModeCode.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.HIGH, s, v);
            Settings.HF.TVGCode.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.HIGH, s, v);
            Settings.HF.PulseCycles.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.HIGH, s, v);
            Settings.HF.Gain.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.HIGH, s, v);
            Settings.HF.Threshold.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.HIGH, s, v);
            Settings.HF.Frequency_kHz.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.HIGH, s, v);
            Settings.HF.Draft_mm.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.HIGH, s, v);
            Settings.HF.Index_mm.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.HIGH, s, v);
            Settings.HF.Blanking_mm.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.HIGH, s, v);

            Settings.LF.Enabled.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.LOW, s, v);
            Settings.LF.ModeCode.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.LOW, s, v);
            Settings.LF.TVGCode.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.LOW, s, v);
            Settings.LF.PulseCycles.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.LOW, s, v);
            Settings.LF.Gain.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.LOW, s, v);
            Settings.LF.Threshold.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.LOW, s, v);
            Settings.LF.Frequency_kHz.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.LOW, s, v);
            Settings.LF.Draft_mm.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.LOW, s, v);
            Settings.LF.Index_mm.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.LOW, s, v);
            Settings.LF.Blanking_mm.ValueCommitted += (s, v) => OnSetting_ValueCommitted(ESID.LOW, s, v);
        }

        public string Version_Major => Assembly.GetExecutingAssembly().GetName().Version?.Major.ToString() ?? "?";
        public string Version_Minor => Assembly.GetExecutingAssembly().GetName().Version?.Minor.ToString() ?? "?";
        public string Version_Build => Assembly.GetExecutingAssembly().GetName().Version?.Build.ToString() ?? "?";
        public string Version => $"{Version_Major}.{Version_Minor}.{Version_Build}";

        /// <summary>
        /// Called with the new link state. On connect it clears all device-derived state before any
        /// task can write new data. On disconnect it stops both tasks and clears settings again, so
        /// nothing from the old device remains visible.
        /// </summary>
        private void OnConn_ConnectionChanged(bool isConnected)
        {
            if (isConnected)
            {
                // The reset comes before the tasks start, so the identification and settings reads
                // of the new session fill empty state rather than mixing with the previous
                // device's values.
                Settings.Reset();
                HFEchoDataBuf.Reset();
                LFEchoDataBuf.Reset();

                // In listen-only mode no requests are sent, so device identification never runs.
                // Settings are then never marked initialised, because only
                // OnGetESSettingsOptions_Completed calls SetInitialised.
                if (ProgramSettings.ListenOnlyEnabled)
                {
                    _unsolicitedDataTaskHandler.Start();
                }
                else
                {
                    _unsolicitedDataTaskHandler.Start();
                    _requestDataTaskHandler.Start();
                }
            }
            else
            {
                // The requester is stopped first so that no further commands are queued while the
                // unsolicited reader shuts down.
                _requestDataTaskHandler.Stop();
                _unsolicitedDataTaskHandler.Stop();
                Settings.Reset();
            }
        }

        #region Data Requester Task

        /// <summary>
        /// Runs one session of request traffic: identification, then a settings load, then endless
        /// polling. Each phase runs only if the previous one returned true. Whatever happens, the
        /// finally block disconnects, so a failed identification, a polling loop that gives up, or
        /// cancellation all end the connection.
        /// </summary>
        private async Task RequestDataTask(CancellationToken cancelToken, params object[] args)
        {
            Debug.WriteLine("Request data task begin ...");

            try
            {
                // The && chaining through success means the settings read is skipped when
                // identification fails, and polling is skipped when either fails.
                var success = await AsyncReadDeviceInfo(cancelToken);
                if (success)
                    success = await AsyncReadDeviceSettings(cancelToken);

                if (success)
                {
                    // The dialogs are shown on a separate task so this loop does not wait for the
                    // user to close a modal box before polling starts. When
                    // MinVersionRequirement("3.0.5") is false, the echogram notice is shown and
                    // the RS232 check is skipped.
                    if (!Settings.MinVersionRequirement("3.0.5"))
                        Task.Run(() => MessageBox.Show(Dialog.DeviceDoesNotSupportEchogram, "INFO", MessageBoxButtons.OK));
                    else if (!Settings.IsUSBDevice() && !ProgramSettings.EchogramRS232Enabled)
                    {
                        // This notice is given only for non-USB devices that pass the "3.1.2"
                        // requirement, have RS232EchogramMode other than 1, and have the
                        // program-side RS232 echogram option off.
                        if (Settings.MinVersionRequirement("3.1.2") && Settings.Common.RS232EchogramMode.Value != 1)
                            Task.Run(() => MessageBox.Show(Dialog.EchogramRS232NotEnabled, "INFO", MessageBoxButtons.OK));
                    }

                    // AsyncMaintainDeviceComms catches its own exceptions, so it returns normally
                    // after cancellation or after 10 consecutive failed requests; control then
                    // reaches the finally block below.
                    await AsyncMaintainDeviceComms(cancelToken);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Request data task exception: {ex}.");
            }
            finally
            {
                // This is the only place where the request side closes the link, and it runs on
                // every exit path of this method.
                Comm.Disconnect();
            }

            Debug.WriteLine("Request data task exit.");
        }

        /// <summary>
        /// Reads the version, then the UID, as a small state machine over step. attempts is cleared
        /// on each success, so each step gets up to three tries of its own. For example, if the
        /// version fails twice and then succeeds, the UID still has three tries. Returns true only
        /// on reaching step 2. Exhausted tries, any exception and cancellation all fall through to
        /// the error log and return false.
        /// </summary>
        private async Task<bool> AsyncReadDeviceInfo(CancellationToken cancelToken)
        {
            VersionInfo info = default;
            int step = 0;
            int attempts = 0;

            MessageObj msgObj;

            try
            {
                while (attempts < 3)
                {
                    cancelToken.ThrowIfCancellationRequested();

                    switch (step)
                    {
                        case 0:
                            msgObj = new MessageObj(Protocol.GetVersionNo_Command(), null, null, null, 1500);
                            msgObj.ResponseParser = d => Protocol.VersionNo_Response(d);
                            Comm.TryEnqueueMessage(msgObj);
                            // The wait ends on any outcome; success is judged only by the type of
                            // ResponseData, so a timeout or an unparseable reply counts as a used
                            // attempt.
                            await msgObj.AsyncWaitCompleted(cancelToken);

                            attempts++;
                            if (msgObj.ResponseData is VersionInfo vinfo)
                            {
                                info = vinfo;

                                // The three identification fields are stored immediately, so later
                                // version checks such as MinVersionRequirement can use them during
                                // the settings read that follows.
                                Settings.Info.DeviceType.Value = info.DeviceType;
                                Settings.Info.Version.Value = info.Version;
                                Settings.Info.Activation.Value = info.Activation;

                                attempts = 0;
                                step++;
                            }
                            break;
                        case 1:
                            msgObj = new MessageObj(Protocol.GetUID_Command(), null, null, null, 1500);
                            msgObj.ResponseParser = d => Protocol.UID_Response(d);
                            Comm.TryEnqueueMessage(msgObj);
                            await msgObj.AsyncWaitCompleted(cancelToken);

                            attempts++;
                            // A reply that does not parse to a string leaves the UID unset and
                            // costs one attempt.
                            if (msgObj.ResponseData is string uid)
                            {
                                Settings.Info.UID.Value = uid;

                                attempts = 0;
                                step++;
                            }
                            break;
                        case 2:
                            return true;
                        // step only moves from 0 to 2 in this method, so this branch would only
                        // restart the sequence from the version read.
                        default:
                            step = 0;
                            break;
                    }

                    info = default;
                }
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Async info data collection task exception: " + ex.Message + ".");
            }

            // Cancellation also reaches this line, so a user-initiated disconnect during
            // identification logs the same error as a device that never answered.
            MessageLog.Write(MessageLog.Level.ERROR, "Device identification failed.");
            Debug.WriteLine("Collecting all info data failed.");
            return false;
        }

        /// <summary>
        /// Loads the settings with their options and then the power status, using the same step and
        /// three-attempt scheme as AsyncReadDeviceInfo. The settings read gets a 3000 ms argument
        /// where the others get 1500. It returns true after both steps, or after the settings step
        /// alone when the power-status step is skipped by the version check.
        /// </summary>
        private async Task<bool> AsyncReadDeviceSettings(CancellationToken cancelToken)
        {
            uint powerStatus = default;
            int step = 0;
            int attempts = 0;

            MessageObj msgObj;

            try
            {
                while (attempts < 3)
                {
                    cancelToken.ThrowIfCancellationRequested();

                    switch (step)
                    {
                        case 0:
                            msgObj = new MessageObj(Protocol.GetSettingsOptions_Command(), null, null, null, 3000);
                            msgObj.ResponseParser = d => Protocol.ESSettingsOptions_Response(d);
                            msgObj.DatasetChecker = Protocol.ESSettingsOptions_DatasetCheck;
                            Comm.TryEnqueueMessage(msgObj);
                            await msgObj.AsyncWaitCompleted(cancelToken);

                            attempts++;
                            // A reply that parses to fewer than three datasets loads nothing, so
                            // it counts as a failed try.
                            if (msgObj.Status == MessageObj.StatusCode.RESPONSE_RECEIVED &&
                                msgObj.ResponseData is List<object> { Count: >= 3 })
                            {
                                // The handler is called directly, not through Completed, because
                                // the status and dataset count have already been checked here. It
                                // initialises every setting and marks Settings as initialised.
                                OnGetESSettingsOptions_Completed(msgObj);

                                attempts = 0;
                                step++;
                            }
                            break;
                        case 1:
                            // When MinVersionRequirement("3.0.5") is false, the power-status read
                            // is skipped without using an attempt, and the next pass returns true.
                            if (!Settings.MinVersionRequirement("3.0.5"))
                            {
                                step++;
                                break;
                            }

                            msgObj = new MessageObj(Protocol.GetPowerStatus_Command(), null, null, null, 1500);
                            msgObj.ResponseParser = d => Protocol.PowerStatus_Response(d);
                            Comm.TryEnqueueMessage(msgObj);
                            await msgObj.AsyncWaitCompleted(cancelToken);

                            attempts++;
                            if (msgObj.ResponseData is uint powerStatus_)
                            {
                                powerStatus = powerStatus_;
                                // Storing the power status here means a value is already shown
                                // before the first polling cycle reaches READ_POWER_STATUS.
                                Settings.Data.PowerStatus.Value = powerStatus;

                                attempts = 0;
                                step++;
                            }
                            break;
                        case 2:
                            return true;
                        default:
                            step = 0;
                            break;
                    }
                }
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Async info data collection task exception: " + ex.Message + ".");
            }

            MessageLog.Write(MessageLog.Level.ERROR, "Device setup failed.");
            Debug.WriteLine("Collecting all info data failed.");
            return false;
        }

        #endregion // Data Requester Task

        /// <summary>
        /// Fixes the order of the polling cycle in AsyncMaintainDeviceComms. NUM_STEPS marks the
        /// end of the cycle, so a new step must be added before it and must get a matching case.
        /// </summary>
        private enum RoundRobinCommStep
        {
            READ_POWER_STATUS, READ_BOARD_TEMP, READ_SUPPLY_VOLTS, READ_RUNTIME, 
            READ_ACTUAL_PING_RATE, READ_AUTO_SETTINGS, READ_SETTINGS,
            REQUEST_RS232_ECHOGRAM,
            NUM_STEPS
        }
        /// <summary>
        /// Sends one request per loop pass and cycles through RoundRobinCommStep forever. Each sent
        /// request takes at least 300 ms from the start of its step. Steps that do not apply use
        /// continue, which skips both the pacing delay and the increment at the bottom, so those
        /// branches advance step themselves. Ten consecutive requests without RESPONSE_RECEIVED
        /// raise an exception; it is caught below and the method returns, which leads the caller to
        /// disconnect.
        /// </summary>
        async Task AsyncMaintainDeviceComms(CancellationToken cancelToken)
        {
            Stopwatch sw = new Stopwatch();
            RoundRobinCommStep step = RoundRobinCommStep.READ_POWER_STATUS;

            // Counts consecutive failures only; any received response sets it back to zero.
            int failCount = 0;

            try
            {
                while (true)
                {
                    cancelToken.ThrowIfCancellationRequested();

                    MessageObj? msgObj = null;

                    // The stopwatch is restarted before the request is built, so the pacing below
                    // measures the whole round trip of this step.
                    sw.Restart();

                    switch (step)
                    {
                        case RoundRobinCommStep.READ_POWER_STATUS:
                            if (!Settings.MinVersionRequirement("3.0.5"))
                            {
                                step++;
                                // Because continue skips the increment at the bottom of the loop,
                                // the step++ here is needed; without it the loop would spin on
                                // this step without sending anything.
                                continue; // Behaviour not available
                            }
                            msgObj = new MessageObj(Protocol.GetPowerStatus_Command(), null, null, null, 1500);
                            msgObj.ResponseParser = d => Protocol.PowerStatus_Response(d);
                            msgObj.Completed += OnGetPowerStatus_Completed;
                            break;
                        case RoundRobinCommStep.READ_BOARD_TEMP:
                            msgObj = new MessageObj(Protocol.GetBoardTemp_Command(), null, null, null, 1500);
                            msgObj.ResponseParser = d => Protocol.BoardTemp_Response(d);
                            msgObj.Completed += OnGetBoardTemp_Completed;
                            break;
                        case RoundRobinCommStep.READ_SUPPLY_VOLTS:
                            msgObj = new MessageObj(Protocol.GetVSupply_Command(), null, null, null, 1500);
                            msgObj.ResponseParser = d => Protocol.VSupply_Response(d);
                            msgObj.Completed += OnGetVSupply_Completed;
                            break;
                        case RoundRobinCommStep.READ_RUNTIME:
                            msgObj = new MessageObj(Protocol.GetRunTime_Command(), null, null, null, 1500);
                            msgObj.ResponseParser = d => Protocol.RunTime_Response(d);
                            msgObj.Completed += OnGetRunTime_Completed;
                            break;
                        case RoundRobinCommStep.READ_ACTUAL_PING_RATE:
                            if (!Settings.MinVersionRequirement("3.0.5"))
                            {
                                step++;
                                continue; // Behaviour not available
                            }
                            msgObj = new MessageObj(Protocol.GetActualPingRate_Command(), null, null, null, 1500);
                            msgObj.ResponseParser = d => Protocol.ActualPingRate_Response(d);
                            msgObj.Completed += OnGetActualPingRate_Completed;
                            break;
                        case RoundRobinCommStep.READ_AUTO_SETTINGS: 
                            if (!Settings.MinVersionRequirement("3.0.5")) 
                            {
                                step++;
                                continue; // Behaviour not available
                            }

                            // Auto settings are read only when at least one sub-sensor is enabled
                            // and its mode code is not 'm'. For example, with HF disabled and LF
                            // in mode 'm' the step is skipped; with HF enabled in any other mode
                            // the request is sent.
                            if ((!Settings.HF.Enabled.Value || Settings.HF.ModeCode.Value == 'm') &&
                                (!Settings.LF.Enabled.Value || Settings.LF.ModeCode.Value == 'm'))
                            {
                                step++;
                                continue; // No need to read auto settings in manual mode.
                            }

                            msgObj = new MessageObj(Protocol.GetAutoSettings_Command(), null, null, null, 1500);
                            msgObj.ResponseParser = d => Protocol.ESAutoSettings_Response(d);
                            msgObj.DatasetChecker = Protocol.ESAutoSettings_DatasetCheck;
                            msgObj.Completed += OnESAutoSettings_Completed;
                            break;
                        // Reads the full settings every cycle so that changes made on the device
                        // outside this program are copied into DeviceValue by the resync handler.
                        case RoundRobinCommStep.READ_SETTINGS: // RESYNC
                            msgObj = new MessageObj(Protocol.GetSettings_Command(), null, null, null, 3000);
                            msgObj.ResponseParser = d => Protocol.ESSettings_Response(d);
                            msgObj.DatasetChecker = Protocol.ESSettings_DatasetCheck;
                            msgObj.Completed += OnGetESSettings_Completed_Resync;
                            break;
                        // Skipped on USB devices and when MinVersionRequirement("3.0.5") is false.
                        // Otherwise the echogram flag from ProgramSettings is sent again on every
                        // cycle, so a change to that option takes effect at most one cycle later.
                        // No Completed handler is attached, so only the failure counter reacts to
                        // the outcome.
                        case RoundRobinCommStep.REQUEST_RS232_ECHOGRAM:
                            if (!Settings.MinVersionRequirement("3.0.5") || Settings.IsUSBDevice())
                            {
                                step++;
                                continue; // Behaviour not available;
                            }
                            if (ProgramSettings.EchogramRS232Enabled)
                            {
                                msgObj = new MessageObj(Protocol.RS232Echogram_Command(true), null, null, null, 1500);
                                msgObj.ResponseParser = d => Protocol.Ack_Response(d);
                            }
                            else
                            {
                                msgObj = new MessageObj(Protocol.RS232Echogram_Command(false), null, null, null, 1500);
                                msgObj.ResponseParser = d => Protocol.Ack_Response(d);
                            }
                            break;
                        // This case is reached when a skipped last step has pushed step to
                        // NUM_STEPS. Setting step to 0 restarts the cycle at READ_POWER_STATUS.
                        default:
                            step = 0;
                            continue;
                    }

                    if (msgObj != null)
                    {
                        Comm.TryEnqueueMessage(msgObj);
                        await msgObj.AsyncWaitCompleted(cancelToken);

                        // Any status other than RESPONSE_RECEIVED counts as a failure. A reply
                        // that arrives but carries a negative acknowledgement still resets the
                        // counter.
                        if (msgObj.Status != MessageObj.StatusCode.RESPONSE_RECEIVED)
                        {
                            failCount++;
                            if (failCount >= 10)
                            {
                                MessageLog.Write(MessageLog.Level.ERROR, "Communication timed out.");
                                throw new Exception("Maximum data request failures reached.");
                            }
                        }
                        else
                        {
                            failCount = 0;
                        }

                        // For example, a reply after 120 ms waits another 180 ms, while a reply
                        // after 450 ms continues at once. With no steps skipped, one cycle of 8
                        // steps therefore takes at least 2.4 s.
                        long sleep_ms = 300 - sw.ElapsedMilliseconds;
                        if (sleep_ms > 0)
                            await Task.Delay((int)sleep_ms, cancelToken);
                    }

                    // Wraps to the first step after REQUEST_RS232_ECHOGRAM. Skipped steps reach
                    // the default case instead.
                    if (++step >= RoundRobinCommStep.NUM_STEPS)
                        step = RoundRobinCommStep.READ_POWER_STATUS;
                }
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Async info data collection task exception: " + ex.Message + ".");
            }
        }

        #region Local Methods

        /// <summary>
        /// Runs when the board-temperature request completes. Any result that is not a double,
        /// including a timeout, empties the reading so a stale temperature is not shown. The
        /// supply, runtime, ping-rate and power-status handlers below follow the same pattern with
        /// their own result types.
        /// </summary>
        private void OnGetBoardTemp_Completed(MessageObj messageObj)
        {
            if (messageObj.ResponseData is double boardTemp)
            {
                Settings.Data.Temperature_K.Value = boardTemp;
            }
            else
            {
                Settings.Data.Temperature_K.SetEmpty();
                Debug.WriteLine($"Failed to read board temp [status:{messageObj.Status}].");
            }
        }

        /// <summary>
        /// Expects a double; any other result clears the supply voltage reading.
        /// </summary>
        private void OnGetVSupply_Completed(MessageObj messageObj)
        {
            if (messageObj.ResponseData is double vsupply)
            {
                Settings.Data.SupplyVoltage_V.Value = vsupply;
            }
            else
            {
                Settings.Data.SupplyVoltage_V.SetEmpty();
                Debug.WriteLine($"Failed to read supply voltage [status:{messageObj.Status}].");
            }
        }

        /// <summary>
        /// Expects an int number of seconds; any other result clears the runtime reading.
        /// </summary>
        private void OnGetRunTime_Completed(MessageObj messageObj)
        {
            if (messageObj.ResponseData is int runTime)
            {
                Settings.Data.TotalRuntime_s.Value = runTime;
            }
            else
            {
                Settings.Data.TotalRuntime_s.SetEmpty();
                Debug.WriteLine($"Failed to read total run time temp [status:{messageObj.Status}].");
            }
        }

        /// <summary>
        /// Expects a double; any other result clears the measured ping rate.
        /// </summary>
        private void OnGetActualPingRate_Completed(MessageObj messageObj)
        {
            if (messageObj.ResponseData is double actualPingRate)
            {
                Settings.Data.ActualPingRate_Hz.Value = actualPingRate;
            }
            else
            {
                Settings.Data.ActualPingRate_Hz.SetEmpty();
                Debug.WriteLine($"Failed to read actual ping rate temp [status:{messageObj.Status}].");
            }
        }

        /// <summary>
        /// Expects a uint. It is used both by the polling loop and, with the same type check, by
        /// the direct read in AsyncReadDeviceSettings.
        /// </summary>
        private void OnGetPowerStatus_Completed(MessageObj messageObj)
        {
            if (messageObj.ResponseData is uint powerStatus)
            {
                Settings.Data.PowerStatus.Value = powerStatus;
            }
            else
            {
                Settings.Data.PowerStatus.SetEmpty();
                Debug.WriteLine($"Failed to read power status [status:{messageObj.Status}].");
            }
        }

        /// <summary>
        /// Expects at least three datasets: common settings at index 0, the high sub-sensor at
        /// index 1 and the low one at index 2. A dataset with options initialises values together
        /// with limits or code dictionaries; a values-only dataset initialises values alone. The
        /// two type checks per index are independent of each other. Sub-sensor data is applied only
        /// when that sensor is activated and the dataset's ID matches its slot.
        /// </summary>
        private void OnGetESSettingsOptions_Completed(MessageObj messageObj)
        {
            if (messageObj.ResponseData is List<object> datasets && 
                datasets.Count >= 3)
            {
                // Common settings

                if (datasets[0] is ESCommonValuesAndOptions optsAndCommon)
                {
                    // Retrieve Common options
                    Settings.Common.MaxDepth_mm.Init(optsAndCommon.MaxDepth_mm, optsAndCommon.MaxDepth_mm_Min, optsAndCommon.MaxDepth_mm_Max);
                    // Range settings take the value with its minimum and maximum; code settings
                    // (output format and baud rate) take the value with a code-to-label
                    // dictionary.
                    Settings.Common.PingRate_Hz.Init(optsAndCommon.PingRate_Hz, optsAndCommon.PingRate_Hz_Min, optsAndCommon.PingRate_Hz_Max);
                    Settings.Common.SoundVelocity_mm_s.Init(optsAndCommon.SoundVelocity_mm_s, optsAndCommon.SoundVelocity_mm_s_Min, optsAndCommon.SoundVelocity_mm_s_Max);
                    Settings.Common.OutputFormatCode.Init(optsAndCommon.OutputFormatCode, optsAndCommon.OutputFormat_Dict);
                    Settings.Common.BaudRateCode.Init(optsAndCommon.BaudRateCode, optsAndCommon.BaudRate_Dict);
                    Settings.LF.Enabled.Init(optsAndCommon.LFEnabled);
                    Settings.HF.Enabled.Init(optsAndCommon.HFEnabled);

                    // RS232EchogramMode is initialised only when MinVersionRequirement("3.1.2")
                    // holds; otherwise it keeps whatever Settings.Reset left.
                    if (Settings.MinVersionRequirement("3.1.2"))
                    {
                        Settings.Common.RS232EchogramMode.Init(optsAndCommon.RS232EchogramMode, optsAndCommon.RS232EchogramMode_Dict);
                    }

                }

                if (datasets[0] is ESCommonValues common)
                {
                    // Retreive Common setting values
                    Settings.Common.MaxDepth_mm.Init(common.MaxDepth_mm);
                    Settings.Common.PingRate_Hz.Init(common.PingRate_Hz);
                    Settings.Common.SoundVelocity_mm_s.Init(common.SoundVelocity_mm_s);
                    Settings.Common.OutputFormatCode.Init(common.OutputFormatCode);
                    Settings.Common.BaudRateCode.Init(common.BaudRateCode);
                    Settings.HF.Enabled.Init(common.HFEnabled);
                    Settings.LF.Enabled.Init(common.LFEnabled);

                    if (Settings.MinVersionRequirement("3.1.2"))
                    {
                        Settings.Common.RS232EchogramMode.Init(common.RS232EchogramMode);
                    }
                }

                // Sub-sensor settings

                if (Settings.ESIsActivated(ESID.HIGH))
                {
                    // Retreive HF options
                    if (datasets[1] is ESSingleValuesAndOptions optsAndHighSensor && optsAndHighSensor.ID == ESID.HIGH)
                    {
                        // Applied only when the high sensor is activated and the dataset at index
                        // 1 reports ID HIGH, so a dataset in the wrong slot is ignored rather than
                        // loaded into the HF settings.
                        Settings.HF.ModeCode.Init(optsAndHighSensor.ModeCode, optsAndHighSensor.ModeCode_Dict);
                        Settings.HF.TVGCode.Init(optsAndHighSensor.TVGCode, optsAndHighSensor.TVGCode_Dict);

                        Settings.HF.PulseCycles.Init(optsAndHighSensor.PulseCycles, optsAndHighSensor.PulseCycles_Min, optsAndHighSensor.PulseCycles_Max);
                        Settings.HF.Threshold.Init(optsAndHighSensor.Threshold, optsAndHighSensor.Threshold_Min, optsAndHighSensor.Threshold_Max);
                        Settings.HF.Gain.Init(optsAndHighSensor.Gain, optsAndHighSensor.Gain_Min, optsAndHighSensor.Gain_Max);

                        Settings.HF.Blanking_mm.Init(optsAndHighSensor.Blanking_mm, optsAndHighSensor.Blanking_mm_Min, optsAndHighSensor.Blanking_mm_Max);
                        Settings.HF.Frequency_kHz.Init(optsAndHighSensor.Frequency_kHz, optsAndHighSensor.Frequency_kHz_Min, optsAndHighSensor.Frequency_kHz_Max);
                        Settings.HF.Draft_mm.Init(optsAndHighSensor.Draft_mm, optsAndHighSensor.Draft_mm_Min, optsAndHighSensor.Draft_mm_Max);
                        Settings.HF.Index_mm.Init(optsAndHighSensor.Index_mm, optsAndHighSensor.Index_mm_Min, optsAndHighSensor.Index_mm_Max);
                    }

                    // Retreive HF setting values
                    if (datasets[1] is ESSingleValues highSensor && highSensor.ID == ESID.HIGH)
                    {
                        // Values-only form: the current values are set without touching any limits
                        // or dictionaries already held.
                        Settings.HF.ModeCode.Init(highSensor.ModeCode);
                        Settings.HF.TVGCode.Init(highSensor.TVGCode);

                        Settings.HF.PulseCycles.Init(highSensor.PulseCycles);
                        Settings.HF.Threshold.Init(highSensor.Threshold);
                        Settings.HF.Gain.Init(highSensor.Gain);

                        Settings.HF.Blanking_mm.Init(highSensor.Blanking_mm);
                        Settings.HF.Frequency_kHz.Init(highSensor.Frequency_kHz);
                        Settings.HF.Draft_mm.Init(highSensor.Draft_mm);
                        Settings.HF.Index_mm.Init(highSensor.Index_mm);
                    }
                }

                // The low sensor mirrors the high-sensor block, using index 2 and ID LOW.
                if (Settings.ESIsActivated(ESID.LOW))
                {
                    // Retreive LF options
                    if (datasets[2] is ESSingleValuesAndOptions optsLowHighSensor && optsLowHighSensor.ID == ESID.LOW)
                    {
                        Settings.LF.ModeCode.Init(optsLowHighSensor.ModeCode, optsLowHighSensor.ModeCode_Dict);
                        Settings.LF.TVGCode.Init(optsLowHighSensor.TVGCode, optsLowHighSensor.TVGCode_Dict);

                        Settings.LF.PulseCycles.Init(optsLowHighSensor.PulseCycles, optsLowHighSensor.PulseCycles_Min, optsLowHighSensor.PulseCycles_Max);
                        Settings.LF.Threshold.Init(optsLowHighSensor.Threshold, optsLowHighSensor.Threshold_Min, optsLowHighSensor.Threshold_Max);
                        Settings.LF.Gain.Init(optsLowHighSensor.Gain, optsLowHighSensor.Gain_Min, optsLowHighSensor.Gain_Max);

                        Settings.LF.Blanking_mm.Init(optsLowHighSensor.Blanking_mm, optsLowHighSensor.Blanking_mm_Min, optsLowHighSensor.Blanking_mm_Max);
                        Settings.LF.Frequency_kHz.Init(optsLowHighSensor.Frequency_kHz, optsLowHighSensor.Frequency_kHz_Min, optsLowHighSensor.Frequency_kHz_Max);
                        Settings.LF.Draft_mm.Init(optsLowHighSensor.Draft_mm, optsLowHighSensor.Draft_mm_Min, optsLowHighSensor.Draft_mm_Max);
                        Settings.LF.Index_mm.Init(optsLowHighSensor.Index_mm, optsLowHighSensor.Index_mm_Min, optsLowHighSensor.Index_mm_Max);
                    }

                    // Retreive LF setting values
                    if (datasets[2] is ESSingleValues lowSensor && lowSensor.ID == ESID.LOW)
                    {
                        Settings.LF.ModeCode.Init(lowSensor.ModeCode);
                        Settings.LF.TVGCode.Init(lowSensor.TVGCode);

                        Settings.LF.PulseCycles.Init(lowSensor.PulseCycles);
                        Settings.LF.Threshold.Init(lowSensor.Threshold);
                        Settings.LF.Gain.Init(lowSensor.Gain);

                        Settings.LF.Blanking_mm.Init(lowSensor.Blanking_mm);
                        Settings.LF.Frequency_kHz.Init(lowSensor.Frequency_kHz);
                        Settings.LF.Draft_mm.Init(lowSensor.Draft_mm);
                        Settings.LF.Index_mm.Init(lowSensor.Index_mm);
                    }
                }

                // Runs whenever the list has three or more entries, even if none of the type or ID
                // checks matched, so Settings can be marked initialised with some fields still at
                // their reset state.
                Settings.SetInitialised();
            }
        }

        /// <summary>
        /// Called on each READ_SETTINGS poll. It compares each DeviceValue with the device's report
        /// and writes only the fields that differ. Only the values-only dataset types are checked,
        /// and inactive sub-sensors are not compared. Value is not touched here, so a pending user
        /// edit remains as it is while DeviceValue follows the device.
        /// </summary>
        private void OnGetESSettings_Completed_Resync(MessageObj messageObj)
        {
            bool reSynced = false;

            if (messageObj.ResponseData is List<object> datasets && datasets.Count >= 3)
            {
                // Common settings
                if (datasets[0] is ESCommonValues common)
                {
                    // Re-sync common setting values

                    if (Settings.Common.MaxDepth_mm.DeviceValue != common.MaxDepth_mm)
                    {
                        // Writing DeviceValue on HF.Enabled, LF.Enabled or OutputFormatCode also
                        // reaches the constructor's DeviceValueChanged subscriptions, which clear
                        // the depth readouts.
                        Settings.Common.MaxDepth_mm.DeviceValue = common.MaxDepth_mm;
                        reSynced = true;
                    }
                    if (Settings.Common.PingRate_Hz.DeviceValue != common.PingRate_Hz)
                    {
                        Settings.Common.PingRate_Hz.DeviceValue = common.PingRate_Hz;
                        reSynced = true;
                    }
                    if (Settings.Common.SoundVelocity_mm_s.DeviceValue != common.SoundVelocity_mm_s)
                    {
                        Settings.Common.SoundVelocity_mm_s.DeviceValue = common.SoundVelocity_mm_s;
                        reSynced = true;
                    }
                    if (Settings.Common.OutputFormatCode.DeviceValue != common.OutputFormatCode)
                    {
                        Settings.Common.OutputFormatCode.DeviceValue = common.OutputFormatCode;
                        reSynced = true;
                    }
                    if (Settings.Common.BaudRateCode.DeviceValue != common.BaudRateCode)
                    {
                        Settings.Common.BaudRateCode.DeviceValue = common.BaudRateCode;
                        reSynced = true;
                    }
                    if (Settings.HF.Enabled.DeviceValue != common.HFEnabled)
                    {
                        Settings.HF.Enabled.DeviceValue = common.HFEnabled;
                        reSynced = true;
                    }
                    if (Settings.LF.Enabled.DeviceValue != common.LFEnabled)
                    {
                        Settings.LF.Enabled.DeviceValue = common.LFEnabled;
                        reSynced = true;
                    }

                    // The same "3.1.2" requirement as in the initial load; on older devices this
                    // field is never compared.
                    if (Settings.MinVersionRequirement("3.1.2"))
                    {
                        if (Settings.Common.RS232EchogramMode.DeviceValue != common.RS232EchogramMode)
                        {
                            Settings.Common.RS232EchogramMode.DeviceValue = common.RS232EchogramMode;
                            reSynced = true;
                        }
                    }
                }

                // Sub-sensor settings
                if (Settings.ESIsActivated(ESID.HIGH))
                {
                    // The dataset must be a values-only high dataset in slot 1 with ID HIGH; an
                    // options dataset or a mismatched ID skips the whole high-sensor resync.
                    if (datasets[1] is ESSingleValues highSensor && highSensor.ID == ESID.HIGH)
                    {
                        if (Settings.HF.ModeCode.DeviceValue != highSensor.ModeCode)
                        {
                            Settings.HF.ModeCode.DeviceValue = highSensor.ModeCode;
                            reSynced = true;
                        }
                        if (Settings.HF.TVGCode.DeviceValue != highSensor.TVGCode)
                        {
                            Settings.HF.TVGCode.DeviceValue = highSensor.TVGCode;
                            reSynced = true;
                        }
                        if (Settings.HF.PulseCycles.DeviceValue != highSensor.PulseCycles)
                        {
                            Settings.HF.PulseCycles.DeviceValue = highSensor.PulseCycles;
                            reSynced = true;
                        }
                        if (Settings.HF.Threshold.DeviceValue != highSensor.Threshold)
                        {
                            Settings.HF.Threshold.DeviceValue = highSensor.Threshold;
                            reSynced = true;
                        }
                        if (Settings.HF.Gain.DeviceValue != highSensor.Gain)
                        {
                            Settings.HF.Gain.DeviceValue = highSensor.Gain;
                            reSynced = true;
                        }
                        if (Settings.HF.Blanking_mm.DeviceValue != highSensor.Blanking_mm)
                        {
                            Settings.HF.Blanking_mm.DeviceValue = highSensor.Blanking_mm;
                            reSynced = true;
                        }
                        if (Settings.HF.Frequency_kHz.DeviceValue != highSensor.Frequency_kHz)
                        {
                            Settings.HF.Frequency_kHz.DeviceValue = highSensor.Frequency_kHz;
                            reSynced = true;
                        }
                        if (Settings.HF.Draft_mm.DeviceValue != highSensor.Draft_mm)
                        {
                            Settings.HF.Draft_mm.DeviceValue = highSensor.Draft_mm;
                            reSynced = true;
                        }
                        if (Settings.HF.Index_mm.DeviceValue != highSensor.Index_mm)
                        {
                            Settings.HF.Index_mm.DeviceValue = highSensor.Index_mm;
                            reSynced = true;
                        }
                    }
                }

                if (Settings.ESIsActivated(ESID.LOW))
                {
                    // Same rules as the high sensor, for slot 2 and ID LOW.
                    if (datasets[2] is ESSingleValues lowSensor && lowSensor.ID == ESID.LOW)
                    {
                        if (Settings.LF.ModeCode.DeviceValue != lowSensor.ModeCode)
                        {
                            Settings.LF.ModeCode.DeviceValue = lowSensor.ModeCode;
                            reSynced = true;
                        }
                        if (Settings.LF.TVGCode.DeviceValue != lowSensor.TVGCode)
                        {
                            Settings.LF.TVGCode.DeviceValue = lowSensor.TVGCode;
                            reSynced = true;
                        }
                        if (Settings.LF.PulseCycles.DeviceValue != lowSensor.PulseCycles)
                        {
                            Settings.LF.PulseCycles.DeviceValue = lowSensor.PulseCycles;
                            reSynced = true;
                        }
                        if (Settings.LF.Threshold.DeviceValue != lowSensor.Threshold)
                        {
                            Settings.LF.Threshold.DeviceValue = lowSensor.Threshold;
                            reSynced = true;
                        }
                        if (Settings.LF.Gain.DeviceValue != lowSensor.Gain)
                        {
                            Settings.LF.Gain.DeviceValue = lowSensor.Gain;
                            reSynced = true;
                        }
                        if (Settings.LF.Blanking_mm.DeviceValue != lowSensor.Blanking_mm)
                        {
                            Settings.LF.Blanking_mm.DeviceValue = lowSensor.Blanking_mm;
                            reSynced = true;
                        }
                        if (Settings.LF.Frequency_kHz.DeviceValue != lowSensor.Frequency_kHz)
                        {
                            Settings.LF.Frequency_kHz.DeviceValue = lowSensor.Frequency_kHz;
                            reSynced = true;
                        }
                        if (Settings.LF.Draft_mm.DeviceValue != lowSensor.Draft_mm)
                        {
                            Settings.LF.Draft_mm.DeviceValue = lowSensor.Draft_mm;
                            reSynced = true;
                        }
                        if (Settings.LF.Index_mm.DeviceValue != lowSensor.Index_mm)
                        {
                            Settings.LF.Index_mm.DeviceValue = lowSensor.Index_mm;
                            reSynced = true;
                        }
                    }
                }
            }

            // One warning per poll, however many fields changed; nothing is logged when all fields
            // already matched.
            if (reSynced)
            {
                MessageLog.Write(MessageLog.Level.WARNING, "Settings re-synced with device.");
            }
        }

        /// <summary>
        /// Expects at least two datasets: high at index 0 and low at index 1. Each auto value is
        /// nullable and copied only when present, so a missing field keeps the last Dyno value. A
        /// null ID compares as the enum's default. A list that is too short only writes a debug
        /// line, and no Dyno value is cleared.
        /// </summary>
        private void OnESAutoSettings_Completed(MessageObj messageObj)
        {
            if (messageObj.ResponseData is List<object> datasets && datasets.Count >= 2)
            {
                if (Settings.ESIsActivated(ESID.HIGH))
                {
                    if (datasets[0] is ESAutoValues highSensor && highSensor.ID.GetValueOrDefault() == ESID.HIGH)
                    {
                        if (highSensor.PulseCycles is int pulse)
                        {
                            Settings.HF.DynoPulseCycles.Value = pulse;
                        }

                        if (highSensor.Gain is int gain)
                        {
                            Settings.HF.DynoGain.Value = gain;
                        }

                        if (highSensor.Threshold is int threshold)
                        {
                            Settings.HF.DynoThreshold.Value = threshold;
                        }
                    }
                }

                if (Settings.ESIsActivated(ESID.LOW))
                {
                    if (datasets[1] is ESAutoValues lowSensor && lowSensor.ID.GetValueOrDefault() == ESID.LOW)
                    {
                        if (lowSensor.PulseCycles is int pulse)
                        {
                            Settings.LF.DynoPulseCycles.Value = pulse;
                        }

                        if (lowSensor.Gain is int gain)
                        {
                            Settings.LF.DynoGain.Value = gain;
                        }

                        if (lowSensor.Threshold is int threshold)
                        {
                            Settings.LF.DynoThreshold.Value = threshold;
                        }
                    }
                }
            }
            else
            {
                Debug.WriteLine($"Failed to read auto settings [status:{messageObj.Status}].");
            }
        }

        /// <summary>
        /// Builds a completion handler that reconciles one setting. It counts as success only when
        /// a response was received and it parsed to true. On success the committed Value becomes
        /// the DeviceValue; otherwise Value is rolled back. For example, if gain 20 is committed
        /// while the device holds 15, a negative reply or a timeout puts Value back to 15.
        /// </summary>
        private Action<MessageObj> OnApplySetting_Completed_UpdateValues(AppliedValue setting)
        {
            return (MessageObj msgObj) =>
            {
                bool success = msgObj.Status == MessageObj.StatusCode.RESPONSE_RECEIVED &&
                    msgObj.ResponseData is bool b && b;

                if (success)
                {
                    setting.DeviceValue = setting.Value;
                }
                else
                {
                    setting.Value = setting.DeviceValue;
                }
            };
        }

        /// <summary>
        /// Logs the outcome for a named setting. When onlyExplicite is true, a failure is logged
        /// only if the device actually replied; a timeout, for instance from a command that changes
        /// the link speed, is then left silent.
        /// </summary>
        private Action<MessageObj> OnApplySetting_Completed_Report(AppliedValue setting, bool onlyExplicite = false)
        {
            return (MessageObj msgObj) =>
            {
                bool success = msgObj.Status == MessageObj.StatusCode.RESPONSE_RECEIVED &&
                    msgObj.ResponseData is bool b && b;

                if (success)
                {
                    MessageLog.Write(MessageLog.Level.SUCCESS, "Updated " + setting.Name + ".");
                }
                else
                {
                    if (!onlyExplicite || msgObj.Status == MessageObj.StatusCode.RESPONSE_RECEIVED)
                        MessageLog.Write(MessageLog.Level.ERROR, "Failed to update " + setting.Name + ".");
                }
            };
        }

        /// <summary>
        /// Same rule as the setting-based report, but with free-text messages. A null message turns
        /// off logging for that outcome, so callers can report success only, failure only, or both.
        /// </summary>
        private Action<MessageObj> OnApplySetting_Completed_Report(string? successMessage = null, string? failureMessage = null, bool onlyExplicite = false)
        {
            return (MessageObj msgObj) =>
            {
                bool success = msgObj.Status == MessageObj.StatusCode.RESPONSE_RECEIVED && 
                    msgObj.ResponseData is bool b && b;

                if (success)
                {
                    if (successMessage != null)
                        MessageLog.Write(MessageLog.Level.SUCCESS, successMessage);
                }
                else
                {
                    if (failureMessage != null)
                    {
                        if (!onlyExplicite || msgObj.Status == MessageObj.StatusCode.RESPONSE_RECEIVED)
                            MessageLog.Write(MessageLog.Level.ERROR, failureMessage);
                    }
                }
            };
        }

        /// <summary>
        /// Builds a handler that drops and re-opens the link after a change that affects the
        /// connection. It runs on a true acknowledgement, or on a timeout when allowTimeout is set.
        /// The two Wait calls block the thread that raises Completed for about four seconds. With
        /// no targetBaud, AutoConnect is used on the same port; otherwise it connects at the given
        /// rate.
        /// </summary>
        private Action<MessageObj> OnApplySetting_Completed_ReConnect (int? targetBaud = null, bool allowTimeout = false)
        {
            return (MessageObj msgObj) =>
            {
                if ((msgObj.Status == MessageObj.StatusCode.RESPONSE_RECEIVED && 
                    msgObj.ResponseData is bool b && b) ||
                    (allowTimeout && msgObj.Status == MessageObj.StatusCode.RESPONSE_TIMEDOUT))
                {
                    Debug.WriteLine("Disconnecting due to applying value completed ...");
                    // Disconnecting stops both background tasks through OnConn_ConnectionChanged,
                    // and the later connect starts them again with fresh settings.
                    Comm.Disconnect();
                    Task.Delay(2000).Wait();
                    MessageLog.Write(MessageLog.Level.INFO, "Reconnecting ...");
                    Task.Delay(2000).Wait();

                    if (targetBaud == null)
                    {
                        Comm.AutoConnect(Comm.ActualPortName);

                    }
                    else
                    {
                        Comm.Connect(Comm.ActualPortName, targetBaud.Value);
                    }
                }
            };
        }

        #endregion // Local Methods

        #region Unsolicited Data Task

        /// <summary>
        /// Each pass drains every queued packet, then sleeps 25 ms. Each packet is first tried as
        /// an echogram; otherwise it is decoded as depth data using the output format in
        /// DeviceValue, which is the format the device has confirmed, not a pending edit. The
        /// single catch also takes the cancellation from Stop, so the task always ends by writing
        /// the exit line.
        /// </summary>
        private async Task UnsolicitedDataTask(CancellationToken cancelToken, params object[] args)
        {
            EchogramHeader header = default;

            Debug.WriteLine("Unsolicited data task begin ...");

            try
            {
                while (true)
                {
                    cancelToken.ThrowIfCancellationRequested();
                    byte[]? data;
                    while ((data = Comm.TryDequeueData()) != null)
                    {
                        // Process his data ...
                        if (EchogramParser.TryParse(data, out byte[]? echogram) is EchogramHeader header_)
                        {
                            // header is kept outside the loop, but only the header just parsed is
                            // passed on, together with that packet's echogram bytes.
                            header = header_;
                            WriteEchoData(header, echogram);
                        }
                        else
                        {
                            // Numerical data
                            int formatCode = Settings.Common.OutputFormatCode.DeviceValue;
                            // A null from TryParse means the packet does not match the current
                            // format; such a packet is logged and dropped.
                            if (DataFormatter.TryParse(data, (OutputFormatCode)formatCode) is object message_)
                            {
                                DataFormatter.Depths depths = DataFormatter.ToDepthData(message_, (OutputFormatCode)formatCode);
                                WriteDepthsData(depths);
                            }
                            else
                            {
                                // The raw bytes are shown as ASCII only for debugging; the packet
                                // is not kept.
                                Debug.WriteLine("Unsolicited data NOT HANDLED !!! " + Encoding.ASCII.GetString(data));
                            }
                        }
                    }

                    await Task.Delay(25, cancelToken);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Unsolicited data task exception: {ex}.");
            }

            Debug.WriteLine("Unsolicited data task exit.");
        }

        /// <summary>
        /// Routes an echogram to the buffer for its channel letter. Channels other than 'H' and
        /// 'L', and a null echogram, are dropped. WriteEchosAsync is not awaited, so this method
        /// returns without waiting for the write.
        /// </summary>
        private void WriteEchoData(EchogramHeader header, byte[]? echogram)
        {
            if (echogram == null) return;

            switch (header.Channel) // Unsolicited DATA
            {
                case 'H':
                    HFEchoDataBuf?.WriteEchosAsync(header, echogram, 5);
                    break;
                case 'L':
                    LFEchoDataBuf?.WriteEchosAsync(header, echogram, 5);
                    break;
            }
        }

        /// <summary>
        /// A single-depth format (XXDepth_mm) is credited to HF when HF is enabled on the device,
        /// otherwise to LF; if neither is enabled the value is dropped. Dual-depth formats update
        /// each channel only when that channel is enabled and its depth is present.
        /// </summary>
        private void WriteDepthsData(DataFormatter.Depths depths)
        {
            if (depths.XXDepth_mm != null)
            {
                if (Settings.HF.Enabled.DeviceValue)
                {
                    Settings.Data.HFDepth_mm.Value = depths.XXDepth_mm.Value;
                }
                else if (Settings.LF.Enabled.DeviceValue)
                {
                    Settings.Data.LFDepth_mm.Value = depths.XXDepth_mm.Value;
                }
            }
            else
            {
                if (Settings.HF.Enabled.DeviceValue && depths.HFDepth_mm != null)
                {
                    Settings.Data.HFDepth_mm.Value = depths.HFDepth_mm.Value;
                }
                if (Settings.LF.Enabled.DeviceValue && depths.LFDepth_mm != null)
                {
                    Settings.Data.LFDepth_mm.Value = depths.LFDepth_mm.Value;
                }
            }
        }

        #endregion // Unsolicited Data Task

        #region User Requests

        /// <summary>
        /// The save command is queued, and only its acknowledgement is logged; no settings are
        /// changed locally.
        /// </summary>
        private void OnRequest_SaveSettings()
        {
            MessageObj messageObj = new MessageObj(Protocol.SaveSettings_Command(), null, null, null, 1500);
            messageObj.ResponseParser = d => Protocol.Ack_Response(d);
            messageObj.Completed += OnApplySetting_Completed_Report(
                successMessage: "Settings saved.",
                failureMessage: "Failed to save settings.");
            Comm.TryEnqueueMessage(messageObj);
        }

        /// <summary>
        /// The report handler is added before the reconnect handler. Because a reset may drop the
        /// link before it answers, a timeout still reconnects at 9600, and failure is logged only
        /// on an explicit negative reply.
        /// </summary>
        private void OnRequest_FactoryReset()
        {
            MessageObj messageObj = new MessageObj(Protocol.FactoryReset_Command(), null, null, null, 1500);
            messageObj.ResponseParser = d => Protocol.Ack_Response(d);
            messageObj.Completed += OnApplySetting_Completed_Report(
                successMessage: "Factory reset.",
                failureMessage: "Failed to factory reset.",
                onlyExplicite: true);
            messageObj.Completed += OnApplySetting_Completed_ReConnect(targetBaud: 9600, allowTimeout: true);
            Comm.TryEnqueueMessage(messageObj);
        }

        /// <summary>
        /// The three DeviceValueChanged handlers do the same thing: any change that alters how
        /// depth packets are read, or which channel is active, clears both depths.
        /// </summary>
        private void OnOutputFormat_DeviceValueChanged(object? sender, object? value)
        {
            Settings.Data.HFDepth_mm.SetEmpty();
            Settings.Data.LFDepth_mm.SetEmpty();
        }

        private void OnHFEnabled_DeviceValueChanged(object? sender, object? value)
        {
            Settings.Data.HFDepth_mm.SetEmpty();
            Settings.Data.LFDepth_mm.SetEmpty();
        }

        private void OnLFEnabled_DeviceValueChanged(object? sender, object? value)
        {
            Settings.Data.HFDepth_mm.SetEmpty();
            Settings.Data.LFDepth_mm.SetEmpty();
        }

        /// <summary>
        /// Builds the set command for a common setting by matching the sender against each common
        /// setting in turn. UpdateValues is attached first, then the report. The save message is
        /// built every time but queued only when auto-save is on. A sender that is not an
        /// AppliedValue sends nothing. value must be a boxed int for every branch here, or the
        /// unboxing cast throws InvalidCastException.
        /// </summary>
        private void OnSetting_ValueCommitted(object? sender, object? value)
        {
            MessageObj msgObj = new MessageObj(null, null, null, null, 1500);
            msgObj.ResponseParser = d => Protocol.Ack_Response(d);

            MessageObj saveMsgObj = new MessageObj(Protocol.SaveSettings_Command(), null, null, null, 1500);
            saveMsgObj.ResponseParser = d => Protocol.Ack_Response(d);
            saveMsgObj.Completed += OnApplySetting_Completed_Report(failureMessage: "Auto save failed.", onlyExplicite: true);

            if (sender is AppliedValue setting)
            {
                msgObj.Completed += OnApplySetting_Completed_UpdateValues(setting);

                if (setting == Settings.Common.MaxDepth_mm)
                {
                    // Uses the committed value passed with the event, not setting.Value, as the
                    // parameter sent to the device.
                    msgObj.Command = Protocol.SetESMaxDepth_Command((int)(value!));
                    msgObj.Completed += OnApplySetting_Completed_Report(setting, false);
                }
                else if (setting == Settings.Common.PingRate_Hz)
                {
                    msgObj.Command = Protocol.SetESPingRate_Command((int)(value!));
                    msgObj.Completed += OnApplySetting_Completed_Report(setting, false);
                }
                else if (setting == Settings.Common.SoundVelocity_mm_s)
                {
                    msgObj.Command = Protocol.SetESSoundVelocity_Command((int)(value!));
                    msgObj.Completed += OnApplySetting_Completed_Report(setting, false);
                }
                else if (setting == Settings.Common.OutputFormatCode)
                {
                    int code = (int)(value!);

                    msgObj.Command = Protocol.SetESOutputFormat_Command(code);

                    // Since the link drops on this format change, a timeout is not reported as a
                    // failure; only an explicit negative reply is.
                    if (code == 6) // Auto-drop baud rate to 9600 for this output format.
                    {
                        msgObj.Completed += OnApplySetting_Completed_Report(setting, true);
                        msgObj.Completed += OnApplySetting_Completed_ReConnect(targetBaud: 9600, allowTimeout: true);
                    }
                    else msgObj.Completed += OnApplySetting_Completed_Report(setting, false);
                }
                else if (setting == Settings.Common.BaudRateCode)
                {
                    int rateCode = (int)(value!);
                    // The new rate is worked out before sending, so the reconnect handler can open
                    // the port at the speed the device is switching to.
                    int baud = DataHelper.Code_To_BaudRate(rateCode);

                    msgObj.Command = Protocol.SetESBaudRate_Command(rateCode);

                    msgObj.Completed += OnApplySetting_Completed_Report(setting, true);
                    msgObj.Completed += OnApplySetting_Completed_ReConnect(targetBaud: baud, allowTimeout: true);
                }
                else if (setting == Settings.Common.RS232EchogramMode)
                {
                    int code = (int)(value!);
                    msgObj.Command = Protocol.SetESRS232EchogramMode_Command(code);
                    // This setting does not reconnect, so any failure, including a timeout, is
                    // reported.
                    msgObj.Completed += OnApplySetting_Completed_Report(setting, onlyExplicite: false);
                }

                Comm.TryEnqueueMessage(msgObj);

                // The save is queued after the set command, so it follows it in the queue.
                if (ProgramSettings.AutoSaveEnabled)
                {
                    Comm.TryEnqueueMessage(saveMsgObj);
                }
            }
        }

        /// <summary>
        /// Per-sensor version of the commit handler. id chooses both the settings block and the 'H'
        /// or 'L' code sent in the command. Here the report is attached before UpdateValues, the
        /// reverse of the common handler. Casts follow the setting type: bool for Enabled, char for
        /// ModeCode and TVGCode, and int for the rest.
        /// </summary>
        private void OnSetting_ValueCommitted(ESID id, object? sender, object? value)
        {
            MessageObj msgObj = new MessageObj(null, null, null, null, 1500);
            msgObj.ResponseParser = d => Protocol.Ack_Response(d);

            MessageObj saveMsgObj = new MessageObj(Protocol.SaveSettings_Command(), null, null, null, 1500);
            saveMsgObj.ResponseParser = d => Protocol.Ack_Response(d);
            saveMsgObj.Completed += OnApplySetting_Completed_Report(failureMessage: "Auto save failed.", onlyExplicite: true);

            if (sender is AppliedValue setting)
            {
                ESSingleSettings sensor = id == ESID.HIGH ? Settings.HF : Settings.LF;
                char sensCode = id == ESID.HIGH ? 'H' : 'L';

                msgObj.Completed += OnApplySetting_Completed_Report(setting);
                msgObj.Completed += OnApplySetting_Completed_UpdateValues(setting); 

                if (setting == sensor.Enabled)
                {
                    // A change to Enabled is sent like any other setting; the depth readouts are
                    // cleared only when the device later reports the new DeviceValue.
                    msgObj.Command = Protocol.SetESSEnabled_Command(sensCode, (bool)value!);
                }
                else if (setting == sensor.ModeCode)
                {
                    msgObj.Command = Protocol.SetESSMode_Command(sensCode, (char)value!);
                }
                else if (setting == sensor.TVGCode)
                {
                    msgObj.Command = Protocol.SetESSTVG_Command(sensCode, (char)value!);
                }
                else if (setting == sensor.PulseCycles)
                {
                    msgObj.Command = Protocol.SetESSPulseCycles_Command(sensCode, (int)value!);
                }
                else if (setting == sensor.Gain)
                {
                    msgObj.Command = Protocol.SetESSGain_Command(sensCode, (int)value!);
                }
                else if (setting == sensor.Threshold)
                {
                    msgObj.Command = Protocol.SetESSThreshold_Command(sensCode, (int)value!);
                }
                else if (setting == sensor.Frequency_kHz)
                {
                    msgObj.Command = Protocol.SetESSFrequency_Command(sensCode, (int)value!);
                }
                else if (setting == sensor.Draft_mm)
                {
                    msgObj.Command = Protocol.SetESSDraft_Command(sensCode, (int)value!);
                }
                else if (setting == sensor.Index_mm)
                {
                    msgObj.Command = Protocol.SetESSIndex_Command(sensCode, (int)value!);
                }
                else if (setting == sensor.Blanking_mm)
                {
                    msgObj.Command = Protocol.SetESSBlanking_Command(sensCode, (int)value!);
                }

                // Enqueued even when the sender matched none of the branches above.
                Comm.TryEnqueueMessage(msgObj);

                // As with the common settings, auto-save queues a save after each committed
                // sub-sensor change, and only an explicit negative reply to it is logged.
                if (ProgramSettings.AutoSaveEnabled)
                {
                    Comm.TryEnqueueMessage(saveMsgObj);
                }
            }
        }

        #endregion User Requests
    }
}
