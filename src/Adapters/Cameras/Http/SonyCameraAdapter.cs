/*
 * Sends PTZ commands to a camera's ptzf.cgi and presetposition.cgi endpoints as GET requests with
 * the configured credentials. Start, or the identical Start1, builds both base URLs from the IP
 * and sends a stop command as a probe. Any failure is rethrown, wrapped in an exception that names
 * the camera ID. SendPTZCommand picks the URL and arguments for each command type and sends every
 * non-empty argument string with no enable check; the HOME type sends two requests in a row.
 */
using System;
using System.Linq;
using System.Text;
using LandaTia.DirectPTZ.Configuration;
using LandaTia.DirectPTZ.Commands;
using System.Net;
using System.Globalization;
using System.IO;

namespace LandaTia.DirectPTZ.Adapters.Cameras.Http
{
    public class SonyCameraAdapter : ICameraAdapter
    {
        /// <summary>
        /// Pan, tilt and zoom are multiplied by 50 and written with invariant-culture formatting,
        /// so 0.25 becomes "12.5" even where the local decimal separator is a comma.
        /// </summary>
        private const float CONT_PAN_TILT_ZOOM_MULT = 50f;
        /// <summary>
        /// The focus speed is the input's magnitude times 4.
        /// </summary>
        private const float FOCUS_ZOOM_MOVE_MULT = 4f;
        private const string HTTP_PTZ_URL_FORMAT = "http://{0}/command/ptzf.cgi?";
        private const string HTTP_PRESET_FORMAT = "http://{0}/command/presetposition.cgi?";

        private CameraConfig cameraConfig;
        private string ptzUrl;
        private string presetUrl;

        public SonyCameraAdapter(CameraConfig cameraConfig)
        {
            this.cameraConfig = cameraConfig;
        }

        public void Start()
        {
            this.ptzUrl = String.Format(HTTP_PTZ_URL_FORMAT, cameraConfig.IP);
            this.presetUrl = String.Format(HTTP_PRESET_FORMAT, cameraConfig.IP);
            try
            {
                SendPTZCommand(new PTZCommand() { PtzType = PTZCommandType.MOVE_CONTINUOUS_STOP });
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, and callers of Start must
                // handle this throw.
                throw new Exception(String.Format("Failed to initialize Http interface for camera {0}.", cameraConfig.ID), ex);
            }
        }
        public void Start1()
        {
            this.ptzUrl = String.Format(HTTP_PTZ_URL_FORMAT, cameraConfig.IP);
            this.presetUrl = String.Format(HTTP_PRESET_FORMAT, cameraConfig.IP);
            try
            {
                SendPTZCommand(new PTZCommand() { PtzType = PTZCommandType.MOVE_CONTINUOUS_STOP });
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Failed to initialize Http interface for camera {0}.", cameraConfig.ID), ex);
            }
        }

        public bool SendCommand(LandaTia.DirectPTZ.Commands.ICommand command)
        {
            if (command.CommandType == Commands.CommandType.PTZ && command is Commands.PTZCommand)
            {
                return SendPTZCommand(command as Commands.PTZCommand);
            }

            throw new Exception(
                String.Format(
                    "Command type '{0}' not currently supported or command data does not match type.",
                    command.CommandType));
        }

