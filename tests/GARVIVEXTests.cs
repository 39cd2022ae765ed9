/*
 * Integration tests drive the program end to end and treat a process's output as the far side of
 * the serial line. The first test types numbers into a fully started program. The second rings a
 * FormMain through AD101_Ring, using a pseudo-terminal from socat as the COM port. The third
 * round-trips the settings dialog. Both call tests compare five-line records built by Sba100
 * against either the start or the end time of the wait.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using GARVIVEX.Properties;
using Xunit;

namespace GARVIVEX.Tests
{
    public class GARVIVEXTests
    {
        // the device stand-in's incoming call, as its standard-input reader rings it
        [DllImport("AD101Device.dll")]
        static extern void AD101_Ring(int nLine, string number);

        /// <summary>
        /// Shell execution is off so the streams can be redirected; standard output is always
        /// captured and standard input only on request.
        /// </summary>
        static Process Start(string command, string arguments, bool input = false)
        {
            return Process.Start(new ProcessStartInfo(command, arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = input,
                RedirectStandardOutput = true,
            });
        }

        /// <summary>
        /// For number 5551234 rung at 14:05 on 3 March the record is RING, DATE 0303, TIME 1405,
        /// NMBR 5551234, EVNT MCU_BACKCID.
        /// </summary>
        static string[] Sba100(string number, DateTime time)
        {
            return new[] { "RING", "DATE " + time.ToString("MMdd"), "TIME " + time.ToString("HHmm"), "NMBR " + number, "EVNT MCU_BACKCID" };
        }

        // reads the far end of the serial line while pump runs, until it holds a call for each number
        static void AssertSerialCalls(StreamReader far, DateTime start, Action pump, params string[] numbers)
        {
            // Reading on a separate task leaves the calling thread free to run pump, which the
            // form test needs so window messages get processed; blank lines are skipped and
            // reading stops after five lines per number or at end of stream.
            var read = Task.Run(() =>
            {
                var lines = new System.Collections.Generic.List<string>();
                for (string line; lines.Count < 5 * numbers.Length && (line = far.ReadLine()) != null; )
                    if (line != "") lines.Add(line);
                return lines;
            });
            for (var until = DateTime.Now.AddSeconds(60); !read.IsCompleted && DateTime.Now < until; )
                pump();
            Assert.True(read.IsCompleted, "the serial line received too few lines");
            var end = DateTime.Now;
            for (int i = 0; i < numbers.Length; i++)
            {
                var call = read.Result.Skip(5 * i).Take(5);
                // Accepting either timestamp covers a minute boundary crossed during the wait; the
                // message lists every line received.
                Assert.True(call.SequenceEqual(Sba100(numbers[i], start)) || call.SequenceEqual(Sba100(numbers[i], end)),
                    string.Join(" | ", read.Result));
            }
        }

        [Fact]
        public void StartedProgramWritesTypedCallsToTheSerialLine()
        {
            // The directory four levels above the test output is used as the make directory.
            var root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
            // setsid starts make in a new session, so the finally block can signal the whole
            // process group at once.
            var program = Start("setsid", "make -s -C " + root + " start", true);
            try
            {
                var start = DateTime.Now;
                program.StandardInput.WriteLine("5551234");
                program.StandardInput.WriteLine("5555678");
                program.StandardInput.Flush();
                AssertSerialCalls(program.StandardOutput, start, () => Thread.Sleep(50), "5551234", "5555678");
            }
            finally
            {
                // The negative id addresses the process group led by the setsid process, stopping
                // make and everything it launched.
                Start("kill", "-TERM -- -" + program.Id).WaitForExit();
            }
        }

        [Fact]
        public void CallsAreListedUpToMaxListviewItemsAndWrittenToTheSerialLine()
        {
            var port = Path.Combine(Path.GetTempPath(), "GARVIVEX-COM");
            // socat creates a pseudo-terminal linked at port and copies, one way and raw without
            // echo, whatever the program writes into it to its standard output.
            var far = Start("socat", "-u pty,link=" + port + ",raw,echo=0 STDOUT");
            try
            {
                // The form opens the port as it starts, so the link must exist first; the wait is
                // capped at ten seconds.
                for (var until = DateTime.Now.AddSeconds(10); !File.Exists(port) && DateTime.Now < until; )
                    Thread.Sleep(50);
                Settings.Default.COMPort = port;
                // These values are assigned but not saved, and the dialog test reloads before
                // reading.
                Settings.Default.MaxListviewItems = 2;
                using (var form = new FormMain())
                {
                    form.Show();
                    var start = DateTime.Now;
                    foreach (var number in new[] { "5550001", "5550002", "5550003" })
                        AD101_Ring(0, number);
                    AssertSerialCalls(far.StandardOutput, start, () => { Application.DoEvents(); Thread.Sleep(10); },
                        "5550001", "5550002", "5550003");

                    var items = ((ListView)form.Controls["listViewPhone"]).Items.Cast<ListViewItem>().ToArray();
                    // With a limit of two and three rings, the oldest call is expected to drop out
                    // and the others to stay in ring order.
                    Assert.Equal(new[] { "5550002", "5550003" }, items.Select(item => item.Text));
                    foreach (var item in items)
                        Assert.InRange(DateTime.Parse(item.SubItems[1].Text), start.AddSeconds(-1), DateTime.Now);
                    form.Close();
                }
            }
            finally
            {
                far.Kill();
            }
        }

        /// <summary>
        /// Controls are found by the names InitializeComponent assigns.
        /// </summary>
        static void Set(FormConfig dialog, string port, int count, string button)
        {
            dialog.Controls["comboBoxCOMPort"].Text = port;
            ((NumericUpDown)dialog.Controls["numericUpDownMaxListviewItems"]).Value = count;
            ((Button)dialog.Controls[button]).PerformClick();
        }

        [Fact]
        public void SettingsDialogSavesOnOkAndKeepsTheValuesOnCancel()
        {
            Settings.Default.Reload();
            // The result always differs from any positive stored count, for example 2 becomes 3
            // and 50 becomes 1, so the OK check cannot pass on an unchanged value.
            int count = Settings.Default.MaxListviewItems % 50 + 1;
            using (var dialog = new FormConfig())
            {
                dialog.Show();
                Assert.Equal(Settings.Default.COMPort, dialog.Controls["comboBoxCOMPort"].Text);
                Set(dialog, "COM" + count, count, "buttonOK");
            }
            // Reload rereads the saved settings, so the assertion sees only what Save wrote.
            Settings.Default.Reload();
            Assert.Equal(new object[] { "COM" + count, count }, new object[] { Settings.Default.COMPort, Settings.Default.MaxListviewItems });

            using (var dialog = new FormConfig())
            {
                dialog.Show();
                // Different values are entered and then cancelled; after the reload the values
                // saved by OK must still be in place.
                Set(dialog, "COM99", 99, "buttonCancel");
            }
            Settings.Default.Reload();
            Assert.Equal(new object[] { "COM" + count, count }, new object[] { Settings.Default.COMPort, Settings.Default.MaxListviewItems });
        }
    }
}
