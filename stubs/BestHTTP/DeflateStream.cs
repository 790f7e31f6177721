// Stand-in for BestHTTP's Zlib DeflateStream buffer helpers (raw deflate) over System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace BestHTTP.Decompression.Zlib {
    public static class DeflateStream {
        public static byte[] CompressBuffer(byte[] b) {
            MemoryStream output = new MemoryStream();
            using (System.IO.Compression.DeflateStream deflate = new System.IO.Compression.DeflateStream(output, CompressionLevel.Optimal)) deflate.Write(b, 0, b.Length);
            return output.ToArray();
        }

        public static byte[] UncompressBuffer(byte[] compressed) {
            MemoryStream output = new MemoryStream();
            using (System.IO.Compression.DeflateStream inflate = new System.IO.Compression.DeflateStream(new MemoryStream(compressed), CompressionMode.Decompress)) inflate.CopyTo(output);
            return output.ToArray();
        }
    }
}
