using System;

namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// One row of the box mapping: the four-character code and the class that reads the box.
    /// </summary>
    public class BoxHeaderEntry
    {
        public uint ValueType;
        public Type ObjectTypeID;

        public BoxHeaderEntry(uint valueType, Type objectTypeID)
        {
            ValueType = valueType;
            ObjectTypeID = objectTypeID;
        }
    }
}
