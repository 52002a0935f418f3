/*
 * Adapts one HART temperature transmitter to the property model of
 * HartTemperatureTransmitterDevice, mainly for sensor 1. The constructor registers a reply parser
 * for each command number in TemperatureSensorsCommandParsers. Parsers copy fields out of the
 * reply payload into the cached HValueStatus values and mark them Good. Most property getters
 * first call a private Read helper, which marks the affected cached values Bad and calls
 * SendCommand. The getter then returns whatever the cache holds, so a value stays Bad unless a
 * parser has refilled it. Setters call Write helpers, and byte-code tables turn device codes into
 * display names.
 */
using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HART.Common;
using SOLVIZA.FieldBus.HART.Device;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XmasCE.Formulae;

namespace BradaTia.FieldBus.HART.Device.DD
{
    /// <summary>
    /// Nearly all cached values (_iSensor_*, _iWire_*, _iCJC_*) come from the base class; only the
    /// trim unit is declared here. Each cached value pairs a Value with a Status that the Read and
    /// Write helpers and the parsers switch between Bad and Good.
    /// </summary>
    public class VDD_0037_373D : HartTemperatureTransmitterDevice
    {
        /// <summary>
        /// Unit code reported with the trim limits; only the command 81 parser fills it, from reply
        /// byte 2. It starts at 0 with the default status until that reply arrives.
        /// </summary>
        protected HValueStatus<byte> _iSensor_Trim_Unit_01 = new HValueStatus<byte>(0);

        /// <summary>
        /// Sensor type code to display name. GetSensorClass also uses it as the list of accepted
        /// codes, so a code missing here is classed NotConfigured even if it lies inside a class
        /// range. GetSensorNames returns this same instance, so a caller that edits the result
        /// edits this table.
        /// </summary>
        private Dictionary<byte, string> supportSensors = new Dictionary<byte, string>()
        {
            {1,"Ohms"},
            {2,"Kiloohms"},
            {0x80,"Microvolts"},
            {0x81,"Millivolts"},
            {0x82,"Volts"},
            {0x0B,"Pt50 IEC 751"},
            {0x0C,"Pt100 IEC 751"},
            {0x0D,"Pt200 IEC 751"},
            {0x0E,"Pt500 IEC 751"},
            {0x0F,"Pt1000 IEC 751"},
            {0x47,"Ni50 DIN 43760"},
            {0x48,"Ni100 DIN 43760"},
            {0x49,"Ni120 DIN 43760"},
            {0x4a,"Ni1000 DIN 43760"},
            {0x83,"T/C Type B IEC 584"},
            {0x86,"T/C Type E IEC 584"},
            {0x88,"T/C Type J IEC 584"},
            {0x89,"T/C Type K IEC 584"},
            {0x8E,"T/C Type L DIN 43710"},
            {0x94,"T/C Type Lr GOST 3044-84"},
            {0x8A,"T/C Type N IEC 584"},
            {0x8B,"T/C Type R IEC 584"},
            {0x8C,"T/C Type S IEC 584"},
            {0x8D,"T/C Type T IEC 584"},
            {0x8F,"T/C Type U DIN 43710"},
            {0x85,"T/C Type W3 ASTM"},
            {0x84,"T/C Type W5 ASTM"},
            {0xf0,"Spcl RTD"},
            {0xf1,"Spcl T/C"}
        };
        /// <summary>
        /// Wire-count codes 2 to 4. Get2WireName indexes key 2 directly, so that entry must stay.
        /// </summary>
        private Dictionary<byte, string> supportWires = new Dictionary<byte, string>()
        {
            {2,"2Wire"},
            {3,"3Wire"},
            {4,"4Wire"}
        };
        /// <summary>
        /// Names for sensor status codes 0 to 3, used by GetSensorStatusName; any other code falls
        /// through to the base class.
        /// </summary>
        private Dictionary<byte, string> supportStatus = new Dictionary<byte, string>()
        {
            {0,"Bad"},
            {1,"Poor Accuracy"},
            {2,"Manuel/Fixed"},
            {3,"Good"}
        };
        /// <summary>
        /// Only codes 1 and 3 have local names; GetCJCTypeName sends every other code to the base
        /// class.
        /// </summary>
        private Dictionary<byte, string> supportCJCTypes = new Dictionary<byte, string>()
        {
            {01,"Internal"},
            {03,"Fixed"}
        };
        /// <summary>
        /// Keys are HART command numbers. 0x51, 0x52 and 0x53 are 81, 82 and 83 in hex, matching
        /// the method names. The parser stored under 31 switches on ExCommand and handles the
        /// 16-bit commands that the helpers below send (0x0401, 0x0402, 0x0480, 0x0483, 0x0484).
        /// </summary>
        public VDD_0037_373D(Hart hart, UniqueIdentifier uniqIdentifier)
            : base(hart, uniqIdentifier)
        {
            TemperatureSensorsCommandParsers[9] = Command9_ParseData;
            TemperatureSensorsCommandParsers[53] = Command53_ParseData;
            TemperatureSensorsCommandParsers[54] = Command54_ParseData;
            TemperatureSensorsCommandParsers[55] = Command55_ParseData;
            TemperatureSensorsCommandParsers[56] = Command56_ParseData;
            TemperatureSensorsCommandParsers[142] = Command142_ParseData;
            TemperatureSensorsCommandParsers[143] = Command143_ParseData;
            TemperatureSensorsCommandParsers[31] = Command31_ParseData;
            TemperatureSensorsCommandParsers[0x52] = Command82_ParseData;
            TemperatureSensorsCommandParsers[0x53] = Command83_ParseData;
            TemperatureSensorsCommandParsers[0x51] = Command81_ParseData;
        }

