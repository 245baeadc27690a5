/*
 * Drives a camera's pan, tilt and zoom through ONVIF SOAP services using WCF clients. Start
 * connects to the device service at the configured IP, finds the media and PTZ service addresses,
 * opens a client for each, picks the first media profile and first PTZ configuration, reads the
 * continuous velocity ranges, and keeps the tokens. SendCommand then turns PTZ commands into
 * either a stop or a continuous move, scaling input in -2..2 onto the camera's own range. Start
 * must succeed before SendCommand is called, because commands use the clients, tokens, options and
 * range that Start sets. Stop and Dispose close the clients in reverse order.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

using LandaTia.DirectPTZ.Commands;
using LandaTia.DirectPTZ.Configuration;
using LandaTia.DirectPTZ.Onvif.PTZ;

using DeviceManagement = LandaTia.DirectPTZ.Onvif.DeviceManagement;
using Media = LandaTia.DirectPTZ.Onvif.Media;

namespace LandaTia.DirectPTZ.Adapters.Cameras.Onvif
{
    public class OnvifCameraAdapter : ICameraAdapter
    {

        /// <summary>
        /// The configured IP replaces {0} as the URL authority, so a host:port value also works;
        /// the device service is reached over plain http at this fixed path.
        /// </summary>
        private const string ONVIF_SERVICE_URL_FORMAT = "http://{0}/onvif/device_service";

        /// <summary>
        /// Input bounds that ScaleValue maps from. Pan, Tilt and Zoom values are expected in -2..2,
        /// with 0 at the midpoint of the camera's range.
        /// </summary>
        private const float MIN_PTZ_VALUE = -2f;
        private const float MAX_PTZ_VALUE = 2f;

        private CameraConfig cameraConfig;
        private DeviceManagement.DeviceClient deviceClient;
        private Media.MediaClient mediaClient;
        private PTZClient ptzClient;
        private PTZConfigurationOptions ptzConfigOptions;
        /// <summary>
        /// Min and max of the first continuous pan/tilt and zoom velocity spaces, set in Start and
        /// read by ContinuousMove to scale each axis.
        /// </summary>
        private PTZRange ptzRange;

        // Since both device and camera are created and held onto we just need to hold onto the associated tokens
        // from the device for commands
        private string configToken;
        private string mediaToken;

        /// <summary>
        /// Only stores the settings. No network traffic happens until Start.
        /// </summary>
        public OnvifCameraAdapter(CameraConfig cameraConfig)
        {
            this.cameraConfig = cameraConfig;
        }

        /// <summary>
        /// Each step depends on the one before it: the device client supplies service addresses,
        /// the media client supplies the profile token, and the PTZ client supplies configuration
        /// options. Any failed check throws, which leaves the earlier clients open for Stop to
        /// close.
        /// </summary>
        public void Start()
        {
            var serviceUrl = new System.ServiceModel.EndpointAddress(String.Format(ONVIF_SERVICE_URL_FORMAT, cameraConfig.IP));

            // Each CustomBinding is built from a named binding entry in the application's WCF
            // configuration, so a missing entry throws here, before the try block.
            var deviceBinding = new CustomBinding("DeviceBinding");
            var mediaBinding = new CustomBinding("MediaBinding");
            var ptzBinding = new CustomBinding("PTZBinding");

            try
            {
                deviceClient = new DeviceManagement.DeviceClient(deviceBinding, serviceUrl);
                deviceClient.Endpoint.Behaviors.Add(new OnvifSecurityBehavior { Username = cameraConfig.Username, Password = cameraConfig.Password });
                deviceClient.Open();
                // The first real request to the camera. It sits inside the try so that a wrong IP
                // or an unreachable service is reported through the wrapped exception. Later
                // failures are not wrapped.
                deviceClient.GetSystemDateAndTime();
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("Failed to connect to ONVIF service for the camera at {0}.  ONVIF may not be available for this camera or the IP is incorrect.", cameraConfig.ID), e);
            }

            // Capabilities are asked for one category per call. Each result's XAddr is the address
            // of that service, which can differ from the device service URL.
            var media = deviceClient.GetCapabilities(new[] { DeviceManagement.CapabilityCategory.Media }).Media;
            var ptz = deviceClient.GetCapabilities(new[] { DeviceManagement.CapabilityCategory.PTZ }).PTZ;

            if (media == null || ptz == null || string.IsNullOrEmpty(media.XAddr) || string.IsNullOrEmpty(ptz.XAddr))
            {
                throw new Exception(String.Format("ONVIF Media and/or PTZ capabilities are not supported on the camera at {0}.", cameraConfig.IP));
            }

            mediaClient = new Media.MediaClient(mediaBinding, new System.ServiceModel.EndpointAddress(media.XAddr));
            mediaClient.Endpoint.Behaviors.Add(new OnvifSecurityBehavior { Username = cameraConfig.Username, Password = cameraConfig.Password });
            mediaClient.Open();
            // The profiles are needed because every later PTZ request names a media profile token,
            // not the PTZ configuration itself.
            var profiles = mediaClient.GetProfiles();

            if (profiles == null || profiles.Length == 0)
            {
                throw new Exception(String.Format("Failed to retrieve any ONVIF Media Profiles from the camera at {0}.", cameraConfig.IP));
            }

            // Only the first profile is used, whatever the others contain.
            var firstProfile = profiles[0];

            ptzClient = new PTZClient(ptzBinding, new System.ServiceModel.EndpointAddress(ptz.XAddr));
            ptzClient.Endpoint.Behaviors.Add(new OnvifSecurityBehavior { Username = cameraConfig.Username, Password = cameraConfig.Password });
            ptzClient.Open();
            var ptzConfigs = ptzClient.GetConfigurations();

            if (ptzConfigs == null || ptzConfigs.Length == 0)
            {
                throw new Exception(String.Format("Failed to retrieve any ONVIF PTZ Configurations from the camera at {0}.", cameraConfig.IP));
            }

            var firstConfig = ptzConfigs[0];

            // The options supply both the velocity ranges and the space URIs that ContinuousMove
            // puts on each velocity vector.
            ptzConfigOptions = ptzClient.GetConfigurationOptions(firstConfig.token);

            ptzRange = new PTZRange();
            // Only element 0 of each space array is read. A camera reporting no continuous
            // velocity space makes indexing throw here.
            ptzRange.minPan = ptzConfigOptions.Spaces.ContinuousPanTiltVelocitySpace[0].XRange.Min;
            ptzRange.maxPan = ptzConfigOptions.Spaces.ContinuousPanTiltVelocitySpace[0].XRange.Max;
            ptzRange.minTilt = ptzConfigOptions.Spaces.ContinuousPanTiltVelocitySpace[0].YRange.Min;
            ptzRange.maxTilt = ptzConfigOptions.Spaces.ContinuousPanTiltVelocitySpace[0].YRange.Max;
            ptzRange.minZoom = ptzConfigOptions.Spaces.ContinuousZoomVelocitySpace[0].XRange.Min;
            ptzRange.maxZoom = ptzConfigOptions.Spaces.ContinuousZoomVelocitySpace[0].XRange.Max;

            // PTZ requests go through the profile token, so the chosen configuration is added to
            // the profile when the profile has none or holds a different one. When the tokens
            // already match, no call is made.
            if (firstProfile.PTZConfiguration == null || firstProfile.PTZConfiguration.token != firstConfig.token)
            {
                mediaClient.AddPTZConfiguration(firstProfile.token, firstConfig.token);
            }

            configToken = firstConfig.token;
            mediaToken = firstProfile.token;
        }

        /// <summary>
        /// Runs the same sequence as Start and overwrites the same fields.
        /// </summary>
        public void Start1()
        {
            var serviceUrl = new System.ServiceModel.EndpointAddress(String.Format(ONVIF_SERVICE_URL_FORMAT, cameraConfig.IP));

            var deviceBinding = new CustomBinding("DeviceBinding");
            var mediaBinding = new CustomBinding("MediaBinding");
            var ptzBinding = new CustomBinding("PTZBinding");

            try
            {
                deviceClient = new DeviceManagement.DeviceClient(deviceBinding, serviceUrl);
                deviceClient.Endpoint.Behaviors.Add(new OnvifSecurityBehavior { Username = cameraConfig.Username, Password = cameraConfig.Password });
                deviceClient.Open();
                deviceClient.GetSystemDateAndTime();
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("Failed to connect to ONVIF service for the camera at {0}.  ONVIF may not be available for this camera or the IP is incorrect.", cameraConfig.ID), e);
            }

            var media = deviceClient.GetCapabilities(new[] { DeviceManagement.CapabilityCategory.Media }).Media;
            var ptz = deviceClient.GetCapabilities(new[] { DeviceManagement.CapabilityCategory.PTZ }).PTZ;

            if (media == null || ptz == null || string.IsNullOrEmpty(media.XAddr) || string.IsNullOrEmpty(ptz.XAddr))
            {
                throw new Exception(String.Format("ONVIF Media and/or PTZ capabilities are not supported on the camera at {0}.", cameraConfig.IP));
            }

            mediaClient = new Media.MediaClient(mediaBinding, new System.ServiceModel.EndpointAddress(media.XAddr));
            mediaClient.Endpoint.Behaviors.Add(new OnvifSecurityBehavior { Username = cameraConfig.Username, Password = cameraConfig.Password });
            mediaClient.Open();
            var profiles = mediaClient.GetProfiles();

            if (profiles == null || profiles.Length == 0)
            {
                throw new Exception(String.Format("Failed to retrieve any ONVIF Media Profiles from the camera at {0}.", cameraConfig.IP));
            }

            var firstProfile = profiles[0];

            ptzClient = new PTZClient(ptzBinding, new System.ServiceModel.EndpointAddress(ptz.XAddr));
            ptzClient.Endpoint.Behaviors.Add(new OnvifSecurityBehavior { Username = cameraConfig.Username, Password = cameraConfig.Password });
            ptzClient.Open();
            var ptzConfigs = ptzClient.GetConfigurations();

            if (ptzConfigs == null || ptzConfigs.Length == 0)
            {
                throw new Exception(String.Format("Failed to retrieve any ONVIF PTZ Configurations from the camera at {0}.", cameraConfig.IP));
            }

            var firstConfig = ptzConfigs[0];

            ptzConfigOptions = ptzClient.GetConfigurationOptions(firstConfig.token);

            ptzRange = new PTZRange();
            ptzRange.minPan = ptzConfigOptions.Spaces.ContinuousPanTiltVelocitySpace[0].XRange.Min;
            ptzRange.maxPan = ptzConfigOptions.Spaces.ContinuousPanTiltVelocitySpace[0].XRange.Max;
            ptzRange.minTilt = ptzConfigOptions.Spaces.ContinuousPanTiltVelocitySpace[0].YRange.Min;
            ptzRange.maxTilt = ptzConfigOptions.Spaces.ContinuousPanTiltVelocitySpace[0].YRange.Max;
            ptzRange.minZoom = ptzConfigOptions.Spaces.ContinuousZoomVelocitySpace[0].XRange.Min;
            ptzRange.maxZoom = ptzConfigOptions.Spaces.ContinuousZoomVelocitySpace[0].XRange.Max;

            if (firstProfile.PTZConfiguration == null || firstProfile.PTZConfiguration.token != firstConfig.token)
            {
                mediaClient.AddPTZConfiguration(firstProfile.token, firstConfig.token);
            }

            configToken = firstConfig.token;
            mediaToken = firstProfile.token;
        }

        /// <summary>
        /// Closes the clients in the reverse order of opening. A client that was never created is
        /// null and skipped, and one that a failed call left faulted is aborted, so this can run
        /// after a Start that failed partway.
        /// </summary>
        public void Stop()
        {
            if (ptzClient != null)
            {
                Close(ptzClient);
            }
            if (mediaClient != null)
            {
                Close(mediaClient);
            }
            if (deviceClient != null)
            {
                Close(deviceClient);
            }
        }

        /// <summary>
        /// Takes the same steps as Stop against the same fields.
        /// </summary>
        public void Stop1()
        {
            if (ptzClient != null)
            {
                Close(ptzClient);
            }
            if (mediaClient != null)
            {
                Close(mediaClient);
            }
            if (deviceClient != null)
            {
                Close(deviceClient);
            }
        }

        /// <summary>
        /// Closes a client, or aborts it when its channel is faulted, because Close throws then.
        /// </summary>
        private static void Close(ICommunicationObject client)
        {
            // Aborting instead of closing avoids the exception Close raises on a faulted channel.
            if (client.State == CommunicationState.Faulted)
            {
                client.Abort();
            }
            else
            {
                client.Close();
            }
        }

        /// <summary>
        /// Only CommandType.PTZ is handled. Every other type throws rather than returning false.
        /// </summary>
        public bool SendCommand(ICommand command)
        {
            switch (command.CommandType)
            {
                case CommandType.PTZ:
                    return SendPTZCommand(command as PTZCommand);
                default:
                    throw new Exception(String.Format("Command type '{0}' not currently supported or command data does not match type.", command.CommandType.ToString()));
            }
        }

        /// <summary>
        /// Returns true when the request was sent and false for PTZ types not handled here. Errors
        /// from the camera surface as exceptions from the client call.
        /// </summary>
        private bool SendPTZCommand(PTZCommand ptzCommand)
        {
            switch (ptzCommand.PtzType)
            {
                case PTZCommandType.MOVE_CONTINUOUS_STOP:
                    {
                        // Both flags are true, so pan/tilt and zoom movement stop together.
                        ptzClient.Stop(mediaToken, true, true);
                        return true;
                    }
                case PTZCommandType.MOVE_CONTINUOUS:
                    {
                        ContinuousMove(ptzCommand, ptzClient, configToken, mediaToken);
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// Builds one velocity for all three axes. The space URIs come from the same first spaces
        /// the range was read from, so the scaled values match the units the camera expects.
        /// </summary>
        private void ContinuousMove(PTZCommand ptzCommand, PTZClient ptzClient, string configToken, string mediaToken)
        {
            var velocity = new PTZSpeed();
            velocity.PanTilt = new Vector2D();
            velocity.PanTilt.space = ptzConfigOptions.Spaces.ContinuousPanTiltVelocitySpace[0].URI;
            velocity.Zoom = new Vector1D();
            velocity.Zoom.space = ptzConfigOptions.Spaces.ContinuousZoomVelocitySpace[0].URI;

            // An axis whose command value is null is left unset on the velocity object rather than
            // scaled.
            if (ptzCommand.Pan != null)
            {
                velocity.PanTilt.x = ScaleValue(ptzRange.minPan, ptzRange.maxPan, ptzCommand.Pan.Value);
            }
            if (ptzCommand.Tilt != null)
            {
                velocity.PanTilt.y = ScaleValue(ptzRange.minTilt, ptzRange.maxTilt, ptzCommand.Tilt.Value);
            }
            if (ptzCommand.Zoom != null)
            {
                velocity.Zoom.x = ScaleValue(ptzRange.minZoom, ptzRange.maxZoom, ptzCommand.Zoom.Value);
            }

            // No timeout is passed, so the move keeps going as the camera decides until a
            // MOVE_CONTINUOUS_STOP command arrives.
            ptzClient.ContinuousMove(mediaToken, velocity, null);
        }

        /// <summary>
        /// Linear map from -2..2 onto scaleMin..scaleMax. For example, with a range of -1..1 and
        /// value 1: scaleRange 2, valueRange 4, then 2 * (1 - -2) / 4 + -1 = 0.5. A value of 0
        /// gives 0, and -2 gives -1.
        /// </summary>
        private float ScaleValue(float scaleMin, float scaleMax, float value)
        {
            float scaleRange = scaleMax - scaleMin;
            float valueRange = (MAX_PTZ_VALUE - MIN_PTZ_VALUE);

            // Nothing is clamped. Input outside -2..2 maps outside the camera's range; with the
            // same example, 3 gives 1.5.
            return scaleRange * (value - MIN_PTZ_VALUE) / valueRange + scaleMin;
        }

        /// <summary>
        /// Releases the clients through Stop, which skips any client that was never created.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Value type holding plain copies of the limits, so Start replaces the whole set at once.
        /// </summary>
        private struct PTZRange
        {
            public float minPan;
            public float maxPan;
            public float minTilt;
            public float maxTilt;
            public float minZoom;
            public float maxZoom;
        }

    }
}
