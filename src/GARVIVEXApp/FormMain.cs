/*
 * Bridges a native telephone-line device library to a serial port: the form hands its window
 * handle to the library, which then posts WM_USBLINEMSG messages back to it. On Load the device is
 * initialised, its timings are set, settings are read and the static serial port is opened.
 * DefWndProc sends each device message to OnDeviceMsg, which splits wParam into a line number and
 * a message kind. A caller-ID message reads the number and passes it to OnCallerID, which adds a
 * row to the list view and writes a text block to the port. FormClosed closes the port and frees
 * the device.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace GARVIVEX
{
    public class FormMain : System.Windows.Forms.Form
    {
        /// <summary>
        /// Static and shared by the whole form; configured and opened in FormMain_Load, written
        /// only by OnCallerID and closed in FormMain_FormClosed.
        /// </summary>
        public static System.IO.Ports.SerialPort serialPort = new System.IO.Ports.SerialPort();

        /// <summary>
        /// Integer codes for the enumLed argument of AD101_SetLED, matching the list in the comment
        /// above that import.
        /// </summary>
        enum LEDTYPE
        {
            LED_CLOSE  = 1,
            LED_RED    = 2,
            LED_GREEN  = 3,
            LED_YELLOW = 4,
            LED_REDSLOW    = 5,
            LED_GREENSLOW  = 6,
            LED_YELLOWSLOW = 7,
            LED_REDQUICK    = 8,
            LED_GREENQUICK  = 9,
            LED_YELLOWQUICK = 10
        }
        //LINEBUSY
        enum ENUMLINEBUSY
        {
            LINEBUSY = 0,
            LINEFREE = 1
        }
        //通讯参数
        private string COMPort;
        /// <summary>
        /// Row cap for listViewPhone, read from settings in Load; OnCallerID drops the oldest row
        /// once the count exceeds it.
        /// </summary>
        private int MaxListviewItems;

        //后台下发信息
        public const int MCU_BACKID       = 7;   //返回cpuid
        public const int MCU_BACKSTATE    = 8;   //返回话机状态
        public const int MCU_BACKCID      = 9;   //返回来电信息
        public const int MCU_BACKDIGIT    = 10;  //返回拨号信息
        public const int MCU_BACKDEVICE   = 11;  //返回设备检测
        public const int MCU_BACKPARAM    = 12;  //返回参数设定
        public const int MCU_BACKCPUID    = 13;  //返回cpu串号
        public const int MCU_BACKCOLLATERAL = 14;  //返回分机拨号信息
        public const int MCU_BACKDISABLE  = 0x00FF;
        public const int MCU_BACKENABLE   = 0x00EE;
        public const int MCU_BACKMISSED   = 0x00AA;
        public const int MCU_BACKTALK     = 0x00BB;

        // 话机状态
        public const int HKONSTATEPRA = 1;
        public const int HKONSTATEPRB = 2;
        public const int HKONSTATENOPR = 3;
        public const int HKOFFSTATEPRA = 4;
        public const int HKOFFSTATEPRB = 5;
        public const int NO_LINE = 6;
        public const int RINGONSTATE = 7;
        public const int RINGOFFSTATE = 8;
        public const int NOHKPRA = 9;
        public const int NOHKPRB = 10;
        public const int NOHKNOPR = 11;

        /// <summary>
        /// WM_USER (0x0400) plus 180, i.e. 1204; the library posts this to the handle given to
        /// AD101_InitDevice.
        /// </summary>
        public const int WM_USBLINEMSG = 0x0400 + 180;
        private System.Windows.Forms.ListView listViewPhone;

        /// <summary>
        /// Takes the window handle as a 32-bit int; Load treats a result of 0 as failure.
        /// </summary>
        [DllImport("AD101Device.dll")]
        public static extern int AD101_InitDevice( int hWnd );

        [DllImport("AD101Device.dll")]
        public static extern int AD101_GetDevice();

        //产品方：CPU版本号
        [DllImport("AD101Device.dll")]
        public static extern int AD101_GetCPUVersion(int nLine,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szCPUVersion);


        [DllImport("AD101Device.dll")]
        public static extern int AD101_ReadCPUID(int nLine);

        [DllImport("AD101Device.dll")]
        public static extern int AD101_GetCPUID(int nLine,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szCPUID);


        /// <summary>
        /// The caller supplies StringBuilders sized to 128 characters, which the LPStr marshalling
        /// fills as ANSI text for the number, name and time.
        /// </summary>
        [DllImport("AD101Device.dll")]
        public static extern int AD101_GetCallerID(int nLine,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szCallerIDBuffer,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szName,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szTime);


        [DllImport("AD101Device.dll")]
        public static extern int AD101_GetDialDigit(int nLine,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szDialDigitBuffer);


        [DllImport("AD101Device.dll")]
        public static extern int AD101_GetCollateralDialDigit(int nLine,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szDialDigitBuffer);


        [DllImport("AD101Device.dll")]
        public static extern int AD101_GetState(int nLine);

        [DllImport("AD101Device.dll")]
        public static extern int AD101_GetRingIndex(int nLine);

        [DllImport("AD101Device.dll")]
        public static extern int AD101_GetTalkTime(int nLine);


       

        /// <summary>
        /// The struct is passed by ref, so its sequential field layout must match what the library
        /// expects.
        /// </summary>
        [DllImport("AD101Device.dll")]
        public static extern int AD101_GetParameter(int nLine, ref AD101DEVICEPARAMETER tagParameter);

        [DllImport("AD101Device.dll")]
        public static extern int AD101_ReadParameter(int nLine);

        [DllImport("AD101Device.dll")]
        public static extern int AD101_SetParameter(int nLine, ref AD101DEVICEPARAMETER tagParameter);

        [DllImport("AD101Device.dll")]
        public static extern void AD101_FreeDevice();

        [DllImport("AD101Device.dll")]
        public static extern int AD101_GetCurDevCount();



        [DllImport("AD101Device.dll")]
        public static  extern int AD101_ChangeWindowHandle(int hWnd);



        [DllImport("AD101Device.dll")]
        public static extern void AD101_ShowCollateralPhoneDialed(bool bShow);
        // 设置LED灯状态
        //LED_CLOSE,LED_RED,LED_GREEN,LED_YELLOW,LED_REDSLOW,LED_GREENSLOW,LED_YELLOWSLOW,
	    //LED_REDQUICK,LED_GREENQUICK,LED_YELLOWQUICK
        [DllImport("AD101Device.dll")]
        public static extern int AD101_SetLED(int nLine,int enumLed);
        // 设置线路空闲、忙
        [DllImport("AD101Device.dll")]
        public static extern int AD101_SetBusy(int nLine, int enumLineBusy);//0busy 1free
        // 同时摘机并拨号后的通话延时开始侦测时间
        [DllImport("AD101Device.dll")]
        public static extern int AD101_SetLineStartTalk(int nLine);
        // 拨号后接通开始通话时间,默认7S
        [DllImport("AD101Device.dll")]
        public static extern int AD101_SetDialOutStartTalkingTime(int nSecond);
        // 设置摘机后响n秒挂机，如10S
        [DllImport("AD101Device.dll")]
        public static extern int AD101_SetRingOffTime(int nSecond);

        #region Constructor

        /// <summary>
        /// Places the borderless form at the right edge of the primary screen's working area at
        /// full height, e.g. with a 1920x1040 working area and width 410, Left becomes 1510, Top 0
        /// and Height 1040; StartPosition Manual in the designer keeps these values.
        /// </summary>
        public FormMain()
        {
            InitializeComponent();
   
            //Get Screen size
            int w = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
            int h = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;

            //Set startup location to the right side of the screen
            this.Left = (w - this.Width);
            this.Top = 0;
            this.Height = h;
        }
        #endregion

        /// <summary>
        /// If AD101_InitDevice returns 0, the method returns before the settings are read and
        /// before the serial port is configured or opened.
        /// </summary>
        private void FormMain_Load(object sender, System.EventArgs e)
        {
            //setup LIST VIEW
            listViewPhone.Columns.Clear();
            listViewPhone.Columns.Add("Number", 150, HorizontalAlignment.Center);
            listViewPhone.Columns.Add("Date/Time", 230, HorizontalAlignment.Center);

            //initialise device
            if (AD101_InitDevice(this.Handle.ToInt32()) == 0)
            {
                return;
            }
            AD101_GetDevice();

            // 设置设备参数--结合局端情况调整时长
           AD101_SetDialOutStartTalkingTime(3);
           AD101_SetRingOffTime(7);

            //Get App Config Settings
            COMPort = GARVIVEX.Properties.Settings.Default.COMPort;
            MaxListviewItems = GARVIVEX.Properties.Settings.Default.MaxListviewItems;

            //setup serial Port
            serialPort.PortName = COMPort;
            // Only the port name and the baud rate are set; data bits, parity and stop bits keep
            // the SerialPort defaults of 8, none and one.
            serialPort.BaudRate = 9600;

           // Open throws if the configured port does not exist or is in use, and nothing here
           // catches that.
           serialPort.Open();
        }

        /// <summary>
        /// Closes the port before freeing the device.
        /// </summary>
        private void FormMain_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            //CLOSE serial port
            serialPort.Close();
            //close device
            AD101_FreeDevice();
        }


        /// <summary>
        /// Example: at 14:05 on 3 March with nmbr 5551234, the port receives "RING", "DATE 0303",
        /// "TIME 1405", "NMBR 5551234" and "EVNT MCU_BACKCID", each followed by "\n\r" (LF then
        /// CR).
        /// </summary>
        private void OnCallerID(string nmbr, string evnt)
        {  
            //format the outgoing string to SBA-100 STD

                DateTime dateTime = DateTime.Now;

                String message_part_1 = "DATE ";
                message_part_1 += dateTime.ToString("MMdd");
                message_part_1 += "\n\r";

                String message_part_2 = "TIME ";
                message_part_2 += dateTime.ToString("HHmm");
                message_part_2 += "\n\r";

                String message_part_3 = "NMBR ";
                message_part_3 +=   nmbr;
                message_part_3 += "\n\r";

                String message_part_4 = "EVNT ";
                message_part_4 +=   evnt;
                message_part_4 += "\n\r";


                //Add Number to list view
                ListViewItem lstPhone = new ListViewItem(new string[] { nmbr, dateTime.ToString() });
                listViewPhone.Items.Add(lstPhone);
                
                //remove excess ring
                if (listViewPhone.Items.Count > MaxListviewItems)
                {
                    listViewPhone.Items[0].Remove();
                }

                //send to serial port
                serialPort.Write("RING\n\r");
                serialPort.Write(message_part_1);
                serialPort.Write(message_part_2);
                serialPort.Write(message_part_3);
                serialPort.Write(message_part_4);


      }
   
        


        /// <summary>
        /// wParam packs the line number in the high 16 bits and the message kind in the low 16,
        /// e.g. 0x00010009 gives wLine 1 and wOther 9 (MCU_BACKCID).
        /// </summary>
        private void OnDeviceMsg( IntPtr wParam , IntPtr lParam)
        {
            int wOther = wParam.ToInt32() % (0x10000);
            int wLine  = wParam.ToInt32() / (0x10000);

            switch (wOther)
            {
                // Only the number reaches OnCallerID; the name and time buffers are filled but not
                // forwarded.
                case MCU_BACKCID:   //返回来电信息
                {

                    System.Text.StringBuilder szCallerIDBuffer = new System.Text.StringBuilder(128);
                    System.Text.StringBuilder szName = new System.Text.StringBuilder(128);
                    System.Text.StringBuilder szTime = new System.Text.StringBuilder(128);

                    AD101_GetCallerID(wLine, szCallerIDBuffer, szName, szTime);
                    OnCallerID(szCallerIDBuffer.ToString(), "MCU_BACKCID");


                    break;
                }
                // lParam holds one of the line state constants.
                case MCU_BACKSTATE:  //返回话机状态
                    int nState = lParam.ToInt32();

                    switch (nState)
                    {
                        case HKONSTATEPRA:
                        case HKONSTATEPRB:
                        case HKONSTATENOPR:
                        //摘机
                        case RINGOFFSTATE:  //挂机振铃停止
                        case RINGONSTATE:  //挂机振铃开始，或是电话响铃
                        case NOHKPRA:
                        case NOHKPRB:
                            // These states take no action.
                            break;
                        case NO_LINE:
                            //no line
                        {
                            System.Text.StringBuilder szCallerIDBuffer = new System.Text.StringBuilder(128);
                            System.Text.StringBuilder szName = new System.Text.StringBuilder(128);
                            System.Text.StringBuilder szTime = new System.Text.StringBuilder(128);

                            // The ring index is read only when AD101_GetCallerID returns 1 or
                            // more.
                            if (AD101_GetCallerID(wLine, szCallerIDBuffer, szName, szTime) >= 1)
                            {
                                AD101_GetRingIndex(wLine);



                            }

                            break;
                        }
                        case HKOFFSTATEPRA:
                        case HKOFFSTATEPRB:
                        case NOHKNOPR: 
                        {
                            System.Text.StringBuilder szCallerIDBuffer = new System.Text.StringBuilder(128);
                            System.Text.StringBuilder szName = new System.Text.StringBuilder(128);
                            System.Text.StringBuilder szTime = new System.Text.StringBuilder(128);

                            // Same guard as the NO_LINE branch: the ring index is read only when a
                            // caller ID is available.
                            if (AD101_GetCallerID(wLine, szCallerIDBuffer, szName, szTime) >= 1)
                            {
                                AD101_GetRingIndex(wLine);
                            }
                            break;

                        }
                     }

                    break;
            }


        }
    
    /// <summary>
    /// Form does not process the device's custom message, so it arrives here and is handled without
    /// reaching the base class; every other message is passed on to the base.
    /// </summary>
    protected override void DefWndProc(ref System.Windows.Forms.Message m)
    {
        switch (m.Msg)
        {
            case WM_USBLINEMSG:
                OnDeviceMsg(m.WParam, m.LParam);
                break;
            default:
                base.DefWndProc(ref m);
                break;
        }
    }

    #region Windows Form Designer generated code

        /// <summary>
        /// The designer container is never assigned in InitializeComponent, hence the null check in
        /// Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose( bool disposing )
        {
            // Managed components are released only on an explicit Dispose, not from a finalizer.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.listViewPhone = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // listViewPhone
            // 
            this.listViewPhone.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.listViewPhone.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewPhone.Font = new System.Drawing.Font("Courier New", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listViewPhone.FullRowSelect = true;
            this.listViewPhone.GridLines = true;
            this.listViewPhone.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewPhone.HotTracking = true;
            this.listViewPhone.HoverSelection = true;
            this.listViewPhone.Location = new System.Drawing.Point(0, 0);
            this.listViewPhone.MultiSelect = false;
            this.listViewPhone.Name = "listViewPhone";
            this.listViewPhone.Size = new System.Drawing.Size(410, 605);
            this.listViewPhone.TabIndex = 0;
            this.listViewPhone.UseCompatibleStateImageBehavior = false;
            this.listViewPhone.View = System.Windows.Forms.View.Details;
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(410, 605);
            this.ControlBox = false;
            this.Controls.Add(this.listViewPhone);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMain";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "GARVIVEX";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormMain_FormClosed);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.ResumeLayout(false);

        }
        #endregion

    }

}

#region AD101DEVICEPARAMETER

    //AD101DEVICEPARAMETER
    [StructLayout(LayoutKind.Sequential)]
public struct AD101DEVICEPARAMETER
{ 
    /// <summary>
    /// LayoutKind.Sequential marshals these six 32-bit ints in declaration order, so their order
    /// must match the native structure used by AD101_GetParameter and AD101_SetParameter.
    /// </summary>
    public int nRingOn;
    public int nRingOff;
    public int nHookOn;
    public int nHookOff;
    public int nStopCID;
    public int nNoLine;
}
#endregion
