/*
 * Appends timestamped lines to a text log file. A shared instance, created on first use, backs the
 * static WriteLine. Initial replaces that instance with one that writes under a chosen directory.
 * Each write opens the file in append mode, writes one line and closes it. Any exception is
 * swallowed, so a logging failure never interrupts the caller.
 */
using System;
using System.IO;
using System.Reflection;

namespace App.Updater
{
    /// <summary>
    /// 日志记录类
    /// </summary>
    public class Log
    {
        #region Singleton

        /// <summary>
        /// Created on first access to Entity without a lock; the setter lets Initial swap in a
        /// differently placed log.
        /// </summary>
        private static Log entity = null;

        /// <summary>
        /// Log实体对象
        /// </summary>
        public static Log Entity
        {
            get
            {
                if (entity == null) entity = new Log();
                return Log.entity;
            }
            set { Log.entity = value; }
        }

        #endregion

        /// <summary>
        /// Log类构造函数
        /// </summary>
        public Log()
            : this(string.Format(@"{0}/Log/{1}.txt",
                XmasCE.OS.Utility.StartupPath, DateTime.Now.ToString("yyyy-MM-dd")))
        {
        }

        private string _fileName = string.Empty;
        /// <summary>
        /// Log类构造函数
        /// </summary>
        /// <param name="fileName">全路径文件名</param>
        public Log(string fileName)
        {
            // Always creates StartupPath/Log, whatever folder fileName points to.
            if (!Directory.Exists(string.Format(@"{0}/Log", XmasCE.OS.Utility.StartupPath)))
            {
                Directory.CreateDirectory(string.Format(@"{0}/Log", XmasCE.OS.Utility.StartupPath));
            }

            _fileName = fileName;
        }

        /// <summary>
        /// Log类构造函数
        /// </summary>
        /// <param name="directory">文件路径</param>
        /// <param name="fileName">文件名</param>
        public Log(string directory, string fileName)
        {
            if (!Directory.Exists(string.Format(@"{0}/Log", directory)))
            {
                Directory.CreateDirectory(string.Format(@"{0}/Log", directory));
            }
            // A null or blank name falls back to a daily file, Log/yyyy-MM-dd.txt, named by the
            // UTC date. The default constructor names its file by the local date instead.
            if (fileName != null && fileName.Trim() != string.Empty)
            {
                _fileName = string.Format(@"{0}/Log/{1}", directory, fileName);
            }
            else
            {
                _fileName = string.Format(@"{0}/Log/{1}.txt", directory, DateTime.UtcNow.ToString("yyyy-MM-dd"));
            }

        }

        /// <summary>
        /// 写入log信息
        /// </summary>
        /// <param name="text">log具体内容</param>
        public void WriteLine2(string tag, string text)
        {
            try
            {
                // Append mode creates the file when it is missing and adds to it otherwise.
                StreamWriter sw = new StreamWriter(_fileName, true);
                // Line layout: UTC time as HH:mm:ss, six spaces, the tag, three spaces, then the
                // text.
                sw.WriteLine(string.Format("{0}      {1}   {2}", DateTime.UtcNow.ToString("HH:mm:ss"), tag, text));
                sw.Close();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 初始化log信息
        /// </summary>
        /// <param name="Path">文件的全路径信息</param>
        public static void Initial(string Path)
        {
            // Passing null makes the new log use the daily UTC-dated file under Path/Log.
            Log.Entity = new Log(Path, null);
        }

        /// <summary>
        /// 写入log信息
        /// </summary>
        /// <param name="text">log具体内容</param>
        public static void WriteLine(string tag, string text)
        {
            Log.Entity.WriteLine2(tag, text);
        }
    }
}
