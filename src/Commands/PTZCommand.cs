using System;

namespace LandaTia.DirectPTZ.Commands
{
    /// <summary>
    /// Indicates command type.
    /// </summary>
    public enum PTZCommandType1
    {
        /// <summary>
        /// Absolute positioning command in normalized coordinates.
        /// </summary>
        AbsoluteMove = 0,

        /// <summary>
        /// Relative positioning command in normaled coordinates.
        /// </summary>
        RelativeMove,

        /// <summary>
        /// Continuous positioning command in normaled coordinates.
        /// </summary>
        ContinuousMove,

        /// <summary>
        /// Preset navigation command with a normalized index (clamped to [0, 255]).
        /// </summary>
        PresetNav,

        /// <summary>
        /// Preset clear command with a normalized index (clamped to [0, 255]).
        /// </summary>
        PresetClear,

        /// <summary>
        /// Preset store command with a normalized indexed (clamped to [0, 255]).
        /// </summary>
        PresetStore,

        /// <summary>
        /// Command manufacturer- or interface-specific home command.
        /// </summary>
        Home,

        /// <summary>
        /// Causes camera to stop PT&Z movements that are currently in progress.
        /// </summary>
        Stop,
    }

    /// <summary>
    /// Represents a command for a ptz camera.
    /// </summary>
    public class PTZCommand : ICommand
    {
        /// <summary>
        /// Initializes a new PTZCommand.
        /// </summary>
        public PTZCommand()
        {
            // Null marks an axis as not being sent. Scaling keeps it null, and validation skips
            // it.
            this.Pan = this.Tilt = this.Zoom = this.Focus = null;
        }

        /// <summary>
        /// Gets the CommandType of this command.
        /// </summary>
        public CommandType CommandType
        {
            get { return CommandType.PTZ; }
        }

        /// <summary>
        /// Gets and Sets the CameraID associated 
        /// with this command.
        /// </summary>
        public string CameraID
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and Sets the byte contents of this 
        /// command.
        /// </summary>
        public byte[] Bytes
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets the type of command to be sent.
        /// </summary>
        public PTZCommandType PtzType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets the generic value to be sent with the command.
        /// </summary>
        public float? GenericValue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets a normalized (if applicable) pan value.
        /// Specified range is [-1.0,1.0].
        /// </summary>
        public float? Pan
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets a normalized (if applicable) tilt value.
        /// Specified range is [-1.0,1.0].
        /// </summary>
        public float? Tilt
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets a normalized (if applicable) zoom value.
        /// Specified range is [-1.0,1.0].
        /// </summary>
        public float? Zoom
        {
            get;
           set;
        }

        /// <summary>
        /// Gets and sets a normalized (if applicable) focus value.
        /// Specified range is [-1.0,1.0]
        /// </summary>
        public float? Focus
        {
            get;
            set;
        }

        /// <summary>
        /// Indicates whether this PTZCommand has valid data.
        /// </summary>
        public bool HasPTZValues
        {
            get
            {
                return (this.Pan != null || this.Tilt != null || this.Zoom != null || this.Focus != null);
            }
        }

        /// <summary>
        /// Validates normalized pan, tilt, zoom, and focus values to
        /// insure that all values are within the acceptable range.
        /// Acceptable range is [-1.0,1.0].
        /// </summary>
        /// <returns>True if all non-null values are within range, false otherwise.</returns>
        public bool ValidateValues()
        {
            // A lifted comparison against null is false, so the null checks are redundant, and a
            // null axis always passes.
            if ((this.Pan < -1.0f && this.Pan != null) || (this.Pan > 1.0f && this.Pan != null))
            {
                return false;
            }

            if ((this.Tilt < -1.0f && this.Tilt != null) || (this.Tilt > 1.0f && this.Tilt != null))
            {
                return false;
            }

            if ((this.Zoom < -1.0f && this.Zoom != null) || (this.Zoom > 1.0f && this.Zoom != null))
            {
                return false;
            }

            if ((this.Focus < -1.0f && this.Focus != null) || (this.Focus > 1.0f && this.Focus != null))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets a string representing this command.
        /// </summary>
        /// <returns>A string representing this command.</returns>
        public override string ToString()
        {
            // Focus and PtzType are not included in this text.
            return String.Format("PTZ Command\nCameraID: {0}\nGeneric Value: {1}\nPan: {2}\nTilt: {3}\nZoom: {4}",
                this.CameraID,
                this.GenericValue != null ? this.GenericValue.Value.ToString() : "null",
                this.Pan != null ? this.Pan.Value.ToString() : "null",
                this.Tilt != null ? this.Tilt.Value.ToString() : "null",
                this.Zoom != null ? this.Zoom.Value.ToString() : "null");
        }

        /// <summary>
        /// Performs equality testing.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        /// <returns>True if the object is equal to this, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            PTZCommand ptzcompare = obj as PTZCommand;
            if (ptzcompare == null)
            {
                return false;
            }

            // Nullable == counts two nulls as equal and null versus a value as unequal. Bytes is
            // not compared, so commands with the same values but different raw packets are treated
            // as duplicates.
            if (this.CameraID == ptzcompare.CameraID
                && this.PtzType == ptzcompare.PtzType
                && this.GenericValue == ptzcompare.GenericValue
                && this.Pan == ptzcompare.Pan
                && this.Tilt == ptzcompare.Tilt
                && this.Zoom == ptzcompare.Zoom
                && this.Focus == ptzcompare.Focus)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets a hash code representing this instance.
        /// </summary>
        /// <returns>A hash code representing this instance.</returns>
        public override int GetHashCode()
        {
            // The hash uses only CameraID and PtzType, which is consistent with Equals because
            // equal commands share both. A null CameraID counts as 0.
            int hashcode = (this.CameraID == null ? 0 : this.CameraID.GetHashCode()) + this.PtzType.GetHashCode();
            return hashcode;
        }
    }
}
