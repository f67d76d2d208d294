using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GX_Force_Program_Loader;
using Xunit;

namespace GXForceProgramLoader.Tests
{
    /// <summary>The loader against the instrument's stand-in over virtual serial links.</summary>
    [Collection("Loader")]
    public class LinkTests
    {
        private readonly VirtualLinks m_Links;

        public LinkTests(VirtualLinks links)
        {
            m_Links = links;
        }

        private static string LogText()
        {
            // FileShare.ReadWrite lets this read share the log with a handle that may still have
            // it open for writing.
            using (var log = new FileStream(BaseAppLog.LogFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return new StreamReader(log).ReadToEnd();
            }
        }

        /// <summary>The saved image starts with the data and is 0xFF after it.</summary>
        private static void AssertTargetHolds(string image, byte[] data)
        {
            byte[] written = File.ReadAllBytes(image);
            Assert.Equal(data, written.Take(data.Length));
            Assert.All(written.Skip(data.Length), b => Assert.Equal(0xFF, b));
        }

        [Fact]
        public void OpenReachesOnLineWithGoEnabled()
        {
            using (var loader = new Loader())
            {
                loader.OpenOnLine(VirtualLinks.Port);

                Assert.True(loader.Get<Button>("btnGO").Enabled);
                Assert.False(loader.Get<Button>("btnOpen").Enabled);
            }
        }

        [Fact]
        public void ARefusedPermissionKeepsGoDisabled()
        {
            using (var loader = new Loader())
            {
                loader.Open(VirtualLinks.RefusingPort);

                Loader.Pump(() => loader.Status == " Rewriting prohibited !!!", 15);
                Assert.Equal(FormMain.ProcState.enumENStop, loader.Get<FormMain.ProcState>("m_State"));
                Assert.False(loader.Get<Button>("btnGO").Enabled);
            }
        }

        [Fact]
        public void CloseStopsTheLinkAndResetsTheWindow()
        {
            using (var loader = new Loader())
            {
                loader.OpenOnLine(VirtualLinks.Port);

                loader.Get<Button>("btnClose").PerformClick();

                Assert.Equal(" Ready...", loader.Status);
                Assert.False(loader.Get<Timer>("timer1").Enabled);
                Assert.True(loader.Get<Button>("btnOpen").Enabled);
                Assert.False(loader.Get<Button>("btnGO").Enabled);
                // SerialPort.Write throws on a closed port, so this shows the port itself was
                // closed, not only the reader stopped.
                Assert.Throws<InvalidOperationException>(() => loader.Get<RKComm>("m_Comm").Send("x"));
            }
        }

        [Fact]
        public void GoMainWritesTheFileIntoTheMainProcessor()
        {
            byte[] data = MotWriter.Pattern(600);
            string image = Path.Combine(VirtualLinks.Output(VirtualLinks.Port), "main.bin");
            File.Delete(image);
            using (var loader = new Loader())
            {
                loader.Get<TextBox>("tbxSFile").Text = MotWriter.Write(Path.Combine(loader.Folder, "main.mot"), "S2", 0x10000, data);
                loader.Set("m_Sendlog", true);
                loader.OpenOnLine(VirtualLinks.Port);

                Assert.Equal(new[] { "Success", "Transfer Completed" }, loader.ClickThroughMessageBox("btnGO"));

                // The logged packet at 0x10100 lies 0x100 bytes past the file's 0x10000 start, so
                // a packet boundary falls 256 bytes into the 600.
                AssertTargetHolds(image, data);
                // /LOG: each data packet goes to the day's log.
                Assert.Contains(BaseComm.ConvertRecvText(System.Text.Encoding.ASCII.GetBytes("92,W,00010100,"), 14), LogText());
                Assert.Equal(" Ready...", loader.Status);
            }
        }

        [Fact]
        public void GoSubWritesTheFileIntoTheSubProcessor()
        {
            byte[] data = MotWriter.Pattern(300);
            string image = Path.Combine(VirtualLinks.Output(VirtualLinks.Port), "sub.bin");
            File.Delete(image);
            using (var loader = new Loader("[SUB]", "TRANSFER_ASCII_SIZE=64"))
            {
                loader.Get<RadioButton>("rdoSub").Checked = true;
                // S1 records carry 16-bit addresses, here placing the 300 bytes at 0x8000.
                loader.Get<TextBox>("tbxSFile").Text = MotWriter.Write(Path.Combine(loader.Folder, "sub.mot"), "S1", 0x8000, data);
                loader.Set("m_Sendlog", true);
                loader.OpenOnLine(VirtualLinks.Port);

                Assert.Equal(new[] { "Success", "Transfer Completed" }, loader.ClickThroughMessageBox("btnGO"));

                AssertTargetHolds(image, data);
                // 64 hex characters a packet: 32 bytes.
                Assert.Contains(BaseComm.ConvertRecvText(System.Text.Encoding.ASCII.GetBytes("94,W,00008020,"), 14), LogText());
            }
        }

        [Fact]
        public void GoErrorsEndInAnErrorBoxWithTheLinkClosed()
        {
            using (var loader = new Loader())
            {
                loader.Get<TextBox>("tbxSFile").Text = Path.Combine(loader.Folder, "missing.mot");
                loader.OpenOnLine(VirtualLinks.MutePort);

                // The file is checked before the target is needed, so this error comes even from
                // the mute port.
                Assert.Equal(new[] { "Transmit error", "S file is not specified or does not exist in the folder" }, loader.ClickThroughMessageBox("btnGO"));
                Assert.Equal(" Ready...", loader.Status);
                // After the error the link is closed, so Open is enabled again.
                Assert.True(loader.Get<Button>("btnOpen").Enabled);

                loader.Get<TextBox>("tbxSFile").Text = MotWriter.Write(Path.Combine(loader.Folder, "main.mot"), "S2", 0x10000, MotWriter.Pattern(16));
                loader.OpenOnLine(VirtualLinks.MutePort);
                // With the target stopped after the form is online, Go's commands go unanswered
                // and the wait ends in the timeout error.
                m_Links.StopTarget(VirtualLinks.MutePort);

                Assert.Equal(new[] { "Transmit error", "No response (Timeout)" }, loader.ClickThroughMessageBox("btnGO"));
                Assert.Equal(" Ready...", loader.Status);
            }
        }

        [Fact]
        public void DebugOptionLogsTheCommunication()
        {
            using (var loader = new Loader())
            {
                loader.Set("m_option", true);

                loader.OpenOnLine(VirtualLinks.Port);

                string lineCheck = BaseComm.ConvertRecvText(System.Text.Encoding.ASCII.GetBytes("RC,R,"), 5);
                Assert.Contains("SEND [02][30][30][30][30]" + lineCheck, LogText());
                Assert.Contains("RECV [02][30][30][30][30]" + lineCheck, LogText());
            }
        }
    }
}
