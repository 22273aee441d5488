namespace GarriTor.MP4Toolkit
{

    /// <summary>
    /// Values are sequential ordinals, not the four-character codes themselves. Because unkn is 0,
    /// default(BoxType) is unkn. Keep every number unique, since two names sharing a number compare
    /// equal.
    /// </summary>
    public enum BoxType : int
    {
        /* 
         * Private Boxes 
         */
        unkn = 0,

        /* 
         * ISO/IEC 14496-12:2004(E),ISO base media file format 
         */

        // object structure indication box
        ftyp = 1,
        pdin = 2,

        // container for the metadata
        moov = 3,
        mvhd = 4,
        trak = 5,
        tkhd = 6,
        tref = 7,
        edts = 8,
        elst = 9,
        mdia = 10,
        mdhd = 11,
        hdlr = 12,
        minf = 13,
        vmhd = 14,
        smhd = 15,
        hmhd = 16,
        nmhd = 17,
        dinf = 18,
        dref = 19,
        stbl = 20,
        stsd = 21,
        stts = 22,
        ctts = 23,
        stsc = 24,
        stsz = 25,
        stz2 = 26,
        stco = 27,
        co64 = 28,
        stss = 29,
        stsh = 30,
        padb = 31,
        stdp = 32,
        sdtp = 33,
        sbgp = 34,
        sgpd = 35,
        subs = 36,

        // mvex - entry for movie fragments
        mvex = 37,
        mehd = 38,
        trex = 39,

        // IPMP
        ipmc = 40,

        // movie fragments
        moof = 41,
        mfhd = 42,
        traf = 43,
        tfhd = 44,
        trun = 45,

        // movie fragment random access
        mfra = 46,
        tfra = 47,
        mfro = 48,

        // media data container
        mdat = 49,

        // 'free' space
        free = 50,
        skip = 51,

        //user data box
        udta = 52,

        // copyright
        cprt = 53,

        // meta box
        meta = 54,
        iloc = 55,
        ipro = 56,

        // protection scheme information
        sinf = 57,
        frma = 58,

        // IPMP format
        imif = 59,

        // scheme type
        schm = 60,

        // scheme information box
        schi = 61,

        // item information
        iinf = 62,
        xml = 63,

        bxml = 64,
        pitm = 65,

        cslg = 66,
        uuid = 67,

        /* 
         * ISO/IEC 14496-14, 2003 
         */

        // object descriptor container box
        iods = 68,

        /* 
         * 
         * ISO/IEC 14496-12:2004 
         * 
         */
        url = 69,
        urn = 70,

        /* 
         * ISO/IEC 14496-15 
         */
        avc1 = 71,

        avcC = 72, // avc segment config data

        /* 
         * ISO/IEC 14496-2004, 2004 
         */
        btrt = 73, // bitrate

        esds = 74,
        mp4a = 75,
        mp4v = 76,
        mp4s = 77,
        mp3 = 78,


        /* 
         * 3GPP TS 26.244 V5.5.0 (2003-06), Transparent end-to-end packet switched streaming service (PSS); 3GPP file format (3GP) 
         */

        // sample description boxes
        s263 = 79, // H263 sample description box
        d263 = 80, // h263 code config box

        // AMR/AMR-WB media
        samr = 81, // AMR sample description box
        damr = 82,// amr speific config info
        sawb = 83,
        sawp = 84, // AMR-WB+ sample description box
        dawp = 85, // AMR-WB+ specific config info

        // streaming
        rtp = 86,
        tims = 87,
        tsro = 88,
        snro = 89,

        /*
         * ISO/IEC 14496-12:2004(E),ISO base media file format
         */
        hnti = 90,
        sdp = 91,
        hint = 92,
        cdsc = 93,
        hind = 94,
        hinf = 95,
        trpy = 96,
        nump = 97,
        tpyl = 98,
        dmed = 99,
        dimm = 100,
        drep = 101,
        totl = 102,
        npck = 103,
        tpay = 104,
        tmin = 105,
        tmax = 106,
        pmax = 107,
        dmax = 108,
        maxr = 109,
        payt = 110,

        /*
         * ISO/IEC 14496-12:2004(E) 8.29
         */
        cmov = 111,
        dcom = 112,
        cmvd = 113,

        alis = 114,
        colr = 115,
        nulx = 116,
        wave = 117,
        tapt = 118,
        clef = 119,
        prof = 120,
        enof = 121,
        wide = 122,
    }

    /// <summary>
    /// From 5.2.1
    /// </summary>
    public enum H264NalType : byte
    {
        /// <summary>
        /// Values are the 5-bit nal_unit_type, taken from the low bits of the byte after a start
        /// code, e.g. 0x67 &amp; 0x1F = 7, an SPS. FindNextNal also returns 0 when no further start
        /// code exists.
        /// </summary>
        NAL_UT_RESERVED = 0,
        NAL_UT_SLICE = 1,
        NAL_UT_DPA = 2,
        NAL_UT_DPB = 3,
        NAL_UT_DPC = 4,
        NAL_UT_IDR_SLICE = 5,
        NAL_UT_SEI = 6,
        NAL_UT_SPS = 7,
        NAL_UT_PPS = 8,
        NAL_UT_PD = 9,
        NAL_UT_FD = 10,
        NAL_UT_SPS_EX = 13,
        NAL_UT_AUXILIARY = 19,
    }

    public enum HandlerType : int
    {
        Video,
        Sound,
        Hint,
        Meta,
        Unknown,
    }

    public enum StreamType : byte
    {
        /// <summary>
        /// Values fit in six bits, so 0x3F is the largest.
        /// </summary>
        Forbidden = 0x00,
        ObjectDescriptorStream = 0x01,
        ClockReferenceStream = 0x02, // Deprecated
        SceneDescription = 0x03,
        VisualStream = 0x04,
        AudioStream = 0x05,
        Mpeg7Stream = 0x06,
        IpmpStream = 0x07,
        ObjectContentInfoStream = 0x08,
        MPegJStream = 0x09,
        InteractionStream = 0x0A,
        IpmpToolStream = 0x0B,
        Reserved = 0x3F
    }

    public enum ObjectTypeId : byte
    {
        Forbidden = 0x00,
        Systems_14996_1_a = 0x01,
        Systems_14996_1_b = 0x02,
        InteractionStream = 0x03,
        Systems_14996_1_Bifs = 0x04,
        Systems_14996_1_Afx = 0x05,
        FontDataStream = 0x06,
        SynthesizedTextureStream = 0x07,
        StreamingTextStream = 0x08,

        Visual_14996_2 = 0x20,
        Visual_14996_10 = 0x21,
        ParameterSets_14996_10 = 0x22,

        Audio_14996_3 = 0x40,
        Reserved_Unspecified = 0xFF
    }
}
