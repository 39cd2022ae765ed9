/*
 * A fixed-size settings dialog lets the user choose a serial port name and a list size. On load it
 * fills both controls from the application settings. OK writes them back and saves them, while
 * Cancel (also triggered by Escape) only closes the dialog, so nothing changes.
 */
using System;
using System.Windows.Forms;

namespace GARVIVEX
{
    public class FormConfig : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label labelCOMPort;
        private System.Windows.Forms.ComboBox comboBoxCOMPort;
        private System.Windows.Forms.Label labelMaxListviewItems;
        private System.Windows.Forms.NumericUpDown numericUpDownMaxListviewItems;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

        #region Constructor

        public FormConfig()
        {
            InitializeComponent();
        }
        #endregion

        private void FormConfig_Load(object sender, System.EventArgs e)
        {
            //Get App Config Settings
            comboBoxCOMPort.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
            // Setting Text rather than picking an item keeps a saved port name visible even when
            // the system no longer reports it.
            comboBoxCOMPort.Text = GARVIVEX.Properties.Settings.Default.COMPort;
            // NumericUpDown throws if the saved count is outside the 1 to 1000 range set in
            // InitializeComponent.
            numericUpDownMaxListviewItems.Value = GARVIVEX.Properties.Settings.Default.MaxListviewItems;
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            //Save App Config Settings, used from the next start
            GARVIVEX.Properties.Settings.Default.COMPort = comboBoxCOMPort.Text;
            GARVIVEX.Properties.Settings.Default.MaxListviewItems = (int)numericUpDownMaxListviewItems.Value;
            // Without Save the new values would last only for this process and be lost on the next
            // start.
            GARVIVEX.Properties.Settings.Default.Save();
            this.Close();
        }

        /// <summary>
        /// Escape reaches this handler as well, because the form's CancelButton points at this
        /// button.
        /// </summary>
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

    #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelCOMPort = new System.Windows.Forms.Label();
            this.comboBoxCOMPort = new System.Windows.Forms.ComboBox();
            this.labelMaxListviewItems = new System.Windows.Forms.Label();
            this.numericUpDownMaxListviewItems = new System.Windows.Forms.NumericUpDown();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxListviewItems)).BeginInit();
            this.SuspendLayout();
            // 
            // labelCOMPort
            // 
            this.labelCOMPort.Location = new System.Drawing.Point(12, 15);
            this.labelCOMPort.Name = "labelCOMPort";
            this.labelCOMPort.Size = new System.Drawing.Size(120, 21);
            this.labelCOMPort.Text = "COM Port";
            // 
            // comboBoxCOMPort
            // 
            this.comboBoxCOMPort.Location = new System.Drawing.Point(140, 12);
            this.comboBoxCOMPort.Name = "comboBoxCOMPort";
            this.comboBoxCOMPort.Size = new System.Drawing.Size(130, 21);
            this.comboBoxCOMPort.TabIndex = 0;
            // 
            // labelMaxListviewItems
            // 
            this.labelMaxListviewItems.Location = new System.Drawing.Point(12, 45);
            this.labelMaxListviewItems.Name = "labelMaxListviewItems";
            this.labelMaxListviewItems.Size = new System.Drawing.Size(120, 21);
            this.labelMaxListviewItems.Text = "Calls in list";
            // 
            // numericUpDownMaxListviewItems
            // 
            this.numericUpDownMaxListviewItems.Location = new System.Drawing.Point(140, 42);
            this.numericUpDownMaxListviewItems.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.numericUpDownMaxListviewItems.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownMaxListviewItems.Name = "numericUpDownMaxListviewItems";
            this.numericUpDownMaxListviewItems.Size = new System.Drawing.Size(130, 20);
            this.numericUpDownMaxListviewItems.TabIndex = 1;
            this.numericUpDownMaxListviewItems.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(114, 78);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(195, 78);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // FormConfig
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(284, 113);
            this.Controls.Add(this.labelCOMPort);
            this.Controls.Add(this.comboBoxCOMPort);
            this.Controls.Add(this.labelMaxListviewItems);
            this.Controls.Add(this.numericUpDownMaxListviewItems);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormConfig";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "GARVIVEX Settings";
            this.Load += new System.EventHandler(this.FormConfig_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxListviewItems)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

    }

}
