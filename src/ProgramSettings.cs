/*
 * Wraps the application's persisted user settings as typed static properties: main window and
 * echogram popout geometry, distance and temperature units, echogram palette, and several on/off
 * preferences. Enum and palette values are stored as int and cast back on read. Every preference
 * setter below the geometry block writes the store and then raises its own static event, so
 * listeners such as EchogramPalette react at once; the geometry properties raise no event. Values
 * stay in memory until Save runs, which both Save...Settings methods do as their last step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using GALLAREN.Forms;
using GALLAREN.Utils;

namespace GALLAREN
{
    public static class ProgramSettings
    {

        // main window size & pos

        public static Size WindowSize
        {
            // The cast assumes the stored value is a Size; a differently typed stored value makes
            // the read throw.
            get { return (Size)Properties.Settings.Default["WindowSize"]; }
            set { Properties.Settings.Default["WindowSize"] = value; }
        }

        public static Point WindowLocation
        {
            get { return (Point)Properties.Settings.Default["WindowLocation"]; }
            set { Properties.Settings.Default["WindowLocation"] = value; }
        }

        public static FormWindowState WindowState
        {
            // The value is stored as an int by the setter, and unboxing an int to an int-based
            // enum is allowed, so the cast succeeds.
            get { return (FormWindowState)Properties.Settings.Default["WindowState"]; }
            set { Properties.Settings.Default["WindowState"] = (int)value; }
        }

        // echogram popout size & pos

        public static Size EchogramPopoutSize
        {
            get { return (Size)Properties.Settings.Default["EchogramPopoutSize"]; }
            set { Properties.Settings.Default["EchogramPopoutSize"] = value; }
        }

        public static Point EchogramPopoutLocation
        {
            get { return (Point)Properties.Settings.Default["EchogramPopoutLocation"]; }
            set { Properties.Settings.Default["EchogramPopoutLocation"] = value; }
        }

        public static FormWindowState EchogramPopoutState
        {
            get { return (FormWindowState)Properties.Settings.Default["EchogramPopoutState"]; }
            set { Properties.Settings.Default["EchogramPopoutState"] = (int)value; }
        }


        // other frame preferences

        public enum DistanceUnits
        {
            METERS,
            FEET    
        }
        /// <summary>
        /// Raised on every set, including one that writes the same unit again.
        /// </summary>
        public static event Action<DistanceUnits> DistanceUnitChanged;
        public static DistanceUnits DistanceUnit
        {
            get { return (DistanceUnits)Properties.Settings.Default["DistanceUnit"]; }
            set {
                Properties.Settings.Default["DistanceUnit"] = (int)value;
                // The event is raised after the store is written, so a handler that reads
                // DistanceUnit sees the new value.
                DistanceUnitChanged?.Invoke(value);
            }
        }


        public enum TemperatureUnits
        {
            CELSIUS,
            FAHRENHEIT
        }
        public static event Action<TemperatureUnits> TemperatureUnitChanged;
        public static TemperatureUnits TemperatureUnit
        {
            get { return (TemperatureUnits)Properties.Settings.Default["TemperatureUnit"]; }
            set
            {
                Properties.Settings.Default["TemperatureUnit"] = (int)value;
                TemperatureUnitChanged?.Invoke(value);
            }
        }

        public static event Action<bool> EchogramIsPopoutChanged;
        public static bool EchogramIsPopout
        {
            get { return (bool)Properties.Settings.Default["EchogramIsPopout"]; }
            set
            {
                Properties.Settings.Default["EchogramIsPopout"] = value;
                EchogramIsPopoutChanged?.Invoke(value);
            }
        }

        public static event Action<EchogramPalette.PaletteID> EchogramPaletteChanged;
        public static EchogramPalette.PaletteID EchogramPalette
        {
            get { return (EchogramPalette.PaletteID)Properties.Settings.Default["EchogramPalette"]; }
            set 
            { 
                Properties.Settings.Default["EchogramPalette"] = (int)value;
                EchogramPaletteChanged?.Invoke(value);
            }
        }

        public static event Action<bool> EchogramRS232EnableChanged;
        public static bool EchogramRS232Enabled
        {
            get { return (bool)Properties.Settings.Default["EchogramRS232Enabled"]; }
            set
            {
                Properties.Settings.Default["EchogramRS232Enabled"] = value;
                EchogramRS232EnableChanged?.Invoke(value);
            }
        }


        public static event Action<bool> AutoSaveEnabledChanged;
        public static bool AutoSaveEnabled
        {
            get { return (bool)Properties.Settings.Default["AutoSaveEnabled"]; }
            set
            {
                Properties.Settings.Default["AutoSaveEnabled"] = value;
                AutoSaveEnabledChanged?.Invoke(value);
            }
        }

        public static event Action<bool> ListenOnlyEnabledChanged;
        public static bool ListenOnlyEnabled
        {
            get { return (bool)Properties.Settings.Default["ListenOnlyEnabled"]; }
            set
            {
                Properties.Settings.Default["ListenOnlyEnabled"] = value;
                ListenOnlyEnabledChanged?.Invoke(value);
            }
        }



        /// <summary>
        /// Writes every pending setting change to the user's settings file in one go.
        /// </summary>
        public static void Save()
        {
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Called from the main window's Load handler to restore the geometry recorded by
        /// SaveWindowSettings.
        /// </summary>
        public static void ApplyWindowSettings(MainWindow mainWindow)
        {
            // ensure the window is never starting minimised
            if(WindowState == FormWindowState.Minimized)
            {
                // The correction goes back into the stored setting as well, not only onto the
                // form.
                WindowState = FormWindowState.Normal;
            }
            
            // A non-positive stored size, such as 0 x 0, falls back to the form's current size,
            // which is also written back; a form of 800 x 600 would then store 800 x 600.
            if(WindowSize.Width <= 0 || WindowSize.Height <= 0)
            {
                WindowSize = new Size(mainWindow.Width, mainWindow.Height);
            }

            mainWindow.Size = WindowSize;
            mainWindow.Location = WindowLocation;
            // State is applied last, so a window restored as Maximized keeps the stored Normal
            // size and location as the bounds it returns to.
            mainWindow.WindowState = WindowState;
        }



        public static void SaveWindowSettings(MainWindow mainWindow) 
        {
            WindowState = mainWindow.WindowState;
            // While maximised or minimised, Size and Location describe that state, so
            // RestoreBounds is stored instead and the next start reopens at the normal-size
            // bounds.
            if (mainWindow.WindowState == FormWindowState.Normal)
            {
                WindowSize = mainWindow.Size;
                WindowLocation = mainWindow.Location;
            }
            else
            {
                WindowSize = mainWindow.RestoreBounds.Size;
                WindowLocation = mainWindow.RestoreBounds.Location;
            }
            Save();
        }

        /// <summary>
        /// Same steps as ApplyWindowSettings, applied to the echogram popout form and its own set
        /// of stored values.
        /// </summary>
        public static void ApplyEchogramPopoutSettings(Form echogramPopout) 
        {
            if (EchogramPopoutState == FormWindowState.Minimized)
            {
                EchogramPopoutState = FormWindowState.Normal;
            }

            if (EchogramPopoutSize.Width <= 0 || EchogramPopoutSize.Height <= 0)
            {
                EchogramPopoutSize = new Size(echogramPopout.Width, echogramPopout.Height);
            }

            echogramPopout.Size = EchogramPopoutSize;
            echogramPopout.Location = EchogramPopoutLocation;
            echogramPopout.WindowState = EchogramPopoutState;
        }

        public static void SaveEchogramPopoutSettings(Form echogramPopout)
        {
            // With no popout form the geometry is left as stored, but Save still runs so other
            // pending changes are persisted.
            if (echogramPopout != null)
            {
                EchogramPopoutState = echogramPopout.WindowState;
                if (echogramPopout.WindowState == FormWindowState.Normal)
                {
                    EchogramPopoutSize = echogramPopout.Size;
                    EchogramPopoutLocation = echogramPopout.Location;
                }
                else
                {
                    EchogramPopoutSize = echogramPopout.RestoreBounds.Size;
                    EchogramPopoutLocation = echogramPopout.RestoreBounds.Location;
                }
            }
            Save();
        }
    }
}

//--------------------------- FIN FILE ------------------------------
