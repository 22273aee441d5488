using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GarriTor;
using GarriTor.Writer;
using Xunit;

namespace GarriTor.Tests
{
	public class FlvWriterTests
	{
		static readonly byte[] Sps = { 0x67, 0x42, 0xC0, 0x1E, 0xDA, 0x05, 0x07, 0xEC, 0x04, 0x40 };
		static readonly byte[] Pps = { 0x68, 0xCE, 0x3C, 0x80 };
		static readonly byte[] Idr = { 0x65, 0x88, 0x84, 0x21, 0x43, 0x10, 0x20, 0x30, 0x40, 0x50, 0x60, 0x70 };
		static readonly byte[] Slice = { 0x41, 0x9A, 0x22, 0x33, 0x44, 0x55 };

		// Joins NAL units into one Annex-B package with four-byte start codes.
		static byte[] AnnexB(params byte[][] units)
		{
			return units.SelectMany(u => new byte[] { 0, 0, 0, 1 }.Concat(u)).ToArray();
		}

		static TrackInfo VideoInfo()
		{
			return new TrackInfo { TrackCategory = TrackCategories.Video, TrackType = TrackTypes.H264,
				Video = new VideoTrack { Width = 320, Height = 240, Framerate = 25 } };
		}

		static TrackInfo AudioInfo(TrackTypes type)
		{
			return new TrackInfo { TrackCategory = TrackCategories.Audio, TrackType = type,
				Audio = new AudioTrack { SampleFrequency = 44100, Channels = 2, Bitrate = 128000 } };
		}

		static MediaPackage Package(byte[] buffer, double start, double duration, bool begin = false)
		{
			return new MediaPackage { Buffer = buffer, startTime = start, endTime = duration,
				PackageType = begin ? MediaPackage.PackageTypes.MediaPackage_Begin : MediaPackage.PackageTypes.MediaPackage_Data };
		}

		static int BE(byte[] b, int p, int n)
		{
			int v = 0;
			for (int i = 0; i < n; i++)
				v = (v << 8) | b[p + i];
			return v;
		}

		// Writes an FLV through the caller's steps and returns its tags (type, timestamp, body), checking
		// the file header and that every previous-tag size equals the size of the tag before it.
		static List<(int type, int time, byte[] body)> WriteAndRead(Action<FLVWriter, TrackInfo, TrackInfo> write, TrackInfo video, TrackInfo audio)
		{
			string path = Path.Combine(Path.GetTempPath(), "flvwriter-" + Guid.NewGuid().ToString("N") + ".flv");
			try
			{
				using (FLVWriter writer = new FLVWriter())
				{
					writer.Filename = path;
					if (video != null) writer.AddTrack(video);
					writer.AddTrack(audio);
					writer.Init();
					write(writer, video, audio);
					if (video != null) writer.EndTrack(video);
				}
				byte[] f = File.ReadAllBytes(path);
				// Bytes 0-2 are the signature from the string table; version, flags, data offset, first previous-tag size.
				Assert.Equal(1, f[3]);
				Assert.Equal(video != null ? 5 : 4, f[4]);
				Assert.Equal(9, BE(f, 5, 4));
				Assert.Equal(0, BE(f, 9, 4));
				var tags = new List<(int, int, byte[])>();
				int p = 13;
				while (p < f.Length)
				{
					int size = BE(f, p + 1, 3);
					Assert.Equal(size + 11, BE(f, p + 11 + size, 4));
					tags.Add((f[p], BE(f, p + 4, 3) | (f[p + 7] << 24), f.Skip(p + 11).Take(size).ToArray()));
					p += 15 + size;
				}
				Assert.Equal(f.Length, p);
				return tags;
			}
			finally
			{
				File.Delete(path);
			}
		}

		// Reads the onMetaData ECMA array of numbers, booleans and strings.
		static Dictionary<string, object> Metadata(byte[] body)
		{
			Assert.Equal("onMetaData", Encoding.ASCII.GetString(body, 3, BE(body, 1, 2)));
			Assert.Equal(8, body[13]);
			var values = new Dictionary<string, object>();
			int p = 18;
			for (int count = BE(body, 14, 4); count > 0; count--)
			{
				string key = Encoding.ASCII.GetString(body, p + 2, BE(body, p, 2));
				p += 2 + key.Length;
				byte type = body[p++];
				if (type == 0) { values[key] = BitConverter.Int64BitsToDouble(((long)BE(body, p, 4) << 32) | (uint)BE(body, p + 4, 4)); p += 8; }
				else if (type == 1) values[key] = body[p++] != 0;
				else { Assert.Equal(2, type); values[key] = Encoding.ASCII.GetString(body, p + 2, BE(body, p, 2)); p += 2 + BE(body, p, 2); }
			}
			Assert.Equal(new byte[] { 0, 0, 9 }, body.Skip(p).ToArray());
			return values;
		}

