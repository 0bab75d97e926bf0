// Stand-in for Plugin.Media (Xam.Plugin.Media): not the real library; camera and gallery both return a blank
// 1x1 placeholder PNG, built here, with a fresh seekable stream on each GetStream().
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Custom }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CustomPhotoSize { get; set; }
        public int CompressionQuality { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CustomPhotoSize { get; set; }
        public int CompressionQuality { get; set; }
    }

    public sealed class MediaFile : IDisposable
    {
        readonly byte[] bytes;

        public MediaFile(byte[] bytes) { this.bytes = bytes; }

        // Each call gets its own stream, readable even after Dispose().
        public Stream GetStream() => new MemoryStream(bytes, false);

        /// <summary>
        /// Frees nothing, and GetStream keeps working afterwards, whereas the plugin's MediaFile
        /// throws ObjectDisposedException once disposed.
        /// </summary>
        public void Dispose() { }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaStandIn();

        class MediaStandIn : IMedia
        {
            static readonly byte[] Png = BlankPng();

            public bool IsCameraAvailable => true;
            public bool IsTakePhotoSupported => true;
            public bool IsPickPhotoSupported => true;

            /// <summary>
            /// The options are ignored, so no resizing or compression happens, and the result is
            /// never null, whereas the plugin gives null when the user cancels.
            /// </summary>
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(new MediaFile(Png));

            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(new MediaFile(Png));

            // 1x1 white RGB PNG: signature, IHDR, IDAT (zlib, one stored block), IEND.
            static byte[] BlankPng()
            {
                var png = new List<byte> { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
                Chunk(png, "IHDR", new byte[] { 0, 0, 0, 1, 0, 0, 0, 1, 8, 2, 0, 0, 0 });
                var raw = new byte[] { 0, 0xFF, 0xFF, 0xFF }; // filter byte + one pixel
                uint a = 1, b = 0;
                foreach (var x in raw) { a = (a + x) % 65521; b = (b + a) % 65521; }
                var idat = new List<byte> { 0x78, 0x01, 0x01, (byte)raw.Length, 0, (byte)~raw.Length, 0xFF };
                idat.AddRange(raw);
                idat.AddRange(BigEndian((b << 16) | a));
                Chunk(png, "IDAT", idat.ToArray());
                Chunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }

            static void Chunk(List<byte> png, string type, byte[] data)
            {
                var body = new List<byte>(Encoding.ASCII.GetBytes(type));
                body.AddRange(data);
                uint crc = 0xFFFFFFFF;
                foreach (var x in body)
                {
                    crc ^= x;
                    for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
                png.AddRange(BigEndian((uint)data.Length));
                png.AddRange(body);
                png.AddRange(BigEndian(~crc));
            }

            static byte[] BigEndian(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        }
    }
}
