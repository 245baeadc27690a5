using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CameraStub;
using LandaTia.DirectPTZ.Adapters.Controllers;
using LandaTia.DirectPTZ.Commands;
using LandaTia.DirectPTZ.Configuration;
using Xunit;

// The controller keeps static state (forwarding port, config.ini), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LandaTia.DirectPTZ.Tests
{
    /// <summary>
    /// Collects the lines that the camera stand-in writes, one per request it receives.
    /// </summary>
    public class Lines : TextWriter
    {
        private BlockingCollection<string> lines = new BlockingCollection<string>();
        private StringBuilder current = new StringBuilder();

        public override Encoding Encoding
        {
            get { return Encoding.UTF8; }
        }

        public override void Write(char value)
        {
            if (value == '\n')
            {
                lines.Add(current.ToString());
                current.Clear();
            }
            else if (value != '\r')
            {
                current.Append(value);
            }
        }

        /// <summary>
        /// The next line, without the port in front; null if none comes within two seconds.
        /// </summary>
        public string Next()
        {
            string line;
            return lines.TryTake(out line, 2000) ? line.Substring(line.IndexOf(' ') + 1) : null;
        }
    }

    /// <summary>
    /// A camera stand-in on a free loopback port, with a camera config pointing at it.
    /// </summary>
    public class Camera : IDisposable
    {
        public Lines Lines = new Lines();
        public CameraConfig Config;
        private CameraServer server;

        public Camera(string interfaceName)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new CameraServer(port, "admin", "secret", Lines);
            server.Start();
            Config = new CameraConfig() { CheckBox = "True", ID = "1", IP = "127.0.0.1:" + port, Username = "admin", Password = "secret", Interface = interfaceName };
        }

        public void Dispose()
        {
            server.Dispose();
        }
    }

    /// <summary>
    /// Stands in for a keypad adapter, so a test can hand commands to the controller.
    /// </summary>
    public class FakeKeypad : IControllerAdapter
    {
        public event EventHandler<ControllerExceptionEventArgs> ControllerException;

        public event EventHandler<CommandAvailableEventArgs> CommandAvailable;

        /// <summary>
        /// Raises CommandAvailable on a pool thread, as the keypad's reader does.
        /// </summary>
        public void Send(ICommand command)
        {
            Task.Run(() => CommandAvailable(this, new CommandAvailableEventArgs(command))).Wait();
        }

        public void Start() { }

        public void Stop() { }

        public void Start1() { }

        public void Stop1() { }

        public void Dispose() { }
    }

    /// <summary>
    /// The main window and a controller driving one camera stand-in, as the program joins them.
    /// </summary>
    public class Rig : IDisposable
    {
        public DirectPTZView View = new DirectPTZView();
        public DirectPTZController Controller;
        public Camera Camera;
        public BlockingCollection<Exception> Errors = new BlockingCollection<Exception>();

        public Rig(string interfaceName, IControllerAdapter keypad)
        {
            Camera = new Camera(interfaceName);
            View.Cameras.Clear();
            View.Cameras.Add(Camera.Config);
            Controller = new DirectPTZController(View);
            Controller.ExceptionOccurred += (sender, e) => Errors.Add(e.Exception);
            Controller.ControllerAdapter = keypad;
            // Started off the test's thread, as the window's Start button does.
            Task.Run(() => Controller.Start()).Wait();
        }

        public string NextError()
        {
            Exception error;
            return Errors.TryTake(out error, 2000) ? error.Message : null;
        }

        public void Dispose()
        {
            Controller.Stop();
            Controller.CloseForwardingPort();
            Camera.Dispose();
            View.Dispose();
        }
    }
}

namespace LandaTia.DirectPTZ.Tests
{
    /// <summary>
    /// A socat pty pair: the program opens Name, the test talks through Other.
    /// </summary>
    public class PtyPair : IDisposable
    {
        public string Name;
        public System.IO.Ports.SerialPort Other;
        private System.Diagnostics.Process socat;

        public PtyPair(string name)
        {
            Name = Path.Combine(Path.GetTempPath(), name);
            string other = Name + "-other";
            File.Delete(Name);
            File.Delete(other);
            socat = System.Diagnostics.Process.Start("socat", String.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", Name, other));
            for (int i = 0; i < 50 && !(File.Exists(Name) && File.Exists(other)); i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            Other = new System.IO.Ports.SerialPort(other, 9600) { ReadTimeout = 3000 };
            Other.Open();
        }

        public void Write(params byte[] bytes)
        {
            Other.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            Other.Close();
            socat.Kill();
            socat.WaitForExit();
        }
    }
}
