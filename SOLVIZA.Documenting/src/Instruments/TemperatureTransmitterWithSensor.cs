/*
 * A temperature transmitter with an attached sensor. It adds a transmitter type and a HART process
 * variable to the temperature-instrument data. ResetOutputInfo uses these two values to rebuild
 * the output range and the transfer function. Edit, the copy constructor and the restore
 * constructor all carry both values over explicitly, because the base class does not know about
 * them.
 */
using System;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Search;
using XmasCE.Formulae;
using SOLVIZA.Documenting.DataInterface.Instruments;

namespace SOLVIZA.Documenting.Instruments
{
    /// <summary>
    /// 带温度传感器的温度变送器。
    /// </summary>
    public class TemperatureTransmitterWithSensor : TemperatureInstrument
    {
        /// <summary>
        /// Defaults to Analog, a type that ResetOutputInfo leaves untouched.
        /// </summary>
        private TransmitterType _transmitterType = TransmitterType.Analog;
        /// <summary>
        /// Defaults to Unknow; for a HART transmitter this makes the output range mirror the input
        /// range.
        /// </summary>
        private HARTProcessType _hartProcessType = HARTProcessType.Unknow;

        /// <summary>
        /// Always reports TemperatureTransmitterWithSensor.
        /// </summary>
        public override InstrumentCategory InstrumentCategory
        {
            get
            {
                return InstrumentCategory.TemperatureTransmitterWithSensor;
            }
        }

        public TransmitterType TransmitterType
        {
            get { return _transmitterType; }
            set { _transmitterType = value; }
        }

        public HARTProcessType HartProcessType
        {
            get { return _hartProcessType; }
            set { _hartProcessType = value; }
        }

        /// <summary>
        /// Accuracy classes in ascending order. The array reference is readonly, but its elements
        /// can still be changed.
        /// </summary>
        public static readonly float[] AccuracyArray = new float[] { 0.5f, 1.0f, 1.5f, 2.0f, 2.5f, 4.0f };


        public TemperatureTransmitterWithSensor(string name, string sn, string note, string owner, string location, string model, CreationFlag creationFlag,
            TRange input, TRange output, TStandardXferFunction function, TError error, TTestInfo testInfo, Guid groupID, int resultCount, TaskFuzzySearchKey searchKey, bool isTC, 
            string sensorName, string sensorSN, bool innerCjc, CJCType cjcType, string cjcSensorName, string cjcSensorSN, float fixedCjc, Wires wire,
            TransmitterType transmitterType, HARTProcessType hartProcessType)
            : base(name, sn, note, owner, location, model, creationFlag, input, output, function, error, testInfo, groupID, resultCount, searchKey, isTC,
            sensorName, sensorSN, innerCjc, cjcType, fixedCjc, cjcSensorName, cjcSensorSN, wire)
        {
            // Stored after the base constructor runs. ResetOutputInfo is not called, so the output
            // range passed in is kept as given.
            TransmitterType = transmitterType;
            HartProcessType = hartProcessType;
        }

        public TemperatureTransmitterWithSensor(TemperatureTransmitterWithSensor device, string name, string sn)
            : base(device, name, sn)
        {
            // The base copies the shared data; the two transmitter fields are copied here from the
            // source device.
            TransmitterType = device.TransmitterType;
            HartProcessType = device.HartProcessType;
        }

        public override void Edit(Instrument srcInstrument)
        {
            // If srcInstrument is some other type, "as" gives null, the transmitter fields are
            // left as they are, and only the base edit applies.
            TemperatureTransmitterWithSensor srcDevice = srcInstrument as TemperatureTransmitterWithSensor;
            if (srcDevice != null)
            {
                this.TransmitterType = srcDevice.TransmitterType;
                this.HartProcessType = srcDevice.HartProcessType;
            }

            // Runs after the transmitter fields are copied, so the base edit sees the updated type
            // values.
            base.Edit(srcInstrument);
        }

        /// <summary>
        /// Output is changed only for HART, PA and FF transmitters. For Analog and any other type,
        /// the method leaves both the output range and the transfer function unchanged.
        /// </summary>
        public void ResetOutputInfo()
        {
            if (TransmitterType == SOLVIZA.Documenting.Common.TransmitterType.HART)
            {
                switch (HartProcessType)
                {
                    case HARTProcessType.Unknow:
                        // An unknown HART variable mirrors the input range by copying it into a
                        // new TRange.
                        OutputRange = new TRange(InputRange);
                        break;
                    case HARTProcessType.Variable4:
                        // Variable4 is output as a percentage: 0 to 100 %, with limits from -10 to
                        // 110.
                        OutputRange = new TRange("", 6, 0, 100, new TextualUnit("%"), string.Empty, -10, 110, 7);
                        break;
                    case HARTProcessType.Variable5:
                    // Variables 5 to 7 keep the current output range, but the transfer function
                    // below is still rebuilt.
                    case HARTProcessType.Variable6:
                    case HARTProcessType.Variable7:
                        //什么都不做
                        break;
                    default:
                        // Every other HART variable gets a 4 to 20 mA output, with limits from 0
                        // to 24.
                        OutputRange = new TRange("", 6, 4, 20, ElectricUnit.mA, string.Empty, 0, 24, 7);
                        break;
                }

                // Every HART case reaches this point. The function keeps its existing type but is
                // rebuilt from the current input and output ranges, so it matches the range chosen
                // above.
                this.XferFunction = new TStandardXferFunction(this.XferFunction.FunType, this.InputRange, this.OutputRange);
            }
            else if (TransmitterType == SOLVIZA.Documenting.Common.TransmitterType.PA || TransmitterType == SOLVIZA.Documenting.Common.TransmitterType.FF)
            {
                // PA and FF transmitters output the input quantity itself, so the output range is
                // a copy of the input range.
                OutputRange = new TRange(InputRange);
                // The transfer function is rebuilt for the same reason as in the HART branch: it
                // must match the new output range.
                this.XferFunction = new TStandardXferFunction(this.XferFunction.FunType, this.InputRange, this.OutputRange);
            }
        }


        /// <summary>
        /// Restores the two transmitter fields from storage after the base constructor has restored
        /// the shared data.
        /// </summary>
        internal TemperatureTransmitterWithSensor(DITemperatureTransmitterWithSensor diInstrument)
            : base(diInstrument)
        {
            this.TransmitterType = diInstrument.TransmitterType;
            this.HartProcessType = diInstrument.HartProcessType;
        }

        /// <summary>
        /// Creates the storage form, which carries TransmitterType and HartProcessType.
        /// </summary>
        public override DataInterface.Instruments.DIInstrument ConvertToDIInstrument()
        {
            return new DITemperatureTransmitterWithSensor(this);
        }

    }//class end
}
