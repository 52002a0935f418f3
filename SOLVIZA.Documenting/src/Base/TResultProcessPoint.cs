/*
 * Holds one process-test result point: the standard's input reading and up to two instrument
 * output readings. Each is kept both as a combined value and as a per-reading list sized by
 * ReadingCount. The constructor pre-fills the lists with Undefined and seeds slot zero with the
 * initial values. The Record methods then overwrite one slot and, when there is more than one
 * reading, recompute the combined values as the average of the legal entries. GetErrorResult
 * passes the combined input and the chosen output to TErrorCalculation, and the text methods
 * render one reading slot as strings.
 */
using System;
using SOLVIZA.Documenting.Instruments;
using SOLVIZA.Documenting.DataInterface.Base;
using System.Collections.Generic;
using SOLVIZA.Module.Common;
using XmasCE.Conversion;
using SOLVIZA.Documenting.Error;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.Common;
using System.Linq;

namespace SOLVIZA.Documenting.Base
{
    /// <summary>
    /// Test point for process test.
    /// </summary>
    public class TResultProcessPoint : TResultPoint
    {
        /// <summary>
        /// Reading Count
        /// </summary>
        private int _readingCount;
        /// <summary>
        /// Number of readings taken at this point; it sizes the three per-reading lists and bounds
        /// every index check in the record and text methods.
        /// </summary>
        public int ReadingCount
        {
            get { return _readingCount; }
            set { _readingCount = value; }
        }


        TValue _inputValue;
        /// <summary>
        /// Input Value.
        /// </summary>
        public TValue InputValue
        {
            get { return _inputValue; }
            set { _inputValue = value; }
        }
        /// <summary>
        /// One slot per reading index. The capacity of 6 is only a starting size; the real length
        /// comes from the constructor's fill loop or from the stored record.
        /// </summary>
        private List<TValue> _inputProcessValue = new List<TValue>(6);
        public List<TValue> InputProcessValue
        {
            get { return _inputProcessValue; }
            set { _inputProcessValue = value; }
        }

        TValue _outputValue;
        /// <summary>
        /// Output Value.
        /// </summary>
        public TValue OutputValue
        {
            get { return _outputValue; }
            set { _outputValue = value; }
        }
        private List<TValue> _outputProcessValue = new List<TValue>(6);
        public List<TValue> OutputProcessValue
        {
            get { return _outputProcessValue; }
            set { _outputProcessValue = value; }
        }

        /// <summary>
        /// Starts as Undefined and keeps that value when the constructor receives only one output
        /// value.
        /// </summary>
        TValue _outputSecondValue = TValue.Undefined;
        /// <summary>
        /// Second Output Value.
        /// </summary>
        public TValue OutputSecondValue
        {
            get { return _outputSecondValue; }
            set { _outputSecondValue = value; }
        }
        /// <summary>
        /// Filled only when the constructor gets two or more outputs, so the tapping methods need a
        /// point built with two outputs before they index this list.
        /// </summary>
        private List<TValue> _outputSecondProcessValue = new List<TValue>(6);
        public List<TValue> OutputSecondProcessValue
        {
            get { return _outputSecondProcessValue; }
            set { _outputSecondProcessValue = value; }
        }

        /// <summary>
        /// Whether the input value is undefined or not a number.
        /// </summary>
        protected override bool IsEmpty
        {
            get
            {
                // IsNullOrEmpty in the base relies on this, so the point counts as empty once its
                // combined input is Undefined or NaN, whatever the outputs hold.
                return InputValue == TValue.Undefined || InputValue.IsNaN;
            }
        }

        /// <summary>
        /// Whether the output value is undefined or not a number.
        /// </summary>
        public bool IsOutputEmpty
        {
            get
            {
                return OutputValue == TValue.Undefined || OutputValue.IsNaN;
            }
        }

