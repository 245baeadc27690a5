/*
 * Turns PTZ commands into query strings for a camera's HTTP CGI interface and sends each one as a
 * GET request with the configured username and password. Start, or the identical Start1, builds
 * the base URL from the configured IP. When the config's CheckBox text is "True", it probes the
 * camera with a stop command. If that probe throws, it records a message in the static Offline
 * field, clears CheckBox and shows a message box. SendCommand passes PTZ commands to
 * SendPTZCommand, which picks an argument builder for each command type and sends only while
 * CheckBox is still "True". Start must run first, because every URL except preset save is built on
 * ptzUrl.
 */
using System;
using System.Linq;
using System.Text;
using LandaTia.DirectPTZ.Configuration;
using LandaTia.DirectPTZ.Commands;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

namespace LandaTia.DirectPTZ.Adapters.Cameras.Http
{
    public class HttpCameraAdapter : ICameraAdapter
    {

        /// <summary>
        /// Pan and tilt inputs are multiplied by 50 and truncated to int, so 0.5 becomes 25 and -1
        /// becomes -50.
        /// </summary>
        private const float PAN_TILT_MULT = 50;
        /// <summary>
        /// Only the sign of a nonzero focus is kept, so it is sent as 5 or -5.
        /// </summary>
        private const float FOCUS_MULT = 5;
        /// <summary>
        /// Only the sign of a nonzero zoom is kept, so it is sent as 60 or -60.
        /// </summary>
        private const float ZOOM_MULT = 60;
        /// <summary>
        /// {0} is the camera IP, and argument strings are appended straight after the '?'.
        /// </summary>
        private const string HTTP_PTZ_URL_STANDARD_FORMAT = "http://{0}/cgi-bin/com/ptz.cgi?";
        private const string HTTP_PTZ_URL_STOREPRESET_FORMAT = "http://{0}/cgi-bin/setpre.cgi?";
        /// <summary>
        /// Static, so one value is shared by all adapter instances; a failed Start writes its
        /// message here.
        /// </summary>
        public static class Offline
        {
            public static string camoffline; 
        }
        public static class cams
        {
            public static string camCheckBox;
        }

        private string left;

        /// <summary>
        /// Start clears this config's CheckBox on failure, which makes SendPTZCommand refuse every
        /// later command.
        /// </summary>
        public CameraConfig cameraConfig;
        /// <summary>
        /// Set by Start or Start1, and used as the base for every request except preset save.
        /// </summary>
        private string ptzUrl;

        public HttpCameraAdapter(CameraConfig cameraConfig)
        {
            this.cameraConfig = cameraConfig;
        }

        public void Start()
        {
            // The shared camCheckBox is overwritten by every adapter that starts, so it only
            // reflects the last one.
            HttpCameraAdapter.cams.camCheckBox = cameraConfig.CheckBox;

            ptzUrl = string.Format(HTTP_PTZ_URL_STANDARD_FORMAT, cameraConfig.IP);
            // The setting is compared as the exact text "True"; anything else, null included,
            // skips the probe and also blocks sending later.
            if (cameraConfig.CheckBox == "True")
            {
                try
                {
                    // Bug: Invinsense doesn't automatically return 401 unless we try to send a command; therefore, we
                    // stop any movement and return either a 200 or a 401.
                    SendPTZCommand(new PTZCommand() { PtzType = PTZCommandType.MOVE_CONTINUOUS_STOP });
                }
                catch (Exception ex)
                {
                    Offline.camoffline = String.Format("Failed to initialize Http interface for camera {0}.", cameraConfig.IP);
                    // With CheckBox null, every later SendPTZCommand returns false without making
                    // a request.
                    cameraConfig.CheckBox = null;
                    // Form.ActiveForm is null whenever no form of the application has focus, so the
                    // program's window shows the message then; with no window open none is shown.
                    Form form = Form.ActiveForm ?? Application.OpenForms.OfType<DirectPTZView>().FirstOrDefault();
                    if (form != null)
                    {
                        // Invoke runs the delegate on the form's UI thread and waits for it, so
                        // Start stays blocked until the message box is dismissed.
                        form.Invoke((MethodInvoker)delegate
                        {
                            form.Refresh();
                            MessageBox.Show("Failed to initialize Http interface for camera ID " + cameraConfig.ID + " at IP " + cameraConfig.IP + ". Camera will be disabled.", @"Camera not responding");
                        });
                    }

                }
            }
        }
        /// <summary>
        /// Takes the same steps as Start, including the writes to the shared static fields and the
        /// failure handling.
        /// </summary>
        public void Start1()
        {
            HttpCameraAdapter.cams.camCheckBox = cameraConfig.CheckBox;

            ptzUrl = string.Format(HTTP_PTZ_URL_STANDARD_FORMAT, cameraConfig.IP);
            if (cameraConfig.CheckBox == "True")
            {

                try
                {
                    // Bug: Invinsense doesn't automatically return 401 unless we try to send a command; therefore, we
                    // stop any movement and return either a 200 or a 401.
                    SendPTZCommand(new PTZCommand() { PtzType = PTZCommandType.MOVE_CONTINUOUS_STOP });

                }
                catch (Exception ex)
                {
                    Offline.camoffline = String.Format("Failed to initialize Http interface for camera {0}.", cameraConfig.IP);
                    cameraConfig.CheckBox = null;
                    Form form = Form.ActiveForm ?? Application.OpenForms.OfType<DirectPTZView>().FirstOrDefault();
                    if (form != null)
                    {
                        form.Invoke((MethodInvoker)delegate
                        {
                            form.Refresh();
                            MessageBox.Show("Failed to initialize Http interface for camera ID " + cameraConfig.ID + " at IP " + cameraConfig.IP + ". Camera will be disabled.", @"Camera not responding");
                        });
                    }

                }
            }
        }

