/*
 * Wraps one MP4 track for both reading and writing. For reading, the constructor that takes a
 * TrackBox looks up the sample-table boxes and the sample entry, and FillTrackInfo turns them into
 * a TrackInfo. GetNextSample then walks the samples in order, starting from CurrentSampleNumber,
 * and SeekToTimePosition can move that index. For writing, CreateTrack(TrackInfo) builds a fresh
 * box tree and chunk writer, so it must run before WriteSample. WriteSample pulls codec
 * configuration out of the incoming packets, and CommitRemainingSamples and WriteFinal then flush
 * the chunk data and serialize the finished track box.
 */
namespace GarriTor.MP4Toolkit
{
	#region Using Directives

	using System;
	using System.Linq;

	#endregion Using Directives

	/// <summary>
	/// MP4 Track
	/// </summary>
	public class MP4Track
	{
		/// <summary>
		/// Track status.
		/// </summary>
		public TrackStatus TrackStatus = TrackStatus.Prepared;

		/// <summary>
		/// The track info.
		/// </summary>
		public TrackInfo trackInfo;

		/// <summary>
		/// The current sample number.
		/// </summary>
		public ulong CurrentSampleNumber;

		/// <summary>
		/// The track number.
		/// </summary>
		public uint TrackNumber;

		/// <summary>
		/// The box version.
		/// </summary>
		public byte BoxVersion;

		/// <summary>
		/// The box flags.
		/// </summary>
		public uint BoxFlags;

		/// <summary>
		/// Source of every other box lookup: parsed from the file on the read path, and built by
		/// CreateTrack(TrackInfo) on the write path.
		/// </summary>
		private TrackBox trackBox;

		private ChunkOffsetBox chunkOffsetBox;

		private TimeToSampleBox timeToSampleBox;

		private SampleToChunkBox sampleToChunkBox;

		private SampleSizeBox sizeSampleBox;

		/// <summary>
		/// Holds the codec sample entry; on the write path the Create*Track builders assign it so
		/// that ReadConfigurationInfo can later fill in its decoder configuration.
		/// </summary>
		private SampleEntry sampleDescriptionEntry;

		/// <summary>
		/// Chunk writer used only on the write path; it exists only after CreateTrack(TrackInfo)
		/// has run.
		/// </summary>
		private MP4Chunk chunk;

		/// <summary>
		/// Reader used by GetNextSample to fetch sample bytes; it is set only by the read-path
		/// constructor.
		/// </summary>
		private MP4StreamReader sr;

		/// <summary>
		/// The transform data.
		/// </summary>
		private H264Transform transformData;

		/// <summary>
		/// The aac transform.
		/// </summary>
		private AACTransform aacTransform;

