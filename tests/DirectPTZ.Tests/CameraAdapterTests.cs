using System.Globalization;
using System.Linq;
using System.Threading;
using LandaTia.DirectPTZ.Adapters.Cameras.Http;
using LandaTia.DirectPTZ.Commands;
using LandaTia.DirectPTZ.Configuration;
using Xunit;

namespace LandaTia.DirectPTZ.Tests
{
    /// <summary>
    /// Camera adapters against the camera stand-in: the requests that each command becomes.
    /// </summary>
    public class CameraAdapterTests
    {
        /// <summary>
        /// Builds a continuous move for camera 1 with each axis left null unless given. The
        /// expected lines below show how each adapter writes a null axis: as 0, as an empty field,
        /// or by leaving it out.
        /// </summary>
        private static PTZCommand Move(float? pan, float? tilt, float? zoom = null, float? focus = null)
        {
            return new PTZCommand() { CameraID = "1", PtzType = PTZCommandType.MOVE_CONTINUOUS, Pan = pan, Tilt = tilt, Zoom = zoom, Focus = focus };
        }

        /// <summary>
        /// Builds a command that carries a single number, such as a preset or tour, in GenericValue
        /// instead of an axis.
        /// </summary>
        private static PTZCommand Generic(PTZCommandType type, float value)
        {
            return new PTZCommand() { CameraID = "1", PtzType = type, GenericValue = value };
        }

        [Fact]
        public void PanasonicMoveAndPresetReachTheCamera()
        {
            FakeKeypad keypad = new FakeKeypad();
            using (Rig rig = new Rig("Panasonic", keypad))
            {
                // This is the line Start sends: pan and tilt both at 50, the middle of the
                // two-digit range.
                Assert.Equal("/cgi-bin/aw_ptz?cmd=%23PTS5050&res=1", rig.Camera.Lines.Next());
                keypad.Send(Move(0.5f, -0.5f));
                // The expected line moves pan and tilt 25 away from 50 for 0.5 each: 50 + 25 = 75
                // for pan and 50 - 25 = 25 for tilt.
                Assert.Equal("/cgi-bin/aw_ptz?cmd=%23PTS7525&res=1", rig.Camera.Lines.Next());
                keypad.Send(Generic(PTZCommandType.PRESET_LOAD, 3));
                Assert.Equal("/cgi-bin/aw_ptz?cmd=%23R03&res=1", rig.Camera.Lines.Next());
            }
        }

        [Fact]
        public void PanasonicSpeedsAreHeldToTheTwoDigitRange()
        {
            using (Camera camera = new Camera("Panasonic"))
            {
                PanasonicCameraAdapter adapter = new PanasonicCameraAdapter(camera.Config);
                adapter.Start();
                camera.Lines.Next();
                adapter.SendCommand(Move(2f, -2f, 1.5f));
                // Pan 2 is held to 99 and tilt -2 to 01, so out-of-range input never goes past two
                // digits.
                Assert.Equal("/cgi-bin/aw_ptz?cmd=%23PTS9901&res=1", camera.Lines.Next());
                // Zoom 1.5 is also held to 99 and arrives as a separate request after the pan/tilt
                // one.
                Assert.Equal("/cgi-bin/aw_ptz?cmd=%23Z99&res=1", camera.Lines.Next());
            }
        }

        [Fact]
        public void OnvifCameraStartsAndMovesWithScaledVelocities()
        {
            FakeKeypad keypad = new FakeKeypad();
            using (Rig rig = new Rig("ONVIF 2.X", keypad))
            {
                // Start sends seven requests, and only the last, which adds the PTZ configuration
                // to the profile, is checked.
                string[] start = Enumerable.Range(0, 7).Select(i => rig.Camera.Lines.Next()).ToArray();
                Assert.Equal("ONVIF AddPTZConfiguration user=admin profile=Profile_1 config=PTZConfig_1", start[6]);
                keypad.Send(new PTZCommand() { CameraID = "1", PtzType = PTZCommandType.MOVE_CONTINUOUS, Pan = 1f, Tilt = -1f, Zoom = 0.5f });
                // Every velocity is halved: pan 1 becomes 0.5, tilt -1 becomes -0.5 and zoom 0.5
                // becomes 0.25.
                Assert.Equal("ONVIF ContinuousMove user=admin profile=Profile_1 pan=0.5 tilt=-0.5 zoom=0.25", rig.Camera.Lines.Next());
                keypad.Send(new PTZCommand() { CameraID = "1", PtzType = PTZCommandType.MOVE_CONTINUOUS_STOP });
                Assert.Equal("ONVIF Stop user=admin profile=Profile_1 pantilt=true zoom=true", rig.Camera.Lines.Next());
            }
        }

