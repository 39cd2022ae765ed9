/*
 * Runs the app from the tray: Main builds a NotifyIcon with a context menu, creates FormMain and
 * runs the message loop on it. The menu handlers reach the form through a static field, and the
 * icon is disposed once the loop ends.
 */
using System;
using System.Windows.Forms;



namespace GARVIVEX
{
    static class Program
    {

        /// <summary>
        /// Set before Application.Run so the tray handlers can show or hide the form.
        /// </summary>
        private static FormMain frm;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var notifyIcon = new NotifyIcon();
            notifyIcon.ContextMenuStrip = GetContextMenu();

            // The path is relative to the working directory; a missing file throws before the form
            // is created.
            notifyIcon.Icon = new System.Drawing.Icon("phone.ico");
            notifyIcon.Visible = true;

            frm = new FormMain();

            // The designer starts the form minimized and outside the taskbar, so the tray menu is
            // the way to show it.
            Application.Run(frm);

            // Removes the tray icon after the loop exits.
            notifyIcon.Dispose();
        }

        // context menu setup
        private static ContextMenuStrip GetContextMenu()
        {
            // Items are Show, Hide and Settings, then a separator and Exit.
            var menu = new ContextMenuStrip
                    {
                        Items = 
				{
					{ "Show", null, Show_Click },
                    {"Hide", null, Hide_Click },
                    {"Settings", null, Settings_Click }
				}
                    };

            var separator = new ToolStripSeparator();

            menu.Items.Add(separator);
            menu.Items.Add("Exit", null, Exit_Click);
            return menu;
        }

        #region ContextMenu Events
      
        // context menu event-handlers
        // diplay the form


        private static void Show_Click(object sender, EventArgs e)
        {
            // Restores the window before Show, because the form starts minimized.
            frm.WindowState = FormWindowState.Normal;
            frm.Show();
        }

        private static void Hide_Click(object sender, EventArgs e)
        {
            frm.Hide();
        }

      private static void Settings_Click(object sender, EventArgs e)
        {
            // Each click opens a new, modeless settings window.
            FormConfig formConfig = new FormConfig();

            formConfig.Show();
           
        }

        private static void Exit_Click(object sender, EventArgs e)
        {
            // Closes all forms, so FormMain's FormClosed closes the port and frees the device, and
            // then Application.Run returns.
            Application.Exit();
        }



        #endregion
    }


}
