/*
 * Checks FileManager on real files in the temp folder: buffered writes reach the file on Flush or
 * Dispose, AutoFlush and FlushInterval write without a call, reads of lines, text and bytes share
 * one position with and without the buffered constructor, and the TryRead helpers report missing
 * files.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using GallaVia.Files;
using Xunit;

namespace GallaVia.Tests
{
    public class FileManagerTests : TempFolder
    {
        string WriteFile(string text)
        {
            string path = Path.Combine(dir, Path.GetRandomFileName());
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// The two-argument constructor with 8 is the buffered case, and each Theory runs its reads
        /// once each way.
        /// </summary>
        static FileManager Open(string path, bool buffered) => buffered ? new FileManager(path, 8) : new FileManager(path);

        [Fact]
        public void WritesStayBufferedUntilFlushOrDispose()
        {
            string path = Path.Combine(dir, "sub", "out.txt");
            var fm = FileManager.Create(path);
            Assert.True(fm.Write("a"));
            Assert.True(fm.WriteLine("b"));
            // Create has already made the "sub" folder and an empty file, but the written text
            // only appears after Flush(true).
            Assert.Equal("", File.ReadAllText(path));
            Assert.True(fm.Flush(true));
            Assert.Equal("ab" + Environment.NewLine, File.ReadAllText(path));

            fm.Write(new byte[] { (byte)'c' });
            // Dispose writes the pending byte, and a new FileManager on the same path adds to its
            // end instead of replacing it.
            fm.Dispose();
            Assert.Equal("ab" + Environment.NewLine + "c", File.ReadAllText(path));

            using var verified = new FileManager(path);
            // Write with true has put "d" in the file by the time it returns, without a Flush call
            // or Dispose.
            Assert.True(verified.Write("d", true));
            Assert.Equal("ab" + Environment.NewLine + "cd", File.ReadAllText(path));
        }

        [Fact]
        public async Task AutoFlushAndFlushIntervalWriteWithoutFlush()
        {
            string path = Path.Combine(dir, "auto.txt");
            using (var fm = FileManager.Create(path))
            {
                fm.AutoFlush = true;
                Assert.True(fm.Write("now", true));
                Assert.Equal("now", File.ReadAllText(path));
            }

            using (var fm = FileManager.Create(path))
            {
                fm.Write("later");
                fm.FlushInterval = TimeSpan.FromMilliseconds(20);
                // No Flush is called; the pending text is expected to show up in the file once
                // FlushInterval is set.
                Assert.True(await WaitFor(() => ReadShared(path) == "later"));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReadLineGivesEachLineThenEndOfFile(bool buffered)
        {
            // Reading the last line does not set EndOfFileReached; the next ReadLine returns an
            // empty string and sets it.
            var fm = Open(WriteFile("line1\nline2 é\n"), buffered);
            Assert.Equal("line1", fm.ReadLine());
            Assert.Equal("line2 é", fm.ReadLine());
            Assert.False(fm.EndOfFileReached);
            Assert.Equal("", fm.ReadLine());
            Assert.True(fm.EndOfFileReached);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MixedReadsGoOnWhereTheLastStopped(bool buffered)
        {
            var fm = Open(WriteFile("0123456789ABCDEFGHIJ"), buffered);
            // Each read continues where the one before stopped, whatever its kind: 3 + 4 + 1 + 5 +
            // 5 bytes bring Position to 18.
            Assert.Equal("012", fm.ReadText(3));
            Assert.Equal("3456", Encoding.ASCII.GetString(fm.Read(4, out int read)));
            Assert.Equal(4, read);
            Assert.Equal((byte)'7', fm.ReadByte());
            var data = new byte[6];
            Assert.Equal(5, fm.Read(data, 1, 5));
            Assert.Equal("89ABC", Encoding.ASCII.GetString(data, 1, 5));
            Assert.Equal("DEFGH", fm.ReadText(5));
            Assert.False(fm.EndOfFileReached);
            Assert.Equal(18, fm.Position);

            // Asking for 5 with only 2 left gives those 2 and sets EndOfFileReached; ReadByte past
            // the end returns 0 and Position stays 20.
            Assert.Equal("IJ", fm.ReadText(5));
            Assert.True(fm.EndOfFileReached);
            Assert.Equal(0, fm.ReadByte());
            Assert.Equal(20, fm.Position);

            // Setting Position clears EndOfFileReached; a Read of 2 past the end gives a
            // zero-filled array, with read set to 0.
            fm.Position = 10;
            Assert.False(fm.EndOfFileReached);
            Assert.Equal((byte)'A', fm.ReadByte());
            fm.Read(4, out read);
            Assert.Equal("FGHIJ", fm.ReadText(5));
            Assert.Equal(new byte[] { 0, 0 }, fm.Read(2, out read));
            Assert.Equal(0, read);
            Assert.True(fm.EndOfFileReached);
        }

        [Fact]
        public void TryReadOnAMissingFileIsFalse()
        {
            string missing = Path.Combine(dir, "missing.txt");
            Assert.False(FileManager.TryReadAllText(missing, out string text));
            Assert.Null(text);
            Assert.False(FileManager.TryReadAllBytes(missing, out byte[] bytes));
            Assert.Null(bytes);
            Assert.True(FileManager.TryReadAllText(WriteFile("x"), out text));
            Assert.Equal("x", text);
        }

        [Fact]
        public void CreateTakesABareFileName()
        {
            string previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            try
            {
                using var fm = FileManager.Create("bare.txt");
                fm.Write("x");
                Assert.True(fm.Flush());
                Assert.Equal("x", File.ReadAllText(Path.Combine(dir, "bare.txt")));
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }
        }
    }
}
