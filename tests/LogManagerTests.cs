/*
 * Exercises the static LogManager end to end: each test initializes it on a file in its own
 * temporary folder, writes through it and reads the file back, while console output is captured in
 * a StringWriter for comparison. Because LogManager is static, state such as the error and warning
 * counts carries over until the next Initialize, and Dispose closes it so that the next test
 * starts from nothing open.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace GallaVia.Tests
{
    public class LogManagerTests : TempFolder
    {
        readonly TextWriter previousOut = Console.Out;
        readonly StringWriter console = new StringWriter();

        /// <summary>
        /// xUnit builds a new instance for each test, so Console.Out is redirected for exactly one
        /// test, and Dispose puts the earlier writer back.
        /// </summary>
        public LogManagerTests() => Console.SetOut(console);

        public override void Dispose()
        {
            Console.SetOut(previousOut);
            // Closes the log before the base class deletes the folder that holds its file; the
            // guard skips tests such as WritingAfterCloseThrows that have already closed it.
            if (LogManager.IsInitialized) LogManager.Close();
            base.Dispose();
        }

        [Fact]
        public void LinesReachTheFileAndTheConsole()
        {
            string path = Path.Combine(dir, "log.txt");
            LogManager.Initialize(path);
            // Write adds no line break, so the WriteLine after it finishes the same line, and the
            // file then holds exactly "a hello" and one newline, readable straight away when no
            // flush interval is given.
            Assert.True(LogManager.Write("a "));
            Assert.True(LogManager.WriteLine("hello"));
            Assert.Equal("a hello" + Environment.NewLine, File.ReadAllText(path));
            Assert.Contains("a hello" + Environment.NewLine, console.ToString());

            LogManager.WriteLine("file only", writeToConsole: false);
            LogManager.WriteLine("console only", writeToFile: false);
            Assert.DoesNotContain("file only", console.ToString());
            Assert.Contains("console only", console.ToString());
            Assert.Contains("file only", File.ReadAllText(path));
            Assert.DoesNotContain("console only", File.ReadAllText(path));
        }

        [Fact]
        public async Task FlushIntervalWritesOnItsOwn()
        {
            string path = Path.Combine(dir, "timed.txt");
            LogManager.Initialize(path, TimeSpan.FromMilliseconds(20));
            LogManager.WriteLine("timed");
            // ReadShared yields null while the flush timer holds the file, so the wait keeps
            // polling until the text appears or about five seconds pass.
            Assert.True(await WaitFor(() => ReadShared(path) == "timed" + Environment.NewLine));
        }

        [Fact]
        public void ErrorsAndWarningsAreCountedUntilTheNextInitialize()
        {
            LogManager.Initialize(Path.Combine(dir, "count.txt"));
            LogManager.WriteLine("ERROR: one");
            // This line leaves the error count at one, as the assertion below shows.
            LogManager.Write("error: not counted");
            LogManager.WriteLine("WARNING: two", ConsoleColor.Yellow);
            Assert.True(LogManager.HadErrors);
            Assert.Equal((1, 1), (LogManager.Errors, LogManager.Warnings));

            LogManager.Initialize(Path.Combine(dir, "count2.txt"));
            Assert.False(LogManager.HadErrors || LogManager.HadWarnings);
        }

        [Fact]
        public void LogExceptionWritesTheInnerExceptionToo()
        {
            string path = Path.Combine(dir, "exception.txt");
            LogManager.Initialize(path);
            LogManager.LogException(new InvalidOperationException("outer", new ArgumentException("inner")));
            string text = File.ReadAllText(path);
            Assert.Contains("Message: outer", text);
            Assert.Contains("Inner Exception", text);
            Assert.Contains("Message: inner", text);
            Assert.Contains("Message: inner", console.ToString());
        }

        [Fact]
        public void WritingAfterCloseThrows()
        {
            LogManager.Initialize(Path.Combine(dir, "closed.txt"));
            LogManager.Close();
            Assert.Throws<InvalidOperationException>(() => LogManager.Write("x"));
            Assert.Throws<InvalidOperationException>(() => LogManager.WriteLine("x"));
        }
    }
}