        #region Parse Data
        /// <summary>
        /// Command 9： 
        /// </summary>
        private HartError Command9_ParseData(HartFrame rcvFrame)
        {
            // Only an empty payload is skipped. Any other reply is read up to index 16, so it must
            // hold at least 17 bytes.
            if (rcvFrame.DataCount > 0)
            {
                // The two sensor slots are 8 bytes apart: unit at 3 and 11, a 4-byte float at 4
                // and 12, and the status byte at 8 and 16.
                _iSensor_Unit_01.Value = rcvFrame.Data[3];
                _iSensor_Unit_01.Status = HValueStatus.Good;
                _iSensor_Value_01.Value = Hart.BytesToFloat(rcvFrame.Data, 4);
                _iSensor_Value_01.Status = HValueStatus.Good;
                // Stores whatever GetMaskByte gives for byte 8 and mask 0xc0, not the whole byte.
                _iSensor_Status_01.Value = Hart.GetMaskByte(rcvFrame.Data[8], 0xc0);
                _iSensor_Status_01.Status = HValueStatus.Good;

                _iSensor_Unit_02.Value = rcvFrame.Data[11];
                _iSensor_Unit_02.Status = HValueStatus.Good;
                _iSensor_Value_02.Value = Hart.BytesToFloat(rcvFrame.Data, 12);
                _iSensor_Value_02.Status = HValueStatus.Good;
                _iSensor_Status_02.Value = Hart.GetMaskByte(rcvFrame.Data[16], 0xc0);
                _iSensor_Status_02.Status = HValueStatus.Good;
            }

            // Returns NoError whatever the payload held, so the caller never sees a parse problem.
            return HartError.NoError;
        }
        /// <summary>
        /// Command 53： 
        /// </summary>
        private HartError Command53_ParseData(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount > 0)
            {
                // Byte 0 is the sensor position. Only position 0 (sensor 1) is stored, so replies
                // for position 2 are dropped even though the write helpers can send position 2.
                switch (rcvFrame.Data[0])
                {
                    case 0:
                        _iSensor_Unit_01.Value = rcvFrame.Data[1];
                        _iSensor_Unit_01.Status = HValueStatus.Good;
                        break;
                    default:
                        break;
                }
            }

            return HartError.NoError;
        }
        /// <summary>
        /// Command 54:
        /// </summary>
        private HartError Command54_ParseData(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount > 0)
            {
                switch (rcvFrame.Data[0])
                {
                    case 0:
                        // Bytes 1 to 3 are reversed and padded with a zero high byte, which reads
                        // them as a 24-bit big-endian number on a little-endian host. Example: 01
                        // 02 03 becomes {03,02,01,00}, giving 0x010203 = 66051.
                        _iSensor_SN_01.Value = BitConverter.ToUInt32(new byte[] { rcvFrame.Data[3], rcvFrame.Data[2], rcvFrame.Data[1], 0 }, 0);
                        _iSensor_SN_01.Status = HValueStatus.Good;
                        _iSensor_Unit_01.Value = rcvFrame.Data[4];
                        _iSensor_Unit_01.Status = HValueStatus.Good;
                        // Four floats follow the unit at 4-byte steps: upper limit at 5, lower
                        // limit at 9, damping at 13, minimum span at 17. The reply therefore needs
                        // at least 21 bytes.
                        _iSensor_Upper_Limit_01.Value = Hart.BytesToFloat(rcvFrame.Data, 5);
                        _iSensor_Upper_Limit_01.Status = HValueStatus.Good;
                        _iSensor_Lower_Limit_01.Value = Hart.BytesToFloat(rcvFrame.Data, 9);
                        _iSensor_Lower_Limit_01.Status = HValueStatus.Good;
                        _iSensor_Damping_01.Value = Hart.BytesToFloat(rcvFrame.Data, 13);
                        _iSensor_Damping_01.Status = HValueStatus.Good;
                        _iSensor_Min_Span_01.Value = Hart.BytesToFloat(rcvFrame.Data, 17);
                        _iSensor_Min_Span_01.Status = HValueStatus.Good;
                        break;
                    default:
                        break;
                }
            }

