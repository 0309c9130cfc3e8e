/*
 * Replaces a file with a copy and then starts it, driven by Key=value command-line arguments. Main
 * logs to a timestamped file beside the executable and parses FileName, TempFileName,
 * WorkingDirectory and Arguments. It then backs up the existing FileName, copies TempFileName over
 * it with retries, deletes the backup and launches the result. Empty or unmatched arguments stop
 * the run after a log line; a copy that keeps failing keeps the backup and shows a message box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;

namespace CopyRun
{
    internal static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        public static void Main()
        {

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Form1 f = new Form1();
            f.Show();

            // Skip(1) drops the executable path that GetCommandLineArgs puts first.
            var args = Environment.GetCommandLineArgs().Skip(1);

            Logger log = LogUtil.FullNowStringRandom4IntLogger(Application.ExecutablePath);

            if (args.Count()==0)
            {
                log.log( "参数为空");
                return;
            }


            log.log( String.Join( " ",args.ToArray()));

            Dictionary<string, string> dictionary = new Dictionary<string, string>()
            { 
                {"FileName",string.Empty} ,
                {"WorkingDirectory", string.Empty} ,
                {"Arguments" ,string.Empty },
                {"TempFileName" ,string.Empty }
            };

            // Every argument must match one of the four known "Key=value" prefixes; any unknown or
            // malformed argument fails the whole run, as does a missing FileName or TempFileName; a
            // missing WorkingDirectory or Arguments stays empty.
            var result = args.All(x =>
            {
                return dictionary.Any(y =>
                {
                    if (x.StartsWith(y.Key + "="))
                    {
                        // Keys match by case-sensitive prefix, and the value is the rest, trimmed.
                        // For example, "FileName= C:\a.exe" gives "C:\a.exe"; a repeated key keeps
                        // its last value.
                        dictionary[y.Key] = x.Substring((y.Key + "=").Length).Trim();
                        return true;
                    }

                    return false;
                });
            });


            if (!result || dictionary["FileName"] == string.Empty || dictionary["TempFileName"] == string.Empty)
            {
                log.log( "参数与变量匹配失败");
                return;
            }


            FileInfo source = new FileInfo(dictionary["TempFileName"]);


            // The backup name adds a Guid to the target path, so it sits in the target's folder.
            FileInfo backup = new FileInfo(string.Format("{0}_bak_{1}", dictionary["FileName"], Guid.NewGuid()));
            FileInfo dest = new FileInfo(dictionary["FileName"]);


            // A new target has nothing to back up; File.Delete later does not throw when the
            // backup is missing.
            if (dest.Exists)
            {
                File.Copy(dest.FullName, backup.FullName);
            }
            int retryCount = 0;
            while (true)
            {
                try
                {
                    File.Copy(source.FullName, dest.FullName, true);
                }
                catch (Exception ex)
                {
                    log.log(ex.Message);

                    retryCount++;

                    // Ten failed attempts with nine 10 ms pauses end the run, leaving the backup
                    // in place and its path in the log.
                    if (retryCount >= 10)
                    {
                        log.log("复制文件过程出错，待覆盖文件的备份为（" + backup.FullName + "）");

                        MessageBox.Show("复制文件与替换文件过程出错，请常看日志或重新尝试更新。");

                        return;
                    }

                    log.log(string.Format("复制文件过程出错，正在进行第{0}次重试", retryCount));

                    Thread.Sleep(10);


                    continue;
                }

                break;
            }

            File.Delete(backup.FullName);
            

            try
            {
                // A failure to start is only logged; the copied file stays and the backup is
                // already deleted.
                Process.Start(new ProcessStartInfo()
                {
                    FileName = dest.FullName,
                    WorkingDirectory = dictionary["WorkingDirectory"],
                    Arguments = dictionary["Arguments"]
                });
            }
            catch (Exception ex)
            {
                log.log(ex.Message);
            }
        }
    }
}