        /// <summary>
        /// Copies the set value, the indices and ReadingCount from the running point, so the lists
        /// get one slot per reading that step expects.
        /// </summary>
        public TResultProcessPoint(TProcessRunningPoint runningPoint, TValue inputValue, params TValue[] outputValues)
            : this(runningPoint.SetValue, runningPoint.RepeatIndex, runningPoint.ProcessDirection, runningPoint.ProcessIndex, runningPoint.ReadingCount, inputValue, outputValues)
        { }

        public TResultProcessPoint(TValue setValue, int repeatIndex, ProcessDirection processDirection, int processIndex, int readingCount, TValue inputValue, params TValue[] outputValues)
            : base(setValue, repeatIndex, processDirection, processIndex)
        {
            ReadingCount = readingCount;
            InputValue = inputValue;
            // outputValues must hold at least one element; an empty array throws
            // IndexOutOfRangeException here.
            OutputValue = outputValues[0];
            if (outputValues.Length >= 2)
                OutputSecondValue = outputValues[1];
            // With ReadingCount zero or below, the lists stay empty and only the combined values
            // are kept. Example: ReadingCount 3 with two outputs gives three lists of three
            // Undefined slots each, then slot zero is seeded below.
            if (ReadingCount >= 1)
            {
                for (int i = 0; i < ReadingCount; i++)
                {
                    InputProcessValue.Add(TValue.Undefined);
                    OutputProcessValue.Add(TValue.Undefined);
                    if (outputValues.Length >= 2)
                        OutputSecondProcessValue.Add(TValue.Undefined);
                }
                // Seeding slot zero means the initial values take part in later averages until a
                // reading is recorded at index 0.
                InputProcessValue[0] = InputValue;
                OutputProcessValue[0] = OutputValue;
                if (outputValues.Length >= 2)
                    OutputSecondProcessValue[0] = OutputSecondValue;
            }
        }

        /// <summary>
        /// Record the input and output value of the query value.
        /// </summary>
        /// <param name="readingIndex">Reading Index.</param>
        /// <param name="input">Inut value measured by the standard.</param>
        /// <param name="outputs">Output values by Instrument.</param>
        public void RecordProcessValuesForMultiReadings(int readingIndex, TValue input, params TValue[] outputs)
        {
            // An index outside 0 to ReadingCount-1 is ignored, and every value stays unchanged.
            if (readingIndex >= 0 && readingIndex < ReadingCount)
            {
                // Stores this reading in its slot, then rebuilds each combined value as the
                // average of all legal slots. Example: ReadingCount 3 with input slots [10.0,
                // 10.2, Undefined] after recording index 1 gives an InputValue of 10.1.
                if (ReadingCount > 1)
                {
                    InputProcessValue[readingIndex] = input;
                    OutputProcessValue[readingIndex] = outputs[0];
                    if (outputs.Length >= 2)
                        OutputSecondProcessValue[readingIndex] = outputs[1];

                    InputValue = Average(InputProcessValue);
                    OutputValue = Average(OutputProcessValue);
                    if (outputs.Length >= 2)
                        OutputSecondValue = Average(OutputSecondProcessValue);
                }
                else
                {
                    // With a single reading, the values are taken as they are, without averaging,
                    // and are then mirrored into slot zero.
                    InputValue = input;
                    OutputValue = outputs[0];
                    if (outputs.Length >= 2)
                        OutputSecondValue = outputs[1];
                    // The outer range check already makes ReadingCount at least 1 on this path, so
                    // slot zero exists.
                    if (ReadingCount >= 1)
                    {
                        InputProcessValue[0] = InputValue;
                        OutputProcessValue[0] = OutputValue;
                        if (outputs.Length >= 2)
                            OutputSecondProcessValue[0] = OutputSecondValue;
                    }
                }
            }
        }

