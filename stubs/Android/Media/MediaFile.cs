// Part of the Android.Media.MediaPlayer stand-in: what a media file says about itself in its headers, read without
// decoding it. MP4/QuickTime: the movie header's duration and the first video track's size. Ogg: the Vorbis or
// Opus stream's last granule position over its rate, and a Theora stream's picture size. Anything else: unknown
// (duration 0, no picture).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Android.Media {
    /// <summary>
    /// Finds a media file's duration and picture size from its header bytes alone, reading the
    /// region that starts at offset (to the file's end when length is negative), for MediaPlayer's
    /// Prepare. MP4 boxes are walked, descending into moov and trak: mvhd gives duration over
    /// timescale, and the first tkhd gives the width and height from the top 16 bits of its
    /// fixed-point fields. For Ogg, the stream-start pages record each Vorbis or Opus stream's
    /// rate, and Theora's picture size. The last 64 KiB are then searched backwards for such a
    /// stream's page, whose granule gives the duration: for Opus, granule 480000 less pre-skip 312
    /// at 48000 is 9993 ms. Bytes past the end read as zero.
    /// </summary>
    internal sealed class MediaFile {
        internal int DurationMs { get; private set; }

        internal int VideoWidth { get; private set; }

        internal int VideoHeight { get; private set; }

        internal static MediaFile Read(string path, long offset, long length) {
            var info = new MediaFile();
            using (var stream = File.OpenRead(path)) {
                var end = length >= 0 ? Math.Min(stream.Length, offset + length) : stream.Length;
                var head = ReadAt(stream, offset, (int) Math.Min(12, end - offset));
                if (head.Length >= 8 && Encoding.ASCII.GetString(head, 4, 4) is "ftyp" or "moov" or "mdat" or "free" or "wide") {
                    info.ReadMp4(stream, offset, end);
                } else if (head.Length >= 4 && Encoding.ASCII.GetString(head, 0, 4) == "OggS") {
                    info.ReadOgg(stream, offset, end);
                }
            }
            return info;
        }

        private void ReadMp4(Stream stream, long start, long end) {
            var position = start;
            while (position + 8 <= end) {
                var header = ReadAt(stream, position, 16);
                long size = BigEndian(header, 0, 4);
                var type = Encoding.ASCII.GetString(header, 4, 4);
                var body = position + 8;
                if (size == 1) {
                    size = BigEndian(header, 8, 8);
                    body += 8;
                } else if (size == 0) {
                    size = end - position;
                }
                if (size < 8) {
                    return;
                }
                if (type == "moov" || type == "trak") {
                    ReadMp4(stream, body, Math.Min(end, position + size));
                } else if (type == "mvhd") {
                    var box = ReadAt(stream, body, 32);
                    var wide = box[0] == 1;
                    var timescale = BigEndian(box, wide ? 20 : 12, 4);
                    var duration = BigEndian(box, wide ? 24 : 16, wide ? 8 : 4);
                    if (timescale > 0) {
                        DurationMs = (int) (duration * 1000 / timescale);
                    }
                } else if (type == "tkhd" && VideoWidth == 0) {
                    var box = ReadAt(stream, body, 96);
                    var at = box[0] == 1 ? 88 : 76;
                    VideoWidth = (int) (BigEndian(box, at, 4) >> 16);
                    VideoHeight = (int) (BigEndian(box, at + 4, 4) >> 16);
                }
                position += size;
            }
        }

        private void ReadOgg(Stream stream, long start, long end) {
            // The first pages start each stream (flag 2) and hold its identification header.
            var rates = new Dictionary<uint, (long rate, long preSkip)>();
            var position = start;
            while (position + 27 < end) {
                var page = ReadAt(stream, position, 27 + 255);
                if (Encoding.ASCII.GetString(page, 0, 4) != "OggS" || (page[5] & 2) == 0) {
                    break;
                }
                var serial = (uint) LittleEndian(page, 14, 4);
                int segments = page[26];
                var dataSize = 0;
                for (var i = 0; i < segments; i++) {
                    dataSize += page[27 + i];
                }
                var packet = ReadAt(stream, position + 27 + segments, Math.Min(dataSize, 64));
                var codec = Encoding.ASCII.GetString(packet, 0, Math.Min(8, packet.Length));
                if (codec.StartsWith("\u0001vorbis")) {
                    rates[serial] = (LittleEndian(packet, 12, 4), 0);
                } else if (codec == "OpusHead") {
                    rates[serial] = (48000, LittleEndian(packet, 10, 2));
                } else if (codec.StartsWith("\u0080theora")) {
                    VideoWidth = (int) BigEndian(packet, 14, 3);
                    VideoHeight = (int) BigEndian(packet, 17, 3);
                }
                position += 27 + segments + dataSize;
            }
            if (rates.Count == 0) {
                return;
            }
            // The audio stream's last page carries the position of its last sample.
            var tailStart = Math.Max(start, end - 65536);
            var tail = ReadAt(stream, tailStart, (int) (end - tailStart));
            for (var i = tail.Length - 27; i >= 0; i--) {
                if (tail[i] != 'O' || tail[i + 1] != 'g' || tail[i + 2] != 'g' || tail[i + 3] != 'S') {
                    continue;
                }
                var granule = LittleEndian(tail, i + 6, 8);
                if (granule >= 0 && rates.TryGetValue((uint) LittleEndian(tail, i + 14, 4), out var audio) && audio.rate > 0) {
                    DurationMs = (int) (Math.Max(0, granule - audio.preSkip) * 1000 / audio.rate);
                    return;
                }
            }
        }

        private static byte[] ReadAt(Stream stream, long position, int count) {
            var buffer = new byte[Math.Max(0, count)];
            stream.Position = position;
            var read = 0;
            while (read < buffer.Length) {
                var n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0) {
                    break;
                }
                read += n;
            }
            return buffer;
        }

        private static long BigEndian(byte[] data, int offset, int count) {
            long value = 0;
            for (var i = 0; i < count; i++) {
                value = value << 8 | data[offset + i];
            }
            return value;
        }

        private static long LittleEndian(byte[] data, int offset, int count) {
            long value = 0;
            for (var i = count - 1; i >= 0; i--) {
                value = value << 8 | data[offset + i];
            }
            return value;
        }
    }
}