		// The NAL units of a video data tag, each read through its four-byte length.
		static List<byte[]> NalUnits(byte[] body)
		{
			var units = new List<byte[]>();
			for (int p = 5; p < body.Length; p += 4 + BE(body, p, 4))
				units.Add(body.Skip(p + 4).Take(BE(body, p, 4)).ToArray());
			return units;
		}

		[Fact]
		public void WritesFlvWithVideoAndAudioTracks()
		{
			byte[] asc = { 0x12, 0x10 };
			byte[] aac = { 0x21, 0x10, 0x05, 0x00, 0xA0, 0x19 };
			var tags = WriteAndRead((w, v, a) =>
			{
				w.WriteTrack(v, Package(AnnexB(Sps, Pps), 0, 0, true));
				w.WriteTrack(a, Package(asc, 0, 0, true));
				w.WriteTrack(v, Package(AnnexB(Idr), 0, 0.25), true);
				w.WriteTrack(a, Package(aac, 0.125, 0.125));
				w.WriteTrack(v, Package(AnnexB(Slice), 0.25, 0.25));
				// Audio written after the video track has ended follows the media data.
				w.EndTrack(v);
				w.WriteTrack(a, Package(aac, 0.25, 0.125));
			}, VideoInfo(), AudioInfo(TrackTypes.AAC));

			Assert.Equal(new[] { 0x12, 9, 8, 9, 8, 9, 8 }, tags.Select(t => t.type));
			var meta = Metadata(tags[0].body);
			Assert.Equal(320.0, meta["width"]);
			Assert.Equal(240.0, meta["height"]);
			Assert.Equal(0.5, meta["duration"]);

			// AVC sequence header: keyframe, packet type 0, then the configuration record with the SPS and PPS.
			byte[] record = new byte[] { 0x17, 0, 0, 0, 0, 1, 0x42, 0xE0, 0x1E, 0xFF, 0xE1, 0, (byte)Sps.Length }
				.Concat(Sps).Concat(new byte[] { 1, 0, (byte)Pps.Length }).Concat(Pps).ToArray();
			Assert.Equal(record, tags[1].body);

			Assert.Equal(new byte[] { 0x17, 1, 0, 0, 0 }, tags[3].body.Take(5));
			Assert.Equal(new[] { Idr }, NalUnits(tags[3].body));
			Assert.Equal(new byte[] { 0x27, 1, 0, 0, 0 }, tags[5].body.Take(5));
			Assert.Equal(new[] { Slice }, NalUnits(tags[5].body));
			Assert.Equal(250, tags[5].time);

			// AAC: sequence header (packet type 0) with the AudioSpecificConfig, then a raw frame (type 1).
			Assert.Equal(new byte[] { 0xAF, 0 }.Concat(asc), tags[2].body);
			Assert.Equal(new byte[] { 0xAF, 1 }.Concat(aac), tags[4].body);
			Assert.Equal(125, tags[4].time);
		}

		[Fact]
		public void AccessUnitWritesEachNalUnitOnceInOrder()
		{
			// A short unit right after another (PPS after SPS) must not be found and written a second time,
			// and a unit before a three-byte start code keeps its last byte.
			byte[] au = AnnexB(Sps, Pps).Concat(new byte[] { 0, 0, 1 }).Concat(Idr).Concat(AnnexB(Slice)).ToArray();
			var tags = WriteAndRead((w, v, a) => w.WriteTrack(v, Package(au, 0, 0.25), true),
				VideoInfo(), AudioInfo(TrackTypes.AAC));

			Assert.Equal(new[] { Sps, Pps, Idr, Slice }, NalUnits(tags[1].body));
		}

		[Fact]
		public void OtherAudioIsWrittenAsIsWithItsPreviousTagSize()
		{
			byte[] first = { 0xFF, 0xFB, 0x90, 0x64, 0x01 };
			byte[] second = { 0xFF, 0xFB, 0x90, 0x64, 0x02, 0x03 };
			var tags = WriteAndRead((w, v, a) =>
			{
				w.WriteTrack(a, Package(first, 0, 0.125));
				w.WriteTrack(a, Package(second, 0.125, 0.125));
			}, null, AudioInfo(TrackTypes.MP3));

			Assert.Equal(new[] { 0x12, 8, 8 }, tags.Select(t => t.type));
			Assert.Equal(first, tags[1].body);
			Assert.Equal(second, tags[2].body);
			Assert.Equal(125, tags[2].time);
		}
	}
}
