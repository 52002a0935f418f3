
namespace App.Updater
{
    /// <summary>
    ///  更新过程错误信息
    /// </summary>
    public struct ErrorMessage
    {
        /// <summary>
        /// HFC自定义错误代码
        /// </summary>
        public int ErrorCode;
        /// <summary>
        /// hfc错误描述
        /// </summary>
        public string Message;

        /// <summary>
        /// 返回错误代码，和原因
        /// </summary>
        /// <returns>"错误代码,错误描述"</returns>
        public override string ToString()
        {
            return string.Format("{0},{1}", ErrorCode, Message);
        }
    }
}
