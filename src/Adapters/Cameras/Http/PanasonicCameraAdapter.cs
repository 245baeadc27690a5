/*
 * Sends PTZ commands to a camera as HTTP GET requests to its aw_ptz CGI, with each command turned
 * into a short string placed in the query. Start must run before any send, because it alone sets
 * ptzUrl. Start builds the URL from the camera IP with a {0} slot left for the command, then sends
 * a stop, which also checks that the camera answers. SendCommand passes PTZ commands to
 * SendPTZCommand, which maps each command type to one or more strings; ToSpeed turns normalized
 * values into two-digit speeds, and SendHttpRequest sends each string with the configured
 * credentials.
 */
using System;
using LandaTia.DirectPTZ.Configuration;
using LandaTia.DirectPTZ.Commands;
using System.Net;

namespace LandaTia.DirectPTZ.Adapters.Cameras.Http
{
    /// <summary>
    /// Sends commands to a camera through the aw_ptz CGI of the HTTP pan/tilt head protocol.
    /// Speeds are two digits from 01 to 99, with 50 meaning stop.
    /// </summary>
    public class PanasonicCameraAdapter : ICameraAdapter
    {
        private const float SPEED_MULT = 49f;
        private const string HTTP_PTZ_URL_FORMAT = "http://{0}/cgi-bin/aw_ptz?cmd={1}&res=1";

        private CameraConfig cameraConfig;
        private string ptzUrl;

        public PanasonicCameraAdapter(CameraConfig cameraConfig)
        {
            this.cameraConfig = cameraConfig;
        }

        public void Start()
        {
            // Passing "{0}" as an argument leaves a placeholder in ptzUrl, so SendHttpRequest can
            // format each command into it later.
            this.ptzUrl = String.Format(HTTP_PTZ_URL_FORMAT, cameraConfig.IP, "{0}");
            try
            {
                // Any failure of this first request is rethrown with the camera ID, and the
                // original exception is kept as the inner exception.
                SendPTZCommand(new PTZCommand() { PtzType = PTZCommandType.MOVE_CONTINUOUS_STOP });
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("Failed to initialize Http interface for camera {0}.", cameraConfig.ID), ex);
            }
        }

        public void Start1()
        {
            Start();
        }

        public bool SendCommand(ICommand command)
        {
            // Both the declared type and the runtime type must match; anything else throws instead
            // of returning false.
            if (command.CommandType == CommandType.PTZ && command is PTZCommand)
            {
                return SendPTZCommand(command as PTZCommand);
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

            switch (ptzCommand.PtzType)
            {
                case PTZCommandType.MOVE_CONTINUOUS:
                    if (ptzCommand.Pan != null || ptzCommand.Tilt != null)
                    {
                        // Pan 0.5 with no Tilt gives ToSpeed values "75" and "50", so the string
                        // sent is #PTS7550.
                        SendHttpRequest(String.Format("#PTS{0}{1}", ToSpeed(ptzCommand.Pan), ToSpeed(ptzCommand.Tilt)));
                    }
                    if (ptzCommand.Zoom != null)
                    {
                        SendHttpRequest(String.Format("#Z{0}", ToSpeed(ptzCommand.Zoom)));
                    }
                    if (ptzCommand.Focus != null)
                    {
                        SendHttpRequest(String.Format("#F{0}", ToSpeed(ptzCommand.Focus)));
                    }
                    // The result comes from the command's HasPTZValues, not from whether any
                    // request was sent.
                    return ptzCommand.HasPTZValues;
                case PTZCommandType.MOVE_CONTINUOUS_STOP:
                    SendHttpRequest("#PTS5050");
                    return true;
                case PTZCommandType.MOVE_ZOOM_STOP:
                    SendHttpRequest("#Z50");
                    return true;
                case PTZCommandType.PRESET_LOAD:
                    // GenericValue is padded to two digits, so a preset of 3 sends #R03.
                    SendHttpRequest(String.Format("#R{0:00}", ptzCommand.GenericValue));
                    return true;
                case PTZCommandType.PRESET_SAVE:
                    SendHttpRequest(String.Format("#M{0:00}", ptzCommand.GenericValue));
                    return true;
                case PTZCommandType.HOME:
                    SendHttpRequest("#APC80008000");
                    return true;
            }

            // Command types without a case send nothing and return false.
            return false;
        }

        /// <summary>
        /// Maps a normalized value onto the two-digit speed: 50 + value * 49, rounded away from 50
        /// so both directions match, and held to 01..99. A missing value is 50, the stop speed.
        /// </summary>
        private static string ToSpeed(float? value)
        {
            // Worked values: 0.5 gives 50 + 25 = 75; -1.0 gives 50 - 49 = 1, "01"; 2.0 gives 148,
            // which is held to 99.
            double speed = 50 + Math.Round(value.GetValueOrDefault() * SPEED_MULT, MidpointRounding.AwayFromZero);
            return Math.Max(1, Math.Min(99, speed)).ToString("00");
        }

        private void SendHttpRequest(string command)
        {
            // '#' is escaped as %23, because an unescaped '#' would start the URL fragment and the
            // command would never reach the query string.
            var request = WebRequest.Create(String.Format(ptzUrl, command.Replace("#", "%23"))) as HttpWebRequest;
            request.Proxy = null;
            // The timeout is in milliseconds. A camera that does not answer within 5 seconds makes
            // GetResponse throw.
            request.Timeout = 5000;
            request.Method = "GET";
            request.Accept = "*/*";
            request.Credentials = new NetworkCredential(cameraConfig.Username, cameraConfig.Password);
            request.PreAuthenticate = true;

            DirectPTZLog.AppLog.Debug(String.Format("Sending {0} to camera {1}.", command, cameraConfig.ID));
            // Errors from GetResponse are not caught here; they reach the caller, and Start wraps
            // them. The body is ignored, and Close releases the connection.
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
