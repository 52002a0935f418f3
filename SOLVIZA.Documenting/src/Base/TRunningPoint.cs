/*
 * Abstract base for a point while a test runs. On top of the set value handed to TPoint, it keeps
 * the repeat cycle number, process direction, sequence index, auto-skip flag and an optional bound
 * object. It declares the reading-index and tapped-state events, and subclasses raise them through
 * the protected trigger helpers. Reset, ResetTapped and IsReadMulti are virtual defaults: the two
 * reset methods do nothing and IsReadMulti returns false until a subclass overrides them.
 */
using XmasCE.Application.Core;
using SOLVIZA.Documenting.Common;

namespace SOLVIZA.Documenting.Base
{
    /// <summary>
    /// 运行时检定点对象。
    /// 代表当前的检定点对象，其基类只有设定点信息，一般需要构造运行时检定点。
    /// </summary>
    public abstract class TRunningPoint : TPoint
    {
        private int _repeatIndex;
        private ProcessDirection _processDirection;
        private int _processIndex;
        private bool _isAutoSkip;
        /// <summary>
        /// Holds any object the caller attaches, and stays null until assigned; nothing in this
        /// class reads it.
        /// </summary>
        private object _bindingObject = null;

        /// <summary>
        /// 读数对象的读数序列位移改变事件。
        /// </summary>
        public event RunningPointReadingIndexChangedHandler OnReadingIndexChanged;

        /// <summary>
        /// 触点对象的触点状态改变事件。
        /// </summary>
        public event TappingPointTappedStateChangedHandler OnTappedStateChanged;


        /// <summary>
        /// 过程检定的循环次数。
        /// </summary>
        public int RepeatIndex
        {
            get { return _repeatIndex; }
            //用于动态增删点时，重置循环序号
            set { _repeatIndex = value; }
        }

        /// <summary>
        /// Direction of the process pass this point belongs to; it is set by the constructor and
        /// can be reassigned later.
        /// </summary>
        public ProcessDirection ProcessDirection
        {
            get { return _processDirection; }
            set { _processDirection = value; }
        }

        /// <summary>
        /// 检定点在目标值集合中的过程序号，以1为起始；
        ///  0 表示非序列点。
        /// </summary>
        public int ProcessIndex
        {
            get { return _processIndex; }
            set { _processIndex = value; }
        }

        /// <summary>
        /// 是否在超出值域时自动跳过。
        /// </summary>
        public bool IsAutoSkip
        {
            get { return _isAutoSkip; }
            set { _isAutoSkip = value; }
        }

        /// <summary>
        /// 所绑定的对象
        /// </summary>
        public object BindingObject
        {
            get { return _bindingObject; }
            set { _bindingObject = value; }
        }

        /// <summary>
        /// 是否读多个值。
        /// </summary>
        public virtual bool IsReadMulti
        {
            // The default is a single reading per point; subclasses that take several readings
            // override this.
            get { return false; }
        }

        #region 构造函数

        /// <summary>
        /// Passes refValue to TPoint and assigns the other values through their setters, with no
        /// validation.
        /// </summary>
        public TRunningPoint(TValue refValue, int repeatIndex, ProcessDirection processDirection, int processIndex, bool isAutoSkip)
            : base(refValue)
        {
            this.RepeatIndex = repeatIndex;
            this.ProcessDirection = processDirection;
            this.ProcessIndex = processIndex;
            this.IsAutoSkip = isAutoSkip;
        }
        #endregion

        /// <summary>
        /// 重置。
        /// </summary>
        public virtual void Reset()
        {
        }

        /// <summary>
        /// 重置触点。
        /// </summary>
        public virtual void ResetTapped()
        {
        }

        #region 触发事件

        /// <summary>
        /// 触发
        /// </summary>
        protected void TriggerReadingIndexChangedEvent(TRunningPoint point, int readingIndex, RunningPointActionType changedType)
        {
            // The null check is needed because an event with no subscribers is null, and invoking
            // it would throw NullReferenceException. The point argument, not this, is passed as
            // the sender.
            if (OnReadingIndexChanged != null)
                OnReadingIndexChanged(point, readingIndex, changedType);
        }

        protected void TriggerTappedStateChangedEvent(TRunningPoint point, bool tapped)
        {
            // Same guard as the reading-index trigger; does nothing when no handler is attached.
            if (OnTappedStateChanged != null)
                OnTappedStateChanged(point, tapped);
        }
        #endregion
    }//class end
}