        /// <summary>
        /// Records one reading in which a single output goes either to the first output series
        /// (tapped false) or to the second (tapped true). The input is stored and averaged on every
        /// call.
        /// </summary>
        public void RecordTappingProcessValuesForMultiReadings(int readingIndex, TValue input, TValue output, bool tapped)
        {
            if (readingIndex >= 0 && readingIndex < ReadingCount)
            {
                if (ReadingCount > 1)
                {
                    InputProcessValue[readingIndex] = input;
                    InputValue = Average(InputProcessValue);
                    // Only the chosen output series is updated, so the other series keeps its
                    // earlier slots and its average.
                    if (tapped == false)
                    {
                        OutputProcessValue[readingIndex] = output;
                        OutputValue = Average(OutputProcessValue);
                    }
                    else
                    {
                        OutputSecondProcessValue[readingIndex] = output;
                        OutputSecondValue = Average(OutputSecondProcessValue);
                    }
                }
                else
                {
                    InputValue = input;
                    if (tapped == false)
                        OutputValue = output;
                    else
                        OutputSecondValue = output;
                    if (ReadingCount >= 1)
                    {
                        InputProcessValue[0] = InputValue;
                        if (tapped == false)
                            OutputProcessValue[0] = OutputValue;
                        else
                            OutputSecondProcessValue[0] = OutputSecondValue;
                    }
                }
            }
        }

        /// <summary>
        /// Calculate the error between the measure value by the standard and the reading of the instrument.
        /// </summary>
        /// <param name="device">Instrument.</param>
        /// <returns>Returns the error result.</returns>
        public ErrorResult GetErrorResult(Instrument device)
        {
            ErrorResult error = null;

            error = TErrorCalculation.CalculateError(device, InputValue, OutputValue);

            return error;
        }

        /// <summary>
        /// Uses the second output only when tapped is requested and that value is legal. Otherwise
        /// it falls back to the first output, so a point without a tapped reading still yields an
        /// error result.
        /// </summary>
        public ErrorResult GetErrorResult(Instrument device, bool tapped)
        {
            ErrorResult error = null;

            if (tapped == true && OutputSecondValue.IsIllegalValue == false)
                error = TErrorCalculation.CalculateError(device, InputValue, OutputSecondValue);
            else
                error = TErrorCalculation.CalculateError(device, InputValue, OutputValue);
            return error;
        }

        /// <summary>
        /// Second output minus first output, keeping the second output's decimals. Example: outputs
        /// 4.02 and 4.05 give about 0.03.
        /// </summary>
        public TValue GetTappedDisplacement()
        {
            return new TValue((double)(OutputSecondValue - OutputValue), OutputSecondValue.Decimals);
            
        }

        /// <summary>
        /// Returns the set value, the input and the first output of one reading as formatted text.
        /// It returns null when the index reaches ReadingCount or the list length. readingIndex
        /// must not be negative.
        /// </summary>
        public string[] ToValueTexts(int readingIndex)
        {
            if (readingIndex < ReadingCount && readingIndex < InputProcessValue.Count)
                return new string[] { TextConverter.Format(SetValue.Value, SetValue.Decimals), 
                                  TextConverter.Format(InputProcessValue[readingIndex].Value, InputProcessValue[readingIndex].Decimals), 
                                  TextConverter.Format(OutputProcessValue[readingIndex].Value, OutputProcessValue[readingIndex].Decimals) };
            else
                return null;
        }

        /// <summary>
        /// Uses plain Value.ToString rather than TextConverter, so the text is not rounded to a
        /// fixed decimal count.
        /// </summary>
        public string[] ToValueTextsWithoutSetPoint(int readingIndex)
        {
            if (readingIndex < ReadingCount && readingIndex < InputProcessValue.Count)
                return new string[] { InputProcessValue[readingIndex].Value.ToString(), 
                                  OutputProcessValue[readingIndex].Value.ToString() };
            else
                return null;
        }

        /// <summary>
        /// Four columns: set point, input, first output and second output. An illegal output is
        /// shown as empty text, and the second-output list must cover readingIndex.
        /// </summary>
        public string[] ToTappingValueTexts(int readingIndex)
        {
            if (readingIndex < ReadingCount && readingIndex < InputProcessValue.Count)
                return new string[] { SetValue.ToString(),
                                     InputProcessValue[readingIndex].Value.ToString(), 
                                  OutputProcessValue[readingIndex].IsIllegalValue ? "" : OutputProcessValue[readingIndex].Value.ToString(),
                                  OutputSecondProcessValue[readingIndex].IsIllegalValue ? "" : OutputSecondProcessValue[readingIndex].Value.ToString() };
            else
                return null;
        }

