/*
 * Carries one process test result point in a flat form that protobuf-net can serialize, and
 * converts it to and from TResultProcessPoint. The constructor first lets DITResultPoint copy the
 * shared fields. It then splits each value object into a double and a separate int for its decimal
 * count, and turns each per-process list into a pair of parallel arrays. Going back,
 * ConvertToTResultPoint and the implicit operators pass this object to the TResultProcessPoint
 * constructor, so the two types can be swapped at assignment without casts.
 */
using ProtoBuf;

using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Error;

namespace SOLVIZA.Documenting.DataInterface.Base
{
    [ProtoContract]
    public class DITResultProcessPoint : DITResultPoint
    {
        public DITResultProcessPoint() { }

        /// <summary>
        /// InputValue and OutputValue are read without a null check, while OutputSecondValue and
        /// the three lists are checked first.
        /// </summary>
        public DITResultProcessPoint(TResultProcessPoint point)
            : base(point)
        {
            this.ReadingCount = point.ReadingCount;

            this.InputValue = point.InputValue.Value;
            this.InputValueDecimals = point.InputValue.Decimals;

            this.OutputValue = point.OutputValue.Value;
            this.OutputValueDecimals = point.OutputValue.Decimals;

            // With no second output, both fields keep their default 0, so a zero here can mean
            // either a real zero or an absent value.
            if (point.OutputSecondValue != null)
            {
                this.OutputSecondValue = point.OutputSecondValue.Value;
                this.OutputSecondValueDecimals = point.OutputSecondValue.Decimals;
            }

            // Arrays are created only for a non-empty list; a null or empty list leaves both
            // arrays null. Index i of the value array pairs with index i of the decimals array, so
            // a list of three readings gives two arrays of length 3.
            if (point.InputProcessValue != null && point.InputProcessValue.Count > 0)
            {
                InputProcessValue = new double[point.InputProcessValue.Count];
                InputProcessValueDecimals = new int[point.InputProcessValue.Count];
                for (int i = 0; i < point.InputProcessValue.Count; i++)
                {
                    InputProcessValue[i] = point.InputProcessValue[i].Value;
                    InputProcessValueDecimals[i] = point.InputProcessValue[i].Decimals;
                }
            }

            if (point.OutputProcessValue != null && point.OutputProcessValue.Count > 0)
            {
                OutputProcessValue = new double[point.OutputProcessValue.Count];
                OutputProcessValueDecimals = new int[point.OutputProcessValue.Count];
                for (int i = 0; i < point.OutputProcessValue.Count; i++)
                {
                    OutputProcessValue[i] = point.OutputProcessValue[i].Value;
                    OutputProcessValueDecimals[i] = point.OutputProcessValue[i].Decimals;
                }
            }

            // The second output's per-process values follow the same pattern, and both arrays stay
            // null when that list is missing or empty.
            if (point.OutputSecondProcessValue != null && point.OutputSecondProcessValue.Count > 0)
            {
                OutputSecondProcessValue = new double[point.OutputSecondProcessValue.Count];
                OutputSecondProcessValueDecimals = new int[point.OutputSecondProcessValue.Count];
                for (int i = 0; i < point.OutputSecondProcessValue.Count; i++)
                {
                    OutputSecondProcessValue[i] = point.OutputSecondProcessValue[i].Value;
                    OutputSecondProcessValueDecimals[i] = point.OutputSecondProcessValue[i].Decimals;
                }
            }
        }

        private int _readingCount;
        /// <summary>
        /// Tags 1 to 13 identify these members on the wire, so renumbering or reusing one breaks
        /// reading data already stored. IsRequired makes protobuf-net write the member even when it
        /// holds its default value.
        /// </summary>
        [ProtoMember(1, IsRequired = true)]
        public int ReadingCount
        {
            get { return _readingCount; }
            set { _readingCount = value; }
        }

        private double _inputValue;
        [ProtoMember(2, IsRequired = true)]
        public double InputValue
        {
            get { return _inputValue; }
            set { _inputValue = value; }
        }

        private int _inputValueDecimals;
        [ProtoMember(3, IsRequired = true)]
        public int InputValueDecimals
        {
            get { return _inputValueDecimals; }
            set { _inputValueDecimals = value; }
        }

        /// <summary>
        /// Values and their decimals are written as separate members, so a reader pairs them by
        /// index and needs both arrays to have the same length.
        /// </summary>
        private double[] _inputProcessValue = null;
        [ProtoMember(4, IsRequired = true)]
        public double[] InputProcessValue
        {
            get { return _inputProcessValue; }
            set { _inputProcessValue = value; }
        }

        private int[] _inputProcessValueDecimals = null;
        [ProtoMember(5, IsRequired = true)]
        public int[] InputProcessValueDecimals
        {
            get { return _inputProcessValueDecimals; }
            set { _inputProcessValueDecimals = value; }
        }

        private double _outputValue;
        [ProtoMember(6, IsRequired = true)]
        public double OutputValue
        {
            get { return _outputValue; }
            set { _outputValue = value; }
        }

        private int _outputValueDecimals;
        [ProtoMember(7, IsRequired = true)]
        public int OutputValueDecimals
        {
            get { return _outputValueDecimals; }
            set { _outputValueDecimals = value; }
        }

        private double[] _outputProcessValue = null;
        [ProtoMember(8, IsRequired = true)]
        public double[] OutputProcessValue
        {
            get { return _outputProcessValue; }
            set { _outputProcessValue = value; }
        }

        private int[] _outputProcessValueDecimals = null;
        [ProtoMember(9, IsRequired = true)]
        public int[] OutputProcessValueDecimals
        {
            get { return _outputProcessValueDecimals; }
            set { _outputProcessValueDecimals = value; }
        }

        private double _outputSecondValue;
        [ProtoMember(10, IsRequired = true)]
        public double OutputSecondValue
        {
            get { return _outputSecondValue; }
            set { _outputSecondValue = value; }
        }

        private int _outputSecondValueDecimals;
        [ProtoMember(11, IsRequired = true)]
        public int OutputSecondValueDecimals
        {
            get { return _outputSecondValueDecimals; }
            set { _outputSecondValueDecimals = value; }
        }

        private double[] _outputSecondProcessValue = null;
        [ProtoMember(12, IsRequired = true)]
        public double[] OutputSecondProcessValue
        {
            get { return _outputSecondProcessValue; }
            set { _outputSecondProcessValue = value; }
        }

        private int[] _outputSecondProcessValueDecimals = null;
        [ProtoMember(13, IsRequired = true)]
        public int[] OutputSecondProcessValueDecimals
        {
            get { return _outputSecondProcessValueDecimals; }
            set { _outputSecondProcessValueDecimals = value; }
        }

        /// <summary>
        /// Overrides the base conversion so that a caller holding a DITResultPoint gets the process
        /// subtype back.
        /// </summary>
        public override TResultPoint ConvertToTResultPoint()
        {
            return new TResultProcessPoint(this);
        }

        public static implicit operator TResultProcessPoint(DITResultProcessPoint diProcessResultPoint)
        {
            return new TResultProcessPoint(diProcessResultPoint);
        }

        /// <summary>
        /// Each direction creates a new object through the matching constructor.
        /// </summary>
        public static implicit operator DITResultProcessPoint(TResultProcessPoint resultPoint)
        {
            return new DITResultProcessPoint(resultPoint);
        }
    }
}
