/*
 * Writes timestamped lines to a given path and builds Logger objects. Their file names join a base
 * name, a millisecond timestamp and, for two of the factories, a Guid or a random four-digit
 * number; each keeps up to five logs.
 */
using System;

namespace CopyRun
{
    /// <summary>
    /// Log工具类
    /// </summary>
    public class LogUtil
    {
        /// <summary>
        /// Each line starts with local time to milliseconds and a space; the file is opened and
        /// closed on every call.
        /// </summary>
        public static void log(string path,string contents)
        {
            FileUtil.AppendAllTextLine(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + contents);
        }

        /// <summary>
        /// 生成Logger 日志文件名：文件名_完整DateTime.Now.ToString("yyyyMMddHHmmssfff").log 
        /// </summary>
        /// <param name="logFileName"></param>
        /// <returns></returns>
        public static Logger FullNowStringLogger(string logFileName)
        {
            return new Logger(logFileName, Logger.LogFileIdx.FullNowString, Logger.LogFileIdx.None, Logger.LogFileIdx.None, Logger.LogFileIdx.None, 5);
        }

        /// <summary>
        /// 生成  日志文件名：文件名_完整DateTime.Now.ToString("yyyyMMddHHmmssfff")_随机Guid.log 
        /// </summary>
        /// <param name="logFileName"></param>
        /// <returns></returns>
        public static Logger FullNowStringGuidLogger(string logFileName)
        {
            return new Logger(logFileName, Logger.LogFileIdx.FullNowString, Logger.LogFileIdx.Guid, Logger.LogFileIdx.None, Logger.LogFileIdx.None, 5);
        }

        /// <summary>
        /// 生成  日志文件名：文件名_完整DateTime.Now.ToString("yyyyMMddHHmmssfff")_随机4位int.log 
        /// </summary>
        /// <param name="logFileName"></param>
        /// <returns></returns>
        public static Logger FullNowStringRandom4IntLogger(string logFileName)
        {
            // Next(1000, 9999) has an exclusive upper bound, so it yields 1000 to 9998. The suffix
            // therefore always has four digits, which keeps the name length fixed for Logger's
            // cleanup pattern.
            return new Logger(logFileName, Logger.LogFileIdx.FullNowString, Logger.LogFileIdx.Random4Int, Logger.LogFileIdx.None, Logger.LogFileIdx.None, 5);
        }
    }
}
