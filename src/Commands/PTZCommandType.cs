/*
 * PTZ operations a command can request; camera adapters return false for types they don't handle.
 */
namespace LandaTia.DirectPTZ.Commands
{
    public enum PTZCommandType
    {
        MOVE_CONTINUOUS,
        MOVE_CONTINUOUS_STOP,
        MOVE_ZOOM_STOP,
        PRESET_LOAD,
        PRESET_SAVE,
        TOUR_LOAD,
        TOUR_SAVE,
        PATTERN_LOAD,
        PATTERN_SAVE,
        AUTO_SCAN,
        HOME,
        RELPAN,
        UNKNOWN
    }
}
