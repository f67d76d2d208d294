/*
 * Drives the loader's main form from xUnit tests. Loader makes a scratch working folder, writes
 * the INI there, then builds and shows FormMain, and reaches the form's private fields and methods
 * by reflection. VirtualLinks is shared by every test in the "Loader" collection and keeps three
 * socat pseudo-terminal links open, with a target process on each far end. Tests act on the form
 * through Get, Set and Call, wait on it with Pump, which keeps the message loop running, and
 * answer its message boxes with ClickThroughMessageBox. Loader changes the process-wide working
 * directory, so the assembly attribute makes tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GX_Force_Program_Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GXForceProgramLoader.Tests
{
    /// <summary>
    /// FormMain made and shown as Program.Main makes it, in a new working folder that may hold
    /// an INI beforehand; its private parts are reached by reflection.
    /// </summary>
    sealed class Loader : IDisposable
    {
        /// <summary>
        /// A fresh GUID gives each Loader its own folder under the temp path; Dispose deletes it
        /// with its contents.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "gxforce-" + Guid.NewGuid().ToString("N"));
        public readonly FormMain Form;
        /// <summary>
        /// This initializer runs before the constructor switches directories, so it holds the
        /// directory to restore in Dispose.
        /// </summary>
        private readonly string m_OldFolder = Directory.GetCurrentDirectory();

        public Loader(params string[] iniLines)
        {
            Directory.CreateDirectory(Folder);
            // The working directory is switched and the INI written before FormMain is created, so
            // whatever the form reads while it is being built sees this folder and this file.
            Directory.SetCurrentDirectory(Folder);
            // With no lines given, this still writes an empty INI file.
            File.WriteAllLines(IniPath, iniLines);
            Form = new FormMain();
            Form.Show();
        }

        public string IniPath
        {
            // Application.ProductName as FormMain reads it: Mono names the calling assembly's product.
            get { return Path.Combine(Folder, typeof(FormMain).Assembly.GetCustomAttribute<AssemblyProductAttribute>().Product + ".ini"); }
        }

        public string Status
        {
            get { return Get<ToolStripStatusLabel>("tsslState").Text; }
        }

        public T Get<T>(string name)
        {
            // A missing private field name gives a NullReferenceException, and a T that does not
            // match the field's type gives an InvalidCastException.
            return (T)typeof(FormMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public void Set(string name, object value)
        {
            typeof(FormMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Form, value);
        }

        public object Call(string name, params object[] args)
        {
            try
            {
                // Public methods are searched as well; an overloaded name makes GetMethod throw
                // AmbiguousMatchException.
                return typeof(FormMain).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(Form, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the invoked method's own exception in place of the reflection wrapper,
                // so tests can assert on its type.
                throw e.InnerException;
            }
        }

        public static void Pump(Func<bool> done, double seconds)
        {
            DateTime limit = DateTime.Now.AddSeconds(seconds);
            // Checks the condition about every 10 ms and lets the form handle its events and
            // timers in between; once the limit passes, a TimeoutException ends the test.
            while (!done())
            {
                if (DateTime.Now > limit)
                {
                    throw new TimeoutException();
                }
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Open(string port)
        {
            Get<ComboBox>("cbxPort").SelectedItem = port;
            Get<Button>("btnOpen").PerformClick();
        }

        public void OpenOnLine(string port)
        {
            Open(port);
            // The exact status text, leading space included, must appear within 15 seconds.
            Pump(() => Status == " ON Line...", 15);
        }

        /// <summary>
        /// Clicks the button and closes the message box that the click ends in; gives the box's
        /// caption and text.
        /// </summary>
        public string[] ClickThroughMessageBox(string button)
        {
            string[] box = null;
            // Mono's private message box form, looked up by name in the Windows Forms assembly;
            // its msgbox_text field holds the message.
            Type boxType = typeof(Form).Assembly.GetType("System.Windows.Forms.MessageBox+MessageBoxForm");
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            // PerformClick does not return while the box's modal loop runs. This timer ticks on
            // the UI thread inside that loop, records the box's caption and text, and closes the
            // box, which lets the click return.
            timer.Tick += (sender, e) =>
            {
                foreach (Form open in Application.OpenForms)
                {
                    if (open.GetType() == boxType)
                    {
                        timer.Stop();
                        box = new[] { open.Text, (string)boxType.GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(open) };
                        open.Close();
                        return;
                    }
                }
            };
            timer.Start();
            Get<Button>(button).PerformClick();
            timer.Dispose();
            // Null when the click ended without opening a message box.
            return box;
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            BaseAppLog.Close();
            // The old directory is restored first, so the folder is no longer the current
            // directory when it is deleted.
            Directory.SetCurrentDirectory(m_OldFolder);
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Virtual serial links, each a socat pseudo-terminal pair with the instrument's stand-in on
    /// its far end; they stay for the whole run so that the system's port list does not change.
    /// </summary>
    public sealed class VirtualLinks : IDisposable
    {
        /// <summary>
        /// Paths of the links socat creates; tests pass them to Open.
        /// </summary>
        public const string Port = "/dev/ttyUSB91";
        public const string RefusingPort = "/dev/ttyUSB92";
        public const string MutePort = "/dev/ttyUSB93";
        private readonly Dictionary<string, Process> m_Targets = new Dictionary<string, Process>();
        private readonly List<Process> m_Links = new List<Process>();

        public VirtualLinks()
        {
            Start(Port, "");
            // Only this link's target gets the /REFUSE option; the other two get none.
            Start(RefusingPort, "/REFUSE");
            Start(MutePort, "");
        }

        public static string Output(string port)
        {
            // For example, /dev/ttyUSB91 gives <temp>/gxforce-target-ttyUSB91, which is the folder
            // handed to that link's target.
            return Path.Combine(Path.GetTempPath(), "gxforce-target-" + Path.GetFileName(port));
        }

        private void Start(string port, string option)
        {
            string folder = Output(port);
            string pty = Path.Combine(folder, "target.pty");
            Directory.CreateDirectory(folder);
            // Removing any old link first means the wait below can only see the link this socat
            // run creates.
            File.Delete(pty);
            // socat joins the port path to target.pty; both ends are raw pseudo-terminals with
            // echo off.
            m_Links.Add(Process.Start("socat", "pty,raw,echo=0,link=" + port + " pty,raw,echo=0,link=" + pty));
            Loader.Pump(() => File.Exists(pty), 10);
            string model = GX_Force_Program_Loader.Properties.Settings.Default.MODEL_NAME;
            string standIn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TargetStandIn.exe");
            // The target runs under mono and gets the pty, the loader's configured model name, its
            // output folder and the option as arguments.
            m_Targets[port] = Process.Start(new ProcessStartInfo("mono", string.Join(" ", standIn, pty, model, folder, option))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // An empty handler drains the redirected output so the pipe cannot fill up and block
            // the target.
            m_Targets[port].OutputDataReceived += (sender, e) => { };
            m_Targets[port].BeginOutputReadLine();
        }

        /// <summary>The target on this link stops answering.</summary>
        public void StopTarget(string port)
        {
            m_Targets[port].Kill();
            // Waiting for exit makes the link silent before the test goes on, and Dispose later
            // skips this process because it has exited.
            m_Targets[port].WaitForExit();
        }

        public void Dispose()
        {
            foreach (Process process in m_Targets.Values)
            {
                if (!process.HasExited)
                {
                    process.Kill();
                }
            }
            m_Links.ForEach(link => link.Kill());
            foreach (string port in m_Targets.Keys)
            {
                // File.Delete does not throw if the link is already gone.
                File.Delete(port);
            }
        }
    }

    /// <summary>
    /// Tests marked [Collection("Loader")] share one VirtualLinks for the whole run.
    /// </summary>
    [CollectionDefinition("Loader")]
    public class LoaderCollection : ICollectionFixture<VirtualLinks>
    {
    }
}
