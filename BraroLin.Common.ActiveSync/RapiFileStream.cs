using System;
using System.IO;
using BraroLin.Common.ActiveSync.Interop;
namespace BraroLin.Common.ActiveSync
{
    /// <summary>
    /// Represents a file on a connected mobile device.
    /// </summary>
    /// <remarks>
    /// This class is designed to be consumed internally by the
    /// Device class. Do not attempt to instantiate.
    /// </remarks>
    public class RapiFileStream : Stream
    {
        private IRAPISession mcomSession;
        private Device mobjDevice;
        private IntPtr hFile;
        private string mstrFileName;
        private FileAccess mnAccess;
        /// <summary>
        /// Opens a file on the device.
        /// </summary>
        internal RapiFileStream(IRAPISession ComSession, Device Parent, string FileName, FileMode Mode, FileAccess Access, FileShare Sharing)
        {
            mobjDevice = Parent;
            mcomSession = ComSession;
            mstrFileName = FileName;
            mnAccess = Access;
            DesiredAccess nDesired = 0;
            // Each requested FileAccess flag maps to one generic right. ReadWrite sets both.
            if ((Access & FileAccess.Read) == FileAccess.Read) nDesired |= DesiredAccess.GENERIC_READ;
            if ((Access & FileAccess.Write) == FileAccess.Write) nDesired |= DesiredAccess.GENERIC_WRITE;
            FileMode Original = Mode;
            if (Mode == FileMode.Append) Mode = FileMode.OpenOrCreate;
            hFile = mcomSession.CeCreateFile(FileName, nDesired, Sharing, IntPtr.Zero, Mode, 0, IntPtr.Zero);
            // A handle of -1 means the open failed. CheckLastError runs first so the device's last
            // error is examined, and the plain IOException is thrown if it returns.
            if (hFile == new IntPtr(-1)) {
                mobjDevice.CheckLastError();
                throw new IOException();
            }
            if (Original == FileMode.Append) {
                // Append starts writing after the existing content, so the pointer is moved to the
                // current end of the file.
                this.Seek(0, SeekOrigin.End);
            } else {
                // All other modes start at byte 0.
                this.Seek(0, SeekOrigin.Begin);
            }
        }
        #region Stream Members
        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the current stream supports reading.
        /// </summary>
        /// <returns>true if the stream supports reading; otherwise, false.</returns>
        public override bool CanRead
        {
            // This reports only the access requested at open time.
            get { return !((mnAccess & FileAccess.Read)==0); }
        }

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the current stream supports seeking.
        /// </summary>
        /// <returns>true if the stream supports seeking; otherwise, false.</returns>
        public override bool CanSeek
        {
            get { return true; }
        }

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the current stream supports writing.
        /// </summary>
        /// <returns>true if the stream supports writing; otherwise, false.</returns>
        public override bool CanWrite
        {
            // This reports only the access requested at open time.
            get { return !((mnAccess & FileAccess.Write)==0); }
        }
        /// <summary>
        /// When overridden in a derived class, clears all buffers for this stream and causes any buffered data to be written to the underlying device.
        /// </summary>
        /// <exception cref="T:System.IO.IOException">An I/O error occurs.</exception>
        public override void Flush()
        {
        }

        /// <summary>
        /// When overridden in a derived class, gets the length in bytes of the stream.
        /// </summary>
        /// <returns>A long value representing the length of the stream in bytes.</returns>
        /// <exception cref="T:System.NotSupportedException">A class derived from Stream does not support seeking. </exception>
        /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed. </exception>
        public override long Length
        {
            get {
                // Length is found by seeking to the end, which moves the shared file pointer. The
                // saved position is restored before returning, so callers see no movement.
                long lPos = this.Position;
                long l = this.Seek(0, SeekOrigin.End);
                this.Seek(lPos, System.IO.SeekOrigin.Begin);
                return l;
            }
        }

