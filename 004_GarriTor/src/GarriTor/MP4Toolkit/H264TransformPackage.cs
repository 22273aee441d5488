/*
 * Groups a MediaPackage frame with two byte arrays, sps and pps.
 */
using System;
using GarriTor;

namespace GarriTor.MP4Toolkit
{
    public class H264TransformPackage
    {
        public MediaPackage frameData;
        public Byte[] sps;
        public Byte[] pps;
    }
}
