/*
 * Drives FormMain without a live instrument: each test sets private fields of the form through the
 * Loader, hands it hand-built reply frames through Comm_OnComm, and asserts on the state, command,
 * mode or INI values that result. Expect, Reply and Receive are used in that order: the form is
 * put where it would be after sending a command, then given the answer. The INI checks read the
 * file through a new IniFile, which reads from disk on every get, so they see only what the form
 * has written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GX_Force_Program_Loader;
using GX_Force_Program_Loader.Properties;
using Xunit;

namespace GXForceProgramLoader.Tests
{
    /// <summary>
    /// Sharing this collection with LinkTests keeps xUnit from running these tests in parallel with
    /// those, which also build a Loader.
    /// </summary>
    [Collection("Loader")]
    public class FormMainTests
    {
        private static byte[] Reply(string code, string status)
        {
            return Encoding.ASCII.GetBytes("\x02" + "0000" + code + status + "\x03" + "00" + "\x04");
        }

        private static void Receive(Loader loader, byte[] bytes)
        {
            loader.Call("Comm_OnComm", null, new CommEventArgs(bytes));
        }

        /// <summary>
        /// Leaves the form as though command had just been sent in state, the pair a following
        /// Receive is judged in.
        /// </summary>
        private static void Expect(Loader loader, FormMain.RK_Cmd command, FormMain.ProcState state)
        {
            loader.Set("m_sndCmdType", command);
            loader.Set("m_State", state);
        }

        [Fact]
        public void StartFillsTheIniAndListsTheSystemsPorts()
        {
            // Read before the form starts, so the items are compared, in order, with the ports
            // present at start-up.
            string[] ports = SerialPort.GetPortNames();
            // Only COMM/PORT is in the INI file at first; every other key asserted below must have
            // been added by the form from Settings.Default.
            using (var loader = new Loader("[COMM]", "PORT=" + VirtualLinks.RefusingPort))
            {
                var ini = new IniFile(loader.IniPath);
                Assert.Contains("06805", loader.Form.Text);
                Assert.Equal(ports, loader.Get<ComboBox>("cbxPort").Items.Cast<string>());
                Assert.Equal(VirtualLinks.RefusingPort, loader.Get<ComboBox>("cbxPort").Text);
                Assert.Equal(Settings.Default.COMM_METHOD, ini["COMM", "COMM_METHOD"]);
                Assert.Equal(Settings.Default.COMM_BAUDRATE.ToString(), ini["COMM", "BAUD_RATE"]);
                Assert.Equal(Settings.Default.COMM_CYCLE_TIME.ToString(), ini["COMM", "CYCLE_TIME"]);
                Assert.Equal(Settings.Default.MAIN_BASE_ADDRESS, ini["MAIN", "BASE_ADDRESS"]);
                Assert.Equal(Settings.Default.MAIN_TOP_ADDRESS, ini["MAIN", "TOP_ADDRESS"]);
                Assert.Equal(Settings.Default.MAIN_BREAK_ADDRESS, ini["MAIN", "BREAK_ADDRESS"]);
                Assert.Equal(Settings.Default.MAIN_TRANSFER_DATA_SIZE.ToString(), ini["MAIN", "TRANSFER_DATA_SIZE"]);
                Assert.Equal(Settings.Default.SUB_TOP_ADDRESS, ini["SUB", "TOP_ADDRESS"]);
                Assert.Equal(Settings.Default.SUB_BREAK_ADDRESS, ini["SUB", "BREAK_ADDRESS"]);
                Assert.Equal(Settings.Default.SUB_TRANSFER_ASCII_SIZE.ToString(), ini["SUB", "TRANSFER_ASCII_SIZE"]);
            }
        }

        [Fact]
        public void AChosenPortIsSavedAndThePortListFollowsTheSystem()
        {
            const string pluggedPort = "/dev/ttyUSB94";
            using (var loader = new Loader())
            {
                var cbxPort = loader.Get<ComboBox>("cbxPort");
                // First throws if the list holds no port other than the current one.
                string chosen = cbxPort.Items.Cast<string>().First(port => port != cbxPort.Text);
                cbxPort.SelectedItem = chosen;
                // The choice must already be on disk, not just held by the form.
                Assert.Equal(chosen, new IniFile(loader.IniPath)["COMM", "PORT"]);

                // The test relies on a file at this path being listed as a serial port.
                File.WriteAllText(pluggedPort, "");
                try
                {
                    // The new port must appear while the form runs, within the Pump limit.
                    Loader.Pump(() => cbxPort.Items.Contains(pluggedPort), 3);
                }
                finally
                {
                    // Deleted in finally so a timed-out Pump does not leave the fake port for
                    // later tests.
                    File.Delete(pluggedPort);
                }
                Loader.Pump(() => !cbxPort.Items.Contains(pluggedPort), 3);
            }
        }

        [Fact]
        public void EachTargetShowsItsOwnSavedFile()
        {
            using (var loader = new Loader("[MAIN]", "ROM_FILE=main.mot", "[SUB]", "ROM_FILE=sub.mot"))
            {
                var tbxSFile = loader.Get<TextBox>("tbxSFile");
                Assert.Equal("main.mot", tbxSFile.Text);

                loader.Get<RadioButton>("rdoSub").Checked = true;
                Assert.Equal("sub.mot", tbxSFile.Text);
                tbxSFile.Text = "other.mot";
                // The test saves through setMotFileFullPath; setting Text alone is not relied on
                // to store the name.
                loader.Call("setMotFileFullPath", tbxSFile.Text);

                loader.Get<RadioButton>("rdoMain").Checked = true;
                Assert.Equal("main.mot", tbxSFile.Text);
                // Switching back shows MAIN's name again while SUB keeps the edited one in the
                // file.
                Assert.Equal("other.mot", new IniFile(loader.IniPath)["SUB", "ROM_FILE"]);
            }
        }

        [Fact]
        public void AnIrDAPortSearchesForDevicesAndWaitsWhileThereIsNone()
        {
            using (var loader = new Loader())
            {
                // The IrDA stub's device list is always empty, so no device can be found and the
                // test expects the form to stay in enumWait.
                loader.Call("CommOpen", "IrDA");

                loader.Call("timer1_Tick", null, EventArgs.Empty);

                Assert.Equal(FormMain.ProcState.enumWait, loader.Get<FormMain.ProcState>("m_State"));
            }
        }

        [Fact]
        public void TheLineCheckReplyMustCarryTheModelName()
        {
            using (var loader = new Loader())
            {
                // A new RKComm that is never opened replaces the form's link.
                loader.Set("m_Comm", new RKComm("Serial", 0, VirtualLinks.MutePort, 38400, 20, "", 0));

                Expect(loader, FormMain.RK_Cmd.cmd_RCR, FormMain.ProcState.enumConnect);
                // Status digit 0 with a model name that is not the configured one: the state and
                // the pending command must not change.
                Receive(loader, Reply("RC,R,", "0OTHER"));
                Assert.Equal(FormMain.ProcState.enumConnect, loader.Get<FormMain.ProcState>("m_State"));
                Assert.Equal(FormMain.RK_Cmd.cmd_RCR, loader.Get<FormMain.RK_Cmd>("m_sndCmdType"));

                Receive(loader, Reply("RC,R,", "0" + Settings.Default.MODEL_NAME));
                Assert.Equal(FormMain.ProcState.enumConnected, loader.Get<FormMain.ProcState>("m_State"));

                // /NOEN: online without asking for rewrite permission.
                loader.Set("m_en", false);
                Expect(loader, FormMain.RK_Cmd.cmd_RCR, FormMain.ProcState.enumConnect);
                Receive(loader, Reply("RC,R,", "0" + Settings.Default.MODEL_NAME));
                Assert.Equal(FormMain.ProcState.enumOnLine, loader.Get<FormMain.ProcState>("m_State"));
            }
        }

        [Fact]
        public void TheModeReplyDigitGivesTheModeAndAnyOtherIsAnError()
        {
            using (var loader = new Loader())
            {
                Expect(loader, FormMain.RK_Cmd.cmd_W0R, FormMain.ProcState.enumTransferContact);
                // Digit 1 reads as firmware-update mode and moves the transfer on to
                // enumTransferPreparing.
                Receive(loader, Reply("W0,R,", "1"));
                Assert.Equal(FormMain.Mode_Type.mode_FwUpdate, loader.Get<FormMain.Mode_Type>("m_NowModeType"));
                Assert.Equal(FormMain.ProcState.enumTransferPreparing, loader.Get<FormMain.ProcState>("m_State"));

                Expect(loader, FormMain.RK_Cmd.cmd_W8W, FormMain.ProcState.enumTransferContact);
                Receive(loader, Reply("W8,W,", "0"));
                Assert.Equal(FormMain.Mode_Type.mode_Normal, loader.Get<FormMain.Mode_Type>("m_NowModeType"));
                Assert.True(loader.Get<bool>("m_IsRevRes_FwUpdateCmd"));

                Expect(loader, FormMain.RK_Cmd.cmd_W0R, FormMain.ProcState.enumTransferContact);
                // A digit that is no mode, 5 here, ends in enumError.
                Receive(loader, Reply("W0,R,", "5"));
                Assert.Equal(FormMain.ProcState.enumError, loader.Get<FormMain.ProcState>("m_State"));
            }
        }

        [Fact]
        public void ANakStatusEndsTheWaitInItsError()
        {
            using (var loader = new Loader())
            {
                Expect(loader, FormMain.RK_Cmd.cmd_W8R, FormMain.ProcState.enumTransferContact);
                Receive(loader, Reply("W8,R,", "\x15"));
                var states = new List<FormMain.ProcState> { FormMain.ProcState.enumTransferPreparing };
                // With NAK received, the wait throws with its third argument as the message, not
                // the fourth.
                var error = Assert.Throws<FormMain.RKException>(() => loader.Call("WaitCngStatus", 1.0, states, "NAK", "Timeout"));
                Assert.Equal("NAK", error.Message);

                // A NAK to a command that WaitRespons waits on leaves it to time out.
                Expect(loader, FormMain.RK_Cmd.cmd_92E, FormMain.ProcState.enumTransfering);
                // BeginInvoke only queues the reply, so it runs on the form's thread once messages
                // are processed, while WaitRespons is already waiting.
                loader.Form.BeginInvoke(new Action(() => Receive(loader, Reply("92,E,", "\x15"))));
                error = Assert.Throws<FormMain.RKException>(() => loader.Call("WaitRespons", 0.5));
                Assert.Equal("No response (Timeout)", error.Message);
                Assert.Equal(FormMain.ProcState.enumError, loader.Get<FormMain.ProcState>("m_State"));
            }
        }

        [Fact]
        public void AFrameSplitOverTwoEventsIsJoined()
        {
            using (var loader = new Loader())
            {
                // STX, "0000", "91,S,", "0", ETX, "00" and EOT: 15 bytes.
                byte[] frame = Reply("91,S,", "0");
                Expect(loader, FormMain.RK_Cmd.cmd_91S, FormMain.ProcState.enumTransferReady);

                // The bytes 00 and EOT come before the STX and must be skipped; the seven frame
                // bytes after them, STX "0000" "91", are no whole frame, so the state must not
                // move.
                Receive(loader, new byte[] { 0x00, 0x04 }.Concat(frame.Take(7)).ToArray());
                Assert.Equal(FormMain.ProcState.enumTransferReady, loader.Get<FormMain.ProcState>("m_State"));
                // The last eight bytes, ",S,0", ETX, "00" and EOT, complete the frame.
                Receive(loader, frame.Skip(7).ToArray());
                Assert.Equal(FormMain.ProcState.enumTransfering, loader.Get<FormMain.ProcState>("m_State"));
            }
        }
    }
}
