namespace GarriTor.MP4Toolkit
{
    using System;
    using System.Collections.Generic; 

    public class TrackFragmentRandomAccessBox : FullBox
    {
        public List<TrackFragmentRandomAccessEntry> TrackFragmentRandomAccessEntries;
       
        private MediaHeaderBox mediaHeader;

        public UInt32 TrackID; //aligned(8) unsigned int(32) track_ID;
        /// <summary>
        /// Each length field holds a 2-bit code from 0 to 3. The field it describes is that many
        /// bytes plus one, so 3 means 4 bytes.
        /// </summary>
        public int LengthSizeOfTrafNumber; //unsigned int(26) reserved = 0;unsigned int(2) length_size_of_traf_num;
        public int LengthSizeOfTranNumber; //unsigned int(26) reserved = 0;unsigned int(2) length_size_of_trun_num;
        public int LengthSizeOfSampleNumber; //unsigned int(26) reserved = 0;unsigned int(2) length_size_of_sample_num;
    }
}
