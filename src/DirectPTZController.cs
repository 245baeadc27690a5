using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.Windows.Forms;
using LandaTia.DirectPTZ.Adapters.Cameras;
using LandaTia.DirectPTZ.Adapters.Cameras.Http;
using LandaTia.DirectPTZ.Adapters.Cameras.Onvif;
using LandaTia.DirectPTZ.Adapters.Controllers;
using LandaTia.DirectPTZ.Commands;
using LandaTia.DirectPTZ.Configuration;
using LandaTia.DirectPTZ.Adapters.Controllers.Joystick;

namespace LandaTia.DirectPTZ
{
    /// <summary>
    /// Manages the control logic for the DirectPTZ program.
    /// </summary>
    public class DirectPTZController
    {
        /// <summary>
        /// Per-user Run key; AddStartupEntry and RemoveStartupEntry open it under
        /// HKEY_CURRENT_USER, so the entry only starts the program for the current user.
        /// </summary>
        public static readonly string REG_RUN_SUBKEY = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";
        public static readonly string REG_KEY_NAME = "DirectPTZ";

        /// <summary>
        /// Settings live under the all-users application data folder, so every Windows account on
        /// the machine reads and writes the same config.ini.
        /// </summary>
        public static readonly string INI_DIR = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Keyboard Control";
        public static readonly string INI_FILE_PATH = INI_DIR + "\\config.ini";
        public static readonly string SKIN_FILE_PATH = INI_DIR + "\\lnf.ini";
        // Port for extra joystick data
        private static SerialPort forwardPort = new SerialPort();
        /// <summary>
        /// Set only by OpenForwardingPort and cleared by CloseForwardingPort; DispatchCommand
        /// writes to the port only while this is true.
        /// </summary>
        private static bool forwarding = false;

        DirectPTZView view;
        IControllerAdapter controllerAdapter;
        Dictionary<string, ICameraAdapter> adapters;
        Queue<ICommand> commandQueue;
        BackgroundWorker commandDispatcher;
        /// <summary>
        /// Last PTZ command sent to a camera, after speed scaling. DispatchCommand compares each
        /// new command against it to drop repeats, and it is kept across Stop and Start.
        /// </summary>
        PTZCommand lastPtzCommand;

        /// <summary>
        /// Initializes a new instance of the DirectPTZController class.
        /// </summary>
        /// <param name="view">An instance of the DirectPTZView which this controller will control.</param>
        public DirectPTZController(DirectPTZView view)
        {
            this.view = view;
            adapters = new Dictionary<string, ICameraAdapter>();
            // Init command dispatch queue
            commandQueue = new Queue<ICommand>();
            commandDispatcher = new BackgroundWorker();
            commandDispatcher.DoWork += this.DispatchCommand;
            commandDispatcher.RunWorkerCompleted += this.OnDispatchCompleted;
        }

        /// <summary>
        /// Occurs when an exception is encountered during command processing.
        /// </summary>
        public event EventHandler<ExceptionEventArgs> ExceptionOccurred;

        /// <summary>
        /// Gets and sets the control adapter used to receive commands.
        /// The setter method will always result in a call to the Stop method.
        /// </summary>
        public IControllerAdapter ControllerAdapter
        {
            get
            {
                return controllerAdapter;
            }
            set
            {
                // Both stop routines run before the swap, so the old adapter is stopped and every
                // camera adapter is disposed and cleared before the new one takes over.
                this.Stop();
                this.Stop1();
                controllerAdapter = value;
            }
        }

        public void Start1()
        {
            if (controllerAdapter == null)
            {
                return;
            }
            ICameraAdapter cameraAdapter;
            // Adapters are keyed by IP. Two cameras sharing an IP make Dictionary.Add throw, and
            // any cameras added before the throw stay started.
            foreach (CameraConfig config in view.Cameras)
            {
                cameraAdapter = null;
                switch (config.Interface)
                {
                    case "ONVIF 2.X":
                        cameraAdapter = new OnvifCameraAdapter(config);
                        break;
                    case "CM-816":
                    case "CM-L812":
                        cameraAdapter = new HttpCameraAdapter(config);
                        break;
                    case "Sony IPELA":
                        cameraAdapter = new SonyCameraAdapter(config);
                        break;
                    case "Panasonic":
                        cameraAdapter = new PanasonicCameraAdapter(config);
                        break;
                    default:
                        // An unrecognised interface name aborts the whole start, leaving earlier
                        // cameras already started and the controller's events not yet wired.
                        throw new Exception("Unknown Interface.");
                }
                // This camera now has this connection with the 
                // system, and we can refer to it easily by this ip.
                adapters.Add(config.IP, cameraAdapter);

                cameraAdapter.Start();
            }

            // Handlers are added on every start and removed again in Stop, so starting again on
            // the same adapter queues each command once.
            controllerAdapter.ControllerException += this.OnControllerException;
            controllerAdapter.CommandAvailable += this.OnCommandAvailable;
            controllerAdapter.Start();
        }

