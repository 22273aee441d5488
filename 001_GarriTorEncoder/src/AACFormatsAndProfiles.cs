/*
 * Defines numbered options for an AAC stream's container format and profile.
 */
using System.Text;

namespace GarriTor.Encoder
{
    public enum AACFormats
    {
        ADTS = 0,
        ADIF = 1,
    }

    public enum AACProfiles
    {
        /// <summary>
        /// Profile values start at one, unlike the format values.
        /// </summary>
        MAIN = 1,
        LC = 2,
        SRS = 3,
        LTP = 4
    }
}