        private bool SendPTZCommand(PTZCommand ptzCommand)
        {
            if (ptzCommand == null)
            {
                return false;
            }

            // The ptzf.cgi base is the default; the preset, tour and home cases replace it.
            StringBuilder builder = new StringBuilder(this.ptzUrl);
            string args = string.Empty;

            switch (ptzCommand.PtzType)
            {
                case PTZCommandType.MOVE_CONTINUOUS_STOP:
                    
                    // One request stops pan/tilt, motor, zoom and focus together.
                    args = "Move=stop,pantilt&Move=stop,motor&Move=stop,zoom&Move=stop,focus";

                    break;

                case PTZCommandType.MOVE_CONTINUOUS:

                    // An axis with no value leaves its slot empty, so a command with only Pan 0.5
                    // gives "ContinuousPanTiltZoom=25,,".
                    if (ptzCommand.Pan != null || ptzCommand.Tilt != null || ptzCommand.Zoom != null)
                    {
                        args = String.Format(
                        "ContinuousPanTiltZoom={0},{1},{2}",
                        ptzCommand.Pan.HasValue ? (ptzCommand.Pan.Value * CONT_PAN_TILT_ZOOM_MULT).ToString(CultureInfo.InvariantCulture) : "",
                        ptzCommand.Tilt.HasValue ? (ptzCommand.Tilt.Value * CONT_PAN_TILT_ZOOM_MULT).ToString(CultureInfo.InvariantCulture) : "",
                        ptzCommand.Zoom.HasValue ? (ptzCommand.Zoom.Value * CONT_PAN_TILT_ZOOM_MULT).ToString(CultureInfo.InvariantCulture) : "");
                        
                        
                    }
                    

                    // With no pan, tilt or zoom set, args holds only the focus part, so the URL
                    // has '&' right after the '?'.
                    if (ptzCommand.Focus != null)
                    {
                        

                        // Positive focus means near; the speed is the value's magnitude times 4,
                        // so 0.5 gives "&Move=near,2" and -0.5 gives "&Move=far,2".
                        args += String.Format(
                        CultureInfo.InvariantCulture,
                        "&Move={0},{1}",
                        ptzCommand.Focus.Value > 0 ? "near" : "far",
                        Math.Abs(ptzCommand.Focus.Value) * FOCUS_ZOOM_MOVE_MULT);
                    }
                    
                    break;

                case PTZCommandType.PRESET_SAVE:
                    builder = new StringBuilder(this.presetUrl);
                    // Preset n is stored under the name "Preset" plus n, so 3 gives
                    // "PresetSet=3,Preset3".
                    args = String.Format("PresetSet={0},Preset{0}", ptzCommand.GenericValue);
                    break;

                case PTZCommandType.PRESET_LOAD:
                    builder = new StringBuilder(this.presetUrl);
                    // The second field is always sent as 24.
                    args = String.Format("PresetCall={0},{1}", ptzCommand.GenericValue, "24");
                    break;

                case PTZCommandType.TOUR_LOAD:
                    builder = new StringBuilder(this.presetUrl);
                    // Swaps the chosen letter into first place so that it is the one turned on.
                    // For example, value 3 gives {C,B,A,D,E} and
                    // "Tour=on&TourC=on&TourB=off&TourA=off&TourD=off&TourE=off". A value outside
                    // 1 to 5 throws IndexOutOfRangeException, and a null value throws
                    // InvalidOperationException.
                    string[] alphabet = new string[] { "A", "B", "C", "D", "E" };
                    string t = alphabet[(int)ptzCommand.GenericValue.Value - 1];
                    alphabet[(int)ptzCommand.GenericValue.Value - 1] = "A";
                    alphabet[0] = t;
                    args = string.Format("Tour=on&Tour{0}=on&Tour{1}=off&Tour{2}=off&Tour{3}=off&Tour{4}=off", alphabet);
                    break;

                // Sends two requests: the first turns all tours off and is sent at once, and the
                // second sets absolute pan/tilt and zoom through the common send below. If the
                // first throws, the second is never sent.
                case PTZCommandType.HOME:
                    builder = new StringBuilder(this.presetUrl);
                    args = string.Format("Tour=off&TourA=off&TourB=off&TourC=off&TourD=off&TourE=off");
                    SendHttpRequest(builder.Append(args).ToString());
                    builder = new StringBuilder(this.ptzUrl);
                    args = string.Format("AbsolutePanTilt=ffff,ffff,24&AbsoluteZoom=0000");
                   break;


            }

            // Types without a case, such as MOVE_ZOOM_STOP, leave args empty and return false
            // without a request.
            if (!String.IsNullOrEmpty(args))
            {
                SendHttpRequest(builder.Append(args).ToString());
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps 1 to 5 onto the tour letters A to E; any other value falls back to A.
        /// </summary>
        private string MapTourValue(int val)
        {
            switch (val)
            {
                case 1:
                    return "A";
                case 2:
                    return "B";
                case 3:
                    return "C";
                case 4:
                    return "D";
                case 5:
                    return "E";
                default:
                    return "A";
            }
        }

        /// <summary>
        /// Sends a single GET with a 5 second timeout. Errors from GetResponse propagate, which is
        /// how Start detects an unreachable camera.
        /// </summary>
        private void SendHttpRequest(string url)
        {
            var request = WebRequest.Create(url) as System.Net.HttpWebRequest;
            request.Proxy = null;
            request.Timeout = 5000;
            request.Method = "GET";
            request.Accept = "*/*";
            request.Credentials = new NetworkCredential(cameraConfig.Username, cameraConfig.Password);
            request.PreAuthenticate = true;


            DirectPTZLog.AppLog.Debug(@"\nCalling GetResponse().");
            var response = request.GetResponse();
            response.Close();
           

        }

        public void Dispose()
        {
            
        }

        public void Stop()
        {
        }

        public void Stop1()
        {
        }
    }
}
