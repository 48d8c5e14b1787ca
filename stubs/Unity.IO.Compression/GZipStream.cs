// Stand-in for Unity.IO.Compression's GZipStream: hands on to System.IO.Compression (same gzip format).
using System.IO;

namespace Unity.IO.Compression
{
    public enum CompressionMode
    {
        Decompress = 0,
        Compress = 1,
    }

    public class GZipStream : Stream
    {
        readonly System.IO.Compression.GZipStream inner;

        public GZipStream(Stream stream, CompressionMode mode)
            : this(stream, mode, false)
        {
        }

        public GZipStream(Stream stream, CompressionMode mode, bool leaveOpen)
        {
            inner = new System.IO.Compression.GZipStream(stream,
                mode == CompressionMode.Compress ? System.IO.Compression.CompressionMode.Compress : System.IO.Compression.CompressionMode.Decompress,
                leaveOpen);
        }

        public override bool CanRead { get { return inner.CanRead; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return inner.CanWrite; } }
        public override long Length { get { throw new System.NotSupportedException(); } }

        public override long Position
        {
            get { throw new System.NotSupportedException(); }
            set { throw new System.NotSupportedException(); }
        }

        public override void Flush()
        {
            inner.Flush();
        }

        public override int Read(byte[] array, int offset, int count)
        {
            return inner.Read(array, offset, count);
        }

        public override void Write(byte[] array, int offset, int count)
        {
            inner.Write(array, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new System.NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new System.NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
