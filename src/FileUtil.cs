/*
 * Writes log lines and replaces one file with another. AppendAllTextLine appends a UTF-8 line.
 * FileCopy backs up the destination, copies the source over it, then polls until both lengths
 * match, and removes the backup only when they do.
 */
using System;
using System.IO;
using System.Text;

namespace CopyRun
{
    /// <summary>
    /// 文件工具类
    /// </summary>
    public class FileUtil
    {
        /// <summary>
        /// Adds the platform newline and writes UTF-8; File.AppendAllText creates the file if
        /// needed and closes it after each call.
        /// </summary>
        public static void AppendAllTextLine(string path, string contents)
        {
            File.AppendAllText(path, contents + Environment.NewLine, Encoding.UTF8);
        }

        /// <summary>
        /// 文件拷贝方法：创建一个原文件的副本为temp文件，尝试替换原文件，长度一致则替换成功，否则等待重试，最终仍不一致返回false
        /// </summary>
        /// <param name="sourceFileName"></param>
        /// <param name="destFileName"></param>
        /// <param name="reTryCount"></param>
        /// <param name="reTryWaitMilliseconds"></param>
        /// <returns></returns>
        public static bool FileCopy(string sourceFileName, string destFileName, int reTryCount = 10, int reTryWaitMilliseconds = 100)
        {
            FileInfo fsource = new FileInfo(sourceFileName);
            FileInfo fdest = new FileInfo(destFileName);

            // The backup is named after the source path, not the destination, and sits beside the
            // source. Ticks plus a new Guid give each call its own backup name.
            FileInfo fbak = new FileInfo(string.Format("{0}_bak_{1}_{2}", fsource.FullName, DateTime.Now.Ticks, System.Guid.NewGuid()));

            File.Copy(fdest.FullName, fbak.FullName, true);
            File.Copy(fsource.FullName, fdest.FullName, true);

            // Each pass builds a fresh FileInfo to re-read the destination size and sleeps after a
            // mismatch. With the defaults, ten passes of 100 ms allow about one second of waiting.
            for (int i = 0; i < reTryCount; i++)
            {
                fdest = new FileInfo(destFileName);

                if (fdest.Length == fsource.Length)
                {
                    break;
                }
                else
                {
                    Console.WriteLine(string.Format("文件大小不一致等待{0}ms再试", reTryWaitMilliseconds));
                    System.Threading.Thread.Sleep(reTryWaitMilliseconds);
                    continue;
                }

            }

            if (fdest.Length == fsource.Length)
            {
                Console.WriteLine("文件拷贝完成");
                File.Delete(fbak.FullName);
                return true;
            }
            else
            {
                // On failure the backup file is left on disk.
                Console.WriteLine("文件拷贝失败");
                return false;
            }
        }
    }
}
