/*
 * Reads one fixed-size joystick packet. Two button packets are handled here and consumed, so they
 * return null. One pauses or resumes screen recording. The other starts or stops recording by
 * launching an external capture program and writing text lines to its standard input. The
 * recording state lives in the static MyGlobals fields notRecording and notPaused, and the process
 * and its input writer are kept there between packets. Other packets become JoystickPacket objects
 * typed by their first byte, with 0x7A as IO and 0xA6 as PTZ; any other first byte, or a wrong
 * length, gives null.
 */
using System;
using LandaTia.DirectPTZ.Commands;
using System.Windows.Forms;

namespace LandaTia.DirectPTZ.Adapters.Controllers.Joystick
{
    public static class PacketCreator
    {
        // < [Preamble: 0x7A] [HW Button: 0x02] [CameraID] [PROTOCOL (0x08)] [4 DATABYTES SPACE MSB LSB] [Preamble2: 0x5A] [Preamble3: 0xDD] >

        public static JoystickPacket CreatePacket(byte[] bytes)
        {
            JoystickPacket p = new JoystickPacket();

            // A null array throws here rather than returning null.
            if (bytes.Length != JoystickPacket.PACKET_SIZE)
            {
                return null;
            }

            // The preamble, the hardware button value 0x08 and the trailer bytes mark the
            // pause/resume button; bytes 1, 3 and 4 are not checked.
            if (bytes[0] == 0x7A && bytes[2] == 0x08 && bytes[5] == 0x5A && bytes[6] == 0xDD)
            {
                // notRecording 0 means a recording is running; notPaused then picks which way the
                // toggle goes.
                if (MyGlobals.notRecording == 0 && MyGlobals.notPaused == 1)
                {
                    // Writes the line to the capture process through the writer kept from the
                    // start step.
                    MyGlobals.myStreamWriter.WriteLine("p/n");

                    DirectPTZView.m_objNotifyIcon.ShowBalloonTip(2000, null, "Screen Recording Paused...", ToolTipIcon.Info);
                    MyGlobals.notPaused = 0;
                    return null;
                }
                else if (MyGlobals.notRecording == 0 && MyGlobals.notPaused == 0)
                {
                    // The same line toggles the capture process back out of its pause.
                    MyGlobals.myStreamWriter.WriteLine("p/n");
                    DirectPTZView.m_objNotifyIcon.ShowBalloonTip(2000, null, "Screen Recording Resumed...", ToolTipIcon.Info);
                    MyGlobals.notPaused = 1;
                    return null;

                }
                else
                {
                    // If no recording is running, pressing the button only shows a reminder.
                    DirectPTZView.m_objNotifyIcon.ShowBalloonTip(2000, null, "Please Start Screen Recording...", ToolTipIcon.Info);
                    return null;
                }
            }
            // The start/stop button differs from the pause button in byte 2 and in the last byte.
            if (bytes[0] == 0x7A && bytes[2] == 0x04 && bytes[5] == 0x5A && bytes[6] == 0xD9)
            {
                if (MyGlobals.notRecording == 0)
                {
                    // Tells the running capture process to stop through its standard input.
                    MyGlobals.myStreamWriter.WriteLine("x/n");
                    MyGlobals.notRecording = 1;
                    DirectPTZView.m_objNotifyIcon.ShowBalloonTip(2000, null, "Screen Recording Stopped...", ToolTipIcon.Info);
                    return null;
                }
                else if (MyGlobals.notRecording == 1)
                {

                    // Starts the capture program from the application folder and writes into a
                    // folder under the user's Desktop. It passes the codec chosen in the view,
                    // with quotes stripped, and an output name of "AVI" plus the current time.
                    MyGlobals.myProcess.StartInfo.FileName = Application.StartupPath + "\\CamCapture\\CamCommandLine.exe";
                    MyGlobals.myProcess.StartInfo.WorkingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\Desktop\\Radius Screen Capture";
                    MyGlobals.myProcess.StartInfo.Arguments = "-codec \"" + Convert.ToString(DirectPTZView.codecSelect.SelectedItem).Replace("\"", "") + "\" -outfile AVI" + DateTime.Now.ToString("yyyyddMHHmmss");
                    // Redirecting standard input requires UseShellExecute to be false.
                    MyGlobals.myProcess.StartInfo.RedirectStandardInput = true;
                    MyGlobals.myProcess.StartInfo.UseShellExecute = false;
                    MyGlobals.myProcess.StartInfo.CreateNoWindow = true;
                    MyGlobals.myProcess.Start();
                    // Kept so that later button packets can write to the same process.
                    MyGlobals.myStreamWriter = MyGlobals.myProcess.StandardInput;



                    MyGlobals.notRecording = 0;
                    DirectPTZView.m_objNotifyIcon.ShowBalloonTip(2000, null, "Screen Recording Started...", ToolTipIcon.Info);
                    return null;
                }
            }
            // Only packets that are not recording buttons reach this point.
            p.Bytes = bytes;

            // check preamble
            switch (bytes[0])
            {
                case 0x7A:
                    // IO button
                    p.Type = PacketType.IO;
                    p.CameraID = bytes[3].ToString();
                    p.Command = bytes[2];
                    p.Data1 = 0;
                    p.Data2 = bytes[4];
                    break;
                case 0xA6:
                    p.Type = PacketType.PTZ;
                    // PTZ command
                    p.CameraID = (((bytes[5] & 0xFF) << 8) | bytes[1]).ToString();
                    p.Command = bytes[2];
                    p.Data1 = bytes[3];
                    p.Data2 = bytes[4];
                    break;
                default:
                    // An unknown preamble yields null rather than a partly filled packet.
                    p = null;
                    break;
            }

            return p;
        }
    }
}
