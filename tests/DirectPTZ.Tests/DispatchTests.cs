using System;
using System.Threading.Tasks;
using LandaTia.DirectPTZ.Commands;
using Xunit;

namespace LandaTia.DirectPTZ.Tests
{
    /// <summary>
    /// DirectPTZController's start and command dispatch.
    /// </summary>
    public class DispatchTests
    {
        private static PTZCommand Move(string id, float pan)
        {
            return new PTZCommand() { CameraID = id, PtzType = PTZCommandType.MOVE_CONTINUOUS, Pan = pan, Tilt = -0.25f, Zoom = 0.25f };
        }

        [Fact]
        public void ValuesAreScaledAndRepeatsAreNotSent()
        {
            FakeKeypad keypad = new FakeKeypad();
            using (Rig rig = new Rig("Sony IPELA", keypad))
            {
                // Throws away the request the camera received when the controller started, so the
                // reads below see only what these commands send.
                rig.Camera.Lines.Next();
                rig.View.Speed = 16;
                keypad.Send(Move("1", 0.5f));
                keypad.Send(Move("1", 0.5f));
                keypad.Send(new PTZCommand() { CameraID = "1", PtzType = PTZCommandType.MOVE_ZOOM_STOP });
                keypad.Send(new PTZCommand() { CameraID = "1", PtzType = PTZCommandType.MOVE_CONTINUOUS_STOP });
                // Each value is multiplied by 100: pan 0.5, tilt -0.25 and zoom 0.25 become
                // 50,-25,25. The second, identical move adds no line, so the next line is already
                // a stop.
                Assert.Equal("/command/ptzf.cgi?ContinuousPanTiltZoom=50,-25,25", rig.Camera.Lines.Next());
                Assert.StartsWith("/command/ptzf.cgi?Move=stop", rig.Camera.Lines.Next());
            }
        }

        [Fact]
        public void BadCommandsAreReported()
        {
            FakeKeypad keypad = new FakeKeypad();
            using (Rig rig = new Rig("Sony IPELA", keypad))
            {
                // A pan of 1.5 gives a generic failure message instead of a camera request.
                keypad.Send(Move("1", 1.5f));
                Assert.Equal("Failed to process command.", rig.NextError());
                keypad.Send(Move("9", 0.5f));
                Assert.Equal("No matching camera found for ID '9'.", rig.NextError());
            }
        }

        [Fact]
        public void CommandsAreHandledOnceAfterAStopAndStart()
        {
            FakeKeypad keypad = new FakeKeypad();
            using (Rig rig = new Rig("Sony IPELA", keypad))
            {
                // After a Stop and a second Start, each unknown ID must be reported once and in
                // order. A repeated report for '9' would make the second assertion fail.
                rig.Controller.Stop();
                Task.Run(() => rig.Controller.Start()).Wait();
                keypad.Send(Move("9", 0.5f));
                keypad.Send(Move("8", 0.5f));
                Assert.Equal("No matching camera found for ID '9'.", rig.NextError());
                Assert.Equal("No matching camera found for ID '8'.", rig.NextError());
            }
        }

        [Fact]
        public void StartRefusesAnUnknownInterface()
        {
            using (DirectPTZView view = new DirectPTZView())
            {
                view.Cameras.Clear();
                view.Cameras.Add(new Configuration.CameraConfig() { ID = "1", IP = "camera", Interface = "Bogus" });
                DirectPTZController controller = new DirectPTZController(view);
                controller.ControllerAdapter = new FakeKeypad();
                // Assert.Throws matches the exact type, so Start must throw a plain Exception for
                // an interface name it does not recognise.
                Assert.Equal("Unknown Interface.", Assert.Throws<Exception>(() => controller.Start()).Message);
            }
        }
    }
}