        /// <summary>
        /// Same four columns as the tapping texts, but the second output comes before the first,
        /// and whole TValues are rendered through their own ToString.
        /// </summary>
        public string[] ToBarometerValueTexts(int readingIndex)
        {
            if (readingIndex < ReadingCount && readingIndex < InputProcessValue.Count)
                return new string[] { SetValue.ToString(), 
                                  InputProcessValue[readingIndex].ToString(), 
                                  OutputSecondProcessValue[readingIndex].IsIllegalValue ? "" : OutputSecondProcessValue[readingIndex].ToString(),
                                  OutputProcessValue[readingIndex].IsIllegalValue ? "" : OutputProcessValue[readingIndex].ToString() };
            else
                return null;
        }

        /// <summary>
        /// Averages only legal values and takes the decimals from the last legal one. Example:
        /// [1.00 with 2 decimals, Undefined, 3.0 with 1 decimal] sums to 4 over 2 values, giving
        /// 2.0 with 1 decimal. With no legal value it returns Undefined, so the starting value of
        /// 15 decimals never reaches a result.
        /// </summary>
        TValue Average(List<TValue> list)
        {
            int count = 0;
            Double lSum = 0;
            int decimals = 15;

            foreach (TValue v in list)
            {
                if (v.IsIllegalValue == false)
                {
                    lSum += v;
                    decimals = v.Decimals;
                    count++;
                }
            }

            return count > 0 ? new TValue(lSum / count, decimals) : TValue.Undefined;            
        }

        /// <summary>
        /// Rebuilds the point from a stored record. Each process list is filled only when its value
        /// array and its decimals array are both present and equal in length; otherwise that list
        /// stays empty. ReadingCount is taken as stored and is not compared with the list lengths.
        /// </summary>
        public TResultProcessPoint(SOLVIZA.Documenting.DataInterface.Base.DITResultProcessPoint diPoint)
            : base(diPoint)
        {
            ReadingCount = diPoint.ReadingCount;
            InputValue = new TValue(diPoint.InputValue, diPoint.InputValueDecimals);
            OutputValue = new TValue(diPoint.OutputValue, diPoint.OutputValueDecimals);
            OutputSecondValue = new TValue(diPoint.OutputSecondValue, diPoint.OutputSecondValueDecimals);
            if (diPoint.InputProcessValue != null && diPoint.InputProcessValueDecimals != null && diPoint.InputProcessValue.Length == diPoint.InputProcessValueDecimals.Length)
            {
                for (int i = 0; i < diPoint.InputProcessValue.Length; i++)
                    InputProcessValue.Add(new TValue(diPoint.InputProcessValue[i], diPoint.InputProcessValueDecimals[i]));
            }
            if (diPoint.OutputProcessValue != null && diPoint.OutputProcessValueDecimals != null && diPoint.OutputProcessValue.Length == diPoint.OutputProcessValueDecimals.Length)
            {
                for (int i = 0; i < diPoint.OutputProcessValue.Length; i++)
                    OutputProcessValue.Add(new TValue(diPoint.OutputProcessValue[i], diPoint.OutputProcessValueDecimals[i]));
            }
            if (diPoint.OutputSecondProcessValue != null && diPoint.OutputSecondProcessValueDecimals != null && diPoint.OutputSecondProcessValue.Length == diPoint.OutputSecondProcessValueDecimals.Length)
            {
                for (int i = 0; i < diPoint.OutputSecondProcessValue.Length; i++)
                    OutputSecondProcessValue.Add(new TValue(diPoint.OutputSecondProcessValue[i], diPoint.OutputSecondProcessValueDecimals[i]));
            }
        }

        /// <summary>
        /// Wraps this point in its data-interface form, which the last constructor can read back.
        /// </summary>
        public override DITResultPoint ConverToDITResultPoint()
        {
            return new DITResultProcessPoint(this);
        }
    }
}
