/*
 * Starts the Windows Forms application: it turns on visual styles, builds the App object and the
 * main window around it, and hooks the window's load and closing events so the stored size,
 * position and state are applied on open and saved on close.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using GALLAREN.Forms;
using GALLAREN.Communication;

using static GALLAREN.Communication.Protocol;

namespace GALLAREN
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            App app = new App();
            MainWindow mainWindow = new MainWindow(app);

            // Load fires before the form is first shown, so the stored geometry is in place before
            // the window appears.
            mainWindow.Load += (s, e) => ProgramSettings.ApplyWindowSettings(mainWindow);
            mainWindow.FormClosing += (s, e) => ProgramSettings.SaveWindowSettings(mainWindow);

            Application.Run(mainWindow);

        }



    }
}

//--------------------------- FIN FILE ------------------------------
