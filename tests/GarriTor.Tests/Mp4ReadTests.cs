/*
 * xUnit tests that read a small ffmpeg-made MP4 through RootBox and MP4Track. They check track
 * parameters, sample bytes and timings against known byte positions, seeking, and that a
 * zlib-compressed movie header built from the same file reads the same. The smaller tests build a
 * single box or descriptor by hand with MP4StreamWriter and BoxBytes, then check what is parsed
 * and what is written back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using GarriTor;
using GarriTor.MP4Toolkit;
using Xunit;

namespace GarriTor.Tests
{
	public class Mp4ReadTests
	{
		// 1 s of 32x24 H.264 at 10 fps and 8 kHz mono AAC, made by ffmpeg (mdat before moov,
		// interleaved chunks). The byte positions below are those ffprobe reports for its packets.
		static byte[] TestFile([CallerFilePath] string source = "")
		{
			// CallerFilePath fills source with the test source's own path, so the data file is
			// found beside the sources rather than in the build output.
			return File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(source), "Data", "Mp4ReadH264Aac.mp4"));
		}

		static List<MP4Track> OpenTracks(byte[] file, out RootBox root)
		{
			// One reader serves the root and every track, so all sample reads go through the same
			// MemoryStream.
			MP4StreamReader reader = new MP4StreamReader(new MemoryStream(file));
			root = new RootBox(reader);
			Box moov = root.FindChildFull<MovieHeaderBox>().Parent;
			uint number = 1;
			// Select is lazy, and number++ runs during ToList, so tracks are numbered 1, 2 in
			// child order.
			return moov.Children.OfType<TrackBox>().Select(trak => new MP4Track(trak, number++, reader)).ToList();
		}

		/// <summary>
		/// Drains the track, which is left at its end afterwards.
		/// </summary>
		static List<MediaPackage> ReadAll(MP4Track track)
		{
			List<MediaPackage> samples = new List<MediaPackage>();
			MediaPackage mp;
			while ((mp = track.GetNextSample()) != null)
				samples.Add(mp);
			return samples;
		}

		static byte[] Bytes(byte[] file, int position, int size)
		{
			return file.Skip(position).Take(size).ToArray();
		}

		/// <summary>
		/// Writes a 32-bit size, then the 4-character type, then the payloads. The size counts the
		/// 8 header bytes, so a dcom box with a 4-byte payload has size 12.
		/// </summary>
		static byte[] BoxBytes(string type, params byte[][] payload)
		{
			MP4StreamWriter writer = new MP4StreamWriter();
			writer.WriteUint((uint)(8 + payload.Sum(p => p.Length)));
			writer.WriteString(type, 4);
			foreach (byte[] p in payload)
				writer.WriteBuffer(p);
			// ToArray copies only the written bytes, unlike GetBuffer.
			return ((MemoryStream)writer.stream).ToArray();
		}

		[Fact]
		public void ReadsTracksSamplesAndSeekOfAnFfmpegFile()
		{
			byte[] file = TestFile();
			RootBox root;
			List<MP4Track> tracks = OpenTracks(file, out root);

			Assert.Equal(2, tracks.Count);
			TrackInfo video = tracks[0].trackInfo, audio = tracks[1].trackInfo;
			Assert.Equal(TrackCategories.Video, video.TrackCategory);
			Assert.Equal(TrackTypes.H264, video.TrackType);
			Assert.Equal(32, video.Video.Width);
			Assert.Equal(24, video.Video.Height);
			Assert.Equal(10, video.Video.Framerate, 6);
			Assert.Equal(new byte[] { 1, 0x42, 0xC0 }, video.Video.DecoderData.Take(3));
			Assert.Equal(TrackCategories.Audio, audio.TrackCategory);
			Assert.Equal(TrackTypes.AAC, audio.TrackType);
			Assert.Equal(8000, audio.Audio.SampleFrequency);
			Assert.Equal(1, audio.Audio.Channels);
			Assert.Equal(new byte[] { 0x15, 0x88 }, audio.Audio.DecoderData.Take(2));
			Assert.Equal(TimeSpan.FromSeconds(1), tracks[0].GetTrackDuration());

			List<MediaPackage> frames = ReadAll(tracks[0]);
			Assert.Equal(10, frames.Count);
			Assert.Equal(TrackStatus.End, tracks[0].TrackStatus);
			Assert.Equal(Bytes(file, 1248, 23), frames[3].Buffer);
			Assert.Equal(23, frames[3].DataLength);
			Assert.Equal(0.3, frames[3].startTime, 6);
			// endTime holds the sample's duration: 0.1 s at 10 fps.
			Assert.Equal(0.1, frames[3].endTime, 6);

			// The last AAC frame is shorter (832 of 1024): a second stts run, so its own duration.
			List<MediaPackage> aac = ReadAll(tracks[1]);
			// Eight frames of 1024 samples and one of 832 at 8 kHz. The last starts at 8 * 1024 /
			// 8000 = 1.024 s and lasts 832 / 8000 = 0.104 s; a full frame lasts 1024 / 8000 =
			// 0.128 s.
			Assert.Equal(9, aac.Count);
			Assert.Equal(Bytes(file, 2410, 197), aac[8].Buffer);
			Assert.Equal(1.024, aac[8].startTime, 6);
			Assert.Equal(0.104, aac[8].endTime, 6);
			Assert.Equal(0.128, aac[7].endTime, 6);

			// 0.5 s is frame 5, the second sample of its chunk (after frame 4's 20 bytes).
			tracks[0].SeekToTimePosition(0.5);
			MediaPackage seeked = tracks[0].GetNextSample();
			Assert.Equal(0.5, seeked.startTime, 6);
			Assert.Equal(Bytes(file, 1462, 280), seeked.Buffer);
		}

		[Fact]
		public void CompressedMovieHeaderReadsLikeItsPlainTwin()
		{
			byte[] file = TestFile();
			RootBox root;
			List<MP4Track> plain = OpenTracks(file, out root);

			Box moov = root.FindChildFull<MovieHeaderBox>().Parent;
			// moov's offset is the total size of the top-level boxes before it. mdat comes first
			// in this file, so truncating at moovStart keeps the sample data at the positions its
			// chunk offsets name.
			long moovStart = root.Children.TakeWhile(b => b != moov).Sum(b => b.Size);
			// Re-serializes the parsed moov so its bytes can be compressed.
			MP4StreamWriter written = moov.WriteBox(new MP4StreamWriter());
			byte[] moovBytes = ((MemoryStream)written.stream).ToArray();
			MemoryStream compressed = new MemoryStream();
			// leaveOpen is true so compressed can still be read after disposing the zlib stream
			// writes its trailer.
			using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
				z.Write(moovBytes, 0, moovBytes.Length);
			MP4StreamWriter size = new MP4StreamWriter();
			size.WriteUint((uint)moovBytes.Length);
			// Builds moov, holding cmov, holding a dcom naming zlib and a cmvd with the 32-bit
			// uncompressed size followed by the deflated moov.
			byte[] cmov = BoxBytes("moov", BoxBytes("cmov",
				BoxBytes("dcom", Encoding.ASCII.GetBytes("zlib")),
				BoxBytes("cmvd", ((MemoryStream)size.stream).ToArray(), compressed.ToArray())));
			byte[] packed = file.Take((int)moovStart).Concat(cmov).ToArray();

			// root is reassigned to the packed file's tree.
			List<MP4Track> tracks = OpenTracks(packed, out root);

			Assert.Equal(2, tracks.Count);
			for (int i = 0; i < 2; i++)
			{
				Assert.Equal(plain[i].trackInfo.TrackType, tracks[i].trackInfo.TrackType);
				Assert.Equal(plain[i].GetTrackDuration(), tracks[i].GetTrackDuration());
				List<MediaPackage> expected = ReadAll(plain[i]), actual = ReadAll(tracks[i]);
				Assert.Equal(expected.Count, actual.Count);
				Assert.Equal(expected.Select(p => p.Buffer), actual.Select(p => p.Buffer));
				Assert.Equal(expected.Select(p => p.endTime), actual.Select(p => p.endTime));
			}
			Assert.Equal(32, tracks[0].trackInfo.Video.Width);
			Assert.Equal(8000, tracks[1].trackInfo.Audio.SampleFrequency);
		}

		[Fact]
		public void Utf16CopyrightNoticeIsWrittenBackAsTheSameText()
		{
			byte[] versionAndLanguage = { 0, 0, 0, 0, 0x15, 0xC7 };
			// The notice is UTF-16 big-endian with a byte order mark and a trailing NUL; the box
			// is expected back in UTF-8 without the mark, with the same version, flags and
			// language bytes.
			byte[] cprt = BoxBytes("cprt", versionAndLanguage, Encoding.BigEndianUnicode.GetBytes("\uFEFF\u00A9 2024 GarriTor\0"));

			RootBox root = new RootBox(new MP4StreamReader(new MemoryStream(cprt)));
			MP4StreamWriter written = root.Children[0].WriteBox(new MP4StreamWriter());

			Assert.Equal(BoxBytes("cprt", versionAndLanguage, Encoding.UTF8.GetBytes("\u00A9 2024 GarriTor\0")), ((MemoryStream)written.stream).ToArray());
		}

		[Fact]
		public void ExplicitSlConfigReadsItsLengthWordAndStartTimestamps()
		{
			// Preset 0x00 with timestamps on; the length word 0x0217 holds AU sequence number
			// length 4 and packet sequence number length 5. It writes back the same bytes.
			byte[] lengths = { 6, 16, 0, 0xE4, 0, 1, 0x5F, 0x90, 0, 0, 0, 0, 32, 0, 0, 0, 0x02, 0x17 };
			SLConfigDescriptor sl = new SLConfigDescriptor(new BaseDescriptor(new MP4StreamReader(new MemoryStream(lengths))));
			Assert.Equal(4, sl.AUSeqNumLength);
			Assert.Equal(5, sl.PacketSeqNumLength);
			// Reading and writing back must give all 18 input bytes, tag and length included.
			Assert.Equal(lengths, ((MemoryStream)sl.WriteDescriptor(new MP4StreamWriter()).stream).ToArray());

			// Timestamps off with 16-bit timestamps: the descriptor ends with the two of them.
			MemoryStream timestamps = new MemoryStream(new byte[] { 6, 20, 0, 0xE0, 0, 1, 0x5F, 0x90, 0, 0, 0, 0, 16, 0, 0, 0, 0, 3, 0, 10, 0, 20 });
			// Built only for the reads it makes. The check below proves all 22 bytes, a tag and a
			// length of 20, were consumed.
			new SLConfigDescriptor(new BaseDescriptor(new MP4StreamReader(timestamps)));
			Assert.Equal(timestamps.Length, timestamps.Position);
		}

		[Fact]
		public void ConstantSampleSizeGivesOneEntryPerSample()
		{
			MP4StreamWriter payload = new MP4StreamWriter();
			payload.WriteUint(0);  // version, flags
			payload.WriteUint(7);  // constant sample size
			payload.WriteUint(3);  // sample count
			byte[] stsz = BoxBytes("stsz", ((MemoryStream)payload.stream).ToArray());

			RootBox root = new RootBox(new MP4StreamReader(new MemoryStream(stsz)));
			SampleSizeBox box = root.FindChild<SampleSizeBox>();

			// A constant size with three samples expands to one size entry per sample.
			Assert.Equal(new uint[] { 7, 7, 7 }, box.EntrySize);
			Assert.Equal(7u, box.GetSampleSize(2));
			// The expected 14 is two samples of 7 bytes.
			Assert.Equal(14u, box.GetOffsetInChunk(2, 2));
		}
	}
}
