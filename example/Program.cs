using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GarriTor;
using GarriTor.MP4Toolkit;
using GarriTor.RTSP;
using GarriTor.Writer;

namespace GarriTor.Example
{
	// Uses the library as a caller would: writes an FLV and an MP4 file from an H.264 Annex-B stream and an
	// AAC ADTS stream and reads the MP4 back, or lists the tracks of an RTSP resource.
	static class Program
	{
		const string Usage = "usage: GarriTorExample VIDEO.h264 AUDIO.aac OUT [WIDTHxHEIGHT@FPS]  |  GarriTorExample rtsp://HOST[:PORT]/PATH";

		static int Main(string[] args)
		{
			if (args.Length == 1 && args[0].StartsWith("rtsp://"))
				return Describe(args[0]);
			string[] format = args.Length == 4 ? args[3].Split('x', '@') : new[] { "320", "240", "25" };
			int width, height;
			double fps;
			if ((args.Length != 3 && args.Length != 4) || format.Length != 3 || !int.TryParse(format[0], out width)
				|| !int.TryParse(format[1], out height) || !double.TryParse(format[2], out fps))
			{
				Console.Error.WriteLine(Usage);
				return 1;
			}

			List<byte[]> units = AccessUnits(File.ReadAllBytes(args[0]));
			List<byte[]> frames = AdtsFrames(File.ReadAllBytes(args[1]));
			// An audio file that does not start with an ADTS sync byte yields an empty list, and
			// this indexing throws.
			byte[] adts = frames[0];
			// ADTS byte 2 holds the profile in bits 7-6 and the frequency index in bits 5-2, and
			// the channel configuration spans bit 0 of byte 2 and bits 7-6 of byte 3. Bytes 0x50
			// 0x80 give profile 1, index 4 and 2 channels, so the config below becomes 0x12 0x10.
			int profile = adts[2] >> 6, frequencyIndex = (adts[2] >> 2) & 0x0F, channels = ((adts[2] & 1) << 2) | (adts[3] >> 6);
			// A frequency index of 13 or more throws IndexOutOfRangeException.
			int sampleRate = new[] { 96000, 88200, 64000, 48000, 44100, 32000, 24000, 22050, 16000, 12000, 11025, 8000, 7350 }[frequencyIndex];
			// AudioSpecificConfig: object type (ADTS profile + 1), frequency index, channel configuration.
			byte[] audioConfig = { (byte)((profile + 1) << 3 | frequencyIndex >> 1), (byte)((frequencyIndex & 1) << 7 | channels << 3) };

			// These two objects also identify the track in the package list: the audio test below
			// compares references.
			TrackInfo video = new TrackInfo { TrackCategory = TrackCategories.Video, TrackType = TrackTypes.H264,
				Video = new VideoTrack { Width = width, Height = height, Framerate = fps } };
			TrackInfo audio = new TrackInfo { TrackCategory = TrackCategories.Audio, TrackType = TrackTypes.AAC,
				Audio = new AudioTrack { SampleFrequency = sampleRate, Channels = channels, BitsPerSample = 16 } };

			// Every access unit and ADTS frame in time order.
			var packages = units.Select((u, i) => (track: video, key: IsKeyFrame(u), package: new MediaPackage { Buffer = u, startTime = i / fps, endTime = 1 / fps }))
				.Concat(frames.Select((f, i) => (track: audio, key: false, package: new MediaPackage { Buffer = f, startTime = i * 1024.0 / sampleRate, endTime = 1024.0 / sampleRate })))
				.OrderBy(p => p.package.startTime).ToList();

			// In the package list, endTime holds a duration, 1/fps or 1024/sampleRate, not an
			// absolute time. OrderBy is stable, so at equal start times video stays ahead of
			// audio. Tracks must be added before Init, and the two Begin packages go out before
			// any media.
			using (FLVWriter flv = new FLVWriter())
			{
				flv.Filename = args[2] + ".flv";
				flv.AddTrack(video);
				flv.AddTrack(audio);
				flv.Init();
				// The sequence headers: the first access unit holds the SPS and PPS.
				flv.WriteTrack(video, new MediaPackage { Buffer = units[0], PackageType = MediaPackage.PackageTypes.MediaPackage_Begin });
				flv.WriteTrack(audio, new MediaPackage { Buffer = audioConfig, PackageType = MediaPackage.PackageTypes.MediaPackage_Begin });
				foreach (var p in packages)
				{
					MediaPackage package = p.package;
					// The FLV packages lose their ADTS header: 7 bytes when bit 0 of byte 1
					// (protection absent) is set, 9 bytes with the CRC otherwise. The MP4 writer
					// gets the frames unchanged.
					if (p.track == audio)
						package = new MediaPackage { Buffer = package.Buffer.Skip((package.Buffer[1] & 1) == 1 ? 7 : 9).ToArray(), startTime = package.startTime, endTime = package.endTime };
					flv.WriteTrack(p.track, package, p.key);
				}
				flv.EndTrack(video);
			}

			using (MP4Writer mp4 = new MP4Writer())
			{
				mp4.Filename = args[2] + ".mp4";
				mp4.AddTrack(video);
				mp4.AddTrack(audio);
				mp4.Init();
				foreach (var p in packages)
					mp4.WriteTrack(p.track, p.package, p.key);
				mp4.EndTrack(video);
				mp4.EndTrack(audio);
			}
			Console.WriteLine("wrote {0}.flv and {0}.mp4: {1} access units, {2} AAC frames", args[2], units.Count, frames.Count);

			// Tracks are numbered from 1 in the order they appear under the parent of the
			// MovieHeaderBox.
			using (FileStream file = File.OpenRead(args[2] + ".mp4"))
			{
				MP4StreamReader reader = new MP4StreamReader(file);
				RootBox root = new RootBox(reader);
				uint number = 1;
				foreach (TrackBox trak in root.FindChildFull<MovieHeaderBox>().Parent.Children.OfType<TrackBox>())
				{
					MP4Track track = new MP4Track(trak, number++, reader);
					int samples = 0;
					// GetNextSample returns null once the track has no samples left.
					while (track.GetNextSample() != null)
						samples++;
					TrackInfo info = track.trackInfo;
					string parameters = info.TrackCategory == TrackCategories.Video
						? string.Format("{0}x{1} at {2:0.##} fps", info.Video.Width, info.Video.Height, info.Video.Framerate)
						: string.Format("{0} Hz, {1} channels", info.Audio.SampleFrequency, info.Audio.Channels);
					Console.WriteLine("track {0}: {1} {2}, {3}, {4} samples, {5:0.###} s", track.TrackNumber, info.TrackCategory, info.TrackType,
						parameters, samples, track.GetTrackDuration().TotalSeconds);
				}
			}
			return 0;
		}