        /// <summary>
        /// Only commands whose type is PTZ and whose object is a PTZCommand are sent; anything else
        /// throws rather than returning false.
        /// </summary>
        public bool SendCommand(ICommand command)
        {
            if (command.CommandType == CommandType.PTZ && command is PTZCommand)
            {
                return SendPTZCommand(command as PTZCommand);
            }

            throw new Exception(
                String.Format(
                    "Command type '{0}' not currently supported or command data does not match type.",
                    command.CommandType));
        }

        /// <summary>
        /// Returns true once a request has been sent and answered. Returns false for a null
        /// command, a type with no case below, empty arguments or a disabled camera. An HTTP error
        /// such as a 401 surfaces as an exception from SendHttpRequest.
        /// </summary>
        private bool SendPTZCommand(PTZCommand ptzCommand)
        {
            if (ptzCommand == null)
            {
                return false;
            }

            StringBuilder builder = new StringBuilder(this.ptzUrl);
            string args = null;

            // TOUR_SAVE, PATTERN_SAVE, HOME, RELPAN and UNKNOWN have no case, so args stays null
            // for them.
            switch (ptzCommand.PtzType)
            {
                case PTZCommandType.MOVE_CONTINUOUS:
                    args = GetPTZArgs(ptzCommand);
                    break;
                case PTZCommandType.MOVE_ZOOM_STOP:
                    args = "continuouszoommove=0";
                    break;
                case PTZCommandType.MOVE_CONTINUOUS_STOP:
                    args = "continuouspantiltmove=0,0";
                    break;
                case PTZCommandType.PRESET_LOAD:
                    args = GetPresetCallArgs(ptzCommand);
                    break;
                case PTZCommandType.TOUR_LOAD:
                    args = GetTourCallArgs(ptzCommand);
                    break;
                case PTZCommandType.PATTERN_LOAD:
                    args = GetPatternCallArgs(ptzCommand);
                    break;
                case PTZCommandType.AUTO_SCAN:
                    args = GetAutoScanCallArgs(ptzCommand);
                    break;
                case PTZCommandType.PRESET_SAVE:
                    // Preset save uses a different CGI, so the base builder is replaced rather
                    // than appended to.
                    builder = new StringBuilder(String.Format(HTTP_PTZ_URL_STOREPRESET_FORMAT, cameraConfig.IP));
                    args = GetPresetStoreArgs(ptzCommand);
                    break;
            }

            // A MOVE_CONTINUOUS with no axis set yields an empty string here and sends nothing.
            if (!String.IsNullOrEmpty(args) && cameraConfig.CheckBox == "True")
            {
                SendHttpRequest(builder.Append(args).ToString(), cameraConfig.Username, cameraConfig.Password);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Joins the parts with '&amp;' in the order zoom, focus, then pan/tilt. For example, Zoom
        /// 0.3, Pan -0.02 and Tilt null give zoom 60 and a pan of -1 raised to -4, so the result is
        /// "continuouszoommove=60&amp;continuouspantiltmove=-4,0".
        /// </summary>
        private string GetPTZArgs(PTZCommand ptzCommand)
        {
            StringBuilder builder = new StringBuilder();

            int pan;
            float tilt;
            if (ptzCommand.Zoom != null)
            {
                // Overwrites the command's own Zoom with the scaled value, so the caller's object
                // holds 60 or -60 afterwards. A zero zoom is sent as 0, the same value
                // MOVE_ZOOM_STOP sends.
                if (ptzCommand.Zoom != 0 || !ptzCommand.Zoom.HasValue)
                {
                    ptzCommand.Zoom = (ptzCommand.Zoom > 0 ? 1 : -1) * ZOOM_MULT;
                }

                builder.Append(String.Format("continuouszoommove={0}", ptzCommand.Zoom));
            }

            if (ptzCommand.Focus != null)
            {
                if (ptzCommand.Focus != 0 || !ptzCommand.Focus.HasValue)
                {
                    // As with zoom, the command's Focus is overwritten in place.
                    ptzCommand.Focus = (ptzCommand.Focus > 0 ? 1 : -1) * FOCUS_MULT;
                }

                builder.Append(String.Format("{0}rfocus={1}", builder.Length > 0 ? "&" : "", ptzCommand.Focus));
            }

            if (ptzCommand.Pan != null || ptzCommand.Tilt != null)
            {
                // A command that carries only one of Pan and Tilt sends 0 for the other.
                pan = (int)((ptzCommand.Pan ?? 0) * PAN_TILT_MULT);
                // Nonzero speeds of magnitude 1 to 3 are raised to 4, so 0.05 × 50 = 2.5 truncates
                // to 2 and becomes 4. An input below 0.02 in magnitude truncates to 0 and stays 0.
                if (pan != 0 && pan > -4 && pan < 4)
                {
                    pan = pan < 0 ? -4 : 4;
                }

                // The value is truncated to int before it is stored in the float, so tilt is
                // always appended as a whole number.
                tilt = (int)((ptzCommand.Tilt ?? 0) * PAN_TILT_MULT);
                if (tilt != 0 && tilt > -4 && tilt < 4)
                {
                    tilt = tilt < 0 ? -4 : 4;
                }

                builder.Append(builder.Length > 0 ? "&" : "").Append("continuouspantiltmove=").Append(pan).Append(",").Append(tilt);
            }

            return builder.ToString();
        }

        private string GetPresetCallArgs(PTZCommand ptzCommand)
        {
            // A null GenericValue formats as nothing, giving "gotoserverpresetno=", which is still
            // non-empty and so is sent.
            return String.Format("gotoserverpresetno={0}", ptzCommand.GenericValue);
        }

        private string GetPresetStoreArgs(PTZCommand ptzCommand)
        {
            // The same number fills both the index and the name, so 7 gives "index=7&name=7".
            return String.Format("index={0}&name={0}", ptzCommand.GenericValue);
        }

        private string GetTourCallArgs(PTZCommand ptzCommand)
        {
            return String.Format("gotoserversequenceno={0}", ptzCommand.GenericValue);
        }

        private string GetPatternCallArgs(PTZCommand ptzCommand)
        {
            return String.Format("gotoserverautopan={0}", ptzCommand.GenericValue);
        }

        private string GetAutoScanCallArgs(PTZCommand ptzCommand)
        {
            return String.Format("setservercruise={0}", ptzCommand.GenericValue);
        }
        /// <summary>
        /// Sends one GET with no proxy and a 1 second timeout, and logs how long the response took.
        /// PreAuthenticate sends the credentials up front. A timeout or error status throws out of
        /// GetResponse to the caller, and closing the response frees the connection.
        /// </summary>
        public void SendHttpRequest(string url, string user, string password)
        {
            var request = WebRequest.Create(url) as HttpWebRequest;
            request.Proxy = null;
            request.Timeout = 1000;
            request.Method = "GET";
            request.Accept = "*/*";
            request.Credentials = new NetworkCredential(user, password);
            request.PreAuthenticate = true;


            var timer = new Stopwatch();
            timer.Start();

            var response = request.GetResponse();
            response.Close();

            timer.Stop();
            DirectPTZLog.AppLog.Debug(@"GetResponse() Took : " + timer.ElapsedMilliseconds + @" ms");
        

        }
        /// <summary>
        /// Dispose, Stop and Stop1 do nothing, since each request's response is already closed in
        /// SendHttpRequest.
        /// </summary>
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
