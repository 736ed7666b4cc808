// Stand-in for Unity.IO.Compression (the GZip port for Unity), on System.IO.Compression.
using System.IO;

namespace Unity.IO.Compression
{
    public enum CompressionMode { Decompress, Compress }

    public class GZipStream : System.IO.Compression.GZipStream
    {
        public GZipStream(Stream stream, CompressionMode mode)
            : base(stream, mode == CompressionMode.Compress ? System.IO.Compression.CompressionMode.Compress : System.IO.Compression.CompressionMode.Decompress) { }

        // Reads until the buffer is full or the data ends, as a caller reading once expects.
        public override int Read(byte[] buffer, int offset, int count)
        {
            int total = 0, n;
            while (total < count && (n = base.Read(buffer, offset + total, count - total)) > 0) total += n;
            return total;
        }
    }
}
