using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace GallaVia.Files {
    /// <summary><see cref="FileManager"/><para/>
    /// A utility class for easy file access.<para/>
    /// <para/>
    /// Highlights:<para/>
    /// - Easy and optimised <b>File WRITING</b> while keeping full integrity:<para/>
    /// When data is <see cref="Write(string, bool)"/>, the session manager starts saving it in an internal buffer,
    /// which you can additionally fill with more Data. Now, there are several to none cool options:<para/>
    /// A) You could call <see cref="Flush(bool)"/> Manually.<para/>
    /// B) You could call <see cref="Write(string, bool)"/> with verify = true. Then the buffer is written immediately, verified, and 
    /// the <see cref="OnSaveFailed"/> Action is invoked if there's a data mismatch.<para/>
    /// C) You could set <see cref="FlushInterval"/>, which will automatically <see cref="Flush(bool)"/> in the specified interval.<para/>
    /// D) You could set <see cref="AutoFlush"/> to true, after which all Write operations will immediately write the data to disk
    /// E) You can combine any of those. B & C: Exact amount of time since last write, only slower + more work for HDDs and Network. A & C: Either time-specific,
    /// or when you want the save.<para/>
    /// F) (Call <see cref="Dispose"/> or <see cref="Close()"/> which also forces the remaining buffer to save and stops the timer)<para/>
    /// <para/>
    /// - Easy to use, detailed overload <b>File READING</b>:<para/>
    /// Utilising the class methods, there are several ways to read from a file. <para/>
    /// A) You could call <see cref="ReadLine"/> to read the next line from the current position<para/>
    /// B) You could call <see cref="ReadText(int)"/> to read the next x bites as text<para/>
    /// C) You could call <see cref="ReadByte"/> for the next single byte of data<para/>
    /// D) You could call <see cref="Read(int, out int)"/> to read the next x bytes of data<para/>
    /// E) You could call <see cref="Read(byte[], int, int)"/> to read the next x bytes into a buffer at a specified position<para/>
    /// <para/>
    /// - <b>Read Buffer</b>:<para/>
    /// To keep IO at a minimum, the <see cref="FileManager"/> utilises a read buffer that fetches the next <see cref="ReadBufferCapacity"/> 
    /// Bytes whenever <see cref="ReadBufferThreshold"/> is reached.<para/>
    /// <b>Manipulation of Position via the Read-Method Used:</b><para/>
    /// <see cref="Position"/> is updated appropriately by all methods.<para/>
    /// <b>Manipulation of Position via <see cref="Position"/> Assignment:</b><para/>
    /// Assigning <see cref="Position"/> will clear the read buffer, meaning subsequent reads are in no way influenced by a 
    /// buffer and can change position and be read before the buffer ever reaches its threshold and updates.</summary>
    public class FileManager : IDisposable {
        /// <summary>The full path of the file, including the filename. Absolute paths are recommended for UWP.</summary>
        public string Filepath { get; protected set; }
        /// <summary>(Returns true after first failed read) Returns whether the end of the file has been reached when reading</summary>
        public bool EndOfFileReached { get; protected set; } = false;
        /// <summary>Fires when <see cref="Flush(bool)"/> with verify set to true fails. Parameter is the buffered data (which is removed from the buffer afterwards)</summary>
        public event Action<byte[]> OnSaveFailed;
        /// <summary>Read buffer is this amount of bytes items large.<para/>
        /// Set this to 0 to disable read buffer<para/>
        /// Maximum amount of times IO is needed if read buffer is completely reset.</summary>
        public int ReadBufferCapacity { get { lock (readBuffer) { return readBuffer.Capacity; } } set { lock (readBuffer) readBuffer.Capacity = value; } }
        /// <summary>Fraction of <see cref="ReadBufferCapacity"/> that is reached before the next IO read operation to refill the buffer</summary>
        public float ReadBufferThreshold { get; set; }
        /// <summary>Reading position</summary>
        public long Position {
            // Only the read position moves here; writes always append at the end of the file,
            // whatever this value is.
            get { return pos; }
            set {
                // Assigning the position clears EndOfFileReached, so reads that stopped at the end
                // are tried again from the new position, for example after the file has grown.
                pos = value;
                EndOfFileReached = false;
                // The buffered bytes belong to the old position, so they are dropped before the
                // refill, which then starts at the new position.
                lock (readBuffer) {
                    if (readBuffer != null) {
                        readBuffer.Clear();
                        CheckReadBuffer();
                    }
                }
            }
        }
        /// <summary>Newline character(s) for the respective system. Calls <see cref="Environment.NewLine"/> .</summary>
        public string NewLine => Environment.NewLine;
        /// <summary>
        /// Time between automatic Flushes - Zero turns off the timer<para/>
        /// Changing the value will restart the current timer with the new interval or create a new one.
        /// </summary>
        public virtual TimeSpan FlushInterval {
            // The stored interval keeps the last value passed in, even zero or negative, so the
            // getter reports zero after the timer has been stopped.
            get { return flushInterval; }
            // Every assignment goes through SetTimer, so setting a zero or negative span stops a
            // running timer rather than only recording the value.
            set { SetTimer(value); }
        }
        /// <summary><see cref="FileAttributes.ReadOnly"/></summary>
        public bool IsReadOnly { get => HasAttributes(FileAttributes.ReadOnly); set => SetAttributes(FileAttributes.ReadOnly, value); }
        /// <summary><see cref="FileAttributes.Hidden"/></summary>
        public bool IsHidden { get => HasAttributes(FileAttributes.Hidden); set => SetAttributes(FileAttributes.Hidden, value); }
        /// <summary><see cref="FileAttributes.System"/></summary>
        public bool IsSystem { get => HasAttributes(FileAttributes.System); set => SetAttributes(FileAttributes.System, value); }

        /// <summary>Automatically flush all writes immediately</summary>
        public bool AutoFlush { get; set; } = false;
        /// <summary>Returns the current working directory (<see cref="Directory.GetCurrentDirectory"/>)</summary>
        public static string CurrentDirectory => Directory.GetCurrentDirectory();
        #region Internal Members
        /// <summary>
        /// The timer is only created once a positive FlushInterval is set, and StopTimer sets it
        /// back to null.
        /// </summary>
        protected volatile Timer timer;
        protected TimeSpan flushInterval = TimeSpan.Zero;
        /// <summary>
        /// Every read method moves this field directly by the number of bytes it consumed; only the
        /// Position setter also resets EndOfFileReached and the read buffer.
        /// </summary>
        protected long pos;
        /// <summary>
        /// Holds the bytes from Position on. The plain constructor leaves its capacity at 0, which
        /// turns the read buffer off until ReadBufferCapacity is set.
        /// </summary>
        protected volatile List<byte> readBuffer = new List<byte>();
        /// <summary>
        /// Every Write overload and Flush lock this list, so a timer flush on a pool thread and a
        /// Write on the caller's thread take turns.
        /// </summary>
        protected volatile List<byte> writeBuffer = new List<byte>();
        #endregion
        #region Constructor
        /// <summary>Create a new <see cref="FileManager"/> SessionManager to easily manage file access, write buffering, read buffering, timed IO and more</summary>
        /// <param name="filepath">The absolute path of the file</param>
        public FileManager(string filepath) => Filepath = filepath;
        /// <summary>Create a new <see cref="FileManager"/> SessionManager with read buffer, to easily manage file access, write buffering, read buffering, timed IO and more</summary>
        /// <param name="filepath">The absolute path of the file</param>
        public FileManager(string filepath, int readBufferCapacity, float readBufferThreshold = 0.5f) {
            // The path is stored as given; nothing checks that the file exists until the first
            // read, write or attribute call.
            Filepath = filepath;
            // The list is created with a capacity only, so it starts with zero bytes in it.
            readBuffer = new List<byte>(readBufferCapacity);
            // The threshold is a fill fraction, so 0.5 with a capacity of 100 means a refill once
            // fewer than 50 bytes remain buffered.
            if (!Mathn.Within(readBufferThreshold, 0f, 1f)) throw new ArgumentOutOfRangeException(nameof(ReadBufferThreshold) + " must be between 0 and 1");
            // The property has no check of its own; only this constructor enforces the range.
            ReadBufferThreshold = readBufferThreshold;
        }
        #endregion

        #region Flushing
        /// <summary>Passes to <see cref="Flush(bool)"/></summary>
        protected virtual void Flush(object state) => Flush(false);
        /// <summary>Disposes the current Timer</summary>
        protected void StopTimer() {
            // The null-conditional call makes repeated stops a no-op; clearing the field lets
            // SetTimer build a fresh timer later.
            timer?.Dispose();
            timer = null;
        }
        /// <summary>Changes or creates a new interval timer</summary>
        protected void SetTimer(TimeSpan flushInterval) {
            // The assignment sits inside the condition so the new interval is stored whether the
            // timer starts or stops.
            if ((this.flushInterval = flushInterval) > TimeSpan.Zero) {
                // Due time and period are both the interval, so the first automatic flush comes
                // one full interval after the timer starts. If the interval is changed, Change
                // restarts the countdown from that moment.
                if (timer == null)
                    timer = new Timer(Flush, null, flushInterval, flushInterval);
                else
                    timer.Change(flushInterval, flushInterval);
            }
            else
                StopTimer();
        }
        #endregion

        #region Read Buffer
        /// <summary>
        /// This overload opens its own read stream and disposes it again, so it works with no
        /// stream held open by the caller.
        /// </summary>
        protected void CheckReadBuffer() {
            lock (readBuffer) {
                // An empty buffer always triggers a refill, and so does a buffer filled below
                // ReadBufferThreshold. Example: capacity 100, threshold 0.5 and 40 bytes buffered
                // gives 0.4 < 0.5, so a refill is attempted for the missing 60 bytes. Once
                // EndOfFileReached is set, no further reads are attempted until Position is
                // assigned. A capacity of 0 never refills.
                if (readBuffer.Capacity > 0 && !EndOfFileReached && (readBuffer.Count == 0 || (readBuffer.Count / (float)readBuffer.Capacity) < ReadBufferThreshold)) {
                    // The request size is the free room in the buffer, so the buffer never grows
                    // past its capacity.
                    int freeSpace = readBuffer.Capacity - readBuffer.Count;
                    byte[] readData = new byte[freeSpace];

                    // The stream is opened with read access and FileShare.Read, so this fails
                    // while another handle holds the file with FileShare.None.
                    using (var fs = GetReadStream()) {
                        // The position is set on every fresh stream because a new stream starts at
                        // offset 0; the refill goes on after the bytes already buffered.
                        fs.Position = Position + readBuffer.Count;
                        int bytesRead = fs.Read(readData, 0, freeSpace);

                        // A short read only means the file ended inside the requested range;
                        // EndOfFileReached is left to the read that comes up short itself.
                        readBuffer.AddRange(readData.Take(bytesRead));
                    }
                }
            }
        }
        /// <summary>Read buffer at current position</summary>
        protected void CheckReadBuffer(FileStream fs) {
            // This overload reuses a stream the caller already holds open, which saves a second
            // open of the file.
            lock (readBuffer) {
                // Unlike the other overload there is no separate empty-buffer test. With a
                // capacity of 0 the fraction is 0/0 = NaN, the comparison is false, and nothing is
                // read.
                if ((readBuffer.Count / (float)readBuffer.Capacity) < ReadBufferThreshold && !EndOfFileReached) {
                    int freeSpace = readBuffer.Capacity - readBuffer.Count;
                    byte[] readData = new byte[freeSpace];

                    // The caller's stream may be anywhere, so it is moved to the end of what is
                    // buffered before the read.
                    fs.Position = Position + readBuffer.Count;
                    int bytesRead = fs.Read(readData, 0, freeSpace);

                    // The same end rule as the other overload applies: only the bytes read are
                    // buffered.
                    readBuffer.AddRange(readData.Take(bytesRead));
                }
            }
        }
        #endregion
        /// <summary>Get the file attributes from this session's file</summary>
        /// <returns>Current FileAttributes</returns>
        /// <exception cref="ArgumentException">This session's file path is null.</exception>
        /// <exception cref="System.IO.FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="System.IO.IOException">I/O Error.</exception>
        public FileAttributes GetAttributes() => File.GetAttributes(Filepath);
        /// <summary>Check if the current attributes has the provided attribute active</summary>
        /// <param name="fileAttributes">The attribute to test for</param>
        /// <returns>True if <paramref name="fileAttributes"/> was found, false otherwise</returns>
        /// <exception cref="ArgumentException">This session's file path is null.</exception>
        /// <exception cref="System.IO.FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="System.IO.IOException">I/O Error.</exception>
        public bool HasAttributes(FileAttributes fileAttributes) => GetAttributes().HasFlag(fileAttributes);
        /// <summary>Completely reset the current file attributes and replace it with the provided attributes</summary>
        /// <param name="fileAttributes">The attributes to add and effectively replace current attributes</param>
        /// <exception cref="ArgumentException">This session's file path is null.</exception>
        /// <exception cref="System.IO.FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="System.IO.IOException">I/O Error.</exception>
        public void OverrideAttributes(FileAttributes fileAttributes) => File.SetAttributes(Filepath, fileAttributes);
        /// <summary>Set a set file attribute with a boolean, mostly used internally and in respective properties</summary>
        /// <param name="fileAttributes">The file attribute(s) to add, remove or set</param>
        /// <param name="value">The value to set it to</param>
        /// <exception cref="ArgumentException">This session's file path is null.</exception>
        /// <exception cref="System.IO.FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="System.IO.IOException">I/O Error.</exception>
        public void SetAttributes(FileAttributes fileAttributes, bool value) {
            // True adds the flags and false removes them, each through a read-modify-write of the
            // current attributes. Other attribute bits are left as they were.
            if (value) AddAttributes(fileAttributes);
            else RemoveAttributes(fileAttributes);
        }
        /// <summary>Add one or multiple file attributes to the current attributes</summary>
        /// <param name="fileAttributes">The file attribute(s) to add</param>
        /// <exception cref="ArgumentException">This session's file path is null.</exception>
        /// <exception cref="System.IO.FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="System.IO.IOException">I/O Error.</exception>
        public void AddAttributes(FileAttributes fileAttributes) => OverrideAttributes(GetAttributes() | fileAttributes);
        /// <summary>Remove one or multiple file attributes from the current attributes if they are set</summary>
        /// <param name="fileAttributes">The file attribute(s) to remove</param>
        /// <exception cref="ArgumentException">This session's file path is null.</exception>
        /// <exception cref="System.IO.FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="System.IO.IOException">I/O Error.</exception>
        public void RemoveAttributes(FileAttributes fileAttributes) => OverrideAttributes(GetAttributes() & ~fileAttributes);
        #region Stream Access
        /// <summary>Get a file access for the current file (virtual for decorator compatibility)
        /// <para/>
        /// </summary>
        /// <param name="fileMode">Creates a file possibly overriding when setting to Create. Used by internal functions, only change if needed</param>
        /// <param name="fileAccess">Permissions for what file actions are possible while this session is open.<para/>
        /// Change this to ReadWrite or Write if you intend to save data to the file later, as if any other<para/>
        /// Permission than Read is set, the file will become inaccessible for all other sessions.</param>
        /// <param name="fileShare">Permissions for other sessions to access the current resource while this session still has it open<para/>
        /// Change this if you need multiple sessions to be able to read, write or both, as well as even delete the file while the current session is still active.</param>
        /// <returns>The fully initialized <see cref="FileStream"/> object. The streamreader for the <see cref="Filepath"/> file, which you should <see cref="FileStream.Dispose()"/></returns>
        /// <exception cref="ArgumentException">
        /// This session's file path is null.<para/>
        /// The value of the fileMode parameter is not a valid System.IO.FileMode value.
        /// The value of the fileAccess parameter is not a valid System.IO.FileAccess value.
        /// The value of the fileAccess parameter is not a valid System.IO.FileShare value.
        /// </exception>
        /// <exception cref="FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="IOException">I/O Error.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The specified Position lies beyond the file length.</exception>
        public virtual FileStream GetReadStream(FileMode fileMode = FileMode.Open, FileAccess fileAccess = FileAccess.Read, FileShare fileShare = FileShare.Read) =>
            File.Open(Filepath, fileMode, fileAccess, fileShare);
        /// <summary>Get a file access for the current file (virtual for decorator compatibility)</summary>
        /// <param name="fileMode">Creates a file possibly overriding when setting to Create. Used by internal functions, only change if needed</param>
        /// <param name="fileAccess">Permissions for what file actions are possible while this session is open.<para/>
        /// Change this to ReadWrite or Write if you intend to save data to the file later, as if any other<para/>
        /// Permission than Read is set, the file will become inaccessible for all other sessions.</param>
        /// <param name="fileShare">Permissions for other sessions to access the current resource while this session still has it open<para/>
        /// Change this if you need multiple sessions to be able to read, write or both, as well as even delete the file while the current session is still active.</param>
        /// <returns>The fully initialized <see cref="FileStream"/> object. The streamwriter for the <see cref="Filepath"/> file, which you should <see cref="FileStream.Dispose()"/></returns>
        /// <exception cref="ArgumentException">
        /// This session's file path is null.<para/>
        /// The value of the fileMode parameter is not a valid System.IO.FileMode value.
        /// The value of the fileAccess parameter is not a valid System.IO.FileAccess value.
        /// The value of the fileAccess parameter is not a valid System.IO.FileShare value.
        /// </exception>
        /// <exception cref="FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="IOException">I/O Error.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The specified Position lies beyond the file length.</exception>
        public virtual FileStream GetWriteStream(FileMode fileMode = FileMode.OpenOrCreate, FileAccess fileAccess = FileAccess.ReadWrite, FileShare fileShare = FileShare.None) {
            // Creating the parent folder first lets a write to a new path in a missing folder
            // succeed; it does nothing if the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(Filepath)));
            // The defaults are OpenOrCreate, ReadWrite and FileShare.None. ReadWrite is what lets
            // Flush read the bytes back for verification, and FileShare.None blocks other handles,
            // including this class's own read streams, while the write is in progress.
            return File.Open(Filepath, fileMode, fileAccess, fileShare);
        }
        #endregion

        #region Reading
        /// <summary>Read the next line of the file from the current position<para/>
        /// Updates: <see cref="Position"/> (+ line length), <see cref="EndOfFileReached"/></summary>
        /// <returns>The next line</returns>
        /// <exception cref="ArgumentException">
        /// This session's file path is null.<para/>
        /// The value of the mode parameter is not a valid System.IO.FileMode value.
        /// The value of the access parameter is not a valid System.IO.FileAccess value.
        /// The value of the share parameter is not a valid System.IO.FileShare value.
        /// </exception>
        /// <exception cref="FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="IOException">I/O Error.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The specified Position lies beyond the file length.</exception>
        public virtual string ReadLine() {
            // The bytes gathered from the buffer and from the stream go into one list, so a line
            // can span both sources; the whole line is decoded as UTF-8 at the end.
            List<byte> line = new List<byte>();

            // This flag tells the stream pass below to run only when the buffer pass did not end
            // the line.
            bool foundByBuffer = false;
            int byteBuffer;
            lock (readBuffer) {
                if (readBuffer != null) {
                    while (readBuffer.Count > 0) {
                        //Get next bite of data
                        byteBuffer = readBuffer[0];
                        readBuffer.RemoveAt(0);
                        // Each consumed byte advances the position by one, whichever source it
                        // came from, the line end included.
                        pos++;

                        //If next bit ends the NewLine piece of text, refill the read buffer, as the end is already reached
                        if (byteBuffer == '\n') {
                            foundByBuffer = true;
                            CheckReadBuffer();
                            break;
                        }
                        line.Add((byte)byteBuffer);
                    }
                }
            }

            // The stream pass runs whenever the buffer pass did not report a line end, including
            // when no read buffer exists.
            if (!foundByBuffer) {
                using (var reader = GetReadStream()) {
                    reader.Position = pos;
                    while ((byteBuffer = reader.ReadByte()) >= 0) {
                        pos++;

                        //Check byte by byte, as we don't know the end position in the filestream
                        if (byteBuffer == '\n') {
                            break;
                        }
                        line.Add((byte)byteBuffer);
                    }
                    // The end flag is set only when ReadByte returned -1, meaning the stream ran
                    // out before a line end.
                    EndOfFileReached = byteBuffer < 0;

                    //Check if the reader also finished with its reads
                    CheckReadBuffer(reader);
                }
            }
            // At the end of the file this returns the characters gathered so far; with nothing
            // left to read it returns an empty string. The '\r' of a "\r\n" line end is dropped.
            return ByteConverter.GetString(line.ToArray()).TrimEnd('\r');
        }
        /// <summary>Read Bytes as text from the current position (bytewise, can cause trouble with unicode).<para/>
        /// Updates <see cref="Position"/>, <see cref="EndOfFileReached"/> and returns bytes as string</summary>
        /// <param name="length">How many bytes to read</param>
        /// <returns>The text of the read bytes as read</returns>
        /// <exception cref="ArgumentException">
        /// This session's file path is null.<para/>
        /// The value of the mode parameter is not a valid System.IO.FileMode value.
        /// The value of the access parameter is not a valid System.IO.FileAccess value.
        /// The value of the share parameter is not a valid System.IO.FileShare value.
        /// </exception>
        /// <exception cref="FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="IOException">I/O Error.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The specified Position lies beyond the file length.</exception>
        public virtual string ReadText(int length) {
            // The list is created with the requested length as capacity, so a zero length gives an
            // empty string.
            List<byte> bytes = new List<byte>(length);
            int bytesRead = 0;

            lock (readBuffer) {
                if (readBuffer != null) {
                    // No more than the requested length is taken from the buffer, and no more than
                    // is actually buffered.
                    int available = Math.Min(length, readBuffer.Count);
                    bytes.AddRange(readBuffer.GetRange(0, available));
                    readBuffer.RemoveRange(0, available);
                    bytesRead += available;
                    // The position moves past the bytes taken from the buffer before the stream
                    // supplies the rest.
                    pos += available;
                }
            }

            // When the buffer alone satisfied the request, the buffer is only topped up. Otherwise
            // the stream supplies the remainder and the refill reuses that same stream.
            if (bytesRead == length)
                CheckReadBuffer();
            else {
                using (var reader = GetReadStream()) {
                    reader.Position = pos;
                    // The scratch array covers only the part the buffer could not supply.
                    var buffer = new byte[length - bytesRead];
                    int newBytes = reader.Read(buffer, 0, buffer.Length);
                    pos += newBytes;
                    bytesRead += newBytes;
                    // Example: a length of 10 with 4 bytes buffered and 3 read from the stream
                    // gives bytesRead = 7, and since 7 < 10 the end flag is set.
                    EndOfFileReached = bytesRead < length;
                    // The whole scratch array is added, including any unread zero tail; the byte
                    // count passed to GetString below keeps that tail out of the text.
                    bytes.AddRange(buffer);
                    CheckReadBuffer(reader);
                }
            }
            // Only the first bytesRead bytes are turned into text. The conversion is bytewise, so
            // a multi-byte character cut at the boundary is not rebuilt.
            return ByteConverter.GetString(bytes.ToArray(), 0, bytesRead);
        }
        /// <summary>Get the next byte<para/>
        /// Updates: Position, on failed read also EndOfFileReached</summary>
        /// <returns>The next byte in the file, or 0 if the end has been reached</returns>
        /// <exception cref="ArgumentException">
        /// This session's file path is null.<para/>
        /// The value of the mode parameter is not a valid System.IO.FileMode value.
        /// The value of the access parameter is not a valid System.IO.FileAccess value.
        /// The value of the share parameter is not a valid System.IO.FileShare value.
        /// </exception>
        /// <exception cref="FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="IOException">I/O Error.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The specified Position lies beyond the file length.</exception>
        public virtual byte ReadByte() {
            int ret;
            lock (readBuffer) {
                if (readBuffer.Count > 0) {
                    // This branch reads from the buffer and takes the first buffered byte.
                    ret = readBuffer[0];
                    readBuffer.RemoveAt(0);
                    pos++;
                    CheckReadBuffer();
                }
                else {
                    // This branch runs when the read buffer is empty or off and opens a fresh
                    // stream for a single byte.
                    using (var reader = GetReadStream()) {
                        // The position is set on the new stream, which otherwise starts at offset
                        // 0.
                        reader.Position = Position;
                        ret = reader.ReadByte();
                        // The position advances only when a byte was read, not at the end of the
                        // file.
                        if (ret >= 0) pos++;
                        CheckReadBuffer(reader);
                    }
                }
            }
            // Reaching the end returns 0, so a real 0 byte can only be told apart from the end by
            // checking EndOfFileReached.
            if (ret < 0) {
                EndOfFileReached = true;
                return 0;
            }
            // The cast is done only after the -1 check, so every value returned here is a real
            // byte from 0 to 255.
            return (byte)ret;
        }
        /// <summary>Read the next byte using the given stream<para/>
        /// Updates: Position</summary>
        /// <returns>The next byte in the file</returns>
        /// <exception cref="NotSupportedException">The stream does not support reading.</exception>
        /// <exception cref="ObjectDisposedException">The stream is closed.</exception>
        protected virtual byte ReadByte(FileStream fs) {
            // The position advances before the read and whatever the read returns; a -1 at the end
            // of the stream becomes 255 through the byte cast, and EndOfFileReached is not
            // touched.
            pos++;
            return (byte)fs.ReadByte();
        }
        /// <summary>Read the next bytes from current position
        /// Updates: <see cref="Position"/>, also <see cref="EndOfFileReached"/> on failed read.</summary>
        /// <param name="bytes">How many bites of data to read</param>
        /// <param name="bytesRead">Actually read bites</param>
        /// <returns>The data read as well as 0 if missing</returns>
        /// <exception cref="ArgumentException">
        /// This session's file path is null.<para/>
        /// The value of the mode parameter is not a valid System.IO.FileMode value.
        /// The value of the access parameter is not a valid System.IO.FileAccess value.
        /// The value of the share parameter is not a valid System.IO.FileShare value.
        /// </exception>
        /// <exception cref="FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="IOException">I/O Error.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The specified Position lies beyond the file length.</exception>
        public virtual byte[] Read(int bytes, out int bytesRead) {
            // The returned array always has exactly the requested length, because the stream pass
            // below adds its whole scratch array. Only bytesRead tells how much of it is real.
            List<byte> data = new List<byte>(bytes);
            bytesRead = 0;

            lock (readBuffer) {
                if (readBuffer != null) {
                    // As in ReadText, the buffer contributes at most what is requested and what it
                    // actually holds.
                    int available = Math.Min(bytes, readBuffer.Count);
                    data.AddRange(readBuffer.GetRange(0, available));
                    readBuffer.RemoveRange(0, available);
                    bytesRead += available;
                    pos += available;
                }
            }

            // When the buffer covered everything, there is no stream read; the buffer is only
            // topped up.
            if (bytesRead == bytes)
                CheckReadBuffer();
            else {
                using (var reader = GetReadStream()) {
                    reader.Position = pos;
                    // The scratch array covers only the bytes still missing after the buffer pass.
                    byte[] buffer = new byte[bytes - bytesRead];
                    int newBytes = reader.Read(buffer, 0, buffer.Length);
                    pos += newBytes;
                    bytesRead += newBytes;
                    // Any shortfall against the requested count marks the end of the file.
                    EndOfFileReached = bytesRead < bytes;
                    // Example: requesting 8 bytes when only 5 remain returns 8 bytes with the last
                    // 3 zero, bytesRead = 5 and EndOfFileReached = true.
                    data.AddRange(buffer);
                    CheckReadBuffer(reader);
                }
            }
            return data.ToArray();
        }
        /// <summary>Read the next bytes from current position and write them to a byte buffer in the same format and at the same position as
        /// <see cref="FileStream.Read(byte[], int, int)"/><para/>
        /// Updates: <see cref="Position"/>, also <see cref="EndOfFileReached"/> on failed read.</summary>
        /// <param name="data">The buffer where to write the bytes read to</param>
        /// <param name="offset">The offset (position) in that buffer where to write the bytes to</param>
        /// <param name="count">The amount of bytes to read</param>
        /// <returns>The amount of bytes actually read</returns>
        /// <exception cref="ArgumentException">
        /// This session's file path is null.<para/>
        /// The value of the mode parameter is not a valid System.IO.FileMode value.
        /// The value of the access parameter is not a valid System.IO.FileAccess value.
        /// The value of the share parameter is not a valid System.IO.FileShare value.
        /// </exception>
        /// <exception cref="FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="IOException">I/O Error.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The specified Position lies beyond the file length.</exception>
        public virtual int Read(byte[] data, int offset, int count) {
            // Read returns an array of exactly count bytes, so count entries are copied. The data
            // array needs room for count bytes from offset even when fewer are read, or an
            // IndexOutOfRangeException is thrown.
            byte[] buffer = Read(count, out int bytesRead);
            for (int i = 0; i < buffer.Length; i++)
                data[offset + i] = buffer[i];
            // This returns the number of bytes actually read, not the number copied.
            return bytesRead;
        }
        #endregion

        #region Writing
        /// <summary><para>Write a line of text to the file with filemode as ini default with an NewLine character at the end of the inputted data<para/>
        /// Buffers data for later <see cref="Flush(bool)"/> unless you set verify to true.<para/>
        /// Updates: no variables</para></summary>
        /// <param name="text">Text to Write (also gets split in individual bytes by <see cref="ByteConverter"/>)</param>
        /// <param name="verify">Verify save is correct, aka force write, verify and emit error via <see cref="OnSaveFailed"/></param>
        /// <returns>False if save faield</returns>
        /// <exception cref="ArgumentException">
        /// This session's file path is null.<para/>
        /// The value of the mode parameter is not a valid System.IO.FileMode value.
        /// The value of the access parameter is not a valid System.IO.FileAccess value.
        /// The value of the share parameter is not a valid System.IO.FileShare value.
        /// </exception>
        /// <exception cref="FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="IOException">I/O Error.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The specified Position lies beyond the file length.</exception>
        public virtual bool WriteLine(string text, bool verify = false) => Write(text + Environment.NewLine, verify);
        /// <summary><para>Write Text to the file<para/>
        /// Buffers data for later <see cref="Flush(bool)"/> unless you set verify to true.<para/>
        /// Updates: no variables</para></summary>
        /// <param name="text">Text to Write (also gets split in individual bytes by <see cref="ByteConverter"/>)</param>
        /// <param name="verify">Verify save is correct, aka force write, verify and emit error via <see cref="OnSaveFailed"/></param>
        /// <returns>False if save faield</returns>
        /// <exception cref="ArgumentException">
        /// This session's file path is null.<para/>
        /// The value of the mode parameter is not a valid System.IO.FileMode value.
        /// The value of the access parameter is not a valid System.IO.FileAccess value.
        /// The value of the share parameter is not a valid System.IO.FileShare value.
        /// </exception>
        /// <exception cref="FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="IOException">I/O Error.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The specified Position lies beyond the file length.</exception>
        public virtual bool Write(string text, bool verify = false) => Write(ByteConverter.GetBytes(text), verify);
        /// <summary><para>Write that one byte to the the file<para/>
        /// Buffers data for later <see cref="Flush(bool)"/> unless you set verify to true.<para/>
        /// Updates: no variables</para></summary>
        /// <param name="data">The byte of data to write</param>
        /// <param name="verify">Verify save is correct, aka force write, verify and emit error via <see cref="OnSaveFailed"/></param>
        /// <returns>False if save faield</returns>
        /// <exception cref="ArgumentException">
        /// This session's file path is null.<para/>
        /// The value of the mode parameter is not a valid System.IO.FileMode value.
        /// The value of the access parameter is not a valid System.IO.FileAccess value.
        /// The value of the share parameter is not a valid System.IO.FileShare value.
        /// </exception>
        /// <exception cref="FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="IOException">I/O Error.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The specified Position lies beyond the file length.</exception>
        public virtual bool Write(byte data, bool verify = false) {
            // Buffering takes the write lock, so a timer flush never sees half of one call's
            // bytes.
            lock (writeBuffer) {
                writeBuffer.Add(data);
            }
            // Without AutoFlush or verify this returns true without touching the disk. With either
            // it flushes at once and returns Flush's result.
            return !(AutoFlush || verify) || Flush(verify);
        }
        /// <summary><para>Write that enumerable of byte to the the file<para/>
        /// Buffers data for later <see cref="Flush(bool)"/> unless you set verify to true.<para/>
        /// Updates: no variables</para></summary>
        /// <param name="data">The IEnumerable of bytes of data to write</param>
        /// <param name="verify">Verify save is correct, aka force write, verify and emit error via <see cref="OnSaveFailed"/></param>
        /// <returns>False if save faield</returns>
        /// <exception cref="ArgumentException">
        /// This session's file path is null.<para/>
        /// The value of the mode parameter is not a valid System.IO.FileMode value.
        /// The value of the access parameter is not a valid System.IO.FileAccess value.
        /// The value of the share parameter is not a valid System.IO.FileShare value.
        /// </exception>
        /// <exception cref="FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="IOException">I/O Error.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The specified Position lies beyond the file length.</exception>
        public virtual bool Write(IEnumerable<byte> data, bool verify = false) {
            // The enumerable is consumed inside the lock, so a slow or lazy sequence holds up
            // timer flushes and other writers until it has been enumerated.
            lock (writeBuffer) {
                writeBuffer.AddRange(data);
            }
            // The same rule applies: AutoFlush or verify flushes at once; otherwise the data waits
            // for a flush.
            return !(AutoFlush || verify) || Flush(verify);
        }
        /// <summary><para>Write that ByteList to the the file<para/>
        /// Buffers data for later <see cref="Flush(bool)"/> unless you set verify to true.<para/>
        /// Updates: no variables</para></summary>
        /// <param name="data">The ByteList to add by converting it first. Can basically be any class that extends <see cref="ByteList"/></param>
        /// <param name="verify">Verify save is correct, aka force write, verify and emit error via <see cref="OnSaveFailed"/></param>
        /// <returns>False if save faield</returns>
        /// <exception cref="ArgumentException">
        /// This session's file path is null.<para/>
        /// The value of the mode parameter is not a valid System.IO.FileMode value.
        /// The value of the access parameter is not a valid System.IO.FileAccess value.
        /// The value of the share parameter is not a valid System.IO.FileShare value.
        /// </exception>
        /// <exception cref="FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="IOException">I/O Error.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The specified Position lies beyond the file length.</exception>
        public virtual bool Write(ByteList data, bool verify = false) {
            // The list is converted to an array before it is buffered, so later changes to that
            // list do not alter the buffered bytes.
            lock (writeBuffer) {
                writeBuffer.AddRange(data.ToArray());
            }
            // The same flush rule as the other overloads applies.
            return !(AutoFlush || verify) || Flush(verify);
        }
        /// <summary><para>Write that <see cref="IByteConvertable"/> to the the file<para/>
        /// Buffers data for later <see cref="Flush(bool)"/> unless you set verify to true.<para/>
        /// Updates: no variables</para></summary>
        /// <param name="convertable">The byte-convertable to add by converting it first. Can basically be any class that implements <see cref="IByteConvertable"/></param>
        /// <param name="verify">Verify save is correct, aka force write, verify and emit error via <see cref="OnSaveFailed"/></param>
        /// <returns>False if save faield</returns>
        /// <exception cref="ArgumentException">
        /// This session's file path is null.<para/>
        /// The value of the mode parameter is not a valid System.IO.FileMode value.
        /// The value of the access parameter is not a valid System.IO.FileAccess value.
        /// The value of the share parameter is not a valid System.IO.FileShare value.
        /// </exception>
        /// <exception cref="FileNotFoundException">The file is not found.</exception>
        /// <exception cref="NotSupportedException">Invalid file path format.</exception>
        /// <exception cref="UnauthorizedAccessException">The caller does not have the required permission.</exception>
        /// <exception cref="IOException">I/O Error.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The specified Position lies beyond the file length.</exception>
        public virtual bool Write(IByteConvertable convertable, bool verify = false) {
            // GetBytes is called inside the lock, so its cost is paid while other writers and the
            // timer wait.
            lock (writeBuffer) {
                writeBuffer.AddRange(convertable.GetBytes());
            }
            // The same flush rule as the other overloads applies.
            return !(AutoFlush || verify) || Flush(verify);
        }
        /// <summary>Writes the current write buffer to disk and clears the buffer. This internally uses
        /// <see cref="GetWriteStream(FileMode, FileAccess, FileShare)"/><para/>
        /// Updates: no variables, DELETES the write buffer</summary>
        /// <param name="verify">If set to true, actually open the written bytes again and verify, aka check if they are there. Will invoke
        /// <see cref="OnSaveFailed"/> if verification failed</param>
        /// <returns>True if data has saved successfully, false if it failed</returns>
        public virtual bool Flush(bool verify = false) {
            // Every exception from opening, writing or verifying is caught below and turned into a
            // false result, so callers never see the cause.
            try {
                // An empty buffer leaves ret true, so flushing with nothing pending reports
                // success without opening the file.
                bool ret = true;
                // The lock is held across all disk I/O, so writers and timer callbacks block until
                // the flush completes.
                lock (writeBuffer) {
                    if (writeBuffer.Count > 0) {
                        // The snapshot taken here is the exact byte sequence written and then
                        // compared during verification.
                        byte[] saveData = writeBuffer.ToArray();

                        // Opening with FileShare.None fails while any other handle, including a
                        // read stream from this class, has the file open; that failure lands in
                        // the catch below.
                        using (var writer = GetWriteStream()) {
                            // Writes always append at the current end of the file, independent of
                            // Position.
                            writer.Seek(0, SeekOrigin.End);
                            writer.Write(saveData, 0, saveData.Length);
                            if (verify) {
                                // Seeking back by the snapshot length lands on the first byte just
                                // written, so the check covers only this flush's data. This
                                // read-back needs the ReadWrite access that GetWriteStream grants
                                // by default.
                                writer.Seek(-saveData.Length, SeekOrigin.End);
                                // The loop stops at the first mismatch. A -1 from ReadByte never
                                // equals a byte value, so a short file also counts as a mismatch.
                                for (int i = 0; ret && i < saveData.Length; i++)
                                    ret &= saveData[i] == writer.ReadByte();

                                // The handler runs inside the write lock and with the file still
                                // open, so it must not call Write or Flush on this instance from
                                // another thread and wait for the result.
                                if (!ret)
                                    OnSaveFailed?.Invoke(saveData);
                            }
                        }
                        // The buffer is cleared after a failed verification too, so OnSaveFailed
                        // receives the only remaining copy of that data. After an exception this
                        // line is skipped and the bytes stay buffered for the next flush.
                        writeBuffer.Clear();
                    }
                }
                // True means either nothing was pending or the bytes were written and, when asked,
                // read back identically.
                return ret;
            }
            catch (Exception) {
                // Exceptions thrown by OnSaveFailed handlers also end up here, so a throwing
                // handler turns the result into false and leaves the buffer uncleared.
                return false;
            }
        }
        #endregion
        /// <summary>Clear the current file by emptying it - This is destructive for many files and will delete server properties etc.!</summary>
        public virtual void Clear() => Clear(Filepath);
        #region Dispose
        /// <summary>Kills the <see cref="Timer"/> and flushes the buffer.</summary>
        [Obsolete("Use Dispose() instead")]
        public virtual void Close() => Dispose();
        /// <summary>Kills the <see cref="Timer"/> and flushes the buffer</summary>
        public virtual void Dispose() {
            // The timer is stopped before the final flush so that no timer callback runs after
            // Dispose.
            StopTimer();
            // The final flush runs without verification, and its result is discarded, so a failed
            // save on dispose is silent.
            Flush();
        }
        #endregion

        #region Static Access
        /// <summary>Create a blank file with no contents and return a fully initialized <see cref="FileManager"/> for it</summary>
        /// <param name="filePath">The path at which/with which to create the file at</param>
        /// <returns>Fully initialized <see cref="FileManager"/> for the new file</returns>
        public static FileManager Create(string filePath) {
            // The parent folder is created first so that File.Create does not fail on a missing
            // directory.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            // File.Create truncates an existing file to zero length and returns an open stream.
            // Closing it releases the handle, so the manager can open the file later with
            // FileShare.None.
            File.Create(filePath).Close();
            // The returned manager has no read buffer and no flush timer.
            return new FileManager(filePath);
        }
        /// <summary>Read all bytes from the file (as <see cref="File.ReadAllBytes(string)"/> without any changes)</summary>
        /// <param name="filePath">The file path of the file to read</param>
        /// <returns>The bytes read</returns>
        /// <exception cref="ArgumentNullException"><paramref name="filePath"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="filePath"/> is a zero-length <see cref="string"/>, contains only white space, or contains one or more invalid characters.</exception>
        /// <exception cref="PathTooLongException">The specified path, file name, or both exceed the system-defined maximum length.</exception>
        /// <exception cref="DirectoryNotFoundException">The specified path is invalid (for example, it is on an unmapped drive).</exception>
        /// <exception cref="IOException">An I/O error occurred while opening the file.</exception>
        /// <exception cref="NotSupportedException"><paramref name="filePath"/> refers to a non-file device, such as "con:", "com1:", "lpt1:", etc. in an NTFS environment -or- <paramref name="filePath"/> refers to a nonfile device, such as "\\.\con\", "\\.\com1", "\\.\lpt1", etc. in a non-NTFS environment.</exception>
        /// <exception cref="FileNotFoundException">The file specified in <paramref name="filePath"/> was not found.</exception>
        /// <exception cref="System.Security.SecurityException">The caller does not have the required permission.</exception>
        /// <exception cref="UnauthorizedAccessException">This operation is not supported on the current platform.-or-<paramref name="filePath"/> specified a directory.-or-The caller does not have the required permission.</exception>
        public static byte[] ReadAllBytes(string filePath) => File.ReadAllBytes(filePath);
        /// <summary>Read all text from the file (same as <see cref="File.ReadAllText(string, System.Text.Encoding)"/> with UTF8 as encoding)</summary>
        /// <param name="filePath">The file path of the file to read</param>
        /// <returns>The text read</returns>
        /// <exception cref="ArgumentNullException"><paramref name="filePath"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">The <paramref name="filePath"/> parameter is a zero-length string, contains only white space, or contains one or more invalid characters.</exception>
        /// <exception cref="PathTooLongException">The specified <paramref name="filePath"/>, file name, or both exceed the system-defined maximum length.</exception>
        /// <exception cref="DirectoryNotFoundException">
        /// The specified <paramref name="filePath"/> is invalid, (for example, it is on an unmapped drive).</exception>
        /// <exception cref="IOException">An I/O error occurred while opening the file.</exception>
        /// <exception cref="FileNotFoundException">The file specified in <paramref name="filePath"/> was not found.</exception>
        /// <exception cref="NotSupportedException"><paramref name="filePath"/> is in an invalid format.</exception>
        /// <exception cref="System.Security.SecurityException">The caller does not have the required permission.</exception>
        /// <exception cref="UnauthorizedAccessException">This operation is not supported on the current platform.-or-<paramref name="filePath"/> is a directory.-or-The caller does not have the required permission.</exception>
        public static string ReadAllText(string filePath) => File.ReadAllText(filePath, Encoding.UTF8);
        /// <summary>Read all lines from the file (same as <see cref="File.ReadAllLines(string, System.Text.Encoding)"/> with UTF8 as encoding)</summary>
        /// <param name="filePath">The file path of the file to read</param>
        /// <returns>The lines read</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="filePath"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">
        /// The <paramref name="filePath"/> parameter is a zero-length string, contains only white space, or contains one or more invalid characters.</exception>
        /// <exception cref="PathTooLongException">
        /// The specified <paramref name="filePath"/>, file name, or both exceed the system-defined maximum length.</exception>
        /// <exception cref="DirectoryNotFoundException">
        /// The specified <paramref name="filePath"/> is invalid, (for example, it is on an unmapped drive).</exception>
        /// <exception cref="IOException">An I/O error occurred while opening the file.</exception>
        /// <exception cref="FileNotFoundException">
        /// The file specified in <paramref name="filePath"/> was not found.</exception>
        /// <exception cref="NotSupportedException"><paramref name="filePath"/> is in an invalid format.</exception>
        /// <exception cref="System.Security.SecurityException">The caller does not have the required permission.</exception>
        /// <exception cref="UnauthorizedAccessException">This operation is not supported on the current platform.
        /// -or-
        /// <paramref name="filePath"/> is a directory.
        /// -or-
        /// The caller does not have the required permission.</exception>
        public static string[] ReadAllLines(string filePath) => File.ReadAllLines(filePath, Encoding.UTF8);
        /// <summary>Try to read all bytes from the given filepath</summary>
        /// <param name="filePath">The file path of the file to read</param>
        /// <param name="bytes">The array of bytes read</param>
        /// <returns>True if the file existed</returns>
        /// <exception cref="ArgumentNullException"><paramref name="filePath"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="filePath"/> is a zero-length <see cref="string"/>, contains only white space, or contains one or more invalid characters.</exception>
        /// <exception cref="PathTooLongException">The specified path, file name, or both exceed the system-defined maximum length.</exception>
        /// <exception cref="DirectoryNotFoundException">The specified path is invalid (for example, it is on an unmapped drive).</exception>
        /// <exception cref="IOException">An I/O error occurred while opening the file.</exception>
        /// <exception cref="NotSupportedException"><paramref name="filePath"/> refers to a non-file device, such as "con:", "com1:", "lpt1:", etc. in an NTFS environment -or- <paramref name="filePath"/> refers to a nonfile device, such as "\\.\con\", "\\.\com1", "\\.\lpt1", etc. in a non-NTFS environment.</exception>
        /// <exception cref="System.Security.SecurityException">The caller does not have the required permission.</exception>
        /// <exception cref="UnauthorizedAccessException">This operation is not supported on the current platform.-or-<paramref name="filePath"/> specified a directory.-or-The caller does not have the required permission.</exception>
        public static bool TryReadAllBytes(string filePath, out byte[] bytes) {
            // A missing file gives false and a null array; every other failure, such as access
            // denied or a bad path, still throws.
            if (File.Exists(filePath)) {
                bytes = File.ReadAllBytes(filePath);
                return true;
            }
            // The out value is always assigned, and it is null whenever the method returns false.
            bytes = null;
            return false;
        }
        /// <summary>Try to read all text from the given filepath</summary>
        /// <param name="filePath">The file path of the file to read</param>
        /// <param name="text">The text in the file read</param>
        /// <returns>True if the file existed</returns>
        /// <exception cref="ArgumentNullException"><paramref name="filePath"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">The <paramref name="filePath"/> parameter is a zero-length string, contains only white space, or contains one or more invalid characters.</exception>
        /// <exception cref="PathTooLongException">The specified <paramref name="filePath"/>, file name, or both exceed the system-defined maximum length.</exception>
        /// <exception cref="DirectoryNotFoundException">
        /// The specified <paramref name="filePath"/> is invalid, (for example, it is on an unmapped drive).</exception>
        /// <exception cref="IOException">An I/O error occurred while opening the file.</exception>
        /// <exception cref="FileNotFoundException">The file specified in <paramref name="filePath"/> was not found.</exception>
        /// <exception cref="NotSupportedException"><paramref name="filePath"/> is in an invalid format.</exception>
        /// <exception cref="System.Security.SecurityException">The caller does not have the required permission.</exception>
        /// <exception cref="UnauthorizedAccessException">This operation is not supported on the current platform.-or-<paramref name="filePath"/> is a directory.-or-The caller does not have the required permission.</exception>
        public static bool TryReadAllText(string filePath, out string text) {
            // As with the byte version, only a missing file gives false; other errors throw.
            if (File.Exists(filePath)) {
                // The text is decoded as UTF-8, matching ReadAllText above.
                text = File.ReadAllText(filePath, Encoding.UTF8);
                return true;
            }
            text = null;
            return false;
        }
        /// <summary>Try to read all lines from the given filepath</summary>
        /// <param name="filePath">The file path of the file to read</param>
        /// <param name="lines">The lines in the file read</param>
        /// <returns>True if the file existed</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="filePath"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">
        /// The <paramref name="filePath"/> parameter is a zero-length string, contains only white space, or contains one or more invalid characters.</exception>
        /// <exception cref="PathTooLongException">
        /// The specified <paramref name="filePath"/>, file name, or both exceed the system-defined maximum length.</exception>
        /// <exception cref="DirectoryNotFoundException">
        /// The specified <paramref name="filePath"/> is invalid, (for example, it is on an unmapped drive).</exception>
        /// <exception cref="IOException">An I/O error occurred while opening the file.</exception>
        /// <exception cref="FileNotFoundException">
        /// The file specified in <paramref name="filePath"/> was not found.</exception>
        /// <exception cref="NotSupportedException"><paramref name="filePath"/> is in an invalid format.</exception>
        /// <exception cref="System.Security.SecurityException">The caller does not have the required permission.</exception>
        /// <exception cref="UnauthorizedAccessException">This operation is not supported on the current platform.
        /// -or-
        /// <paramref name="filePath"/> is a directory.
        /// -or-
        /// The caller does not have the required permission.</exception>
        public static bool TryReadAllLines(string filePath, out string[] lines) {
            // As with the byte version, only a missing file gives false; other errors throw.
            if (File.Exists(filePath)) {
                // The lines are decoded as UTF-8, matching ReadAllLines above.
                lines = File.ReadAllLines(filePath, Encoding.UTF8);
                return true;
            }
            lines = null;
            return false;
        }
        /// <summary>Clear the given file by emptying it - This is destructive for many files and will delete server properties etc.!</summary>
        /// <param name="filePath">The file path of the file to clear</param>
        public static void Clear(string filePath) => File.WriteAllBytes(filePath, new byte[] { });
        /// <summary>Copies the file (same as <see cref="File.Copy(string, string, bool)"/>)
        /// Updates no class members</summary>
        /// <param name="source">The filepath to copy from (will stay intact)</param>
        /// <param name="target">The filepath to copy to</param>
        /// <param name="overwrite">If the copying should override and discard the existing file in the target location</param>
        /// <exception cref="ArgumentNullException"><paramref name="source"/> or <paramref name="target"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="source"/> or <paramref name="target"/> is an empty string (""), contains only white space, or contains one or more invalid characters. -or-
        /// <paramref name="source"/> or <paramref name="target"/> refers to a system device (such as "con:", "com1:", "lpt1:", etc.). -or- <paramref name="source"/> or <paramref name="target"/> refers to a non-file device, such as "\\.\con\", "\\.\com1", "\\.\lpt1", etc. in a non-NTFS environment.</exception>
        /// <exception cref="NotSupportedException"><paramref name="source"/> or <paramref name="target"/> is in an invalid format.</exception>
        /// <exception cref="DirectoryNotFoundException">The path specified in <paramref name="source"/> or <paramref name="target"/> is invalid (for example, it is on an unmapped drive). </exception>
        /// <exception cref="IOException">
        /// <paramref name="overwrite"/> is <c>false</c> and the file specified by <paramref name="target"/> already exists. -or- An I/O error has occurred.</exception>
        /// <exception cref="FileNotFoundException"><paramref name="source"/> was not found.</exception>
        /// <exception cref="System.Security.SecurityException">The caller does not have the required permission.</exception>
        /// <exception cref="PathTooLongException">The specified path, file name, or both exceed the system-defined maximum length.</exception>
        /// <exception cref="UnauthorizedAccessException"><paramref name="target"/> is read-only. -or- This operation is not supported on the current platform. -or- <paramref name="source"/> or <paramref name="target"/> specifies a directory. -or- The caller does not have the required permission.</exception>
        public static void Copy(string source, string target, bool overwrite = true) => File.Copy(source, target, overwrite);
        /// <summary>Moves the file (same as <see cref="File.Move(string, string)"/>), which does not overwrite existing files!
        /// Updates no class members</summary>
        /// <param name="source">The filepath to move from</param>
        /// <param name="target">The filepath to move to</param>
        /// <exception cref="ArgumentException"><paramref name="source"/> or <paramref name="target"/> is empty, contains only white spaces, or contains one or more invalid characters.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="source"/> or <paramref name="target"/> is <see langword="null"/>.</exception>
        /// <exception cref="DirectoryNotFoundException">The path specified in <paramref name="source"/> or <paramref name="target"/> is invalid, such as being on an unmapped drive.</exception>
        /// <exception cref="FileNotFoundException"><paramref name="source"/> could not be Found.</exception>
        /// <exception cref="IOException">An I/O error has occurred, such as specifying <paramref name="target"/> when a file with the same name already exists.The file in the <paramref name="target"/> parameter already exists.</exception>
        /// <exception cref="NotSupportedException"><paramref name="source"/> or <paramref name="target"/> is in an invalid format.</exception>
        /// <exception cref="PathTooLongException">The specified path, file name, or both exceed the system-defined maximum length. For example, on Windows-based platforms, paths must not exceed 248 characters, and file names must not exceed 260 characters.</exception>
        /// <exception cref="System.Security.SecurityException">The caller does not have the required permission.</exception>
        /// <exception cref="UnauthorizedAccessException">An attempt was made to move a file to a different volume.- or - <paramref name="target"/> already exists.- or - The <paramref name="source"/> is an empty string (""). - or - The source file or directory is read-only.- or - The application does not have permission to access the source or destination directory.</exception>
        public static void Move(string source, string target) => File.Move(source, target);
        /// <summary>Deletes the file (same as <see cref="File.Delete(string)"/>)
        /// Updates no class members</summary>
        /// <param name="path">The path of the file to delete</param>
        /// <exception cref="ArgumentNullException"><paramref name="path"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="path"/> is an empty string (""), contains only white space, or contains one or more invalid characters. -or-<paramref name="path"/> refers to a non-file device, such as "con:", "com1:", "lpt1:", etc. in an NTFS environment.</exception>
        /// <exception cref="NotSupportedException"><paramref name="path"/> refers to a non-file device, such as "\\.\con\", "\\.\com1", "\\.\lpt1", etc. in a non-NTFS environment.</exception>
        /// <exception cref="DirectoryNotFoundException">The specified path is invalid (for example, it is on an unmapped drive).</exception>
        /// <exception cref="UnauthorizedAccessException"><paramref name="path"/> is a directory./-or-The caller does not have the required permission.</exception>
        public static void Delete(string path) => File.Delete(path);
        #endregion
    }
}
