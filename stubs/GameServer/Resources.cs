// Stand-in for the game's API and download server: the downloadable resource files, made here (small solid-colour PNG images).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace GameServer
{
    public static class Resources
    {
        // The files a player's state refers to, as the client names them under /appli (and under its data folder).
        public static List<string> Files(Player p)
        {
            var files = new List<string>
            {
                "/img/chara/body/chara_square_" + p.HomeCharaId + ".png",
                "/img/bg/body/login_bonus_bg.png",
                "/img/item/thumb/item_thumb_" + Rules.LoginBonusItemId + ".png",
            };
            foreach (var id in p.Items.Keys) files.Add("/img/item/thumb/item_thumb_" + id + ".png");
            return files.Distinct().ToList();
        }

        // The body of a resource file: every image path answers with a small image of its own colour.
        public static byte[] Get(string path)
        {
            string clean = path.Split('?')[0];
            if (clean.StartsWith("/img/live2d/") && !IsImage(clean)) return Live2DFiles.Get(clean);
            if (IsImage(clean)) return Png.Solid(16, 16, ColourOf(clean));
            if (clean.StartsWith("/audio/") && clean.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase)) return SilentMp3(10);
            if (clean.StartsWith(MilkHall.TalkFolder)) return MilkHall.TalkFile(clean.Substring(MilkHall.TalkFolder.Length));
            if (Albums.Movies.Any(m => clean == "/movie/" + Albums.MovieFile(m.Id))) return MoviePlaceholder();
            return null;
        }

        public static string ContentType(string path)
        {
            return IsImage(path.Split('?')[0]) ? "image/png"
                : path.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase) ? "audio/mpeg"
                : path.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase) ? "video/mp4" : "application/octet-stream";
        }

        // Sound files are silence: MPEG-1 Layer III frames (128 kbit/s, 44.1 kHz, mono) whose side information
        // and data are all zero, 417 bytes and 1152 samples each.
        static byte[] SilentMp3(int frames)
        {
            var frame = new byte[417];
            frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x90; frame[3] = 0xC4;
            var body = new byte[frame.Length * frames];
            for (int i = 0; i < frames; i++) Buffer.BlockCopy(frame, 0, body, i * frame.Length, frame.Length);
            return body;
        }

        // A movie file is a placeholder: an MP4 file-type box and nothing to play.
        static byte[] MoviePlaceholder()
        {
            var body = new byte[24];
            body[3] = 24;
            Encoding.ASCII.GetBytes("ftypisom").CopyTo(body, 4);
            body[14] = 2;
            Encoding.ASCII.GetBytes("isommp41").CopyTo(body, 16);
            return body;
        }

        // Images are PNG whatever their name says (.jpg too): the client's image loading reads either.
        static bool IsImage(string path)
        {
            return path.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || path.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase)
                || path.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase);
        }

        // A colour computed from the path, so each image is told apart.
        static (byte r, byte g, byte b) ColourOf(string path)
        {
            uint h = 2166136261;
            foreach (var ch in Encoding.UTF8.GetBytes(path)) h = (h ^ ch) * 16777619;
            return ((byte)(h >> 16), (byte)(h >> 8), (byte)h);
        }
    }

    // A minimal PNG encoder: 8-bit RGB, one zlib-compressed IDAT chunk.
    public static class Png
    {
        static readonly uint[] CrcTable = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();

        public static byte[] Solid(int width, int height, (byte r, byte g, byte b) colour)
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0); // filter: none
                for (int x = 0; x < width; x++) { raw.WriteByte(colour.r); raw.WriteByte(colour.g); raw.WriteByte(colour.b); }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var header = new MemoryStream();
            WriteBigEndian(header, (uint)width);
            WriteBigEndian(header, (uint)height);
            header.Write(new byte[] { 8, 2, 0, 0, 0 }); // bit depth 8, colour type RGB, deflate, no filter set, no interlace
            Chunk(png, "IHDR", header.ToArray());
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            WriteBigEndian(s, (uint)data.Length);
            var typeBytes = Encoding.ASCII.GetBytes(type);
            s.Write(typeBytes);
            s.Write(data);
            uint crc = 0xFFFFFFFFu;
            foreach (var b in typeBytes.Concat(data)) crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            WriteBigEndian(s, crc ^ 0xFFFFFFFFu);
        }

        static void WriteBigEndian(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }
    }
}
