/*
 * Holds the user-facing message texts for dialogs about firmware updates, RS-232 echogram, listen
 * only mode, baud-rate changes, resets and auto baud.
 */
namespace GALLAREN.Utils
{
    public static class Dialog
    {
        /// <summary>
        /// Static field initialisers run in textual order, so this note must stay above the three
        /// messages that append it; otherwise they are built while it is still null and the note is
        /// lost.
        /// </summary>
        public static string BootloaderUtilRequirements = "NOTE:\n\nTo perform a RENSAVIA firmware update you must:\n" +
                "   - connect via the Smart USB Cable (Programming cable),\n" +
                "   - set the RENSAVIA baud rate to 9600";

        /// <summary>
        /// Shown with the application preference; this text says output stops when the device
        /// disconnects, whereas RS232AdvancedInfo says output continues after disconnection.
        /// </summary>
        public static string RS232PreferenceInfo =
                "Enabling RS-232 echogram allows low resolution echogram data to be viewed via an RS-232 connection to the RENSAVIA.\n\n" +
                "The low resolution echogram data will only be output whist the RENSAVIA device remains connected to RENSAVIA Connect 3.\n" +
                "(this is a Windows Application preference, not a RENSAVIA device setting)";

        public static string RS232AdvancedInfo =
                "Enabling RS-232 echogram allows low resolution echogram data to be viewed via an RS-232 connection to the RENSAVIA.\n\n" +
                "The low resolution echogram data will continue to be output even after the RENSAVIA device is disconnected from RENSAVIA Connect 3.";

        /// <summary>
        /// Shown while listen only mode is on, and names the menu path for turning it off.
        /// </summary>
        public static string ListenOnlyModeEnabled =
                "Listen only mode is enabled.\n" +
                "This is a diagnostic mode, not intended for general use.\n\n" +
                "All communication from RENSAVIA Connect 3 towards the RENSAVIA device is disabled.\n\n" +
                "Listen only mode may be disabled via the \"Settings > Preferences...\" menu.";

        /// <summary>
        /// The baud-rate change saves current settings, while the two confirmations below discard
        /// current changes instead.
        /// </summary>
        public static string ConfirmBaudRateChange =
                "Requesting baud rate change.\n" +
                "This will auto save your current settings and re-connect to the RENSAVIA.\n\n" +
                "Are you sure you would like to contiue?";

        public static string ConfirmEVLATECFormat =
                "Requesting EVLATEC output format.\n" +
                "This will apply custom RENSAVIA settings. This will discard your current changes and re-connect to the RENSAVIA.\n\n" +
                "Are you sure you would like to continue?";

        /// <summary>
        /// Confirms a return to factory defaults; like the output-format change, it reconnects to
        /// the device afterwards.
        /// </summary>
        public static string ConfirmFactoryReset =
                "Requesting reset.\n" +
                "This will reset the RENSAVIA settings to factory defaults. This will discard your current changes and re-connect to the RENSAVIA.\n\n" +
                "Are you sure you would like to contiue?";


        /// <summary>
        /// Warns that RS-232 echogram lowers the ping rate and that a higher baud rate lessens the
        /// loss.
        /// </summary>
        public static string ConfirmEnableRS232Echogram =
                "Enabling RS-232 echogram allows low resolution echogram data to be viewed via an RS-232 connection to the RENSAVIA.\n" +
                "Outputing low resolution echogram over RS-232 will degrade the RENSAVIA ping rate. This degradation may be minimised by increasing the connection baud rate.\n\n" +
                "For high resolution echogram, connect the RENSAVIA device via USB.";

        /// <summary>
        /// Lists what listen only mode gives up, including auto baud, which AutoBaudNotAvailable
        /// repeats when that feature is requested.
        /// </summary>
        public static string ConfirmListenOnly =
                "Listen only mode is a diagnostic mode for passively displaying RENSAVIA data. " +
                "RENSAVIA Connect will not attempt any communications with the RENSAVIA device.\n\n" +
                "RENSAVIA device configuration and polled RENSAVIA data will not be available. Auto baud will also not be available.\n\n" +
                "Are you sure you would like to enable listen only mode?";

        /// <summary>
        /// Ends with the shared requirements note so the user sees the cable and baud conditions
        /// before confirming.
        /// </summary>
        public static string ConfirmRunBootloader =
                "Requesting firmware update.\n" +
                "RENSAVIA Connect will be disconnected and the firmware loader application will be started.\n\n" +
                "Are you sure you would like to continue?\n\n" +
                BootloaderUtilRequirements;

        /// <summary>
        /// One refusal for each requirement in the note: this one for the connection cable, the
        /// next one for the 9600 baud rate.
        /// </summary>
        public static string USBCannotRunBootloader =
                "Cannot perform firmware update.\n" +
                "The RENSAVIA must be connected via a the Smart USB Cable to perform firmware udpates.\n\n" +
                BootloaderUtilRequirements;

        public static string BaudCannotRunBootloader =
                "Cannot perform firmware update.\n" +
                "The RENSAVIA baud rate must be set to 9600 to perform firmware udpates.\n\n" +
                BootloaderUtilRequirements;

        /// <summary>
        /// States the device generation and minimum firmware needed for echogram, and points to the
        /// page where firmware can be updated.
        /// </summary>
        public static string DeviceDoesNotSupportEchogram =
                "RENSAVIA echogram is not supported by the connected device.\n\n" +
                "RENSAVIA echogram is available for RENSAVIA V3 devices running 3.1.0 firmware or greater.\n" +
                "Compatable RENSAVIA devices may be updated with the latest firmware via the \"Info\" page.";


        /// <summary>
        /// Used when the device appears to be on RS-232 while the RS-232 echogram preference is
        /// off.
        /// </summary>
        public static string EchogramRS232NotEnabled =
                "The connected RENSAVIA appeares to be connected via RS-232.\n\n" +
                "Low resolution RS-232 echogram may be enabled via the \"Settings > Preferences...\" menu.\n" +
                "For high resolution echogram, connect the RENSAVIA via USB.";

        public static string AutoBaudNotAvailable =
                "Auto baud is not available whilst listen only mode is enabled.\n\n" +
                "Listen only mode may be disabled via the \"Settings > Preferences...\" menu.";

    }
}
