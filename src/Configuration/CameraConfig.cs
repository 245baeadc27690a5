namespace LandaTia.DirectPTZ.Configuration
{
    /// <summary>
    /// One camera row of the settings: LoadConfig fills it from a cam= line, the main window edits
    /// it, and the camera adapters read it. CheckBox "True" enables the camera.
    /// </summary>
    public class CameraConfig
    {
        public string CheckBox { get; set; }

        public string ID { get; set; }

        public string IP { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Interface { get; set; }
    }
}