            return HartError.NoError;
        }

        /// <summary>
        /// Command 55:
        /// </summary>
        private HartError Command55_ParseData(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount > 0)
            {
                switch (rcvFrame.Data[0])
                {
                    case 0:
                        // Same layout as the request built by WriteSensorDamping: position byte,
                        // then a 4-byte float.
                        _iSensor_Damping_01.Value = Hart.BytesToFloat(rcvFrame.Data, 1);
                        _iSensor_Damping_01.Status = HValueStatus.Good;
                        break;
                    default:
                        break;
                }
            }

            return HartError.NoError;
        }

        /// <summary>
        /// Command 56:
        /// </summary>
        private HartError Command56_ParseData(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount > 0)
            {
                switch (rcvFrame.Data[0])
                {
                    case 0:
                        // Same 24-bit serial decoding as the command 54 parser.
                        _iSensor_SN_01.Value = BitConverter.ToUInt32(new byte[] { rcvFrame.Data[3], rcvFrame.Data[2], rcvFrame.Data[1], 0 }, 0);
                        _iSensor_SN_01.Status = HValueStatus.Good;
                        break;
                    default:
                        break;
                }
            }

            return HartError.NoError;
        }

        /// <summary>
        /// Command 142: 
        /// </summary>
        /// <returns></returns>
        private HartError Command142_ParseData(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount > 0)
            {
                switch (rcvFrame.Data[0])
                {
                    case 0:
                        // Position byte, then the offset as a 4-byte float from index 1.
                        _iSensor_2Wire_Offset_01.Value = Hart.BytesToFloat(rcvFrame.Data, 1);
                        _iSensor_2Wire_Offset_01.Status = HValueStatus.Good;
                        break;
                    default:
                        break;
                }
            }

            return HartError.NoError;
        }

        /// <summary>
        /// Command 143:
        /// </summary>
        /// <returns></returns>
        private HartError Command143_ParseData(HartFrame rcvFrame)
        {
            // A command 143 reply has the same position-plus-float layout as 142, so one parser
            // serves both and refreshes the cached offset after a write.
            return Command142_ParseData(rcvFrame);
        }

        /// <summary>
        /// Command 31:
        /// </summary>
        private HartError Command31_ParseData(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount > 0)
            {
                // The extended command number picks the layout; Data[0] is then checked as the
                // sensor position inside each case.
                switch (rcvFrame.ExCommand)
                {
                    // The read reply (0x0401) and the write reply (0x0480) both carry the sensor
                    // type at byte 1 and the wire code at byte 2.
                    case 0x0401:
                    case 0x0480:
                        if (rcvFrame.Data[0] == 0)
                        {
                            _iSensor_Type_01.Status = HValueStatus.Good;
                            _iSensor_Type_01.Value = rcvFrame.Data[1];
                            _iWire_01.Status = HValueStatus.Good;
                            _iWire_01.Value = rcvFrame.Data[2];
                        }
                        break;
                    case 0x0402:
                        // In this read reply the CJC type is at byte 2, the unit at 3 and the
                        // fixed value float from 4. This differs from the 0x0483 layout below.
                        if (rcvFrame.Data[0] == 0)
                        {
                            _iCJC_Type_01.Value = rcvFrame.Data[2];
                            _iCJC_Type_01.Status = HValueStatus.Good;
                            _iCJC_Unit_01.Value = rcvFrame.Data[3];
                            _iCJC_Unit_01.Status = HValueStatus.Good;
                            _iCJC_Fixed_Value_01.Value = Hart.BytesToFloat(rcvFrame.Data, 4);
                            _iCJC_Fixed_Value_01.Status = HValueStatus.Good;
                        }
                        break;
                    case 0x0483:
                        if (rcvFrame.Data[0] == 0)
                        {
                            // The reply to the type write carries the type at byte 1 only; unit
                            // and fixed value are left unchanged.
                            _iCJC_Type_01.Value = rcvFrame.Data[1];
                            _iCJC_Type_01.Status = HValueStatus.Good;
                        }
                        break;
                    case 0x0484:
                        if (rcvFrame.Data[0] == 0)
                        {
                            // The value-write reply is read with the unit at byte 2 and the float
                            // from byte 3.
                            _iCJC_Unit_01.Value = rcvFrame.Data[2];
                            _iCJC_Unit_01.Status = HValueStatus.Good;
                            _iCJC_Fixed_Value_01.Value = Hart.BytesToFloat(rcvFrame.Data, 3);
                            _iCJC_Fixed_Value_01.Status = HValueStatus.Good;
                        }
                        break;
                    default:
                        // Unknown extended commands are only logged to the console, and the method
                        // still returns NoError.
                        Console.WriteLine("Unknown CMD:" + rcvFrame.ExCommand);
                        break;
                }
            }

            return HartError.NoError;
        }
        /// <summary>
        /// Command 81:
        /// </summary>
        private HartError Command81_ParseData(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount > 0)
            {
                switch (rcvFrame.Data[0])
                {
                    case 0:
                        // The unit is at byte 2, then five floats at 3, 7, 11, 15 and 19. A full
                        // reply is at least 23 bytes.
                        _iSensor_Trim_Unit_01.Value = rcvFrame.Data[2];
                        _iSensor_Trim_Unit_01.Status = HValueStatus.Good;
                        _iSensor_Trim_Lower_Min_Limit_01.Value = Hart.BytesToFloat(rcvFrame.Data, 3);
                        _iSensor_Trim_Lower_Min_Limit_01.Status = HValueStatus.Good;
                        _iSensor_Trim_Lower_Max_Limit_01.Value = Hart.BytesToFloat(rcvFrame.Data, 7);
                        _iSensor_Trim_Lower_Max_Limit_01.Status = HValueStatus.Good;
                        _iSensor_Trim_Upper_Min_Limit_01.Value = Hart.BytesToFloat(rcvFrame.Data, 11);
                        _iSensor_Trim_Upper_Min_Limit_01.Status = HValueStatus.Good;
                        _iSensor_Trim_Upper_Max_Limit_01.Value = Hart.BytesToFloat(rcvFrame.Data, 15);
                        _iSensor_Trim_Upper_Max_Limit_01.Status = HValueStatus.Good;
                        _iSensor_Trim_Min_Span_01.Value = Hart.BytesToFloat(rcvFrame.Data, 19);
                        _iSensor_Trim_Min_Span_01.Status = HValueStatus.Good;
                        break;
                    default:
                        break;
                }
            }

            return HartError.NoError;
        }

        /// <summary>
        /// Replies to the trim-point write are accepted without storing anything. The caller learns
        /// the outcome only from SendCommand's return value.
        /// </summary>
        private HartError Command82_ParseData(HartFrame rcvFrame)
        {
            return HartError.NoError;
        }

        /// <summary>
        /// Same for trim reset: nothing is cached from the reply.
        /// </summary>
        private HartError Command83_ParseData(HartFrame rcvFrame)
        {
            return HartError.NoError;
        }
        #endregion

        #region Device Info

        /// <summary>
        /// A fixed answer; no device read is involved.
        /// </summary>
        public override TrimInfoMode DeviceTrimInfoMode
        {
            get
            {
                return TrimInfoMode.Edge;
            }
        }

        public override bool IsSecondSensorEnable
        {
            get
            {
                // Reads only the cached sensor-1 type and wires, without sending a command or
                // checking their status. Codes 0x80 to 0x8d cover the voltage codes and
                // thermocouples up to 0x8d. Example: 0x0C with 3 wires gives false, 0x0C with 2
                // wires gives true, and 0x8E with 3 wires gives false.
                if ((_iSensor_Type_01.Value >= 0x80 && _iSensor_Type_01.Value <= 0x8d) || _iWire_01.Value == 2)
                {
                    return true;
                }
                return false;
            }
        }

        public override float SensorValue01
        {
            get
            {
                // Every access sends command 9, which refreshes both sensors. Reading value,
                // status and unit one after another therefore costs three round trips.
                HartError ret = ReadSensorValueAndStatus();
                // The result goes to ManagerPropertyHartError with the property name, and the
                // cached value is returned even when the read failed.
                ManagerPropertyHartError("SensorValue01", ret);

                return _iSensor_Value_01.Value;
            }
        }

        public override byte SensorStatus01
        {
            get
            {
                HartError ret = ReadSensorValueAndStatus();
                ManagerPropertyHartError("SensorStatus01", ret);

                return _iSensor_Status_01.Value;
            }
        }

        public override byte SensorUnit01
        {
            get
            {
                HartError ret = ReadSensorValueAndStatus();
                ManagerPropertyHartError("SensorUnit01", ret);

                return _iSensor_Unit_01.Value;
            }
            set
            {
                // Sends command 53 for position 0; the reply is parsed by Command53_ParseData.
                HartError ret = WriteSensorUnit(1, value);
                ManagerPropertyHartError("SensorUnit01", ret, true);
            }
        }

        public override byte SensorType01
        {
            get
            {
                // Type and wires come from the same 0x0401 read, so Wires01 and this getter each
                // send it.
                HartError ret = ReadSensorTypeAndWires(1);
                ManagerPropertyHartError("SensorType01", ret);

                return _iSensor_Type_01.Value;
            }
            set
            {
                // Type and wire count are always written together. The wire count comes from the
                // cache, which may be stale or Bad if no read preceded this call.
                HartError ret = WriteSensorTypeAndWires(1, value, _iWire_01.Value);
                ManagerPropertyHartError("SensorType01", ret, true);
            }
        }

        public override SensorClass SensorClassType01
        {
            get
            {
                // Sends no command; it classifies the last type read. Until a type read has
                // succeeded, the answer is NotConfigured.
                if (iSensor_Type_01.IsGood)
                {
                    return GetSensorClass(iSensor_Type_01.Value);
                }
                else
                {
                    return SensorClass.NotConfigured;
                }
            }
            // The setter does nothing, because the class is always derived from the type.
            protected set
            {
                return;
            }
        }
        public override byte Wires01
        {
            get
            {
                HartError ret = ReadSensorTypeAndWires(1);
                ManagerPropertyHartError("Wires01", ret);

                return _iWire_01.Value;
            }
            set
            {
                // More than 2 wires is silently refused for voltage and thermocouple types, judged
                // from the cached type. Example: type 0x89 is a thermocouple, so setting 3 returns
                // without a command, while setting 2 is written.
                if (value > 2 && (SensorClassType01 == SensorClass.Voltage || SensorClassType01 == SensorClass.Thermocouple))
                {
                    return;
                }
                HartError ret = WriteSensorTypeAndWires(1, _iSensor_Type_01.Value, value);
                ManagerPropertyHartError("Wires01", ret, true);
            }
        }

        public override float SensorLowerLimit01
        {
            get
            {
                // Always re-sends command 54, which also marks unit, serial number, upper limit,
                // minimum span and damping Bad until the reply refills them.
                HartError ret = ReadSensorInfo(1);
                ManagerPropertyHartError("SensorLowerLimit01", ret);

                return _iSensor_Lower_Limit_01.Value;
            }
        }

        public override float SensorUpperLimit01
        {
            get
            {
                // Reads only when the cache is not Good. A failed read leaves the value Bad
                // (ReadSensorInfo sets Bad first), so the next access tries again.
                if (!_iSensor_Upper_Limit_01.IsGood)
                {
                    HartError ret = ReadSensorInfo(1);
                    ManagerPropertyHartError("SensorUpperLimit01", ret);
                }
                return _iSensor_Upper_Limit_01.Value;
            }
        }

        public override float SensorMinSpan01
        {
            get
            {
                // Cached like the upper limit; a single command 54 reply fills both.
                if (!_iSensor_Min_Span_01.IsGood)
                {
                    HartError ret = ReadSensorInfo(1);
                    ManagerPropertyHartError("SensorMinSpan01", ret);
                }
                return _iSensor_Min_Span_01.Value;
            }
        }

        public override float SensorDamping01
        {
            get
            {
                // Damping is re-read on every access, unlike the upper limit and span.
                HartError ret = ReadSensorInfo(1);
                ManagerPropertyHartError("SensorDamping01", ret);

                return _iSensor_Damping_01.Value;
            }
            set
            {
                // Written with command 55. The damping cache is not marked Bad first, so it keeps
                // its old value until a reply is parsed.
                HartError ret = WriteSensorDamping(1, value);
                ManagerPropertyHartError("SensorDamping01", ret, true);
            }
        }

        public override float Sensor2WireOffset01
        {
            get
            {
                    // Sends command 142 for position 0 on every access.
                    HartError ret = ReadSensor2WireOffset(1);
                    ManagerPropertyHartError("Sensor2WireOffset01", ret);

                    return _iSensor_2Wire_Offset_01.Value;
            }
            set
            {
                // Written with command 143; its reply goes through the command 142 parser.
                HartError ret = WriteSensor2WireOffset(1, value);
                ManagerPropertyHartError("Sensor2WireOffset01", ret, true);
            }
        }
        public override bool IsSensor2WireOffsetEnabled01
        {
            get
            {
                // Both type and wires must have been read successfully; no read is triggered here.
                // Only resistance-type sensors (RTD or Resistance) wired with code 2 qualify.
                if(iSensor_Type_01.Status==HValueStatus.Good&&iWire_01.Status==HValueStatus.Good)
                {
                return (SensorClassType01 == SensorClass.RTD || SensorClassType01 == SensorClass.Resistance)&& iWire_01.Value == 2;
                }
                return false;
            }
        }

        public override bool IsCJCFixedValueEnable01
        {
            get
            {
                if (iSensor_Type_01.Status == HValueStatus.Good && iWire_01.Status == HValueStatus.Good)
                {
                    // True only for a thermocouple whose cached wire code is 2.
                    return SensorClassType01 == SensorClass.Thermocouple && iWire_01.Value ==2;
                }
                return false;
            }
        }
        #endregion

        #region CJC

        public override byte CJCType01
        {
            get
            {
                // Always sends 0x0402. This also marks the CJC unit and fixed value Bad and
                // refills them from the same reply.
                HartError ret = ReadCJCInfo();
                ManagerPropertyHartError("CJCType01", ret);

                return _iCJC_Type_01.Value;
            }
            set
            {
                HartError ret = WriteCJCType(value);
                ManagerPropertyHartError("CJCType01", ret, true);
            }
        }

        public override byte CJCUnit01
        {
            get
            {
                // Reads only when the unit is not Good, so after one 0x0402 reply this getter uses
                // the cache.
                if (!_iCJC_Unit_01.IsGood)
                {
                    HartError ret = ReadCJCInfo();
                    ManagerPropertyHartError("CJCUnit01", ret);
                }

                return _iCJC_Unit_01.Value;
            }
            set
            {
                // Only updates the local cache and sends nothing. The unit reaches the device when
                // CJCFixedValue01 is set, so set the unit first.
                _iCJC_Unit_01.Value = value;
                _iCJC_Unit_01.Status = HValueStatus.Good;
            }
        }

        public override float CJCFixedValue01
        {
            get
            {
                if (!_iCJC_Fixed_Value_01.IsGood)
                {
                    HartError ret = ReadCJCInfo();
                    ManagerPropertyHartError("CJCFixedValue01", ret);
                }

                return _iCJC_Fixed_Value_01.Value;
            }
            set
            {
                // Sends the cached CJC unit together with the new value in one 0x0484 write.
                HartError ret = WriteCJCValue(_iCJC_Unit_01.Value, value);
                ManagerPropertyHartError("CJCFixedValue01", ret, true);
            }
        }
        #endregion

        #region Trim
        public override float SensorUpperTrimPoint01
        {
            set
            {
                // Trim type 2 is the upper point and 1 the lower, both sent as command 0x52.
                HartError ret = WriteSensorTrimPoint(1, 2, value);
                ManagerPropertyHartError("SensorUpperTrimPoint01", ret, true);
            }
        }

        public override float SensorLowerTrimPoint01
        {
            set
            {
                HartError ret = WriteSensorTrimPoint(1, 1, value);
                ManagerPropertyHartError("SensorLowerTrimPoint01", ret, true);
            }
        }

        public override byte SensorTrimRestore01
        {
            set
            {
                // The assigned value is ignored; any assignment resets sensor-1 trim with command
                // 0x53.
                HartError ret = ResetSensorTrim(1);
                ManagerPropertyHartError("SensorTrimRestore01", ret, true);
            }
        }

        public override float SensorTrimLowerMinLimit01
        {
            get
            {
                // Each trim getter re-sends 0x51. GetTrimInfo avoids repeats by reading the cache
                // when it is already Good.
                HartError ret = ReadSensorTrimInfo(1);
                ManagerPropertyHartError("SensorTrimLowerMinLimit01", ret);

                return _iSensor_Trim_Lower_Min_Limit_01.Value;
            }
        }

        public override float SensorTrimLowerMaxLimit01
        {
            get
            {
                HartError ret = ReadSensorTrimInfo(1);
                ManagerPropertyHartError("SensorTrimLowerMaxLimit01", ret);

                return _iSensor_Trim_Lower_Max_Limit_01.Value;
            }
        }

        public override float SensorTrimUpperMinLimit01
        {
            get
            {
                HartError ret = ReadSensorTrimInfo(1);
                ManagerPropertyHartError("SensorTrimUpperMinLimit01", ret);

                return _iSensor_Trim_Upper_Min_Limit_01.Value;
            }
        }

        public override float SensorTrimUpperMaxLimit01
        {
            get
            {
                HartError ret = ReadSensorTrimInfo(1);
                ManagerPropertyHartError("SensorTrimUpperMaxLimit01", ret);

                return _iSensor_Trim_Upper_Max_Limit_01.Value;
            }
        }

        public override float SensorTrimMinSpan01
        {
            get
            {
                HartError ret = ReadSensorTrimInfo(1);
                ManagerPropertyHartError("SensorTrimMinSpan01", ret);

                return _iSensor_Trim_Min_Span_01.Value;
            }
        }

        /// <summary>
        /// Not an override. Like the other trim getters, each access sends 0x51.
        /// </summary>
        public byte SensorTrimUnit01
        {
            get
            {
                HartError ret = ReadSensorTrimInfo(1);
                ManagerPropertyHartError("SensorTrimUnit01", ret);

                return _iSensor_Trim_Unit_01.Value;
            }
        }

        /// <summary>
        /// Exposes the trim unit cache; the protected setter replaces the whole HValueStatus
        /// instance, not just its value.
        /// </summary>
        public HValueStatus<byte> iSensor_Trim_Unit_01
        {
            get
            {
                return _iSensor_Trim_Unit_01;
            }
            protected set
            {
                _iSensor_Trim_Unit_01 = value;
            }
        }
        #endregion

        #region Send Commands
        /// <summary>
        /// All six values for both sensors are marked Bad before sending, so a failed exchange
        /// cannot leave stale data marked Good. The fixed request bytes are 0, 2, 0, 2.
        /// </summary>
        private HartError ReadSensorValueAndStatus()
        {
            _iSensor_Value_01.Status = HValueStatus.Bad;
            _iSensor_Unit_01.Status = HValueStatus.Bad;
            _iSensor_Status_01.Status = HValueStatus.Bad;

            _iSensor_Value_02.Status = HValueStatus.Bad;
            _iSensor_Unit_02.Status = HValueStatus.Bad;
            _iSensor_Status_02.Status = HValueStatus.Bad;

            int cmd = 9;
            byte[] data = new byte[4] { 0, 2, 0, 2 };

            return SendCommand((byte)cmd, data);
        }

        /// <summary>
        /// Sensor number maps to a position byte: 1 to 0, 2 to 0x02, anything else to 0xFA. For
        /// that last case no cached value is marked Bad.
        /// </summary>
        private HartError ReadSensorTypeAndWires(int sensorNo)
        {
            byte position = 0;
            if (sensorNo == 1)
            {
                position = 0;
                _iSensor_Type_01.Status = HValueStatus.Bad;
                _iWire_01.Status = HValueStatus.Bad;
            }
            else if (sensorNo == 2)
            {
                position = 0x02;
                _iSensor_Type_02.Status = HValueStatus.Bad;
                _iWire_02.Status = HValueStatus.Bad;
            }
            else
            {
                position = 0xFA;
            }
            ushort cmd = 0x0401;
            byte[] data = new byte[1] { position };

            return SendCommand(cmd, data);
        }

        /// <summary>
        /// Payload is [position, unit]; the same sensor-to-position mapping as the type read is
        /// used.
        /// </summary>
        private HartError WriteSensorUnit(int sensorNo, byte unit)
        {
            byte position = 0;
            if (sensorNo == 1)
            {
                position = 0;
                _iSensor_Unit_01.Status = HValueStatus.Bad;
            }
            else if (sensorNo == 2)
            {
                position = 0x02;
                _iSensor_Unit_02.Status = HValueStatus.Bad;
            }
            else
            {
                position = 0xFA;
            }

            List<byte> data = new List<byte>();
            data.Add(position);
            data.Add(unit);

            int cmd = 53;

            return SendCommand((byte)cmd, data.ToArray());
        }

        /// <summary>
        /// Payload is [position, type, wire] for extended command 0x0480.
        /// </summary>
        private HartError WriteSensorTypeAndWires(int sensorNo, byte type, byte wire)
        {
            byte position = 0;
            if (sensorNo == 1)
            {
                position = 0;
                _iSensor_Type_01.Status = HValueStatus.Bad;
                _iWire_01.Status = HValueStatus.Bad;
            }
            else if (sensorNo == 2)
            {
                position = 0x02;
                _iSensor_Type_02.Status = HValueStatus.Bad;
                _iWire_02.Status = HValueStatus.Bad;
            }
            else
            {
                position = 0xFA;
            }
            ushort cmd = 0x0480;
            byte[] data = new byte[3] { position, type, wire };
            HartError ret = SendCommand(cmd, data);

            return ret;
        }

        /// <summary>
        /// Sends command 54 with the position byte 0x00 or 0x02. Any other sensor number sends
        /// nothing and returns NoError.
        /// </summary>
        private HartError ReadSensorInfo(int sensorNo)
        {
            if (sensorNo == 1)
            {
                _iSensor_Unit_01.Status = HValueStatus.Bad;
                _iSensor_SN_01.Status = HValueStatus.Bad;
                _iSensor_Lower_Limit_01.Status = HValueStatus.Bad;
                _iSensor_Upper_Limit_01.Status = HValueStatus.Bad;
                _iSensor_Min_Span_01.Status = HValueStatus.Bad;
                _iSensor_Damping_01.Status = HValueStatus.Bad;

                int cmd = 54;
                byte[] data = new byte[1] { 0x00 };

                return SendCommand((byte)cmd, data);
            }
            else if (sensorNo == 2)
            {
                _iSensor_Unit_02.Status = HValueStatus.Bad;
                _iSensor_SN_02.Status = HValueStatus.Bad;
                _iSensor_Lower_Limit_02.Status = HValueStatus.Bad;
                _iSensor_Upper_Limit_02.Status = HValueStatus.Bad;
                _iSensor_Min_Span_02.Status = HValueStatus.Bad;
                _iSensor_Damping_02.Status = HValueStatus.Bad;

                int cmd = 54;
                byte[] data = new byte[1] { 0x02 };

                return SendCommand((byte)cmd, data);
            }

            return HartError.NoError;
        }

        /// <summary>
        /// BitConverter output is reversed, which gives big-endian order on a little-endian host.
        /// Example: 2.0f becomes 00 00 00 40, reversed to 40 00 00 00, so the payload is the
        /// position byte plus those four bytes.
        /// </summary>
        private HartError WriteSensorDamping(int sensorNo, float value)
        {
            if (sensorNo == 1)
            {
                byte position = 0;
                byte[] b_data = BitConverter.GetBytes(value);
                Array.Reverse(b_data);
                List<byte> data = new List<byte>();
                data.Add(position);
                data.AddRange(b_data);

                int cmd = 55;

                return SendCommand((byte)cmd, data.ToArray());
            }
            else if (sensorNo == 2)
            {
                byte position = 2;
                byte[] b_data = BitConverter.GetBytes(value);
                Array.Reverse(b_data);
                List<byte> data = new List<byte>();
                data.Add(position);
                data.AddRange(b_data);

                int cmd = 55;

                return SendCommand((byte)cmd, data.ToArray());
            }

            return HartError.NoError;
        }

        /// <summary>
        /// The command number is held as ushort but cast to byte; 142 fits. Other sensor numbers
        /// return NoError without sending.
        /// </summary>
        private HartError ReadSensor2WireOffset(int sensorNo)
        {
            if (sensorNo == 1)
            {
                byte position = 0;
                _iSensor_2Wire_Offset_01.Status = HValueStatus.Bad;

                ushort cmd = 142;
                byte[] data = new byte[1] { position };
                return SendCommand((byte)cmd, data);
            }
            else if (sensorNo == 2)
            {
                byte position = 2;
                _iSensor_2Wire_Offset_02.Status = HValueStatus.Bad;

                ushort cmd = 142;
                byte[] data = new byte[1] { position };
                return SendCommand((byte)cmd, data);
            }

            return HartError.NoError;
        }

        /// <summary>
        /// Marks the offset Bad before sending 143, so only the parsed reply makes it Good again.
        /// </summary>
        private HartError WriteSensor2WireOffset(int sensorNo, float value)
        {
            if (sensorNo == 1)
            {
                List<byte> data = new List<byte>();
                byte[] b_value = BitConverter.GetBytes(value);
                Array.Reverse(b_value);
                data.Add(0x00);
                data.AddRange(b_value);

                _iSensor_2Wire_Offset_01.Status = HValueStatus.Bad;

                return SendCommand((byte)143, data.ToArray());
            }
            else if (sensorNo == 2)
            {
                List<byte> data = new List<byte>();
                byte[] b_value = BitConverter.GetBytes(value);
                Array.Reverse(b_value);
                data.Add(0x02);
                data.AddRange(b_value);

                _iSensor_2Wire_Offset_02.Status = HValueStatus.Bad;

                return SendCommand((byte)143, data.ToArray());
            }
            return HartError.NoError;
        }

        /// <summary>
        /// Position 0 only; CJC is handled as a single channel here. All three CJC values are
        /// marked Bad first.
        /// </summary>
        private HartError ReadCJCInfo()
        {
            _iCJC_Type_01.Status = HValueStatus.Bad;
            _iCJC_Fixed_Value_01.Status = HValueStatus.Bad;
            _iCJC_Unit_01.Status = HValueStatus.Bad;

            ushort cmd = 0x0402;
            byte[] data = new byte[1] { 0x00 };

            return SendCommand(cmd, data);
        }

        /// <summary>
        /// Payload [0, type]; only the CJC type is marked Bad, because the 0x0483 reply refills
        /// only that field.
        /// </summary>
        private HartError WriteCJCType(byte value)
        {
            _iCJC_Type_01.Status = HValueStatus.Bad;

            ushort cmd = 0x0483;
            byte[] data = new byte[2] { 0, value };

            return SendCommand(cmd, data);
        }

        /// <summary>
        /// Payload [0, unit, 4 float bytes in reversed order], 6 bytes in all, sent as 0x0484.
        /// </summary>
        private HartError WriteCJCValue(byte unit, float value)
        {
            _iCJC_Unit_01.Status = HValueStatus.Bad;
            _iCJC_Fixed_Value_01.Status = HValueStatus.Bad;

            byte[] b_value = BitConverter.GetBytes(value);
            Array.Reverse(b_value);

            List<byte> data = new List<byte>();
            data.Add(0);
            data.Add(unit);
            data.AddRange(b_value);

            ushort cmd = 0x0484;
            return SendCommand(cmd, data.ToArray());
        }

        /// <summary>
        /// Reading SensorUnit01 sends command 9 first, so each trim-point write makes two
        /// exchanges. The cached unit is still used if that read fails. The payload is [0,
        /// trimType, unit, 4 float bytes], 7 bytes. Sensor numbers other than 1 return NoError
        /// without sending.
        /// </summary>
        private HartError WriteSensorTrimPoint(int sensorNo, int trimType, float value)
        {
            HartError ret = HartError.NoError;
            //Sensor 1
            if (sensorNo == 1)
            {
                List<byte> data = new List<byte>();
                data.Add(0);
                data.Add((byte)trimType);               // lower trim: 1, upper trim :2
                data.Add(this.SensorUnit01);
                byte[] temvalue = BitConverter.GetBytes(value);
                Array.Reverse(temvalue);
                data.AddRange(temvalue);

                ret = SendCommand(0x52, data.ToArray());
                return ret;
            }

            return ret;
        }

        /// <summary>
        /// Sends 0x53 with position 0 for sensor 1; other numbers return NoError.
        /// </summary>
        private HartError ResetSensorTrim(int sensorNo)
        {
            HartError ret = HartError.NoError;
            //Sensor 1
            if (sensorNo == 1)
            {
                int cmd = 0x53;
                byte[] data = new byte[] { 0x00 };

                return SendCommand((byte)cmd, data);
            }

            return ret;
        }

        /// <summary>
        /// Sends 0x51 with position 0; its reply fills all six trim caches at once.
        /// </summary>
        private HartError ReadSensorTrimInfo(int sensorNo)
        {
            HartError ret = HartError.NoError;
            //Sensor 1
            if (sensorNo == 1)
            {
                int cmd = 0x51;
                byte[] data = new byte[] { 0x00 };
                return SendCommand((byte)cmd, data);
            }

            return ret;
        }
        #endregion

        #region Public Methord
        /// <summary>
        /// The table check comes first, so a code inside a range but absent from the table gets
        /// NotConfigured. Example: 0x89 is in the table and in 0x83 to 0x8f, so it is Thermocouple;
        /// 0x87 is not in the table, so it is NotConfigured. 0x94 and 0xf1 are thermocouples, and
        /// 0xF0 is RTD.
        /// </summary>
        protected SensorClass GetSensorClass(byte sensorType)
        {
            if (!supportSensors.ContainsKey(sensorType))
            {
               
            }
            else
            {


                if (sensorType == 0x01 || sensorType == 0x02)
                {
                    return SensorClass.Resistance;
                }

                else if (sensorType >= 0x80 && sensorType <= 0x82)
                {
                    return SensorClass.Voltage;
                }
                else if ((sensorType >= 0x83 && sensorType <= 0x8f) || sensorType == 0x94 || sensorType == 0xf1)
                {
                    return SensorClass.Thermocouple;
                }
                else if ((sensorType >= 0x0B && sensorType <= 0x0F) || (sensorType >= 0x47 && sensorType <= 0x4A) || sensorType == 0xF0)
                {
                    return SensorClass.RTD;
                }
                else if (sensorType == 0xfb)
                {
                    return SensorClass.NotConfigured;
                }
            }
            return SensorClass.NotConfigured;
        }

        /// <summary>
        /// The local table wins; unknown codes fall back to the base class.
        /// </summary>
        public override string GetSensorName(int sensorNo, byte value)
        {
            if (supportSensors.ContainsKey(value))
                return supportSensors[value];
            else
            return base.GetSensorName(sensorNo, value);
        }

        /// <summary>
        /// sensorNo is ignored, and the shared table itself is returned.
        /// </summary>
        public override Dictionary<byte, string> GetSensorNames(int sensorNo)
        {
            return supportSensors;
        }

        /// <summary>
        /// The local wire table wins; unknown codes go to the base class.
        /// </summary>
        public override string GetWiresName(byte value)
        {
            if (supportWires.ContainsKey(value))
            {
                return supportWires[value];
            }
            else
            {
                return base.GetWiresName(value);
            }
        }

        public override Dictionary<byte, string> GetWiresNames()
        {
            return supportWires;
        }

        public override Dictionary<byte, string> Get2WireName()
        {
            var result = new Dictionary<byte, string>();
            // A new dictionary holding only the 2-wire entry, taken from supportWires.
            result.Add(2, supportWires[2]);

            return result;
        }

        /// <summary>
        /// Local names for codes 0 to 3; other codes go to the base class.
        /// </summary>
        public override string GetSensorStatusName(byte value)
        {
            if (supportStatus.ContainsKey(value))
            {
                return supportStatus[value];
            }
            else
            {
                return base.GetSensorStatusName(value);
            }
        }

        /// <summary>
        /// Builds a fresh dictionary on each call, so callers may change it freely. RTD and
        /// thermocouple unit lists hold the same four codes, 0x20 to 0x23.
        /// </summary>
        public override Dictionary<byte, string> GetSensorRTDUnitNames()
        {
            var result = new Dictionary<byte, string>();
            result.Add(0x20, "°C");
            result.Add(0x21, "°F");
            result.Add(0x22, "°R");
            result.Add(0x23, "K");

            return result;
        }

        public override Dictionary<byte, string> GetSensorTCUnitNames()
        {
            var result = new Dictionary<byte, string>();
            result.Add(0x20, "°C");
            result.Add(0x21, "°F");
            result.Add(0x22, "°R");
            result.Add(0x23, "K");

            return result;
        }

        /// <summary>
        /// The base fallback always receives sensor number 1, whatever sensorNo was passed.
        /// </summary>
        public override string GetCJCTypeName(int sensorNo, byte value)
        {
            if (supportCJCTypes.ContainsKey(value))
            {
                return supportCJCTypes[value];
            }
            else
            {
                return base.GetCJCTypeName(1,value);
            }
        }

        /// <summary>
        /// sensorNo is ignored; the same CJC table serves every sensor.
        /// </summary>
        public override Dictionary<byte, string> GetCJCTypeNames(int sensorNo)
        {
            return supportCJCTypes;
        }
        #endregion
        /// <summary>
        /// Returns true only when both outer trim limits were obtained. trimInfo then holds, in
        /// order: lower min, lower max, upper min, upper max, minimum span. lrv and urv keep
        /// whatever the base call set.
        /// </summary>
        public override bool GetTrimInfo(int sensorNo,out string[] trimInfo, out float lrv, out float urv)
        {
            base.GetTrimInfo(sensorNo,out trimInfo, out lrv, out urv);
           
            bool isSuss = false;
            // The base result for trimInfo is discarded; it stays null unless the limits below are
            // found.
            trimInfo = null;
            HartError err = HartError.NoError;
            float m_Upper_Max_Limit = float.NaN;
            float m_Upper_Min_Limit = float.NaN;
            float m_Lower_Max_Limit = float.NaN;
            float m_Lower_Min_Limit = float.NaN;
            float m_Min_Span = float.NaN;
            byte m_Trim_Unit = 0;
            byte m_Sensor_Unit = 0;
            
            try
            {
                if(sensorNo==1)
                {
                    // Reading this always sends 0x51. When that reply is parsed it marks every
                    // trim cache Good, so the IsGood checks that follow normally take the cached
                    // branch and skip four more exchanges.
                    m_Upper_Min_Limit = this.SensorTrimUpperMinLimit01;
                    if (_iSensor_Trim_Upper_Max_Limit_01.IsGood)
                    {
                        m_Upper_Max_Limit = this._iSensor_Trim_Upper_Max_Limit_01.Value;
                    }
                    else
                    {
                        m_Upper_Max_Limit = this.SensorTrimUpperMaxLimit01;
                    }
                    if(_iSensor_Trim_Lower_Min_Limit_01.IsGood)
                    {
                        m_Lower_Min_Limit = this._iSensor_Trim_Lower_Min_Limit_01.Value;
                    }
                    else
                    {
                        m_Lower_Min_Limit = this.SensorTrimLowerMinLimit01;
                    }
                    if (this._iSensor_Trim_Lower_Max_Limit_01.IsGood)
                    {
                        m_Lower_Max_Limit = this._iSensor_Trim_Lower_Max_Limit_01.Value;
                    }
                    else
                    {
                        m_Lower_Max_Limit = this.SensorTrimLowerMaxLimit01;
                    }
                    if (this._iSensor_Trim_Min_Span_01.IsGood)
                    {
                        m_Min_Span = this._iSensor_Trim_Min_Span_01.Value;
                    }
                    else
                    {
                        m_Min_Span = this.SensorTrimMinSpan01;
                    }
                    if (this._iSensor_Trim_Unit_01.IsGood)
                    {
                        m_Trim_Unit = this._iSensor_Trim_Unit_01.Value;
                    }
                    else
                    {
                        m_Trim_Unit = this.SensorTrimUnit01;
                    }
                    if (this._iSensor_Trim_Unit_01.IsGood)
                    {
                        m_Sensor_Unit = this._iSensor_Trim_Unit_01.Value;
                    }
                    else
                    {
                        m_Sensor_Unit = this.SensorUnit01;
                    }
                }
               

                if(m_Sensor_Unit!=m_Trim_Unit)
                {
                }

                // Each limit starts as NaN, so any sensor number other than 1 leaves them NaN and
                // returns false with trimInfo null.
                if (!float.IsNaN(m_Lower_Min_Limit) && !float.IsNaN(m_Upper_Max_Limit))
                {
                    isSuss = true;
                    // float.ToString uses the current culture, so the decimal separator in these
                    // strings follows the thread's culture settings.
                    trimInfo = new string[5] { m_Lower_Min_Limit.ToString(), m_Lower_Max_Limit.ToString(), m_Upper_Min_Limit.ToString(), m_Upper_Max_Limit.ToString(), m_Min_Span.ToString() };
                }
            }
            catch (Exception)
            {
                // Any exception during the reads yields false, and trimInfo stays null because it
                // is assigned only as the last step.
                isSuss = false;
            }
            return isSuss;
        }
   }
}
