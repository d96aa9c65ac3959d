using System;
using System.IO;

namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// Reads several streams one after the other as one stream. Disposing it disposes the parts.
    /// </summary>
    public class MultiStream : Stream
    {
        private readonly Stream[] parts;

        private int current;

        private long position;

        public MultiStream(params Stream[] parts)
        {
            this.parts = parts ?? new Stream[0];
        }

        public override bool CanRead => true;

        public override bool CanSeek => false;

        public override bool CanWrite => false;

        public override long Length
        {
            get
            {
                long length = 0;
                foreach (var part in parts)
                {
                    length += part.Length;
                }
                return length;
            }
        }

        public override long Position
        {
            get { return position; }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            while (current < parts.Length)
            {
                var read = parts[current].Read(buffer, offset, count);
                if (read > 0)
                {
                    position += read;
                    return read;
                }
                current++;
            }
            return 0;
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var part in parts)
                {
                    part?.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
