/*
 * Carries the input and the outcome of a background job. The argument is fixed at construction,
 * and Result can be read and written freely. The Cancel flag inherited from CancelEventArgs lets a
 * handler mark the work as cancelled.
 */
using System.ComponentModel;

namespace SOLVIZA.Windows.ComponentModel
{
    /// <summary> 線程：線程 背景 - 參數類型 </summary>
    public class DoWorkEventArgs : CancelEventArgs
    {
        #region Params!
        private readonly object mArgument;
        private object mResult;
        #endregion

        #region Initial!
        /// <summary> 構造 </summary>
        public DoWorkEventArgs(object aArgument)
        {
            mArgument = aArgument;
        }
        #endregion

        #region Properties!
        /// <summary> 參數 </summary>
        public object Argument
        { get { return mArgument; } }

        /// <summary> 結果 </summary>
        public object Result
        {
            set { mResult = value; }
            get { return mResult; }
        }
        #endregion
    }
}
