using System;
using System.ComponentModel;
using System.IO.Ports;
using LandaTia.DirectPTZ.Commands;

namespace LandaTia.DirectPTZ.Adapters.Controllers.Joystick
{
    /// <summary>
    /// Reads the serial keypad and raises a command for each packet. A packet is 7 bytes:
    /// preamble, camera ID, Command, Data1, Data2, camera ID high byte (0), checksum (unused).
    /// IO packets (preamble 0x7A) become DVRCommands. PTZ packets (preamble 0xA6) become
    /// PTZCommands; Data1 and Data2 carry values as signed bytes over 100 (0x32 = 0.5,
    /// 0xCE = -0.5, 0x64 = 1.0):
    /// 0x00 MOVE_CONTINUOUS_STOP; 0x01 MOVE_CONTINUOUS, Pan = Data1, Tilt = Data2;
    /// 0x02 MOVE_CONTINUOUS, Zoom = Data2; 0x03 MOVE_CONTINUOUS, Focus = Data2;
    /// 0x04 MOVE_ZOOM_STOP; 0x05 PRESET_LOAD, 0x06 PRESET_SAVE, 0x07 TOUR_LOAD,
    /// 0x08 PATTERN_LOAD, 0x09 AUTO_SCAN, each with GenericValue = Data2 (unsigned);
    /// 0x0A HOME; any other UNKNOWN.
    /// </summary>
    public class JoystickControllerAdapter : IControllerAdapter
    {
        private SerialPort port;
        private JoystickQueue queue;
        private BackgroundWorker reader;
        private volatile bool running;

        /// <summary>
        /// Initializes a new instance of the JoystickControllerAdapter class.
        /// </summary>
        /// <param name="portName">The keypad's serial port.</param>
        /// <param name="baudRate">The keypad's baud rate.</param>
        public JoystickControllerAdapter(string portName, int baudRate)
        {
            port = new SerialPort(portName, baudRate);
            // A timeout lets the read loop notice Stop.
            port.ReadTimeout = 200;
            queue = new JoystickQueue();
            queue.PacketAvailable += this.OnPacketAvailable;
            reader = new BackgroundWorker();
            reader.DoWork += this.ReadPort;
        }

        public event EventHandler<ControllerExceptionEventArgs> ControllerException;

        public event EventHandler<CommandAvailableEventArgs> CommandAvailable;

        /// <summary>
        /// Opens the port and starts reading it on a worker; a failure raises ControllerException.
        /// </summary>
        public void Start()
        {
            try
            {
                port.Open();
            }
            catch (Exception ex)
            {
                OnControllerException(String.Format("Failed to open keypad port {0}.", port.PortName), ex);
                return;
            }
            running = true;
            reader.RunWorkerAsync();
        }

        public void Start1()
        {
            Start();
        }

        /// <summary>
        /// Ends the read loop and closes the port.
        /// </summary>
        public void Stop()
        {
            running = false;
            if (port.IsOpen)
            {
                port.Close();
            }
        }

        public void Stop1()
        {
            Stop();
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Reads the port in a loop, since SerialPort.DataReceived never fires under Mono.
        /// </summary>
        private void ReadPort(object sender, DoWorkEventArgs e)
        {
            byte[] buffer = new byte[64];
            while (running)
            {
                try
                {
                    int count = port.Read(buffer, 0, buffer.Length);
                    for (int i = 0; i < count; i++)
                    {
                        queue.Enqueue(buffer[i]);
                    }
                }
                catch (TimeoutException)
                {
                }
                catch (Exception ex)
                {
                    if (running)
                    {
                        running = false;
                        OnControllerException(String.Format("Failed to read keypad port {0}.", port.PortName), ex);
                    }
                }
            }
        }

        private void OnPacketAvailable(object sender, EventArgs e)
        {
            ICommand command = CreateCommand(queue.Dequeue());
            if (CommandAvailable != null)
            {
                CommandAvailable(this, new CommandAvailableEventArgs(command));
            }
        }

        private void OnControllerException(string message, Exception cause)
        {
            if (ControllerException != null)
            {
                ControllerException(this, new ControllerExceptionEventArgs(message, cause));
            }
        }

        /// <summary>
        /// Turns a packet into a command, as the table in the class summary gives.
        /// </summary>
        private static ICommand CreateCommand(JoystickPacket packet)
        {
            if (packet.Type == PacketType.IO)
            {
                return new DVRCommand() { CameraID = packet.CameraID, Bytes = packet.Bytes };
            }
            PTZCommand command = new PTZCommand() { CameraID = packet.CameraID, Bytes = packet.Bytes, PtzType = PTZCommandType.UNKNOWN };
            float value1 = (sbyte)packet.Data1 / 100f;
            float value2 = (sbyte)packet.Data2 / 100f;
            switch (packet.Command)
            {
                case 0x00:
                    command.PtzType = PTZCommandType.MOVE_CONTINUOUS_STOP;
                    break;
                case 0x01:
                    command.PtzType = PTZCommandType.MOVE_CONTINUOUS;
                    command.Pan = value1;
                    command.Tilt = value2;
                    break;
                case 0x02:
                    command.PtzType = PTZCommandType.MOVE_CONTINUOUS;
                    command.Zoom = value2;
                    break;
                case 0x03:
                    command.PtzType = PTZCommandType.MOVE_CONTINUOUS;
                    command.Focus = value2;
                    break;
                case 0x04:
                    command.PtzType = PTZCommandType.MOVE_ZOOM_STOP;
                    break;
                case 0x05:
                case 0x06:
                case 0x07:
                case 0x08:
                case 0x09:
                    command.PtzType = GENERIC_TYPES[packet.Command - 0x05];
                    command.GenericValue = packet.Data2;
                    break;
                case 0x0A:
                    command.PtzType = PTZCommandType.HOME;
                    break;
            }
            return command;
        }

        private static readonly PTZCommandType[] GENERIC_TYPES = new PTZCommandType[]
        {
            PTZCommandType.PRESET_LOAD,
            PTZCommandType.PRESET_SAVE,
            PTZCommandType.TOUR_LOAD,
            PTZCommandType.PATTERN_LOAD,
            PTZCommandType.AUTO_SCAN
        };
    }
}