		// Connects, sends OPTIONS and DESCRIBE, prints the tracks of the reply's SDP and tears down.
		static int Describe(string url)
		{
			using (RTSPManager manager = new RTSPManager())
			using (AutoResetEvent replied = new AutoResetEvent(false))
			{
				// Each reply prints its first line and releases one WaitOne. The WaitOne results
				// are ignored, so the sequence goes on after a 5 s timeout even without a reply.
				manager.OnResponseReceived = response =>
				{
					Console.WriteLine(response.ToString().Split('\r', '\n')[0]);
					replied.Set();
				};
				if (!manager.Init("0.0.0.0", 0, url))
				{
					Console.Error.WriteLine("cannot connect to {0}: {1}", url, manager.LastError);
					return 1;
				}
				manager.Start();
				manager.SendOptions();
				replied.WaitOne(5000);
				manager.SendDescribe();
				replied.WaitOne(5000);
				// The track list comes from the SDP in the DESCRIBE reply, so it is empty if that
				// reply never arrived.
				for (uint i = 0; i < manager.GetTrackCount(); i++)
				{
					GarriTor.RTSP.TrackInfo track = manager.GetTrackInfo(i);
					Console.WriteLine("track {0}: {1}", i, track.trackURL);
				}
				if (manager.GetTrackCount() > 0)
				{
					manager.Send(manager.CreateTeardown());
					replied.WaitOne(5000);
				}
				manager.Stop();
			}
			return 0;
		}

		// Splits an Annex-B stream into access units: a new one starts at an access unit delimiter, SPS, PPS or
		// SEI, or at a slice whose first_mb_in_slice is 0, once the current one holds a slice.
		static List<byte[]> AccessUnits(byte[] stream)
		{
			List<byte[]> units = new List<byte[]>();
			int start = 0;
			bool hasSlice = false;
			// i + 4 < Length keeps stream[i + 4], the first byte after the NAL header, inside the
			// array.
			for (int i = 0; i + 4 < stream.Length; i++)
			{
				if (stream[i] != 0 || stream[i + 1] != 0 || stream[i + 2] != 1)
					continue;
				int type = stream[i + 3] & 0x1F;
				bool slice = type == 1 || type == 5;
				// first_mb_in_slice is an Exp-Golomb code, and a leading 1 bit encodes 0. NAL
				// types 6 to 9 (SEI, SPS, PPS, delimiter) also open a unit, but only once the
				// current unit holds a slice.
				if (hasSlice && ((slice && (stream[i + 4] & 0x80) != 0) || (type >= 6 && type <= 9)))
				{
					// With a 4-byte start code 00 00 00 01, the extra zero belongs to the next
					// unit, so the cut moves back one byte.
					int end = i > 0 && stream[i - 1] == 0 ? i - 1 : i;
					units.Add(stream[start..end]);
					start = end;
					hasSlice = false;
				}
				hasSlice |= slice;
				// Skips the rest of the start code and the header byte; the loop's i++ then lands
				// on the next byte.
				i += 3;
			}
			// The tail becomes the last unit. Input with no unit boundary becomes one unit, and an
			// empty input becomes one empty unit.
			units.Add(stream[start..]);
			return units;
		}

		/// <summary>
		/// True if any NAL unit in the access unit has type 5, an IDR slice.
		/// </summary>
		static bool IsKeyFrame(byte[] unit)
		{
			for (int i = 0; i + 3 < unit.Length; i++)
				if (unit[i] == 0 && unit[i + 1] == 0 && unit[i + 2] == 1 && (unit[i + 3] & 0x1F) == 5)
					return true;
			return false;
		}

		// Splits an ADTS stream into its frames, headers included.
		static List<byte[]> AdtsFrames(byte[] stream)
		{
			List<byte[]> frames = new List<byte[]>();
			int length;
			// Stops at the first position that is not a 0xFF sync byte or has fewer than 7 bytes
			// left. Math.Max keeps p moving forward even when a header claims a length under 7.
			for (int p = 0; p + 7 <= stream.Length && stream[p] == 0xFF; p += Math.Max(length, 7))
			{
				// frame_length is 13 bits over bytes 3 to 5 and includes the header. Bytes 00 20
				// 1F give (0x20 << 3) | (0x1F >> 5) = 256.
				length = ((stream[p + 3] & 0x03) << 11) | (stream[p + 4] << 3) | (stream[p + 5] >> 5);
				frames.Add(stream[p..Math.Min(p + length, stream.Length)]);
			}
			return frames;
		}
	}
}
