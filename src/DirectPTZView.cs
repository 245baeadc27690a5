using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Threading.Tasks;
using System.Windows.Forms;
using LandaTia.DirectPTZ.Adapters.Controllers.Joystick;
using LandaTia.DirectPTZ.Configuration;

namespace LandaTia.DirectPTZ
{
    /// <summary>
    /// The main window: the camera list, the keypad and forwarding ports, the speed, and the
    /// buttons that drive the DirectPTZController.
    /// </summary>
    public class DirectPTZView : Form
    {
        /// <summary>
        /// The codec handed to the capture tool.
        /// </summary>
        public static ComboBox codecSelect;

        /// <summary>
        /// The tray icon that shows the recording balloons.
        /// </summary>
        public static NotifyIcon m_objNotifyIcon;

        private DirectPTZController controller;
        private BindingList<CameraConfig> cameras = new BindingList<CameraConfig>();
        private TrackBar speedBar = new TrackBar() { Minimum = 1, Maximum = 16, Value = 8, Width = 160 };
        private CheckBox forwardBox = new CheckBox() { Text = "Forward", AutoSize = true };
        private CheckBox startupBox = new CheckBox() { Text = "Run at startup", AutoSize = true };
        private Button startButton = new Button() { Text = "Start" };
        private Label statusLabel = new Label() { Dock = DockStyle.Bottom, Height = 40 };
        private bool started;

        /// <summary>
        /// Builds the window, creates the controller and loads the settings.
        /// </summary>
        public DirectPTZView()
        {
            Baud = NewComboBox(new object[] { "2400", "4800", "9600", "19200", "38400", "57600", "115200" });
            Baud.SelectedItem = "9600";
            Port = NewComboBox(SerialPort.GetPortNames());
            DVRPort = NewComboBox(SerialPort.GetPortNames());
            codecSelect = NewComboBox(new object[] { "Microsoft Video 1", "Xvid", "x264", "MJPEG" });
            m_objNotifyIcon = new NotifyIcon() { Icon = SystemIcons.Application, Text = "DirectPTZ", Visible = true };

            DataGridView grid = new DataGridView() { Dock = DockStyle.Fill, AutoGenerateColumns = false, AllowUserToAddRows = false };
            grid.Columns.Add(new DataGridViewCheckBoxColumn() { CellTemplate = new CheckBoxCell(), DataPropertyName = "CheckBox", HeaderText = "Enabled", TrueValue = "True", FalseValue = "False" });
            foreach (string name in new string[] { "ID", "IP", "Username", "Password" })
            {
                grid.Columns.Add(new DataGridViewTextBoxColumn() { DataPropertyName = name, HeaderText = name });
            }
            DataGridViewComboBoxColumn interfaceColumn = new DataGridViewComboBoxColumn() { DataPropertyName = "Interface", HeaderText = "Interface", Width = 120 };
            interfaceColumn.Items.AddRange("ONVIF 2.X", "CM-816", "CM-L812", "Sony IPELA", "Panasonic");
            grid.Columns.Add(interfaceColumn);
            grid.DataSource = cameras;

            Button addButton = new Button() { Text = "Add camera", AutoSize = true };
            Button saveButton = new Button() { Text = "Save" };
            Button deleteButton = new Button() { Text = "Delete settings", AutoSize = true };
            FlowLayoutPanel settings = new FlowLayoutPanel() { Dock = DockStyle.Top, AutoSize = true };
            settings.Controls.AddRange(new Control[]
            {
                NewLabel("Baud"), Baud, NewLabel("Port"), Port, NewLabel("DVR port"), DVRPort, forwardBox,
                NewLabel("Codec"), codecSelect, NewLabel("Speed"), speedBar, startupBox,
                startButton, addButton, saveButton, deleteButton
            });
            Controls.Add(grid);
            Controls.Add(settings);
            Controls.Add(statusLabel);
            Text = "DirectPTZ";
            ClientSize = new Size(760, 420);

            startButton.Click += this.OnStartClick;
            addButton.Click += this.OnAddClick;
            saveButton.Click += this.OnSaveClick;
            deleteButton.Click += this.OnDeleteClick;
            forwardBox.CheckedChanged += this.OnForwardChanged;
            startupBox.CheckedChanged += this.OnStartupChanged;

            controller = new DirectPTZController(this);
            controller.ExceptionOccurred += this.OnExceptionOccurred;
            controller.LoadConfig();
        }

        /// <summary>
        /// Gets the cameras shown in the list.
        /// </summary>
        public IList<CameraConfig> Cameras
        {
            get { return cameras; }
        }

        public ComboBox Baud { get; private set; }

