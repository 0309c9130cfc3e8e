/*
 * Runs the built CopyRun.exe under mono with Name=Value arguments and judges each run by the files
 * it leaves and by the newest log beside the executable. Script makes executable shell scripts to
 * serve as targets, and WaitFor polls for effects that show up after the run has ended.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace CopyRun.Tests
{
    /// <summary>
    /// Starts CopyRun.exe as its users do; in one class so that no two runs share its log folder at once.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        static readonly string ExeDir = AppDomain.CurrentDomain.BaseDirectory;
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "copyrun_" + Guid.NewGuid())).FullName;

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        static Process Start(params string[] args)
        {
            string exe = Path.Combine(ExeDir, "CopyRun.exe");
            // Every argument is wrapped in double quotes and joined with spaces, so a value such
            // as Arguments=one two reaches the program as one argument.
            return Process.Start(new ProcessStartInfo("mono", string.Join(" ", new[] { exe }.Concat(args).Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false
            });
        }

        static string RunAndReadLog(params string[] args)
        {
            using (Process p = Start(args))
            {
                // Fails the test if the run lasts more than 60 seconds.
                Assert.True(p.WaitForExit(60000));
            }
            return NewestLog();
        }

        static string NewestLog()
        {
            // Logs of all runs share ExeDir, so the most recently written one is taken as this
            // run's log, and First throws when there is none.
            FileInfo log = new DirectoryInfo(ExeDir).GetFiles("CopyRun.exe*.log").OrderByDescending(f => f.LastWriteTimeUtc).First();
            return File.ReadAllText(log.FullName);
        }

        static bool WaitFor(Func<bool> done)
        {
            // Checks up to 600 times at 100 ms apart, about 60 seconds, and the final call reports
            // whether the condition held at the end.
            for (int i = 0; i < 600 && !done(); i++)
            {
                Thread.Sleep(100);
            }
            return done();
        }

        string Script(string name, string body)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            // The execute bit lets the program start the script directly.
            Process.Start(new ProcessStartInfo("chmod", "+x \"" + path + "\"") { UseShellExecute = false }).WaitForExit();
            return path;
        }

        [Fact]
        public void ReplacesTargetAndStartsItInWorkingDirectoryWithArguments()
        {
            string target = Script("target.sh", "echo old");
            string output = Path.Combine(dir, "out.txt");
            string temp = Script("new.sh", "pwd > \"" + output + "\"; echo \"$@\" >> \"" + output + "\"");
            string work = Directory.CreateDirectory(Path.Combine(dir, "work")).FullName;

            RunAndReadLog("FileName=" + target, "TempFileName=" + temp, "WorkingDirectory=" + work, "Arguments=one two");

            Assert.Equal(File.ReadAllText(temp), File.ReadAllText(target));
            Assert.Empty(Directory.GetFiles(dir, "*_bak_*"));
            // The started script runs on its own, so its two output lines are waited for rather
            // than read at once.
            Assert.True(WaitFor(() => File.Exists(output) && File.ReadAllLines(output).Length == 2));
            // pwd shows the given working directory, and $@ echoes both words on one line.
            Assert.Equal(new[] { work, "one two" }, File.ReadAllLines(output));
        }

        [Fact]
        public void RejectsMissingOrUnknownArguments()
        {
            Assert.Contains("参数为空", RunAndReadLog());

            string target = Script("target.sh", "echo old");
            // An unknown name and a missing TempFileName both give the match-failure message, and
            // the target stays untouched.
            Assert.Contains("参数与变量匹配失败", RunAndReadLog("FileName=" + target, "Foo=1"));
            Assert.Contains("参数与变量匹配失败", RunAndReadLog("FileName=" + target));
            Assert.Equal("#!/bin/sh\necho old\n", File.ReadAllText(target));
        }

        [Fact]
        public void KeepsAndLogsBackupWhenCopyFails()
        {
            string target = Script("target.sh", "echo old");
            string marker = "待覆盖文件的备份为（";

            using (Process p = Start("FileName=" + target, "TempFileName=" + Path.Combine(dir, "missing.sh")))
            {
                try
                {
                    // The run is killed once the backup message appears, rather than waited on.
                    Assert.True(WaitFor(() => NewestLog().Contains(marker)));
                }
                finally
                {
                    p.Kill();
                }
            }

            string log = NewestLog().TrimEnd();
            Assert.EndsWith("）", log);
            // The backup path is the text between the marker and the closing full-width
            // parenthesis.
            string backup = log.Substring(log.IndexOf(marker) + marker.Length).TrimEnd('）');
            Assert.Equal("#!/bin/sh\necho old\n", File.ReadAllText(backup));
        }
    }
}
