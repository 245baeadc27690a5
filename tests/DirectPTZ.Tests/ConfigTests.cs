/*
 * Checks that a config.ini written by the controller loads back into a new window, that the loader
 * handles malformed lines, that the file can be deleted, and that the per-user startup entry is
 * added and removed. The constructor moves any real config.ini aside, and Dispose deletes the
 * test's file and moves the real one back. xUnit builds a new instance for each test, so every
 * test starts with no config file. A window loads whatever file is there when it is built, so
 * tests write the file before they create the view.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LandaTia.DirectPTZ.Configuration;
using Microsoft.Win32;
using Xunit;

namespace LandaTia.DirectPTZ.Tests
{
    /// <summary>
    /// config.ini save, load and delete, and the startup entry. An existing config.ini is set
    /// aside for the test and put back after it.
    /// </summary>
    public class ConfigTests : IDisposable
    {
        /// <summary>
        /// The real file waits beside itself under this name while a test runs.
        /// </summary>
        private static readonly string BACKUP = DirectPTZController.INI_FILE_PATH + ".test-backup";

        public ConfigTests()
        {
            // The directory may not exist yet, and writing or moving files into it would fail
            // without it.
            Directory.CreateDirectory(DirectPTZController.INI_DIR);
            if (File.Exists(DirectPTZController.INI_FILE_PATH))
            {
                File.Move(DirectPTZController.INI_FILE_PATH, BACKUP);
            }
        }

        public void Dispose()
        {
            // File.Delete does not throw when the test wrote no file.
            File.Delete(DirectPTZController.INI_FILE_PATH);
            if (File.Exists(BACKUP))
            {
                File.Move(BACKUP, DirectPTZController.INI_FILE_PATH);
            }
        }

        /// <summary>
        /// Writes the given lines as config.ini before the window is built, so the window loads
        /// exactly these lines.
        /// </summary>
        private static DirectPTZView LoadView(params string[] lines)
        {
            File.WriteAllLines(DirectPTZController.INI_FILE_PATH, lines);
            return new DirectPTZView();
        }

        [Fact]
        public void SavedConfigLoadsIntoANewWindow()
        {
            string port;
            using (DirectPTZView view = new DirectPTZView())
            {
                // Taking a port from the window's own list means the saved value is one the next
                // window can select.
                port = view.Port.Items[view.Port.Items.Count - 1].ToString();
                DirectPTZView.codecSelect.SelectedIndex = 2;
                view.Cameras.Add(new CameraConfig() { CheckBox = "True", ID = "1", IP = "127.0.0.1:8081", Username = "admin", Password = "secret", Interface = "CM-816" });
                // The password holds '=' and ','. The assert below shows these characters survive
                // a save and load, even in a comma-separated line.
                view.Cameras.Add(new CameraConfig() { CheckBox = "False", ID = "2", IP = "127.0.0.1:8084", Username = "root", Password = "p=a,ss", Interface = "ONVIF 2.X" });
                new DirectPTZController(view).SaveConfig("19200", port, port, "12", "False", view.Cameras);
            }
            using (DirectPTZView view = new DirectPTZView())
            {
                // Speed is saved as the string "12" and read back as the integer 12.
                Assert.Equal(new object[] { "19200", port, port, 12, 2 }, new object[] { view.Baud.SelectedItem, view.Port.SelectedItem, view.DVRPort.SelectedItem, view.Speed, DirectPTZView.codecSelect.SelectedIndex });
                Assert.Equal(2, view.Cameras.Count);
                CameraConfig camera = view.Cameras[1];
                Assert.Equal("False,2,127.0.0.1:8084,root,p=a,ss,ONVIF 2.X", String.Join(",", camera.CheckBox, camera.ID, camera.IP, camera.Username, camera.Password, camera.Interface));
            }
        }

        [Fact]
        public void CamerasAddedInTheWindowAreSavedWithoutABlankRow()
        {
            using (DirectPTZView view = new DirectPTZView())
            {
                view.Show();
                Button[] buttons = view.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().ToArray();
                DataGridView grid = view.Controls.OfType<DataGridView>().Single();
                // Two clicks add two rows. The loops then fill them cell by cell through
                // CurrentCell, as editing in the grid would.
                buttons.Single(b => b.Text == "Add camera").PerformClick();
                buttons.Single(b => b.Text == "Add camera").PerformClick();
                object[][] rows = { new object[] { true, "1", "127.0.0.1:8081", "admin", "secret", "CM-816" }, new object[] { false, "2", "127.0.0.1:8082", "root", "pass", "Sony IPELA" } };
                for (int row = 0; row < rows.Length; row++)
                {
                    for (int column = 0; column < rows[row].Length; column++)
                    {
                        grid.CurrentCell = grid.Rows[row].Cells[column];
                        grid.CurrentCell.Value = rows[row][column];
                    }
                }
                buttons.Single(b => b.Text == "Save").PerformClick();
                Assert.Equal(2, grid.Rows.Count);
            }
            // Only cam= lines are compared, and the check box cell's bool true is saved as True.
            Assert.Equal(new string[] { "cam=True,1,127.0.0.1:8081,admin,secret,CM-816", "cam=False,2,127.0.0.1:8082,root,pass,Sony IPELA" }, File.ReadAllLines(DirectPTZController.INI_FILE_PATH).Where(line => line.StartsWith("cam=")));
        }

        [Fact]
        public void DeleteRemovesTheFileAndReturnsItsText()
        {
            File.WriteAllText(DirectPTZController.INI_FILE_PATH, "speed=3\n");
            using (DirectPTZView view = new DirectPTZView())
            {
                Assert.Equal("speed=3\n", new DirectPTZController(view).DeleteConfig());
                Assert.False(File.Exists(DirectPTZController.INI_FILE_PATH));
            }
        }

        [Fact]
        public void CameraLinesNeedSixFieldsAndAnEmptyCheckBoxIsNull()
        {
            // The first line's check box field is empty, and the line is kept. The second line has
            // only five fields and is dropped, which leaves one camera.
            using (DirectPTZView view = LoadView("cam=,1,127.0.0.1:8081,admin,secret,CM-816", "cam=True,2,127.0.0.1:8082,admin,secret"))
            {
                Assert.Equal(1, view.Cameras.Count);
                Assert.Null(view.Cameras[0].CheckBox);
            }
        }

        [Fact]
        public void ABadSpeedResetsTheSettings()
        {
            using (DirectPTZView view = LoadView("baud=19200", "cam=True,1,127.0.0.1:8081,admin,secret,CM-816", "speed=fast"))
            {
                // One bad value throws out the whole file: baud goes back to index 0, speed to 8,
                // and the camera list is empty, even though the baud and camera lines were valid.
                Assert.Equal(new object[] { 0, 8, 0 }, new object[] { view.Baud.SelectedIndex, view.Speed, view.Cameras.Count });
            }
        }

        [Fact]
        public void StartupEntryIsAddedAndRemoved()
        {
            using (DirectPTZView view = new DirectPTZView())
            {
                DirectPTZController controller = new DirectPTZController(view);
                controller.AddStartupEntry();
                Assert.Equal(Application.ExecutablePath, StartupEntry());
                controller.RemoveStartupEntry();
                // Once the entry is removed, GetValue returns null for the missing value.
                Assert.Null(StartupEntry());
            }
        }

        /// <summary>
        /// Reads the value straight from the current user's registry, without going through the
        /// controller.
        /// </summary>
        private static object StartupEntry()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(DirectPTZController.REG_RUN_SUBKEY))
            {
                return key.GetValue(DirectPTZController.REG_KEY_NAME);
            }
        }
    }
}
