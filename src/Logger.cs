/*
 * Writes log lines to a new file named from a base path plus chosen suffixes, and on construction
 * deletes older matching logs beside that path. The constructor fixes the name once; each log call
 * then opens, appends and closes the file, so no handle is held between calls.
 */
using System;
using System.IO;
using System.Linq;

namespace CopyRun
{
    ///<summary>
    ///Logger用于生成一个在指定文件名旁创建新日志文件而不常驻的日志对象
    ///</summary>
    public class Logger
    {
        public Logger(string logFileName, LogFileIdx LogFileIdx1 = LogFileIdx.None, LogFileIdx LogFileIdx2 = LogFileIdx.None, LogFileIdx LogFileIdx3 = LogFileIdx.None, LogFileIdx LogFileIdx4 = LogFileIdx.None, int maxLogCount = 5)
        {

            // Parts are joined with no separator, e.g. "app.exe" + "20240101120000000" + "1234" +
            // ".log".
            innerlogFileName = logFileName + GetLogFileIdxText(LogFileIdx1) + GetLogFileIdxText(LogFileIdx2) + GetLogFileIdxText(LogFileIdx3) + GetLogFileIdxText(LogFileIdx4) + ".log";

            var baseFileInfo = new FileInfo(logFileName);
            var logfileInfo = new FileInfo(innerlogFileName);

            // Matches earlier logs whose names start with the base file name, followed by '?'
            // wildcards sized from the new name's length. These are sorted by name, newest first
            // when a timestamp leads, and all but the newest maxLogCount - 1 are deleted. The new
            // file appears only on the first log call. Example: with maxLogCount 5 and seven
            // matches, four are kept and three deleted.
            baseFileInfo.Directory
                .GetFiles(string.Format("{0}.log", baseFileInfo.Name.PadRight(logfileInfo.Name.Length - 3, '?')))
                .OrderByDescending(x => x.Name)
                .Skip(maxLogCount - 1)
                .ToList()
                .ForEach(x => x.Delete());

        }

        string innerlogFileName = string.Empty;

        private string GetLogFileIdxText(LogFileIdx lfi)
        {
            if (lfi == LogFileIdx.None)
            {
                return string.Empty;
            }
            if (lfi == LogFileIdx.Guid)
            {
                return Guid.NewGuid().ToString();
            }
            if (lfi == LogFileIdx.Random4Int)
            {
                // A new Random is made per call; with the exclusive upper bound this gives 1000 to
                // 9998, and Random6Int gives 100000 to 999998.
                return (new Random().Next(1000, 9999)).ToString();
            }
            if (lfi == LogFileIdx.Random6Int)
            {
                return (new Random().Next(100000, 999999)).ToString();
            }
            if (lfi == LogFileIdx.FullNowString)
            {
                // Every part is zero-padded, so all names have the same length for the cleanup
                // pattern.
                return DateTime.Now.ToString("yyyyMMddHHmmssfff");
            }
            // Values not handled above add nothing to the name.
            return string.Empty;
        }


        public void log(string log)
        {
            FileUtil.AppendAllTextLine(innerlogFileName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + log);
        }


        public enum LogFileIdx
        {
            None = 0,
            Guid,
            FullNowString,
            Random4Int,
            Random6Int,
        }
    }
}
