namespace SOLVIZA.FieldBus.HART.Common
{
    /// <summary>
    /// State of a cached device value: Bad before it is read (or after a write), Waiting while a
    /// request is on the way, Good once a reply has filled it.
    /// </summary>
    public enum HValueStatus
    {
        Bad,
        Waiting,
        Good
    }

    /// <summary>
    /// A cached device value with its status.
    /// </summary>
    public class HValueStatus<T>
    {
        public T Value;
        public HValueStatus Status;

        public HValueStatus(T value) : this(value, HValueStatus.Bad) { }

        public HValueStatus(T value, HValueStatus status)
        {
            Value = value;
            Status = status;
        }

        public bool IsGood
        {
            get { return Status == HValueStatus.Good; }
        }
    }
}
