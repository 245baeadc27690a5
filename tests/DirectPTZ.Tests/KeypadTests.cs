using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LandaTia.DirectPTZ.Adapters.Controllers.Joystick;
using Xunit;

namespace LandaTia.DirectPTZ.Tests
{
    /// <summary>
    /// From keypad bytes to packets, and through the serial port to cameras and the DVR port.
    /// </summary>
    public class KeypadTests
    {
        /// <summary>
        /// Each frame is written whole to the keypad pty and must turn into exactly the camera
        /// request listed beside it.
        /// </summary>
        [Theory]
        [InlineData(new byte[] { 0xA6, 0x01, 0x01, 0x32, 0xCE, 0x00, 0x00 }, "/cgi-bin/com/ptz.cgi?continuouspantiltmove=25,-25")]
        [InlineData(new byte[] { 0xA6, 0x01, 0x02, 0x00, 0xCE, 0x00, 0x00 }, "/cgi-bin/com/ptz.cgi?continuouszoommove=-60")]
        [InlineData(new byte[] { 0xA6, 0x01, 0x06, 0x00, 0x07, 0x00, 0x00 }, "/cgi-bin/setpre.cgi?index=7&name=7")]
        public void KeypadPacketReachesTheCamera(byte[] packet, string request)
        {
            using (PtyPair keypad = new PtyPair("dptz-keypad"))
            using (Rig rig = new Rig("CM-816", new JoystickControllerAdapter(keypad.Name, 9600)))
            {
                // Starting with the CM-816 interface sends a zero pan-tilt move first. Reading it
                // here keeps it from being taken as the frame's result.
                Assert.Equal("/cgi-bin/com/ptz.cgi?continuouspantiltmove=0,0", rig.Camera.Lines.Next());
                keypad.Write(packet);
                Assert.Equal(request, rig.Camera.Lines.Next());
            }
        }

        [Fact]
        public void IOPacketIsForwardedToTheDVRPort()
        {
            byte[] packet = new byte[] { 0x7A, 0x01, 0x03, 0x01, 0x00, 0x00, 0x00 };
            using (PtyPair keypad = new PtyPair("dptz-keypad"))
            using (PtyPair dvr = new PtyPair("dptz-dvr"))
            using (Rig rig = new Rig("CM-816", new JoystickControllerAdapter(keypad.Name, 9600)))
            {
                rig.Controller.OpenForwardingPort(dvr.Name, 9600);
                keypad.Write(packet);
                byte[] received = new byte[packet.Length];
                // A serial Read can return fewer bytes than asked for, so the loop keeps reading
                // until all seven arrive. The three-second ReadTimeout on Other turns a missing
                // byte into an exception instead of a hang.
                for (int count = 0; count < received.Length; )
                {
                    count += dvr.Other.Read(received, count, received.Length - count);
                }
                Assert.Equal(packet, received);
            }
        }

        [Fact]
        public void PacketCreatorRefusesBadFrames()
        {
            // A six-byte frame, and a frame that starts with 0x55, both give null instead of a
            // packet.
            Assert.Null(PacketCreator.CreatePacket(new byte[] { 0xA6, 0x01, 0x01, 0x32, 0xCE, 0x00 }));
            Assert.Null(PacketCreator.CreatePacket(new byte[] { 0x55, 0x01, 0x01, 0x32, 0xCE, 0x00, 0x00 }));
        }

        [Fact]
        public void PacketsTakeTheirFieldsFromTheirOwnPositions()
        {
            // IO frames take the camera ID from the fourth byte and the command from the third.
            // PTZ frames take the ID from the second byte and Data1 and Data2 from the fourth and
            // fifth.
            JoystickPacket io = PacketCreator.CreatePacket(new byte[] { 0x7A, 0x05, 0x09, 0x03, 0x11, 0x00, 0x00 });
            Assert.Equal(new object[] { PacketType.IO, "3", (byte)0x09, (byte)0x00, (byte)0x11 }, new object[] { io.Type, io.CameraID, io.Command, io.Data1, io.Data2 });
            JoystickPacket ptz = PacketCreator.CreatePacket(new byte[] { 0xA6, 0x04, 0x01, 0x32, 0xCE, 0x00, 0x00 });
            Assert.Equal(new object[] { PacketType.PTZ, "4", (byte)0x01, (byte)0x32, (byte)0xCE }, new object[] { ptz.Type, ptz.CameraID, ptz.Command, ptz.Data1, ptz.Data2 });
            // The sixth byte is the ID's high byte: 0x01 * 256 + 0x02 = 258.
            Assert.Equal("258", PacketCreator.CreatePacket(new byte[] { 0xA6, 0x02, 0x01, 0x32, 0xCE, 0x01, 0x00 }).CameraID);
        }

        [Fact]
        public void PauseAndResumeBothReachTheCaptureTool()
        {
            // While notRecording is 0, this frame gives no packet and writes one p/n line each
            // time it is parsed, so the two calls leave two lines.
            byte[] pause = new byte[] { 0x7A, 0x02, 0x08, 0x00, 0x00, 0x5A, 0xDD };
            MemoryStream input = new MemoryStream();
            using (new DirectPTZView())
            {
                MyGlobals.myStreamWriter = new StreamWriter(input) { AutoFlush = true };
                MyGlobals.notRecording = 0;
                Assert.Null(PacketCreator.CreatePacket(pause));
                Assert.Null(PacketCreator.CreatePacket(pause));
                // notRecording is static, so it is set back to 1 before the tests that run after
                // this one.
                MyGlobals.notRecording = 1;
            }
            Assert.Equal(String.Format("p/n{0}p/n{0}", Environment.NewLine), Encoding.UTF8.GetString(input.ToArray()));
        }

        [Fact]
        public void QueueSkipsNoiseBeforeAHeaderByte()
        {
            JoystickQueue queue = new JoystickQueue();
            ManualResetEventSlim available = new ManualResetEventSlim();
            queue.PacketAvailable += (sender, e) => available.Set();
            // Bytes come in on a pool thread, as the keypad adapter's reader hands them on.
            Task.Run(() =>
            {
                // 0x00 and 0x11 come before the 0xA6 header and are dropped. The seven bytes from
                // 0xA6 on form one packet, whose ID "2" comes from the byte after the header.
                foreach (byte b in new byte[] { 0x00, 0x11, 0xA6, 0x02, 0x00, 0x00, 0x00, 0x00, 0x00 })
                {
                    queue.Enqueue(b);
                }
            }).Wait();
            // Fails after two seconds if the bytes never form a packet.
            Assert.True(available.Wait(2000));
            Assert.Equal("2", queue.Dequeue().CameraID);
        }
    }
}