		/// <summary>
		/// Initializes a new instance of the <see cref="GarriTor.MP4Toolkit.MP4Track"/> class.
		/// </summary>
		/// <param name="TrackNumber">Track number.</param>
		/// <param name="BoxVersion">Box version.</param>
		/// <param name="BoxFlags">Box flags.</param>
		public MP4Track(uint TrackNumber, byte BoxVersion, uint BoxFlags)
		{
			// Write-path constructor: the version and flags given here are passed to every full
			// box that CreateTrack builds.
			this.TrackNumber = TrackNumber;
			this.BoxVersion = BoxVersion;
			this.BoxFlags = BoxFlags;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="GarriTor.MP4Toolkit.MP4Track"/> class.
		/// </summary>
		/// <param name="track"> Track.</param>
		/// <param name="TrackNumber"> Track number.</param>
		/// <param name="sr"> Mp4 reader.</param>
		public MP4Track(TrackBox track, uint TrackNumber, MP4StreamReader sr)
		{
			this.TrackNumber = TrackNumber;
			this.trackBox = track;
			this.sr = sr;

			// Looks up the sample entry and the four sample-table boxes once, so that
			// GetNextSample does not have to search the tree for each sample.
			sampleDescriptionEntry = track.FindChildFullSubClassed<SampleEntry>();
			chunkOffsetBox = track.FindChildFull<ChunkOffsetBox>();
			timeToSampleBox = track.FindChildFull<TimeToSampleBox>();
			sampleToChunkBox = track.FindChildFull<SampleToChunkBox>();
			sizeSampleBox = track.FindChildFull<SampleSizeBox>();
			// Runs last because it depends on the sample entry found just above; if that entry is
			// missing, trackInfo stays null.
			FillTrackInfo();
		}
  
		/// <summary>
		/// Fill the track info.
		/// </summary>
		public bool FillTrackInfo()
		{

			// Without a sample entry the track cannot be classified, so the method returns false
			// and leaves trackInfo unchanged.
			if (sampleDescriptionEntry != null)
			{
				trackInfo = new TrackInfo();
				trackInfo.TrackNumber = TrackNumber;
				// The track header supplies the duration, in seconds, for every audio and video
				// case below.
				TrackHeaderBox thd = trackBox.FindChildFull<TrackHeaderBox>();

				switch (sampleDescriptionEntry.Type)
				{
					case BoxType.mp3:
						MP3AudioSampleEntry mp3s = sampleDescriptionEntry as MP3AudioSampleEntry;
						trackInfo.TrackCategory = TrackCategories.Audio;
						trackInfo.TrackType = TrackTypes.MP3;
						trackInfo.Audio = new AudioTrack();
						trackInfo.Audio.Channels = mp3s.ChannelCount;
						trackInfo.Audio.SampleFrequency = (int)mp3s.SampleRate;
						trackInfo.Audio.BitsPerSample = mp3s.SampleSize;
						trackInfo.Audio.Duration = thd.Duration.TotalSeconds;
						break;
					case BoxType.mp4a:
						trackInfo.TrackCategory = TrackCategories.Audio;
						trackInfo.Audio = new AudioTrack();
						MP4AudioSampleEntry mp4as = sampleDescriptionEntry as MP4AudioSampleEntry;
						trackInfo.TrackType = TrackTypes.AAC;
						trackInfo.Audio.Channels = mp4as.ChannelCount;
						trackInfo.Audio.SampleFrequency = (int)mp4as.SampleRate;
						trackInfo.Audio.BitsPerSample = mp4as.SampleSize;
						trackInfo.Audio.Duration = thd.Duration.TotalSeconds;

						// The MP4 audio entry carries its decoder configuration inside an ES
						// descriptor, which sits in a DecoderConfigDescriptor and then a
						// DecoderSpecificInfo.
						ESDBox esDescBox = mp4as.FindChild<ESDBox>();

						DecoderConfigDescriptor dcd = esDescBox.ES.FindChildAll<DecoderConfigDescriptor>();
						DecoderSpecificInfo dsi = dcd.FindChildAll<DecoderSpecificInfo>();

						if (dsi != null)
						{
							trackInfo.Audio.DecoderData = dsi.Buffer;
						}

						// Replaces the channel count from the sample entry with the one encoded in
						// the decoder configuration, but only when at least two bytes are present.
						if (trackInfo.Audio.DecoderData != null && trackInfo.Audio.DecoderData.Length >= 2)
						{
							// Joins the first two bytes into 16 bits and takes bits 3 to 6, the
							// channel configuration field of the AAC configuration; for example,
							// bytes 0x12 0x10 give 0x1210, which shifted right by 3 is 0x242, and
							// masking with 0x0F leaves 2 channels.
							ushort audioConfig = (ushort)(trackInfo.Audio.DecoderData[0] << 8 | trackInfo.Audio.DecoderData[1]);
							trackInfo.Audio.Channels = (audioConfig >> 3) & 0x0F;
						}
						break;
					case BoxType.mp4v:
						
						trackInfo.TrackCategory = TrackCategories.Video;
						trackInfo.Video = new VideoTrack();
						MP4VisualSampleEntry mp4vsv = sampleDescriptionEntry as MP4VisualSampleEntry;
						trackInfo.TrackType = TrackTypes.MP4V;
						trackInfo.Video.Bitrate = 0;
						trackInfo.Video.Width = mp4vsv.Width;
						trackInfo.Video.Height = mp4vsv.Height;
						SampleSizeBox stsz_2 = trackBox.FindChildFull<SampleSizeBox>();
						// Estimates frames per second as the number of sample-size entries divided
						// by the duration in seconds; for example, 250 samples over 10 s gives 25.
						trackInfo.Video.Framerate = stsz_2.EntrySize.LongCount() / thd.Duration.TotalSeconds;
						trackInfo.Video.Duration = thd.Duration.TotalSeconds;

						ESDBox esDescBox2 = mp4vsv.FindChild<ESDBox>();

						DecoderConfigDescriptor dcd2 = esDescBox2.ES.FindChildAll<DecoderConfigDescriptor>();
						DecoderSpecificInfo dsi2 = dcd2.FindChildAll<DecoderSpecificInfo>();

						if (dsi2 != null)
						{
							trackInfo.Video.DecoderData = dsi2.Buffer;
						}
						break;
					case BoxType.s263:
						trackInfo.TrackCategory = TrackCategories.Video;
						trackInfo.Video = new VideoTrack();
						H263VisualSampleEntry s263 = sampleDescriptionEntry as H263VisualSampleEntry;
						trackInfo.TrackType = TrackTypes.H263;
						trackInfo.Video.Bitrate = 0;
						trackInfo.Video.Width = s263.Width;
						trackInfo.Video.Height = s263.Height;
						SampleSizeBox stsz_3 = trackBox.FindChildFull<SampleSizeBox>();
						trackInfo.Video.Framerate = stsz_3.EntrySize.LongCount() / thd.Duration.TotalSeconds;
						trackInfo.Video.Duration = thd.Duration.TotalSeconds;

						break;
					case BoxType.avc1:
						trackInfo.TrackCategory = TrackCategories.Video;
						trackInfo.Video = new VideoTrack();
						AVC1VisualSampleEntry   avc1 = sampleDescriptionEntry as AVC1VisualSampleEntry;
						trackInfo.TrackType = TrackTypes.H264;
						trackInfo.Video.Bitrate = 0;
						trackInfo.Video.Width = avc1.Width;
						trackInfo.Video.Height = avc1.Height;
						
						SampleSizeBox stsz_4 = trackBox.FindChildFull<SampleSizeBox>();
						trackInfo.Video.Framerate = stsz_4.EntrySize.LongCount() / thd.Duration.TotalSeconds;
						trackInfo.Video.Duration = thd.Duration.TotalSeconds;

						// For H.264 the decoder data comes from the avcC configuration box rather
						// than an ES descriptor.
						AVCConfigurationBox cfg = avc1.FindChild<AVCConfigurationBox>();

						if (cfg != null)
						{
							trackInfo.Video.DecoderData =  cfg.AVCConfig.Data;
						}
						break;
					case BoxType.samr:
						trackInfo.TrackCategory = TrackCategories.Audio;
						trackInfo.Audio = new AudioTrack();
						AMRAudioSampleEntry samr = sampleDescriptionEntry as AMRAudioSampleEntry;
						trackInfo.TrackType = TrackTypes.AMR;
						trackInfo.Audio.Channels = samr.ChannelCount;
						trackInfo.Audio.SampleFrequency = (int)samr.SampleRate;
						trackInfo.Audio.BitsPerSample = samr.SampleSize;
						trackInfo.Audio.Duration = thd.Duration.TotalSeconds;

						break;
					case BoxType.sawb:
						trackInfo.TrackCategory = TrackCategories.Audio;
						trackInfo.Audio = new AudioTrack();
						AMRAudioSampleEntry sawb = sampleDescriptionEntry as AMRAudioSampleEntry;
						trackInfo.TrackType = TrackTypes.AMRWB;
						trackInfo.Audio.Channels = sawb.ChannelCount;
						trackInfo.Audio.SampleFrequency = (int)sawb.SampleRate;
						trackInfo.Audio.BitsPerSample = sawb.SampleSize;
						trackInfo.Audio.Duration = thd.Duration.TotalSeconds;

						break;
					case BoxType.sawp:
						trackInfo.TrackCategory = TrackCategories.Audio;
						trackInfo.Audio = new AudioTrack();
						AMRWPAudioSampleEntry sawp = sampleDescriptionEntry as AMRWPAudioSampleEntry;
						trackInfo.TrackType = TrackTypes.AMRWBP;
						trackInfo.Audio.Channels = sawp.ChannelCount;
						trackInfo.Audio.SampleFrequency = (int)sawp.SampleRate;
						trackInfo.Audio.BitsPerSample = sawp.SampleSize;
						trackInfo.Audio.Duration = thd.Duration.TotalSeconds;
						break;
					// These configuration box types, and any unrecognized entry, fall through to
					// the Other category, which sets no audio or video details.
					case BoxType.avcC:
					case BoxType.esds:
					case BoxType.d263:
					case BoxType.damr:
					case BoxType.btrt:
					case BoxType.mp4s:
					default:
						trackInfo.TrackCategory = TrackCategories.Other;
						break;
				}


				// A true result only means a sample entry existed; for the Other category,
				// trackInfo.Audio and trackInfo.Video stay null.
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the next sample.
		/// </summary>
		/// <returns>The next sample.</returns>
		public MediaPackage GetNextSample()
		{
			// Stops once the time-to-sample table no longer accepts the current index; reaching
			// the end also marks the track as ended.
			if (timeToSampleBox.IsValidSampleNumber(CurrentSampleNumber))
			{
				// The post-increment reads the current sample while moving the cursor forward, so
				// successive calls return consecutive samples.
				ulong currSampleNumber = CurrentSampleNumber++;
				// The media time scale converts the time-to-sample units into seconds.
				MediaHeaderBox mdhd = trackBox.FindChildFull<MediaHeaderBox>();

				TimeToSamplePoint tdp = timeToSampleBox.GetSample(currSampleNumber);
				SampleToChunkPoint sdp = sampleToChunkBox.GetChunk(currSampleNumber);

				// The file position is the start offset of the chunk holding the sample, plus the
				// combined size of the samples that come before it in that chunk.
				uint chunkOffset = chunkOffsetBox.GetOffset((uint)sdp.Chunk);
				uint offsetInChunk = sizeSampleBox.GetOffsetInChunk(currSampleNumber, sdp.SampleOffset);

				uint sampleSize = sizeSampleBox.GetSampleSize(currSampleNumber);

				// The buffer is read straight from the stream at that position; startTime is Dts
				// divided by the time scale, so a Dts of 90000 at a scale of 90000 gives 1.0 s,
				// and endTime is the sample's duration divided by the same scale.
				return new MediaPackage()
				{
					Buffer = sr.GetSample((long)chunkOffset + offsetInChunk, sampleSize),
					startTime = (double)tdp.Dts / mdhd.TimeScale,
					endTime = (double)tdp.Duration / mdhd.TimeScale,
				};
			}
			else
			{
				// Returning null together with TrackStatus.End tells the caller that this track
				// has no more samples.
				TrackStatus = TrackStatus.End;
				return null;
			}
		}

		/// <summary>
		/// Generic create track.
		/// </summary>
		/// <param name="hasSampleTables"> Include the sample table boxes.</param>
		/// <returns> Track box.</returns>
		private TrackBox CreateTrack(bool hasSampleTables)
		{
			// Builds the shared box skeleton: tkhd, then mdia with mdhd, hdlr and minf; minf holds
			// a video or sound header, dinf with dref, and stbl with an empty stsd. It reads the
			// trackInfo field, so that field must be set first.
			TrackBox track = new TrackBox();

			TrackHeaderBox tkhd = new TrackHeaderBox(BoxVersion, BoxFlags);
			tkhd.TrackID = this.TrackNumber;
			// The duration starts at zero; nothing in this class updates it later.
			tkhd.Duration = TimeSpan.FromSeconds(0);

			// Only video tracks copy their size into the header and set the volume to zero; audio
			// keeps the header defaults.
			if (trackInfo.TrackCategory == TrackCategories.Video)
			{
				tkhd.Width = trackInfo.Video.Width;
				tkhd.Height = trackInfo.Video.Height;
				tkhd.Volume = 0;
			}

			track.AddChild(tkhd);

			MediaBox mdia = new MediaBox();
			track.AddChild(mdia);

			MediaHeaderBox mdhd = new MediaHeaderBox(BoxVersion);
			if (trackInfo.TrackCategory == TrackCategories.Video)
			{
				if (trackInfo.Video.Framerate != 0)
				{
					// A whole-number frame rate becomes the time scale directly (25.0 gives 25);
					// otherwise the rate is scaled by 100, so 12.5 gives 1250.
					uint u32fr = (uint)trackInfo.Video.Framerate;
					if (u32fr == trackInfo.Video.Framerate)
					{
						mdhd.TimeScale = u32fr;
					}
					else
					{
						mdhd.TimeScale = (uint)(trackInfo.Video.Framerate * 100);
					}
				}
				else
				{
					// A video track with no known frame rate falls back to a fixed time scale of
					// 90000.
					mdhd.TimeScale = 90000;
				}
			}
			else if (trackInfo.TrackCategory == TrackCategories.Audio)
			{
				// Audio uses its sample frequency as the time scale, so one tick equals one audio
				// sample.
				mdhd.TimeScale = (uint)trackInfo.Audio.SampleFrequency;
			}

			mdia.AddChild(mdhd);

			HandlerBox hdlr = new HandlerBox(BoxVersion);
			if (trackInfo.TrackCategory == TrackCategories.Video)
			{
				hdlr.HandlerType = HandlerType.Video;
			}
			else if (trackInfo.TrackCategory == TrackCategories.Audio)
			{
				hdlr.HandlerType = HandlerType.Sound;
			}
			mdia.AddChild(hdlr);

			MediaInformationBox minf = new MediaInformationBox();
			mdia.AddChild(minf);

			if (trackInfo.TrackCategory == TrackCategories.Video)
			{
				VideoMediaHeaderBox vmhd = new VideoMediaHeaderBox(this.BoxVersion, 0x000001);
				minf.AddChild(vmhd);
			}
			else if (trackInfo.TrackCategory == TrackCategories.Audio)
			{
				SoundMediaHeaderBox smhd = new SoundMediaHeaderBox(this.BoxVersion);
				minf.AddChild(smhd);
			}

			DataInformationBox dinf = new DataInformationBox();
			minf.AddChild(dinf);

			DataReferenceBox dref = new DataReferenceBox(this.BoxVersion);
			// This single data reference entry is the one that DataReferenceIndex = 1 on each
			// sample entry points to.
			dref.AddUrl(true);

			dinf.AddChild(dref);

			SampleTableBox stbl = new SampleTableBox();
			minf.AddChild(stbl);

			SampleDescriptionBox stsd = new SampleDescriptionBox();
			stbl.AddChild(stsd);

			// When the flag is set, empty stts, stsc, stsz and stco boxes are added, to be filled
			// as samples are written; every caller in this class passes true.
			if (hasSampleTables)
			{					
				TimeToSampleBox stts = new TimeToSampleBox(this.BoxVersion);
				stbl.AddChild(stts);

				SampleToChunkBox stsc = new SampleToChunkBox(this.BoxVersion);
				stbl.AddChild(stsc);

				SampleSizeBox stsz = new SampleSizeBox(this.BoxVersion);
				stbl.AddChild(stsz);

				ChunkOffsetBox stco = new ChunkOffsetBox(this.BoxVersion);
				stbl.AddChild(stco);
			}			

			return track;
		}
	
		/// <summary>
		/// Creates the H.264 video track.
		/// </summary>
		/// <returns> MP4 video track box.</returns>
		/// <param name="trackInfo"> Track info.</param>
		private TrackBox CreateVideoTrack(TrackInfo trackInfo)
		{
			TrackBox track = this.CreateTrack(true);

			// Sample table media container.
			SampleDescriptionBox stsd = track.FindChildFull<SampleDescriptionBox>();

			// Builds an avc1 entry whose width and height are cut to ushort; larger values are
			// truncated.
			AVC1VisualSampleEntry visualSED = new AVC1VisualSampleEntry(BoxType.avc1);
			visualSED.Width = (ushort)trackInfo.Video.Width;
			visualSED.Height = (ushort)trackInfo.Video.Height;
			visualSED.DataReferenceIndex = 1;

			// Keeps the entry so that the SPS and PPS found later by ReadConfigurationInfo can be
			// added to its avcC box.
			sampleDescriptionEntry = visualSED;

			stsd.AddChild(visualSED);

			// The avcC box starts with whatever decoder data trackInfo carries, and parameter sets
			// found in the stream are added to it later.
			AVCConfigurationBox avcc = new AVCConfigurationBox();
			avcc.AVCConfig.Data = trackInfo.Video.DecoderData;

			visualSED.AddChild(avcc);

			// The H.264 transform is created here, so ReadConfigurationInfo can handle H.264 only
			// after this builder has run.
			transformData = new H264Transform();

			return track;
		}

		private TrackBox CreateAudioTrack(TrackInfo trackInfo)
		{
			TrackBox track = this.CreateTrack(true);

			// Sample table media container.
			SampleDescriptionBox stsd = track.FindChildFull<SampleDescriptionBox>();
			
			// Builds an MP4 audio entry from trackInfo; ReadConfigurationInfo may later overwrite
			// the channel count, sample rate and sample size from the stream.
			MP4AudioSampleEntry audioSED = new MP4AudioSampleEntry();
			audioSED.ChannelCount = (ushort)trackInfo.Audio.Channels;
			audioSED.SampleRate = (uint)trackInfo.Audio.SampleFrequency;
			audioSED.SampleSize = (ushort)trackInfo.Audio.BitsPerSample;
			audioSED.DataReferenceIndex = 1;

			sampleDescriptionEntry = audioSED;
			
			stsd.AddChild(audioSED);

			// The AAC transform is created here, so ReadConfigurationInfo can handle AAC only
			// after this builder has run.
			aacTransform = new AACTransform();

			// MP4AUDIO
			ESDBox esDesc = new ESDBox(BoxVersion);
			// The ES descriptor ID is the track number cut to ushort.
			esDesc.ES = new EsDescriptor();
			esDesc.ES.ES_ID = (ushort)TrackNumber;

			audioSED.AddChild(esDesc);

			DecoderConfigDescriptor dcd = new DecoderConfigDescriptor();
			dcd.ObjectTypeIndication = ObjectTypeId.Audio_14996_3;
			dcd.StreamType = StreamType.AudioStream;
			dcd.MaxBitrate = (uint)trackInfo.Audio.Bitrate;
			dcd.AvgBitrate = (uint)trackInfo.Audio.Bitrate;
			dcd.BufferSizeDB = 0x1800;
			esDesc.ES.AddChild(dcd);

			SLConfigDescriptor slCfg = new SLConfigDescriptor();
			slCfg.Predefined = 2;
			esDesc.ES.AddChild(slCfg);

			// The DecoderSpecificInfo starts empty; ReadConfigurationInfo fills its buffer once
			// the stream reveals the configuration.
			DecoderSpecificInfo dsi = new DecoderSpecificInfo();
			dcd.AddChild(dsi);

			return track;
		}

		private TrackBox CreateMP4VTrack(TrackInfo trackInfo)
		{
			TrackBox track = this.CreateTrack(true);

			// Sample table media container.
			SampleDescriptionBox stsd = track.FindChildFull<SampleDescriptionBox>();

			// Builds the MPEG-4 visual entry in the same way as the AAC entry, but with the visual
			// object type, the visual stream type and a buffer size of zero.
			MP4VisualSampleEntry mp4v = new MP4VisualSampleEntry();
			mp4v.Width = (ushort)trackInfo.Video.Width;
			mp4v.Height = (ushort)trackInfo.Video.Height;
			mp4v.DataReferenceIndex = 1;

			sampleDescriptionEntry = mp4v;

			stsd.AddChild(mp4v);

			// MP4VIDEO
			ESDBox esDesc = new ESDBox(BoxVersion);
			esDesc.ES = new EsDescriptor();
			esDesc.ES.ES_ID = (ushort)TrackNumber;
			mp4v.AddChild(esDesc);

			DecoderConfigDescriptor dcd = new DecoderConfigDescriptor();
			dcd.ObjectTypeIndication = ObjectTypeId.Visual_14996_2;
			dcd.StreamType = StreamType.VisualStream;
			dcd.MaxBitrate = (uint)trackInfo.Video.Bitrate;
			dcd.AvgBitrate = (uint)trackInfo.Video.Bitrate;
			dcd.BufferSizeDB = 0;
			esDesc.ES.AddChild(dcd);

			SLConfigDescriptor slCfg = new SLConfigDescriptor();
			slCfg.Predefined = 2;
			esDesc.ES.AddChild(slCfg);

			// The DecoderSpecificInfo starts empty; ReadConfigurationInfo fills it with the header
			// bytes from the first packet.
			DecoderSpecificInfo dsi = new DecoderSpecificInfo();
			dcd.AddChild(dsi);

			return track;
		}

		/// <summary>
		/// Creates the H263 track.
		/// </summary>
		/// <returns> TrackBox with H263 data.</returns>
		public TrackBox CreateH263Track()
		{
			TrackBox track = this.CreateTrack(true);

			// Sample table media container.
			SampleDescriptionBox stsd = track.FindChildFull<SampleDescriptionBox>();

			// Reads width and height from the trackInfo field, so CreateTrack(TrackInfo) must set
			// that field before calling this builder.
			H263VisualSampleEntry h263 = new H263VisualSampleEntry();
			h263.Width = (ushort)trackInfo.Video.Width;
			h263.Height = (ushort)trackInfo.Video.Height;
			h263.DataReferenceIndex = 1;
			sampleDescriptionEntry = h263;

			stsd.AddChild(h263);

			// Adds an empty d263 box under the entry; this class never fills it.
			H263DecoderSpecificInfoBox d263 = new H263DecoderSpecificInfoBox();
			sampleDescriptionEntry.AddChild(d263);

			return track;
		}

		/// <summary>
		/// Create the MP4 AMR track.
		/// </summary>
		/// <returns> MP4 audio track box.</returns>
		public TrackBox CreateAmrTrack()
		{
			TrackBox track = this.CreateTrack(true);

			// Sample table media container.
			SampleDescriptionBox stsd = track.FindChildFull<SampleDescriptionBox>();

			// Reads channels, rate and sample size from the trackInfo field; the AMR entry gets an
			// empty damr box.
			AMRAudioSampleEntry amr = new AMRAudioSampleEntry();
			amr.ChannelCount = (ushort)trackInfo.Audio.Channels;
			amr.SampleRate = (uint)trackInfo.Audio.SampleFrequency;
			amr.SampleSize = (ushort)trackInfo.Audio.BitsPerSample;
			amr.DataReferenceIndex = 1;

			sampleDescriptionEntry = amr;

			stsd.AddChild(amr);

			AMRDecoderSpecificInfoBox damr = new AMRDecoderSpecificInfoBox();
			sampleDescriptionEntry.AddChild(damr);

			return track;
		}

		/// <summary>
		/// Create the MP4 AMRWB track.
		/// </summary>
		/// <returns> MP4 audio track box.</returns>
		public TrackBox CreateAmrWBTrack()
		{
			TrackBox track = this.CreateTrack(true);

			// Sample table media container.
			SampleDescriptionBox stsd = track.FindChildFull<SampleDescriptionBox>();

			AMRAudioSampleEntry amr = new AMRAudioSampleEntry();
			// Same layout as the AMR builder; only this box type differs.
			amr.Type = BoxType.sawb;
			amr.ChannelCount = (ushort)trackInfo.Audio.Channels;
			amr.SampleRate = (uint)trackInfo.Audio.SampleFrequency;
			amr.SampleSize = (ushort)trackInfo.Audio.BitsPerSample;
			amr.DataReferenceIndex = 1;
			sampleDescriptionEntry = amr;
			stsd.AddChild(amr);

			AMRDecoderSpecificInfoBox damr = new AMRDecoderSpecificInfoBox();
			sampleDescriptionEntry.AddChild(damr);

			return track;
		}
	
		/// <summary>
		/// Creates the track.
		/// </summary>
		/// <returns> The track.</returns>
		/// <param name="trackinfo"> Trackinfo.</param>
		public TrackBox CreateTrack(TrackInfo trackinfo)
		{
			TrackBox track = null;

			// Stores the info first, because the builders without parameters read the field rather
			// than an argument.
			trackInfo = trackinfo;

			if (trackinfo.TrackCategory == TrackCategories.Video)
			{
				switch (trackinfo.TrackType)
				{
					case TrackTypes.H263:
						track = CreateH263Track();
						break;
					case TrackTypes.MP4V:
						track = CreateMP4VTrack(trackinfo);
						break;
					case TrackTypes.H264:
						track = CreateVideoTrack(trackinfo);
						break;
					default:
						break;

				}
			}
			else if (trackinfo.TrackCategory == TrackCategories.Audio)
			{
				switch (trackinfo.TrackType)
				{
					case TrackTypes.AMR:
						track = CreateAmrTrack();
						break;
					case TrackTypes.AMRWB:
						track = CreateAmrWBTrack();
						break;
					case TrackTypes.AAC:
						track = CreateAudioTrack(trackinfo);
						break;
					// MP3 and any other type get no builder, so track stays null.
					case TrackTypes.MP3:
					default:
						break;
				}
			}

			// Replaces any parsed track box, so from here on the instance describes the track
			// being written.
			this.trackBox = track;
			// The chunk writer is bound to the new track box, which it works on as samples are
			// committed.
			chunk = new MP4Chunk(track, 1, 1);

			return this.trackBox;
		}
	
		/// <summary>
		/// Writes the sample to specified writer.
		/// </summary>
		/// <returns><c>true</c>, if sample was written, <c>false</c> otherwise.</returns>
		/// <param name="writer">Writer.</param>
		/// <param name="mp">Media package.</param>
		public bool WriteSample(MP4StreamWriter writer, MediaPackage mp)
		{
			// Runs before the counter moves, because ReadConfigurationInfo treats
			// CurrentSampleNumber == 0 as the first packet.
			mp = ReadConfigurationInfo(mp);

			// The counter moves even when the packet carried only configuration and nothing is
			// written, so the first-packet check is true only once.
			++CurrentSampleNumber;
			if (mp == null)
			{
				return false;
			}

			chunk.WriteSample(writer, mp);
			return true;
		}

		public MediaPackage ReadConfigurationInfo(MediaPackage mp)
		{
			// Stays at -1 unless a start code followed by one of the two listed codes is found.
			int idxVCL = -1;

			{
				if (trackInfo.TrackCategory == TrackCategories.Video)
				{
					if (trackInfo.TrackType == TrackTypes.MP4V)
					{
						// Only the first packet is searched for MPEG-4 header bytes; later packets
						// pass through unchanged.
						if (CurrentSampleNumber == 0)
						{
							// Scans for a 00 00 01 start code; the bound DataLength - 3 keeps
							// Buffer[i + 3] inside the data.
							for (int i = 0; i < mp.DataLength - 3; ++i)
							{
								if (mp.Buffer[i] == 0 && mp.Buffer[i + 1] == 0 && mp.Buffer[i + 2] == 1)
								{
									if (mp.Buffer[i + 3] == 0xB6 || mp.Buffer[i + 3] == 0xB3)
									{
										idxVCL = i;
										break;
									}
								}
							}

							// When a match is found, every byte before it is copied into the
							// DecoderSpecificInfo, and the whole packet, header included, is still
							// returned for writing.
							if (idxVCL != -1)
							{
								ESDBox esDescBox2 = this.sampleDescriptionEntry.FindChild<ESDBox>();

								DecoderConfigDescriptor dcd = esDescBox2.ES.FindChildAll<DecoderConfigDescriptor>();
								DecoderSpecificInfo dsi = dcd.FindChildAll<DecoderSpecificInfo>();
								// For example, a match at index 18 copies bytes 0 through 17.
								dsi.Buffer = new byte[idxVCL];
								Array.Copy(mp.Buffer, 0, dsi.Buffer, 0, idxVCL);
								return mp;
							}
							else
							{
								return mp;
							}
						}
						else
						{
							return mp;
						}

					}
					else if (trackInfo.TrackType == TrackTypes.H264)
					{
						// The H.264 transform splits the packet into parameter sets and frame
						// data, which are handled separately below.
						H264TransformPackage trmp = transformData.TransformNal(mp);

						// Each SPS or PPS found is appended to the avcC lists, with no check for
						// duplicates, so the same set seen twice is stored twice.
						if (trmp.sps != null)
						{
							AVC1VisualSampleEntry avc1 = this.sampleDescriptionEntry as AVC1VisualSampleEntry;
							AVCConfigurationBox cfg = avc1.FindChild<AVCConfigurationBox>();

							cfg.AVCConfig.SequenceParameterSets.Add(trmp.sps);
						}

						if (trmp.pps != null)
						{
							AVC1VisualSampleEntry avc1 = this.sampleDescriptionEntry as AVC1VisualSampleEntry;
							AVCConfigurationBox cfg = avc1.FindChild<AVCConfigurationBox>();

							cfg.AVCConfig.PictureParameterSets.Add(trmp.pps);
						}

						// Only frame data is written; a packet that held nothing but parameter
						// sets returns null and WriteSample skips it.
						if (trmp.frameData != null)
						{
							return trmp.frameData;
						}
						return null;
					}
				}
				else if (trackInfo.TrackCategory == TrackCategories.Audio)
				{
					if (this.trackInfo.TrackType == TrackTypes.AAC)
					{
						// The second argument tells the ADTS transform whether this is the first
						// packet of the track.
						AACTransformPackage aacmp = aacTransform.TransformAdts(mp, CurrentSampleNumber == 0);

						// Frame data is returned at once; if it is present, any decoder
						// configuration in the same result is not applied here.
						if (aacmp.frameData != null)
						{
							return aacmp.frameData;
						}

						// A configuration-only result updates the decoder info and the entry's
						// channels and sample rate, with a fixed sample size of 16, and nothing is
						// written.
						if (aacmp.DecSpec != null)
						{
							ESDBox esDescBox = this.sampleDescriptionEntry.FindChild<ESDBox>();

							DecoderConfigDescriptor dcd = esDescBox.ES.FindChildAll<DecoderConfigDescriptor>();
							DecoderSpecificInfo dsi = dcd.FindChildAll<DecoderSpecificInfo>();
							dsi.Buffer = aacmp.DecSpec;

							MP4AudioSampleEntry mp4as = this.sampleDescriptionEntry as MP4AudioSampleEntry;
							mp4as.ChannelCount = (ushort)aacmp.ChannelConfig;
							mp4as.SampleRate = (uint)aacmp.SampleFrequency;
							mp4as.SampleSize = 16;
							return null;
						}
					}
				}
			}
			// Reached for every other category and type, and for AAC results that carry neither
			// frames nor configuration; the packet passes through unchanged.
			return mp;
		}
		/// <summary>
		/// Commits the remaining samples.
		/// </summary>
		/// <param name="writer">Writer.</param>
		public void CommitRemainingSamples(MP4StreamWriter writer)
		{
			// Hands any samples still held by the chunk writer to the stream.
			chunk.Finalize(writer);
		}

		/// <summary>
		/// Writes the final Track.
		/// </summary>
		/// <param name="writer">Writer.</param>
		public void WriteFinal(MP4StreamWriter writer)
		{
			// Serializes the whole track box tree into a separate writer, then copies that output
			// into the given writer.
			MP4StreamWriter trackWriter = this.trackBox.WriteBox(new MP4StreamWriter());

			writer.ReadFrom(trackWriter);
		}

		/// <summary>
		/// Seeks to a position.
		/// </summary>
		/// <param name="position">Position.</param>
		public void SeekToTimePosition(double position)
		{
			MediaHeaderBox mdhd = trackBox.FindChildFull<MediaHeaderBox>();
      
			// Converts seconds to media time units; for example, 2.5 s at a time scale of 48000
			// gives 120000.
			ulong stamp = (ulong)(position * mdhd.TimeScale);

			// Moves the cursor to the sample found for that time, so the next GetNextSample call
			// reads from there.
			CurrentSampleNumber = this.timeToSampleBox.GetSampleNumberByTime(stamp);
			this.timeToSampleBox.GetSample(CurrentSampleNumber);
		}

		/// <summary>
		/// Gets the track duration.
		/// </summary>
		/// <returns>The track duration.</returns>
		public TimeSpan GetTrackDuration()
		{
			TrackHeaderBox thd = trackBox.FindChild<TrackHeaderBox>();
			return thd.Duration;
		}
	}
}
