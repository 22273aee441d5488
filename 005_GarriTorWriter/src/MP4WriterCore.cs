using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using GarriTor;
using GarriTor.MP4Toolkit;

namespace Writer
{
    // The writer core behind GarriTor.Writer.MP4Writer: a block of unmanaged memory holding a handle
    // to the managed state of one file.
    public struct MP4Writer
    {
        public IntPtr state;
    }

    // The file, its tracks and the boxes around them.
    internal class MP4WriterState
    {
        public string filename;
        public List<TrackInfo> trackInfos = new List<TrackInfo>();
        public List<MP4Track> tracks = new List<MP4Track>();
        public List<bool> ended = new List<bool>();
        public FileStream fs;
        public MP4StreamWriter writer;
        public long mdatStart;
        public MovieHeaderBox mvhd;
    }
}

// Entry points of the writer core: new/delete allocate its memory, Construct/Destroy construct and
// destroy it, Init initializes the file, EndTrack ends a track; SetFilename/GetFilename set and get
// the filename, AddTrack adds a track and WritePackage writes a package.
public static unsafe class MP4WriterCore
{
    public static void* @new(ulong size)
    {
        return (void*)Marshal.AllocHGlobal((IntPtr)(long)size);
    }

    public static void delete(void* memory)
    {
        Marshal.FreeHGlobal((IntPtr)memory);
    }

    static Writer.MP4WriterState State(Writer.MP4Writer* writer)
    {
        return (Writer.MP4WriterState)GCHandle.FromIntPtr(writer->state).Target;
    }

    public static Writer.MP4Writer* Construct(Writer.MP4Writer* writer)
    {
        writer->state = GCHandle.ToIntPtr(GCHandle.Alloc(new Writer.MP4WriterState()));
        return writer;
    }

    // Finishes a file still open, then frees the state.
    public static void Destroy(Writer.MP4Writer* writer)
    {
        Finish(State(writer));
        GCHandle.FromIntPtr(writer->state).Free();
        writer->state = IntPtr.Zero;
    }

    public static void SetFilename(Writer.MP4Writer* writer, string filename)
    {
        State(writer).filename = filename;
    }

    public static string GetFilename(Writer.MP4Writer* writer)
    {
        return State(writer).filename;
    }

    public static TrackInfo AddTrack(Writer.MP4Writer* writer, TrackInfo track)
    {
        Writer.MP4WriterState s = State(writer);
        s.trackInfos.Add(track);
        track.TrackNumber = (uint)s.trackInfos.Count;
        return track;
    }

    // Creates the file: ftyp, the mdat header (its size is patched at the end) and a track for each
    // added track.
    public static bool Init(Writer.MP4Writer* writer)
    {
        Writer.MP4WriterState s = State(writer);
        s.fs = new FileStream(s.filename, FileMode.Create);
        s.writer = new MP4StreamWriter(s.fs);

        FileTypeBox ftyp = new FileTypeBox();
        ftyp.Major_Brand = "isom";
        ftyp.Compatible_Brands.AddRange(new string[] { "isom", "iso2", "avc1", "mp41" });
        s.writer.ReadFrom(ftyp.WriteBox(new MP4StreamWriter()));

        s.mdatStart = s.fs.Position;
        s.writer.WriteUint(0);
        s.writer.WriteString("mdat", 4);

        Box moov = new Box(BoxType.moov);
        s.mvhd = new MovieHeaderBox();
        moov.AddChild(s.mvhd);
        foreach (TrackInfo info in s.trackInfos)
        {
            MP4Track track = new MP4Track(info.TrackNumber, 0, 0);
            moov.AddChild(track.CreateTrack(info));
            s.tracks.Add(track);
            s.ended.Add(false);
        }
        s.mvhd.NextTrackID = (uint)s.tracks.Count + 1;
        return true;
    }

    public static bool WritePackage(Writer.MP4Writer* writer, uint trackNumber, MediaPackage mediaPack)
    {
        Writer.MP4WriterState s = State(writer);
        return s.tracks[(int)trackNumber - 1].WriteSample(s.writer, mediaPack);
    }

    // Writes the track's remaining samples; once every track has ended the file is finished.
    public static void EndTrack(Writer.MP4Writer* writer, uint trackNumber)
    {
        Writer.MP4WriterState s = State(writer);
        s.tracks[(int)trackNumber - 1].CommitRemainingSamples(s.writer);
        s.ended[(int)trackNumber - 1] = true;
        if (!s.ended.Contains(false))
        {
            Finish(s);
        }
    }

    // Patches the mdat size and writes moov: mvhd and each track's trak.
    static void Finish(Writer.MP4WriterState s)
    {
        if (s.fs == null)
        {
            return;
        }
        for (int i = 0; i < s.tracks.Count; i++)
        {
            if (!s.ended[i])
            {
                s.tracks[i].CommitRemainingSamples(s.writer);
            }
        }

        long end = s.fs.Position;
        s.fs.Position = s.mdatStart;
        s.writer.WriteUint((uint)(end - s.mdatStart));
        s.fs.Position = end;

        foreach (MP4Track track in s.tracks)
        {
            if (track.GetTrackDuration() > s.mvhd.Duration)
            {
                s.mvhd.Duration = track.GetTrackDuration();
            }
        }
        MP4StreamWriter moov = s.mvhd.WriteBox(new MP4StreamWriter());
        foreach (MP4Track track in s.tracks)
        {
            track.WriteFinal(moov);
        }
        s.writer.ReadFrom(new Box(BoxType.moov).WriteBox(moov));

        s.fs.Close();
        s.fs = null;
    }
}
