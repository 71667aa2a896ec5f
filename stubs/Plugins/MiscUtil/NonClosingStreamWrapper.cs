// Stand-in for MiscUtil (not available here): a stream wrapper that passes everything to the wrapped stream but never closes it.
using System;
using System.IO;

namespace MiscUtil.IO {
	public sealed class NonClosingStreamWrapper : Stream {
		readonly Stream stream;
		bool closed;

		public NonClosingStreamWrapper(Stream stream) {
			this.stream = stream ?? throw new ArgumentNullException(nameof(stream));
		}

		void Check() {
			if (closed) throw new ObjectDisposedException(nameof(NonClosingStreamWrapper));
		}

		public override bool CanRead { get { return !closed && stream.CanRead; } }
		public override bool CanSeek { get { return !closed && stream.CanSeek; } }
		public override bool CanWrite { get { return !closed && stream.CanWrite; } }
		public override long Length { get { Check(); return stream.Length; } }
		public override long Position {
			get { Check(); return stream.Position; }
			set { Check(); stream.Position = value; }
		}

		public override int Read(byte[] buffer, int offset, int count) { Check(); return stream.Read(buffer, offset, count); }
		public override void Write(byte[] buffer, int offset, int count) { Check(); stream.Write(buffer, offset, count); }
		public override long Seek(long offset, SeekOrigin origin) { Check(); return stream.Seek(offset, origin); }
		public override void SetLength(long value) { Check(); stream.SetLength(value); }
		public override void Flush() { Check(); stream.Flush(); }

		// Closing (Close, Dispose, using) only flushes the wrapped stream and ends this wrapper.
		protected override void Dispose(bool disposing) {
			if (!closed) {
				if (stream.CanWrite) stream.Flush();
				closed = true;
			}
			base.Dispose(disposing);
		}
	}
}