        [Fact]
        public void HttpSpeedsBecomeTheCameraSteps()
        {
            using (Camera camera = new Camera("CM-816"))
            {
                HttpCameraAdapter adapter = new HttpCameraAdapter(camera.Config);
                adapter.Start();
                camera.Lines.Next();
                adapter.SendCommand(Move(0.05f, -0.05f));
                // Even a small speed of 0.05 becomes a step of 4, and tilt keeps its sign.
                Assert.Equal("/cgi-bin/com/ptz.cgi?continuouspantiltmove=4,-4", camera.Lines.Next());
                adapter.SendCommand(Move(null, null, 0.3f, -0.2f));
                // With pan and tilt null, no pan/tilt move is sent. Zoom 0.3 gives step 60 and
                // focus -0.2 gives -5, both in one request.
                Assert.Equal("/cgi-bin/com/ptz.cgi?continuouszoommove=60&rfocus=-5", camera.Lines.Next());
                adapter.SendCommand(Move(0.5f, null));
                // A null tilt is sent as 0 next to pan's step of 25.
                Assert.Equal("/cgi-bin/com/ptz.cgi?continuouspantiltmove=25,0", camera.Lines.Next());
                camera.Config.CheckBox = "False";
                // Once the config is unchecked, SendCommand returns false for a later move.
                Assert.False(adapter.SendCommand(Move(0.5f, 0.5f)));
            }
        }

        [Fact]
        public void HttpCameraThatDoesNotAnswerIsDisabledWithNoWindowOpen()
        {
            CameraConfig config;
            // The stand-in is stopped first, so its port refuses the probe.
            using (Camera camera = new Camera("CM-816"))
            {
                config = camera.Config;
            }
            new HttpCameraAdapter(config).Start();
            // A failed probe leaves the check box null, which is neither True nor False.
            Assert.Null(config.CheckBox);
        }

        [Fact]
        public void SonyMoveValuesAreSentAsTheCameraReadsThem()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            using (Camera camera = new Camera("Sony IPELA"))
            {
                SonyCameraAdapter adapter = new SonyCameraAdapter(camera.Config);
                adapter.Start();
                camera.Lines.Next();
                try
                {
                    // Its decimal separator is a comma, as the camera's field separator is.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                    adapter.SendCommand(Move(0.25f, null, null, -0.5f));
                }
                finally
                {
                    // Restoring the culture in finally keeps the comma culture off this thread
                    // even if the send throws.
                    Thread.CurrentThread.CurrentCulture = culture;
                }
                // Pan 0.25 comes out as 12.5 with a period even under the comma culture, and the
                // empty tilt and zoom fields stay in place. Focus -0.5 comes out as far,2.
                Assert.Equal("/command/ptzf.cgi?ContinuousPanTiltZoom=12.5,,&Move=far,2", camera.Lines.Next());
            }
        }

        [Fact]
        public void SonyTourAndHomeRequests()
        {
            using (Camera camera = new Camera("Sony IPELA"))
            {
                SonyCameraAdapter adapter = new SonyCameraAdapter(camera.Config);
                adapter.Start();
                camera.Lines.Next();
                adapter.SendCommand(Generic(PTZCommandType.TOUR_LOAD, 3));
                // Tour 3 turns on TourC, the third letter, and turns every other letter off.
                Assert.Equal("/command/presetposition.cgi?Tour=on&TourC=on&TourB=off&TourA=off&TourD=off&TourE=off", camera.Lines.Next());
                adapter.SendCommand(new PTZCommand() { CameraID = "1", PtzType = PTZCommandType.HOME });
                // Home first turns the tour and all its letters off, then sends the home position
                // as a second request.
                Assert.Equal("/command/presetposition.cgi?Tour=off&TourA=off&TourB=off&TourC=off&TourD=off&TourE=off", camera.Lines.Next());
                Assert.Equal("/command/ptzf.cgi?AbsolutePanTilt=ffff,ffff,24&AbsoluteZoom=0000", camera.Lines.Next());
            }
        }
    }
}