        /// <summary>
        /// Opens connections to the control interface and all available camera interfaces.
        /// </summary>
        public void Start()
        {
            if (controllerAdapter == null)
            {
                return;
            }
            ICameraAdapter cameraAdapter;
            foreach (CameraConfig config in view.Cameras)
            {
                cameraAdapter = null;
                switch (config.Interface)
                {
                    case "ONVIF 2.X":
                        cameraAdapter = new OnvifCameraAdapter(config);
                        break;
                    case "CM-816":
                    case "CM-L812":
                        cameraAdapter = new HttpCameraAdapter(config);
                        break;
                    case "Sony IPELA":
                        cameraAdapter = new SonyCameraAdapter(config);
                        break;
                    case "Panasonic":
                        cameraAdapter = new PanasonicCameraAdapter(config);
                        break;
                    default:
                        throw new Exception("Unknown Interface.");
                }
                // This camera now has this connection with the 
                // system, and we can refer to it easily by this ip.
                adapters.Add(config.IP, cameraAdapter);

                cameraAdapter.Start();
            }

            controllerAdapter.ControllerException += this.OnControllerException;
            controllerAdapter.CommandAvailable += this.OnCommandAvailable;
            // This path calls Start1 on the controller adapter, while the Start1 method above
            // calls Start; the camera setup is otherwise identical.
            controllerAdapter.Start1();
        }

        /// <summary>
        /// Closes connections to the control interface and all available camera interfaces.
        /// </summary>
        public void Stop1()
        {
            if (controllerAdapter != null)
            {
                // The controller stops first, so no new commands arrive while the camera adapters
                // are being disposed.
                controllerAdapter.Stop();
                controllerAdapter.ControllerException -= this.OnControllerException;
                controllerAdapter.CommandAvailable -= this.OnCommandAvailable;
            }
            // Dispose of all cameraAdapters
            foreach (ICameraAdapter cameraAdapter in adapters.Values)
            {
                cameraAdapter.Dispose();
            }
            // Clearing lets a later start add the same IPs again without a duplicate-key
            // exception.
            adapters.Clear();
        }
        /// <summary>
        /// Closes connections to the control interface and all available camera interfaces.
        /// </summary>
        public void Stop()
        {
            if (controllerAdapter != null)
            {
                controllerAdapter.Stop();
                controllerAdapter.ControllerException -= this.OnControllerException;
                controllerAdapter.CommandAvailable -= this.OnCommandAvailable;
            }
            // Dispose of all cameraAdapters
            foreach (ICameraAdapter cameraAdapter in adapters.Values)
            {
                cameraAdapter.Dispose();
            }
            adapters.Clear();
        }

        /// <summary>
        /// Sink for all ControllerException events.
        /// </summary>
        /// <param name="sender">Object issuing the event.</param>
        /// <param name="e">Event arguments containing the exception cause.</param>
        private void OnControllerException(object sender, ControllerExceptionEventArgs e)
        {
            // Log the event
            DirectPTZLog.AppLog.Error(
                "Controller exception encountered: " + e.Message,
                e.Cause);
            // Forward to attached ExceptionOccurred handlers
            if (ExceptionOccurred != null)
            {
                ExceptionOccurred(this, new ExceptionEventArgs(e.Cause));
            }
        }

