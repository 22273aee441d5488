/*
 * Two enums assign fixed integer codes to bitrate-mode and stereo-channel-mode choices.
 */
using System.Text;

namespace GarriTor.Encoder
{
    public enum BitrateModes
    {
        VARIABLE_BITRATE = 1,
        CONSTANT_BITRATE = 0,
    }

    public enum StereoModes
    {
        MID_SIDE_STEREO = 3,
        JOINT_STEREO = 2,
        LEFT_RIGHT_STEREO = 1,
        MONO = 0,
    }
}
