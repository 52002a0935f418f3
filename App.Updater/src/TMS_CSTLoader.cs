using System.IO.Ports;
using SOLVIZA.Core.Platform;

namespace App.Updater
{
    /// <summary>
    /// TMS-CSTLoader 模块升级类
    /// </summary>
    public class TMS_CSTLoader : CstV2Loader
    {
        #region Singleton
        private static object syncObject = new object();
        private static TMS_CSTLoader entity = null;
        /// <summary>
        /// 获取单例实体
        /// </summary>
        internal static TMS_CSTLoader Entity
        {
            get
            {
                if (entity == null)
                {
                    lock (syncObject)
                    {
                        if (entity == null)
                        {
                            entity = new TMS_CSTLoader("COM4", 9600, Parity.None, 8, StopBits.Two);
                        }
                    }
                }
                return entity;
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="TMS_CSTLoader"/> class.
        /// </summary>
        /// <param name="portName">Name of the port.</param>
        /// <param name="baudRate">The baud rate.</param>
        /// <param name="parity">The parity.</param>
        /// <param name="dataBits">The data bits.</param>
        /// <param name="stopBits">The stop bits.</param>
        private TMS_CSTLoader(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
            : base(portName, baudRate, parity, dataBits, stopBits)
        {

        }

        /// <summary>
        /// TMS-CSTLoader模块打开状态下模块上电
        /// </summary>
        /// <returns></returns>
        public override bool PowerOn()
        {
            Gpios.SetTMSEnable(true);
            return true;
        }
        /// <summary>
        /// TMS-CSTLoader模块打开状态下模块下电
        /// </summary>
        /// <returns></returns>
        public override bool PowerOff()
        {
            Gpios.SetTMSEnable(false);
            return true;
        }

        /// <summary>
        /// TMS读取firmware版本
        /// </summary>
        /// <param name="fileName">文件绝对路径</param>
        /// <returns></returns>
        public static string GetFWVersion(string fileName)
        {
            return CstV2Loader.GetVersion(fileName, @"TMS-EX\s+V\d{1,10}\.\d{1,10}\.\d{1,10}\.\d{1,10}");
        }
        /// <summary>
        /// TMS读取硬件版本
        /// </summary>
        /// <param name="fileName">文件绝对路径</param>
        /// <returns></returns>
        public static string GetHWVersion(string fileName)
        {
            return CstV2Loader.GetVersion(fileName, @"TMS-EX\s+(?!V\d{1,10}\.\d{1,10}\.\d{1,10}\.\d{1,10})V\d{1,3}\.\d{1,3}(_\d{1,3})*");
        }
    }
}
