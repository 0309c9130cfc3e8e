/*
 * Exercises LogUtil and FileUtil directly on files in a fresh temp folder that Dispose deletes.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace CopyRun.Tests
{
    public class UtilTests : IDisposable
    {
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "copyrun_" + Guid.NewGuid())).FullName;

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void LoggerKeepsNewestOldLogsAndWritesTimestampedLine()
        {
            // Old log names are the base path, a yyyyMMddHHmmssfff stamp, four digits and .log.
            string baseFile = Path.Combine(dir, "app.exe");
            // Newest first, whole days apart.
            string[] old = Enumerable.Range(1, 6)
                .Select(i => baseFile + DateTime.Now.AddDays(-i).ToString("yyyyMMddHHmmssfff") + "1234.log")
                .ToArray();
            foreach (string f in old)
            {
                File.WriteAllText(f, "old");
            }

            // Given six old logs, the logger keeps the four newest, deletes the rest and creates
            // one new file holding a timestamped line.
            LogUtil.FullNowStringRandom4IntLogger(baseFile).log("hello");

            Assert.Equal(old.Take(4), old.Where(File.Exists));
            string[] created = Directory.GetFiles(dir, "app.exe*.log").Except(old).ToArray();
            Assert.Single(created);
            Assert.Matches(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}\.\d{3} hello\r?\n$", File.ReadAllText(created[0]));
        }

        [Fact]
        public void FileCopyReplacesDestAndRemovesBackup()
        {
            string source = Path.Combine(dir, "source.txt");
            string dest = Path.Combine(dir, "dest.txt");
            File.WriteAllText(source, "new content");
            File.WriteAllText(dest, "old");

            // FileCopy reports true, overwrites the existing dest and leaves no _bak_ file behind.
            Assert.True(FileUtil.FileCopy(source, dest));
            Assert.Equal("new content", File.ReadAllText(dest));
            Assert.Empty(Directory.GetFiles(dir, "*_bak_*"));
        }
    }
}