        /// <summary>
        /// When overridden in a derived class, gets or sets the position within the current stream.
        /// </summary>
        /// <returns>The current position within the stream.</returns>
        /// <exception cref="T:System.IO.IOException">An I/O error occurs. </exception>
        /// <exception cref="T:System.NotSupportedException">The stream does not support seeking. </exception>
        /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed. </exception>
        public override long Position
        {
            get
            {
                // Seeking 0 bytes from Current reports the pointer without moving it.
                return this.Seek(0, SeekOrigin.Current);
            }
            set
            {
                this.Seek(value, System.IO.SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// When overridden in a derived class, reads a sequence of bytes from the current stream and advances the position within the stream by the number of bytes read.
        /// </summary>
        /// <param name="buffer">An array of bytes. When this method returns, the buffer contains the specified byte array with the values between offset and (offset + count - 1) replaced by the bytes read from the current source.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin storing the data read from the current stream.</param>
        /// <param name="count">The maximum number of bytes to be read from the current stream.</param>
        /// <returns>
        /// The total number of bytes read into the buffer. This can be less than the number of bytes requested if that many bytes are not currently available, or zero (0) if the end of the stream has been reached.
        /// </returns>
        /// <exception cref="T:System.ArgumentException">The sum of offset and count is larger than the buffer length. </exception>
        /// <exception cref="T:System.ArgumentNullException">buffer is null. </exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">offset or count is negative. </exception>
        /// <exception cref="T:System.IO.IOException">An I/O error occurs. </exception>
        /// <exception cref="T:System.NotSupportedException">The stream does not support reading. </exception>
        /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed. </exception>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int nRead=0;
            bool bRead;
            // With offset 0 the device data goes straight into the caller's array. Any other
            // offset needs the staging buffer below, because the read fills its array from element
            // 0.
            if (offset == 0) {
                bRead = mcomSession.CeReadFile(hFile, buffer, count, ref nRead, IntPtr.Zero);
                if (!bRead) {
                    mobjDevice.CheckLastError();
                    throw new IOException();
                }
                return nRead;
            }
            // The staging buffer is sized to count, and after the read it is copied into buffer
            // starting at offset.
            byte[] bytSource= new byte[count];
            bRead = mcomSession.CeReadFile(hFile, bytSource, count, ref nRead, IntPtr.Zero);
            if (!bRead) {
                mobjDevice.CheckLastError();
                throw new IOException();
            }
            Array.Copy(bytSource, 0, buffer, offset, count);
            return nRead;
        }

        /// <summary>
        /// When overridden in a derived class, sets the position within the current stream.
        /// </summary>
        /// <param name="offset">A byte offset relative to the origin parameter.</param>
        /// <param name="origin">A value of type <see cref="T:System.IO.SeekOrigin"></see> indicating the reference point used to obtain the new position.</param>
        /// <returns>
        /// The new position within the current stream.
        /// </returns>
        /// <exception cref="T:System.IO.IOException">An I/O error occurs. </exception>
        /// <exception cref="T:System.NotSupportedException">The stream does not support seeking, such as if the stream is constructed from a pipe or console output. </exception>
        /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed. </exception>
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            int iOffsetHigh, iOffsetLow, iReturn;
            // The 64-bit offset is split into two 32-bit halves for CeSetFilePointer. For example,
            // 0x100000010 gives high 1 and low 0x10, and -1 gives -1 in both halves.
            iOffsetHigh = (int)(offset >> 32);
            iOffsetLow = (int)(offset & 0xFFFFFFFF);

            iReturn = mcomSession.CeSetFilePointer(hFile, iOffsetLow, ref iOffsetHigh, origin);

            // The low half comes back as a signed int. Masking it keeps values of 2^31 and above
            // from sign-extending. For example, -2 (0xFFFFFFFE) with high 0 gives 4294967294.
            long lNewPos = ((long)iReturn) & 0xFFFFFFFF;
            long lHighPos = (long)iOffsetHigh;
            // The updated high half from the call is shifted into the top 32 bits and merged with
            // the low half.
            lHighPos = lHighPos << 32;
            lNewPos = lNewPos | lHighPos;
            return lNewPos;
        }

        /// <summary>
        /// When overridden in a derived class, sets the length of the current stream.
        /// </summary>
        /// <param name="value">The desired length of the current stream in bytes.</param>
        /// <exception cref="T:System.IO.IOException">An I/O error occurs. </exception>
        /// <exception cref="T:System.NotSupportedException">The stream does not support both writing and seeking, such as if the stream is constructed from a pipe or console output. </exception>
        /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed. </exception>
        public override void SetLength(long value)
        {
            // CeSetEndOfFile cuts or extends the file at the current pointer. That is why the
            // pointer is moved to value first and the caller's position is restored afterwards.
            long lCurrent = this.Position;
            this.Seek(value, SeekOrigin.Begin);
            bool bEnd = mcomSession.CeSetEndOfFile(hFile);
            if (!bEnd) {
                mobjDevice.CheckLastError();
                throw new IOException();
            }
            this.Seek(lCurrent, SeekOrigin.Begin);
        }

        /// <summary>
        /// When overridden in a derived class, writes a sequence of bytes to the current stream and advances the current position within this stream by the number of bytes written.
        /// </summary>
        /// <param name="buffer">An array of bytes. This method copies count bytes from buffer to the current stream.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin copying bytes to the current stream.</param>
        /// <param name="count">The number of bytes to be written to the current stream.</param>
        /// <exception cref="T:System.ArgumentException">The sum of offset and count is greater than the buffer length. </exception>
        /// <exception cref="T:System.ArgumentNullException">buffer is null. </exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">offset or count is negative. </exception>
        /// <exception cref="T:System.IO.IOException">An I/O error occurs. </exception>
        /// <exception cref="T:System.NotSupportedException">The stream does not support writing. </exception>
        /// <exception cref="T:System.ObjectDisposedException">Methods were called after the stream was closed. </exception>
        public override void Write(byte[] buffer, int offset, int count)
        {
            int iWritten = 0;
            bool bWrote;
            // With offset 0 the caller's array is passed directly to the write.
            if (offset == 0) {
                bWrote = mcomSession.CeWriteFile(hFile, buffer, count, ref iWritten, IntPtr.Zero);
                if (!bWrote) {
                    mobjDevice.CheckLastError();
                    throw new IOException();
                }
            } else {
                // With a nonzero offset, the count bytes starting at offset are first copied into
                // a fresh array that starts at element 0.
                byte[] bytSource = new byte[count];
                Array.Copy(buffer, offset, bytSource, 0, count);
                bWrote = mcomSession.CeWriteFile(hFile, bytSource, count, ref iWritten, IntPtr.Zero);
                if (!bWrote) {
                    mobjDevice.CheckLastError();
                    throw new IOException();
                }
            }
        }
        /// <summary>
        /// Closes the current stream and releases any resources (such as sockets and file handles) associated with the current stream.
        /// </summary>
        /// <remarks>
        /// Instead of calling this method, ensure that the stream is properly disposed
        /// </remarks>
        /// <filterpriority>1</filterpriority>
        public override void Close()
        {
            // IntPtr.Zero marks a handle that is already closed, so calling Close again does
            // nothing.
            if (hFile != IntPtr.Zero) {
                mcomSession.CeCloseHandle(hFile);
                // The handle is cleared so that Dispose after Close cannot close it a second time.
                hFile = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.IO.Stream"></see> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The device handle is released only on an explicit dispose, through Close, and then
            // the base Stream cleanup runs.
            if (disposing) {
                this.Close();
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