        /// <summary>
        /// Gets the keypad port list.
        /// </summary>
        public ComboBox Port { get; private set; }

        /// <summary>
        /// Gets the forwarding (DVR) port list.
        /// </summary>
        public ComboBox DVRPort { get; private set; }

        /// <summary>
        /// Gets and sets the speed, 1 to 16.
        /// </summary>
        public int Speed
        {
            get { return speedBar.Value; }
            set { speedBar.Value = value; }
        }

        /// <summary>
        /// Gets the factor that command values are scaled by: 1 at the default speed 8, 2 at 16.
        /// </summary>
        public float SpeedMultiplier
        {
            get { return Speed / 8f; }
        }

        /// <summary>
        /// Ticks the Forward box for "True" and clears it for anything else.
        /// </summary>
        public void SetForwarding(string value)
        {
            forwardBox.Checked = value == "True";
        }

        private static ComboBox NewComboBox(object[] items)
        {
            ComboBox box = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList };
            box.Items.AddRange(items);
            if (box.Items.Count > 0)
            {
                box.SelectedIndex = 0;
            }
            return box;
        }

        private static Label NewLabel(string text)
        {
            return new Label() { Text = text, AutoSize = true, Margin = new Padding(3, 8, 0, 0) };
        }

        private int SelectedBaud()
        {
            return Int32.Parse(Convert.ToString(Baud.SelectedItem));
        }

        private async void OnStartClick(object sender, EventArgs e)
        {
            if (started)
            {
                controller.Stop();
                started = false;
                startButton.Text = "Start";
                statusLabel.Text = "Stopped.";
                return;
            }
            try
            {
                controller.ControllerAdapter = new JoystickControllerAdapter(Convert.ToString(Port.SelectedItem), SelectedBaud());
                startButton.Enabled = false;
                // Cameras start off the window's thread: Mono's WCF client can hand its reply to
                // the window's thread and wait for it there until it times out.
                await Task.Run(() => controller.Start());
                started = true;
                startButton.Text = "Stop";
                statusLabel.Text = "Started.";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Start failed");
            }
            startButton.Enabled = true;
        }

        private void OnAddClick(object sender, EventArgs e)
        {
            cameras.Add(new CameraConfig());
        }

        private void OnSaveClick(object sender, EventArgs e)
        {
            controller.SaveConfig(
                Convert.ToString(Baud.SelectedItem),
                Convert.ToString(Port.SelectedItem),
                Convert.ToString(DVRPort.SelectedItem),
                Speed.ToString(),
                forwardBox.Checked ? "True" : "False",
                Cameras);
            statusLabel.Text = "Settings saved.";
        }

        private void OnDeleteClick(object sender, EventArgs e)
        {
            MessageBox.Show(controller.DeleteConfig(), "Deleted settings");
        }

        private void OnForwardChanged(object sender, EventArgs e)
        {
            if (!forwardBox.Checked)
            {
                controller.CloseForwardingPort();
                return;
            }
            try
            {
                controller.OpenForwardingPort(Convert.ToString(DVRPort.SelectedItem), SelectedBaud());
            }
            catch (Exception ex)
            {
                statusLabel.Text = String.Format("Failed to open the forwarding port: {0}", ex.Message);
                forwardBox.Checked = false;
            }
        }

        private void OnStartupChanged(object sender, EventArgs e)
        {
            if (startupBox.Checked)
            {
                controller.AddStartupEntry();
            }
            else
            {
                controller.RemoveStartupEntry();
            }
        }

        /// <summary>
        /// Shows the message in the status line; it comes on worker threads.
        /// </summary>
        private void OnExceptionOccurred(object sender, ExceptionEventArgs e)
        {
            string message = e.Exception.InnerException != null
                ? String.Format("{0} {1}", e.Exception.Message, e.Exception.InnerException.Message)
                : e.Exception.Message;
            BeginInvoke((MethodInvoker)delegate { statusLabel.Text = message; });
        }

        /// <summary>
        /// The cell of the CheckBox column. Mono's check-box cell draws only bool values and ignores
        /// TrueValue, and writes the bool back as it is, so this cell reads "True" as checked and
        /// writes "True" or "False".
        /// </summary>
        private class CheckBoxCell : DataGridViewCheckBoxCell
        {
            protected override object GetValue(int rowIndex)
            {
                return "True".Equals(base.GetValue(rowIndex));
            }

            protected override bool SetValue(int rowIndex, object value)
            {
                return base.SetValue(rowIndex, Convert.ToString(value));
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            controller.Stop();
            controller.CloseForwardingPort();
            m_objNotifyIcon.Visible = false;
            base.OnFormClosed(e);
        }
    }
}