        /// <summary>
        /// Sink for all CommandAvailable events.
        /// </summary>
        /// <param name="sender">Object issuing the event.</param>
        /// <param name="e">Event arguments containing the parsed command.</param>
        private void OnCommandAvailable(object sender, CommandAvailableEventArgs e)
        {
            // Lock the command queue and add the command
            lock (commandQueue)
            {
                // The queue is locked because commands come in on the controller's thread while
                // the background worker drains them.
                commandQueue.Enqueue(e.Command);
                // Start the command processing worker if it's not running
                if (!commandDispatcher.IsBusy)
                {
                    commandDispatcher.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Sink for the commandDispatcher.RunWorkerCompleted event. The worker still counts as busy
        /// between its last look at the queue and this event, so a command queued then is
        /// dispatched here.
        /// </summary>
        private void OnDispatchCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lock (commandQueue)
            {
                if (commandQueue.Count > 0 && !commandDispatcher.IsBusy)
                {
                    commandDispatcher.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Sink for all commandDispatcher.DoWork events. Loops until the commandQueue is empty.
        /// </summary>
        /// <param name="sender">Object issuing the event.</param>
        /// <param name="e">Event arguments.</param>
        private void DispatchCommand(object sender, DoWorkEventArgs e)
        {
            bool success;

            PTZCommand ptzCommand;
            CameraConfig matchingConfig;

            // Count is read without the lock; Dequeue below is inside it, and only this worker
            // ever removes items.
            while (commandQueue.Count > 0)
            {
                // Get the next command
                ICommand currentCommand = null;
                lock (commandQueue)
                {
                    currentCommand = commandQueue.Dequeue();
                }

                // Get the camera matching the command
                matchingConfig = (from c in view.Cameras
                                  where c.ID == currentCommand.CameraID
                                  select c).SingleOrDefault<CameraConfig>();
                success = false;
                // A camera found in the settings but not in adapters means it was not started, so
                // it is reported as unmatched.
                if (matchingConfig == null || !adapters.ContainsKey(matchingConfig.IP))
                {
                    // Forward an exception if no match found
                    if (ExceptionOccurred != null)
                    {
                        ExceptionOccurred(
                            this,
                            new ExceptionEventArgs(new Exception(
                                String.Format(
                                    "No matching camera found for ID '{0}'.",
                                    currentCommand.CameraID))));
                    }
                }
                else
                {
                    try
                    {
                        switch (currentCommand.CommandType)
                        {
                            case CommandType.PTZ:
                                ptzCommand = (PTZCommand)currentCommand;
                                if (!ptzCommand.ValidateValues())
                                {
                                    // Values are checked before scaling, so a multiplier above 1
                                    // can push the sent values outside [-1, 1].
                                    throw new ArgumentOutOfRangeException(String.Format("PTZ Command has invalid normalized values.  All values must be within range [-1.0,1.0] or null.\n{0}", ptzCommand.ToString()));
                                }

                                // Scale non-null values by current speed multiplier
                                ptzCommand.Pan = ptzCommand.Pan * this.view.SpeedMultiplier;
                                ptzCommand.Tilt = ptzCommand.Tilt * this.view.SpeedMultiplier;
                                ptzCommand.Zoom = ptzCommand.Zoom * this.view.SpeedMultiplier;

                                // A repeat of the last sent command counts as handled, so it is
                                // neither sent again nor forwarded.
                                if(ptzCommand.Equals(lastPtzCommand))
                                {
                                    success = true;
                                    break;
                                }
                                //Do not resubmit the same command
                                currentCommand = lastPtzCommand = ptzCommand;
                                success = adapters[matchingConfig.IP].SendCommand(ptzCommand);
                                break;
                            default:
                                // Non-PTZ commands are never sent to a camera. They fall through
                                // as failures so the forwarding check below can pass them on.
                                success = false;
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        success = false;
                        // Something happened and we failed to handle the command.
                        DirectPTZLog.AppLog.Error("Command processing error: " + ex.Message, ex);
                        if (ExceptionOccurred != null)
                        {
                            ExceptionOccurred(this, new ExceptionEventArgs(new Exception("Failed to process command.", ex)));
                        }
                    } // End catch block
                }

                // Only failed commands whose first raw byte is 0x7A are written to the second
                // port. A null or empty Bytes array throws here, outside the try block, and ends
                // the worker.
                if (!success && forwarding && currentCommand.Bytes[0] == 0x7A)
                {
                    MyGlobals.DVRByte = "0x7A";
                    // Forward raw packets to the second port
                    forwardPort.Write(currentCommand.Bytes, 0, currentCommand.Bytes.Length);
                }
            }
        }

        /// <summary>
        /// Opens a com port for post-processing read and forwarding functions.
        /// </summary>
        /// <param name="portName">The port number to read/forward data on.</param>
        /// <param name="baudRate">The baud rate to read/forward data with.</param>
        public void OpenForwardingPort(string portName, int baudRate)
        {
            // Closing first lets the port name and baud rate change, since SerialPort rejects a
            // new PortName while it is open.
            CloseForwardingPort();
            forwardPort.PortName = portName;
            forwardPort.BaudRate = baudRate;
            forwardPort.Open();
            // Removing the handler before adding it stops a reopen from attaching a second copy.
            forwardPort.DataReceived -= new SerialDataReceivedEventHandler(forwardPort_DataReceived);
            forwardPort.DataReceived += new SerialDataReceivedEventHandler(forwardPort_DataReceived);
            // Forwarding is flagged only after Open succeeds; if Open throws, forwarding stays
            // off.
            forwarding = true;
        }

        private void forwardPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            StringBuilder responses = new StringBuilder();
            // The loop keeps reading until the buffer is empty, because more bytes can arrive
            // while the last batch is being read. Each byte is logged as two hex digits, e.g. 0x7A
            // becomes "7A".
            while (forwardPort.BytesToRead > 0)
            {
                byte[] readBytes = new byte[forwardPort.BytesToRead];
                forwardPort.Read(readBytes, 0, readBytes.Length);
                foreach (byte b in readBytes)
                {
                    responses.Append(b.ToString("X2"));
                }
            }
            DirectPTZLog.PortLogger.Debug(String.Format("Read bytes from forwarding port: {0}", responses.ToString()));
        }

        /// <summary>
        /// Closes the forwarding com port.
        /// </summary>
        public void CloseForwardingPort()
        {
            if (forwardPort.IsOpen)
            {
                forwardPort.Close();
            }
            forwarding = false;
        }

        /// <summary>
        /// Loads the program configuration from the INI file.
        /// </summary>
        public void LoadConfig()
        {
            // With no config file, the view keeps its current selections and no default is
            // applied.
            if (!Directory.Exists(INI_DIR) || !File.Exists(INI_FILE_PATH))
            {
                return;
            }
            try
            {
                using (StreamReader srFile = new StreamReader(INI_FILE_PATH))
                {
                    string next = "";
                    while ((next = srFile.ReadLine()) != null)
                    {
                        // Lines without '=' are skipped; the value is everything after the
                        // first '=', so it may itself contain '='.
                        string[] splitLine = next.Split(new char[] { '=' }, 2);
                        if (splitLine.Length == 2)
                        {
                            string setting = splitLine[0];
                            string value = splitLine[1];

                            // Only the key is matched case-insensitively; values must match the
                            // list entries exactly.
                            switch (setting.ToLower())
                            {
                                case "baud":
                                    if (view.Baud.Items.Contains(value))
                                    {
                                        view.Baud.SelectedIndex = view.Baud.Items.IndexOf(value);
                                    }
                                    break;
                                case "port":
                                    if (view.Port.Items.Contains(value))
                                    {
                                        view.Port.SelectedIndex = view.Port.Items.IndexOf(value);
                                    }
                                    break;
                                case "port1":
                                    if (view.DVRPort.Items.Contains(value))
                                    {
                                        view.DVRPort.SelectedIndex = view.DVRPort.Items.IndexOf(value);
                                    }
                                    break;
                                case "codec":
                                    if (DirectPTZView.codecSelect.Items.Contains(value))
                                    {
                                        DirectPTZView.codecSelect.SelectedIndex = DirectPTZView.codecSelect.Items.IndexOf(value);
                                    }
                                    break;
                                case "speed":
                                    // A non-numeric speed throws and sends loading into the reset
                                    // path below.
                                    view.Speed = Int32.Parse(value);
                                    break;
                                case "cam":
                                    // Camera fields are comma-separated with no escaping. The
                                    // interface is the last field, so the fields between the
                                    // username and it are joined back into a password that holds
                                    // commas; a comma in a username is still read as its end.
                                    splitLine = value.Split(',');
                                    if (splitLine.Length > 6)
                                    {
                                        splitLine = new string[] { splitLine[0], splitLine[1], splitLine[2], splitLine[3], String.Join(",", splitLine, 4, splitLine.Length - 5), splitLine[splitLine.Length - 1] };
                                    }
                                    if (splitLine.Length != 6)
                                    {
                                        break;
                                    }
                                    // An empty first field is loaded as a null CheckBox instead of
                                    // an empty string.
                                    if(splitLine[0] != "")
                                    {
                                        view.Cameras.Add(new CameraConfig()
                                        {
                                            CheckBox = splitLine[0],
                                            ID = splitLine[1],
                                            IP = splitLine[2],
                                            Username = splitLine[3],
                                            Password = splitLine[4],
                                            Interface = splitLine[5]
                                        });
                                    } else
                                    {
                                        view.Cameras.Add(new CameraConfig()
                                        {
                                            CheckBox = null,
                                            ID = splitLine[1],
                                            IP = splitLine[2],
                                            Username = splitLine[3],
                                            Password = splitLine[4],
                                            Interface = splitLine[5]
                                        });
                                    }
                                    break;
                                case "forward":
                                    view.SetForwarding(value);
                                    break;
                            }

                        }
                    }
                }
            }
            catch {
                // Any read or parse error resets to defaults, but settings and cameras read before
                // the failure stay applied, except the camera list, which is cleared. With no
                // serial ports the Port list is empty and is left without a selection.
                view.Baud.SelectedIndex = 0;
                view.Port.SelectedIndex = view.Port.Items.Count > 0 ? 0 : -1;
                view.Speed = 8;
                view.Cameras.Clear();
                this.CloseForwardingPort();
                return;
            }
        }

        /// <summary>
        /// Saves the program configuration to the INI file.
        /// </summary>
        public void SaveConfig(string baud, string port, string dvrPort, string speed, string forward, IList<CameraConfig> cameras)
        {
            if (!Directory.Exists(INI_DIR))
            {
                Directory.CreateDirectory(INI_DIR);
            }
            // Overwrites file if it exists
            using (StreamWriter configFile = new StreamWriter(INI_FILE_PATH))
            {
                if (!String.IsNullOrEmpty(baud))
                {
                    configFile.WriteLine(String.Format("baud={0}", baud));
                }
                if (!String.IsNullOrEmpty(port))
                {
                    configFile.WriteLine(String.Format("port={0}", port));
                }
                if (!String.IsNullOrEmpty(dvrPort))
                {
                    configFile.WriteLine(String.Format("port1={0}", dvrPort));
                }
                if (!String.IsNullOrEmpty(speed))
                {
                    configFile.WriteLine(String.Format("speed={0}", speed));
                }
                if (!String.IsNullOrEmpty(forward))
                {
                    configFile.WriteLine(String.Format("forward={0}", forward));
                }
                if (!String.IsNullOrEmpty(Convert.ToString(DirectPTZView.codecSelect.SelectedItem)))
                {
                    configFile.WriteLine(String.Format("codec={0}", Convert.ToString(DirectPTZView.codecSelect.SelectedItem)));
                }
                foreach (CameraConfig camera in cameras)
                {
                    // A null CheckBox also formats as an empty field, so both branches write the
                    // same text for null and "".
                    if (camera.CheckBox == "")
                    {
                        configFile.WriteLine(String.Format("cam={0},{1},{2},{3},{4},{5}", "", camera.ID, camera.IP, camera.Username, camera.Password, camera.Interface));
                    } else {
                        configFile.WriteLine(String.Format("cam={0},{1},{2},{3},{4},{5}", camera.CheckBox, camera.ID, camera.IP, camera.Username, camera.Password, camera.Interface));
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the program configuration file.
        /// </summary>
        public string DeleteConfig()
        {
            string toReturn = String.Empty;
            if (!File.Exists(INI_FILE_PATH))
            {
                return toReturn;
            }
            // Load the data first
            toReturn = File.ReadAllText(INI_FILE_PATH);
            // Delete the file
            File.Delete(INI_FILE_PATH);
            return toReturn;
        }

        /// <summary>
        /// Adds the program to the user's startup entries.
        /// </summary>
        public void AddStartupEntry()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(REG_RUN_SUBKEY))
            {
                key.SetValue(REG_KEY_NAME, Application.ExecutablePath);
            }
        }

        /// <summary>
        /// Removes the program from the user's startup entries.
        /// </summary>
        public void RemoveStartupEntry()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(REG_RUN_SUBKEY, true))
            {
                if (key != null && key.GetValue(REG_KEY_NAME, null) != null)
                {
                    key.DeleteValue(REG_KEY_NAME);
                }
            }
        }
    }
}
