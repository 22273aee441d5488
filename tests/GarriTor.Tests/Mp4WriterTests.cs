using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarriTor;
using GarriTor.MP4Toolkit;
using Xunit;

namespace GarriTor.Tests
{
	public class Mp4WriterTests
	{
		static readonly byte[] Sps = { 0x67, 0x42, 0xC0, 0x1E, 0xD9, 0x01, 0x40 };
		static readonly byte[] Pps = { 0x68, 0xCE, 0x3C, 0x80 };
		static readonly byte[] Idr = { 0x65, 0x88, 0x84, 0x21, 0xA0 };
		static readonly byte[] Start3 = { 0, 0, 1 }, Start4 = { 0, 0, 0, 1 };

		static byte[] Cat(params byte[][] parts)
		{
			return parts.SelectMany(p => p).ToArray();
		}

		// An ADTS frame without CRC: AAC LC, 44.1 kHz, two channels.
		static byte[] Adts(params byte[] raw)
		{
			int length = 7 + raw.Length;
			return Cat(new byte[] { 0xFF, 0xF1, 0x50, (byte)(0x80 | (length >> 11)), (byte)(length >> 3), (byte)(((length & 7) << 5) | 0x1F), 0xFC }, raw);
		}

		[Fact]
		public void WritesH264AndAacThatTheToolkitReadsBack()
		{
			// The first video package holds only SPS and PPS (four-byte start codes, PPS last);
			// the next ones repeat them in band before a slice, with three- and four-byte start codes;
			// the last holds two slices and an SPS, last in the package.
			byte[][] video = {
				Cat(Start4, Sps, Start4, Pps),
				Cat(Start3, Sps, Start3, Pps, Start3, Idr),
				Cat(Start4, Pps, Start4, new byte[] { 0x41, 0x9A, 0x02 }),
				Cat(Start4, new byte[] { 0x41, 0x9A, 0x04, 0x80 }, Start3, new byte[] { 0x41, 0x1A, 0x05 }, Start4, Sps),
			};
			// The first ADTS frame only gives the decoder configuration.
			byte[][] audio = { Adts(1, 2, 3), Adts(4, 5, 6, 7), Adts(8, 9), Adts(10, 11, 12) };

			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mp4");
			try
			{
				using (GarriTor.Writer.MP4Writer writer = new GarriTor.Writer.MP4Writer())
				{
					writer.Filename = path;
					TrackInfo v = writer.AddTrack(new TrackInfo { TrackCategory = TrackCategories.Video, TrackType = TrackTypes.H264, Video = new VideoTrack { Width = 320, Height = 240, Framerate = 30 } });
					TrackInfo a = writer.AddTrack(new TrackInfo { TrackCategory = TrackCategories.Audio, TrackType = TrackTypes.AAC, Audio = new AudioTrack { Channels = 2, SampleFrequency = 44100, BitsPerSample = 16 } });
					Assert.True(writer.Init());
					for (int i = 0; i < 4; i++)
					{
						Assert.Equal(i > 0, writer.WriteTrack(v, new MediaPackage { Buffer = video[i], startTime = i / 30.0, endTime = 1 / 30.0 }, i == 1));
						Assert.Equal(i > 0, writer.WriteTrack(a, new MediaPackage { Buffer = audio[i], startTime = i * 1024 / 44100.0, endTime = 1024 / 44100.0 }));
					}
					writer.EndTrack(v);
					writer.EndTrack(a);
				}

				MP4StreamReader reader = new MP4StreamReader(new MemoryStream(File.ReadAllBytes(path)));
				RootBox root = new RootBox(reader);
				Assert.Equal("isom", root.FindChild<FileTypeBox>().Major_Brand);
				Box moov = root.FindChildFull<MovieHeaderBox>().Parent;
				List<TrackBox> traks = moov.Children.OfType<TrackBox>().ToList();
				Assert.Equal(2, traks.Count);
				MP4Track vt = new MP4Track(traks[0], 1, reader), at = new MP4Track(traks[1], 2, reader);

				Assert.Equal(TrackTypes.H264, vt.trackInfo.TrackType);
				Assert.Equal(320, vt.trackInfo.Video.Width);
				Assert.Equal(240, vt.trackInfo.Video.Height);
				Assert.Equal(1, traks[0].FindChildFullSubClassed<SampleEntry>().DataReferenceIndex);
				// avcC: one SPS and one PPS, whole and without start code bytes.
				Assert.Equal(Cat(new byte[] { 1, 0x42, 0xC0, 0x1E, 0xFF, 0xE1, 0, 7 }, Sps, new byte[] { 1, 0, 4 }, Pps), vt.trackInfo.Video.DecoderData);
				// One chunk per sample, and no empty chunk from EndTrack.
				Assert.Equal(3, traks[0].FindChildFull<ChunkOffsetBox>().ChunkOffsets.Count);
				List<MediaPackage> frames = new List<MediaPackage>();
				for (MediaPackage mp; (mp = vt.GetNextSample()) != null; )
					frames.Add(mp);
				Assert.Equal(3, frames.Count);
				// Three samples of 1/30 s: mdhd holds 3 units of 1/30 s and tkhd 100 ms, neither truncated.
				Assert.Equal(TimeSpan.FromSeconds(0.1), traks[0].FindChildFull<MediaHeaderBox>().Duration);
				Assert.Equal(TimeSpan.FromSeconds(0.1), traks[0].FindChildFull<TrackHeaderBox>().Duration);
				Assert.Equal(Cat(new byte[] { 0, 0, 0, 5 }, Idr), frames[0].Buffer);
				Assert.Equal(new byte[] { 0, 0, 0, 4, 0x41, 0x9A, 0x04, 0x80, 0, 0, 0, 3, 0x41, 0x1A, 0x05 }, frames[2].Buffer);

				Assert.Equal(TrackTypes.AAC, at.trackInfo.TrackType);
				Assert.Equal(44100, at.trackInfo.Audio.SampleFrequency);
				Assert.Equal(2, at.trackInfo.Audio.Channels);
				Assert.Equal(new byte[] { 0x12, 0x10 }, at.trackInfo.Audio.DecoderData);
				List<MediaPackage> samples = new List<MediaPackage>();
				for (MediaPackage mp; (mp = at.GetNextSample()) != null; )
					samples.Add(mp);
				Assert.Equal(3, samples.Count);
				Assert.Equal(new byte[] { 8, 9 }, samples[1].Buffer);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void TimeToSampleBoxBuiltWithAddSampleKnowsItsSamples()
		{
			TimeToSampleBox stts = new TimeToSampleBox(0);
			stts.AddSample(10);
			stts.AddSample(10);
			stts.AddSample(20);

			Assert.True(stts.IsValidSampleNumber(2));
			Assert.False(stts.IsValidSampleNumber(3));
		}
	}
}
