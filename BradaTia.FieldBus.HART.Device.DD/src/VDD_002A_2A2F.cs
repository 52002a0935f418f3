/*
 * Translates property reads and writes for two sensor inputs into HART requests through
 * SendCommand, and decodes the replies back into per-sensor cache fields. The constructor fills a
 * table that maps a reply's command number to a parser. Each parser picks sensor 1 or 2 from a
 * selector byte, 0 or 1, at the start of the reply data, and the request helpers map sensorNo 1
 * and 2 onto those same selectors. A getter returns whatever the cache holds once its request
 * helper has returned. The sensor type code, mapped to a class by GetSensorClass, decides the unit
 * lists, the sensor 2 choices, the default unit written after a sensor 1 type change, and whether
 * the 2-wire offset and CJC fixed value are editable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.FieldBus.HART.Common;
using XmasCE.Formulae.Temperature.RTDS;
using XmasCE.Formulae.Temperature.TCS;
using XmasCE.Formulae.Temperature;

namespace BradaTia.FieldBus.HART.Device.DD
{
    /// <summary>
    /// Driver for a dual-input HART temperature transmitter. Each device value is cached as an
    /// HValueStatus. Reads mark it Waiting and the matching reply parser marks it Good. Some
    /// getters query the device on every access, while others query it only while the cached value
    /// is not Good.
    /// </summary>
    public class VDD_002A_2A2F : HartTemperatureTransmitterDevice
    {
        #region Parameters
        /// <summary>
        /// Holds the byte taken from Data[2] of a command 182 reply. ReadSensorsValue compares it
        /// with 1 to decide whether the command 33 request asks for the second sensor's slot at
        /// all. ReadDeviceOptions sends 182 only while this entry is not Good.
        /// </summary>
        protected HValueStatus<byte> _iDeviceOptions = new HValueStatus<byte>(0);
        /// <summary>
        /// Trim unit codes for sensor 1 and sensor 2, taken from Data[2] of a command 81 reply for
        /// selector 0 or 1. GetTrimInfo uses them. They are exposed through SensorTrimUnit01/02,
        /// which send command 81, and through iSensor_Trim_Unit_01/02, which return the cache
        /// object without any request.
        /// </summary>
        protected HValueStatus<byte> _iSensor_Trim_Unit_01 = new HValueStatus<byte>(0);
        protected HValueStatus<byte> _iSensor_Trim_Unit_02 = new HValueStatus<byte>(0);
        #endregion Parameters

        #region Supported Data
        /// <summary>
        /// The full set of sensor type codes. GetSensorClass and GetSensorName only recognise keys
        /// present here. The collection initializer throws ArgumentException at construction if a
        /// key is repeated.
        /// </summary>
        private Dictionary<byte, string> supportSensors = new Dictionary<byte, string>()
        {
            {1,"Ohm"},
            {2,"kOhm"},
            {3,"Calibrated RTD -Callendar - Van Dusen"},
            {10,"RTD Pt x - IEC751, 10≤x≤10.000"},
            {11,"RTD Pt 50 - IEC751"},
            {12,"RTD Pt 100 - IEC751"},
            {13,"RTD Pt 200 - IEC751"},
            {14,"RTD Pt 500 - IEC751"},
            {15,"RTD Pt 1000 - IEC751"},
            {20,"RTD Pt x, 10≤x≤10.00"},
            {21,"RTD Pt 50 (R100/R0=1.3916)"},
            {22,"RTD Pt 100 (R100/R0=1.3916)"},
            {23,"RTD Pt 200 (R100/R0=1.3916)"},
            {180,"RTD Pt x (α=0.00391)"},
            {106,"RTD Pt 50 (α=0.00391)"},
            {107,"RTD Pt 100 (α=0.00391)"},
            {70,"RTD Ni x, 10≤x≤10.000"},
            {71,"RTD Ni 50 - DIN 43760"},
            {72,"RTD Ni 100 - DIN 43760"},
            {73,"RTD Ni 120 - DIN 43760"},
            {74,"RTD Ni 1000 - DIN 43760"},
            {110,"RTD Ni x (α=0.00617)"},
            {111,"RTD Ni 50 (α=0.00617)"},
            {112,"RTD Ni 100 (α=0.00617)"},
            {80,"RTD Cu x, 5≤x≤1.000"},
            {81,"RTD Cu 10 (α=0.00427)"},
            {82,"RTD Cu 100 (α=0.00427)"},
            {109,"RTD Cu x (α=0.00426)"},
            {103,"RTD Cu 50 (α=0.00426)"},
            {108,"RTD Cu 100 (α=0.00426)"},
            {160,"RTD Cu x (α=0.00428)"},
            {104,"RTD Cu 50 (α=0.00428)"},
            {105,"RTD Cu 100 (α=0.00428)"},
            {128,"µV bipolar"},
            {239,"µV unipolar"},
            {129,"mV bipolar"},
            {240,"mV unipolar"},
            {130,"V bipolar"},
            {241,"V unipolar"},
            {131,"TC Type B - IEC 584"},
            {134,"TC Type E - IEC 584"},
            {136,"TC Type J - IEC 584"},
            {137,"TC Type K - IEC 584"},
            {142,"TC Type L - DIN 43710"},
            {148,"TC Type Lr - GOST 3044-84"},
            {138,"TC Type N - IEC 584"},
            {139,"TC Type R - IEC 584"},
            {140,"TC Type S - IEC 584"},
            {141,"TC Type T - IEC 584"},
            {143,"TC Type U - DIN 43710"},
            {133,"TC Type W3 - ASTM E 988"},
            {132,"TC Type W5 - ASTM E 988"},
            {251,"None"}
        };
        /// <summary>
        /// These choice lists are used for sensor 2 when sensor 1 is an electric type. Each pairs
        /// the allowed code with 251 None.
        /// </summary>
        protected Dictionary<byte, string> supportSensorsµVb = new Dictionary<byte, string>()
        {
            {128,"µV bipolar"},
            {251,"None"}
        };
        /// <summary>
        /// Returned by GetSensorNames(2) when sensor 1's cached type is 239, so sensor 2 can only
        /// be the same unipolar µV input or None.
        /// </summary>
        protected Dictionary<byte, string> supportSensorsµVu = new Dictionary<byte, string>()
        {
            {239,"µV unipolar"},
            {251,"None"}
        };
        /// <summary>
        /// Returned for sensor 2 when sensor 1's cached type is 129.
        /// </summary>
        protected Dictionary<byte, string> supportSensorsmVb = new Dictionary<byte, string>()
        {
            {129,"mV bipolar"},
            {251,"None"}
        };
        /// <summary>
        /// Returned for sensor 2 when sensor 1's cached type is 240.
        /// </summary>
        protected Dictionary<byte, string> supportSensorsmVu = new Dictionary<byte, string>()
        {
            {240,"mV unipolar"},
            {251,"None"}
        };
        /// <summary>
        /// Returned for sensor 2 when sensor 1's cached type is 130.
        /// </summary>
        protected Dictionary<byte, string> supportSensorsVb = new Dictionary<byte, string>()
        {
            {130,"V bipolar"},
            {251,"None"}
        };
        /// <summary>
        /// Returned for sensor 2 when sensor 1's cached type is 241.
        /// </summary>
        protected Dictionary<byte, string> supportSensorsVu = new Dictionary<byte, string>()
        {
            {241,"V unipolar"},
            {251,"None"}
        };

        /// <summary>
        /// Sensor 2 choices when sensor 1 is a thermocouple: every RTD and TC code plus None.
        /// </summary>
        protected Dictionary<byte, string> supportSensorsRTDAndTC = new Dictionary<byte, string>()
        {
            {3,"Calibrated RTD -Callendar - Van Dusen"},
            {10,"RTD Pt x - IEC751, 10≤x≤10.000"},
            {11,"RTD Pt 50 - IEC751"},
            {12,"RTD Pt 100 - IEC751"},
            {13,"RTD Pt 200 - IEC751"},
            {14,"RTD Pt 500 - IEC751"},
            {15,"RTD Pt 1000 - IEC751"},
            {20,"RTD Pt x, 10≤x≤10.00"},
            {21,"RTD Pt 50 (R100/R0=1.3916)"},
            {22,"RTD Pt 100 (R100/R0=1.3916)"},
            {23,"RTD Pt 200 (R100/R0=1.3916)"},
            {180,"RTD Pt x (α=0.00391)"},
            {106,"RTD Pt 50 (α=0.00391)"},
            {107,"RTD Pt 100 (α=0.00391)"},
            {70,"RTD Ni x, 10≤x≤10.000"},
            {71,"RTD Ni 50 - DIN 43760"},
            {72,"RTD Ni 100 - DIN 43760"},
            {73,"RTD Ni 120 - DIN 43760"},
            {74,"RTD Ni 1000 - DIN 43760"},
            {110,"RTD Ni x (α=0.00617)"},
            {111,"RTD Ni 50 (α=0.00617)"},
            {112,"RTD Ni 100 (α=0.00617)"},
            {80,"RTD Cu x, 5≤x≤1.000"},
            {81,"RTD Cu 10 (α=0.00427)"},
            {82,"RTD Cu 100 (α=0.00427)"},
            {109,"RTD Cu x (α=0.00426)"},
            {103,"RTD Cu 50 (α=0.00426)"},
            {108,"RTD Cu 100 (α=0.00426)"},
            {160,"RTD Cu x (α=0.00428)"},
            {104,"RTD Cu 50 (α=0.00428)"},
            {105,"RTD Cu 100 (α=0.00428)"},
            {131,"TC Type B - IEC 584"},
            {134,"TC Type E - IEC 584"},
            {136,"TC Type J - IEC 584"},
            {137,"TC Type K - IEC 584"},
            {142,"TC Type L - DIN 43710"},
            {148,"TC Type Lr - GOST 3044-84"},
            {138,"TC Type N - IEC 584"},
            {139,"TC Type R - IEC 584"},
            {140,"TC Type S - IEC 584"},
            {141,"TC Type T - IEC 584"},
            {143,"TC Type U - DIN 43710"},
            {133,"TC Type W3 - ASTM E 988"},
            {132,"TC Type W5 - ASTM E 988"},
            {251,"None"},
        } ;

        /// <summary>
        /// Sensor 2 choices when sensor 1 is an RTD: RTD codes plus None.
        /// </summary>
        protected Dictionary<byte, string> supportSensorsRTD = new Dictionary<byte, string>()
        {
            {3,"Calibrated RTD -Callendar - Van Dusen"},
            {10,"RTD Pt x - IEC751, 10≤x≤10.000"},
            {11,"RTD Pt 50 - IEC751"},
            {12,"RTD Pt 100 - IEC751"},
            {13,"RTD Pt 200 - IEC751"},
            {14,"RTD Pt 500 - IEC751"},
            {15,"RTD Pt 1000 - IEC751"},
            {20,"RTD Pt x, 10≤x≤10.00"},
            {21,"RTD Pt 50 (R100/R0=1.3916)"},
            {22,"RTD Pt 100 (R100/R0=1.3916)"},
            {23,"RTD Pt 200 (R100/R0=1.3916)"},
            {180,"RTD Pt x (α=0.00391)"},
            {106,"RTD Pt 50 (α=0.00391)"},
            {107,"RTD Pt 100 (α=0.00391)"},
            {70,"RTD Ni x, 10≤x≤10.000"},
            {71,"RTD Ni 50 - DIN 43760"},
            {72,"RTD Ni 100 - DIN 43760"},
            {73,"RTD Ni 120 - DIN 43760"},
            {74,"RTD Ni 1000 - DIN 43760"},
            {110,"RTD Ni x (α=0.00617)"},
            {111,"RTD Ni 50 (α=0.00617)"},
            {112,"RTD Ni 100 (α=0.00617)"},
            {80,"RTD Cu x, 5≤x≤1.000"},
            {81,"RTD Cu 10 (α=0.00427)"},
            {82,"RTD Cu 100 (α=0.00427)"},
            {109,"RTD Cu x (α=0.00426)"},
            {103,"RTD Cu 50 (α=0.00426)"},
            {108,"RTD Cu 100 (α=0.00426)"},
            {160,"RTD Cu x (α=0.00428)"},
            {104,"RTD Cu 50 (α=0.00428)"},
            {105,"RTD Cu 100 (α=0.00428)"},
            {251,"None"},
        };
        /// <summary>
        /// Sensor 2 choices when sensor 1 is a resistance input, kept to the same range as sensor
        /// 1.
        /// </summary>
        public Dictionary<byte, string> supportSensorsOHM = new Dictionary<byte, string>()
        {
            { 1, "Ohm" },
            { 251, "None" },
        };
        /// <summary>
        /// Returned for sensor 2 when sensor 1 is of the resistance class with any type other than
        /// 1. Within supportSensors that can only be type 2.
        /// </summary>
        public Dictionary<byte, string> supportSensorsKOHM = new Dictionary<byte, string>()
        {
            { 2, "kOhm" },
            { 251, "None" },
        };

        /// <summary>
        /// The key is the number of wires. The 2-wire offset and CJC fixed-value checks compare the
        /// cached wire count against 2.
        /// </summary>
        private Dictionary<byte, string> supportWires = new Dictionary<byte, string>()
        {
            {2, "2Wire"},
            {3, "3Wire"},
            {4, "4Wire"}
        };
        /// <summary>
        /// The same instance serves both sensors through GetCJCTypeNames, and GetCJCTypeName looks
        /// names up here. The keys are the type bytes sent by WriteCJCType and stored from Data[2]
        /// of 0x402 and 0x483 replies.
        /// </summary>
        private Dictionary<byte, string> supportCJCTypes = new Dictionary<byte, string>()
        {
            {1, "Internal"},
            {2, "External"},
            {3, "Fixed Value"}
        };
        /// <summary>
        /// Names for the status byte taken from Data[1] of the 0x400 reply.
        /// </summary>
        private Dictionary<byte, string> supportStatus = new Dictionary<byte, string>()
        {
            {0, "Bad"},
            {1, "Poor Accuracy"},
            {2, "Manuel/Fixed"},
            {3, "Good"}
        };
        #endregion Supported Data

        #region Construct Function
        /// <summary>
        /// The base constructor runs first. This body then replaces supportUnits and adds or
        /// overwrites entries in TemperatureSensorsCommandParsers, so a parser registered by the
        /// base for the same command number is replaced by the one here.
        /// </summary>
        public VDD_002A_2A2F
            (Hart hart, UniqueIdentifier uniqIdentifier)
            : base(hart, uniqIdentifier)
        {
            // Unit codes this device accepts. The keys are the bytes sent in commands 53 and 82
            // and the CJC value write.
            supportUnits = new Dictionary<byte, string>()
            {
                {32,"°C"},
                {33,"°F"},
                {34,"°R"},
                {35,"K"},
                {36,"mV"},
                {37,"Ω"},
                {58,"V"},                
                {163,"KΩ"},
                {240,"µV"},
            };
            // Each entry maps a reply's command number to its decoder.
            TemperatureSensorsCommandParsers[33] = Command33_ParseData;
            // Command 53 is the reply to WriteSensorUnit. Its parser stores the echoed unit for
            // the selected sensor.
            TemperatureSensorsCommandParsers[53] = Command53_ParseData;
            // Command 54 answers ReadSensorInfo. One reply carries the serial number, unit and
            // range data for one sensor.
            TemperatureSensorsCommandParsers[54] = Command54_ParseData;
            // Command 55 answers WriteSensorDamping and stores the echoed damping float.
            TemperatureSensorsCommandParsers[55] = Command55_ParseData;
            // Command 142 answers ReadSensor2WireOffset, and command 143 answers
            // WriteSensor2WireOffset. Both replies are decoded by the same layout.
            TemperatureSensorsCommandParsers[142] = Command142_ParseData;
            TemperatureSensorsCommandParsers[143] = Command143_ParseData;
            // Command 182 answers ReadDeviceOptions.
            TemperatureSensorsCommandParsers[182] = Command182_ParseData;

            // Replies to the 16-bit commands this class sends (0x400, 0x401, 0x402, 0x480, 0x483,
            // 0x484) all come back under command 31. Command31_ParseData tells them apart by
            // ExCommand.
            TemperatureSensorsCommandParsers[31] = Command31_ParseData;

            // Commands 81, 82 and 83 answer ReadSensorTrimInfo, the trim point writes and
            // ResetSensorTrim, in that order.
            TemperatureSensorsCommandParsers[81] = Command81_ParseData;
            TemperatureSensorsCommandParsers[82] = Command82_ParseData;
            TemperatureSensorsCommandParsers[83] = Command83_ParseData;
        }
        #endregion  Construct Function

        #region Command Parsers
        /// <summary>
        /// Returns NoError in every case, including an empty frame and slot codes other than 0 or
        /// 1. A caller therefore cannot tell from the result whether a value was stored, only from
        /// the Status of the value fields.
        /// </summary>
        private HartError Command33_ParseData(HartFrame rcvFrame)
        {
            // Only an empty frame is skipped. A nonempty frame must hold both 6-byte slots,
            // because Data[6] is read without a further length check.
            if (rcvFrame.DataCount > 0)
			{
                // Each reply slot is 6 bytes: a code, a unit, and a 4-byte float. Slot 1 has its
                // code at Data[0] and its float at Data[2..5]. Slot 2 has its code at Data[6] and
                // its float at Data[8..11].
                if (rcvFrame.Data[0]==0)
                {
                    // The unit byte at Data[1] is not stored here. Sensor units come only from the
                    // command 53 and 54 replies.
                    _iSensor_Value_01.Value = Hart.BytesToFloat(rcvFrame.Data, 2);
                    _iSensor_Value_01.Status=HValueStatus.Good;
                }

                // If this slot's code is not 1, _iSensor_Value_02 keeps the Waiting status that
                // ReadSensorsValue set, and SensorValue02 returns the value stored by an earlier
                // reply.
                if (rcvFrame.Data[6]==1)
                {
                    _iSensor_Value_02.Value = Hart.BytesToFloat(rcvFrame.Data, 8);
                    _iSensor_Value_02.Status=HValueStatus.Good;
                }
            }
            return HartError.NoError;
        }

        /// <summary>
        /// The reply echoes the WriteSensorUnit request, selector then unit, so a nonempty frame
        /// needs at least 2 data bytes. Selectors other than 0 or 1 change nothing.
        /// </summary>
        private HartError Command53_ParseData(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount > 0)
            {
                byte selectIn = rcvFrame.Data[0];
                if (selectIn == 0)
                {
                    // The unit byte is stored as received and is not checked against supportUnits.
                    _iSensor_Unit_01.Value = rcvFrame.Data[1];
                    _iSensor_Unit_01.Status = HValueStatus.Good;
                }
                else if (selectIn == 1)
                {
                    _iSensor_Unit_02.Value = rcvFrame.Data[1];
                    _iSensor_Unit_02.Status = HValueStatus.Good;
                }
            }
            return HartError.NoError;
        }

        /// <summary>
        /// With selector 0 the last float ends at Data[20], so that reply needs at least 21 data
        /// bytes. With selector 1 the reads stop at Data[12], so 13 bytes are enough.
        /// </summary>
        private HartError Command54_ParseData(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount > 0)
            {
                byte selectIn = rcvFrame.Data[0];
                if (selectIn == 0)
                {
                    // The serial number is three bytes at Data[1..3], most significant first. They
                    // are placed in the array least significant first, with a zero top byte, to
                    // suit BitConverter on a little-endian host. Example: 01 02 03 gives
                    // 0x00010203 = 66051.
                    _iSensor_SN_01.Value = BitConverter.ToUInt32(new byte[] { rcvFrame.Data[3], rcvFrame.Data[2], rcvFrame.Data[1], 0 }, 0);
                    _iSensor_SN_01.Status = HValueStatus.Good;
                    _iSensor_Unit_01.Value = rcvFrame.Data[4];
                    _iSensor_Unit_01.Status = HValueStatus.Good;
                    // The float offsets follow the fixed prefix: selector (1 byte) + serial (3) +
                    // unit (1) = 5. The floats then sit at 5, 9, 13 and 17, each 4 bytes long.
                    _iSensor_Upper_Limit_01.Value = Hart.BytesToFloat(rcvFrame.Data, 5);
                    _iSensor_Upper_Limit_01.Status = HValueStatus.Good;
                    _iSensor_Lower_Limit_01.Value = Hart.BytesToFloat(rcvFrame.Data, 9);
                    _iSensor_Lower_Limit_01.Status = HValueStatus.Good;
                    _iSensor_Damping_01.Value = Hart.BytesToFloat(rcvFrame.Data, 13);
                    _iSensor_Damping_01.Status = HValueStatus.Good;
                    _iSensor_Min_Span_01.Value = Hart.BytesToFloat(rcvFrame.Data, 17);
                    _iSensor_Min_Span_01.Status = HValueStatus.Good;
                }
                else if (selectIn == 1)
                {
                    // For selector 1 only the serial number, unit and the two limits are stored.
                    // The damping and minimum span fields of sensor 2 are not written by this
                    // reply.
                    _iSensor_SN_02.Value = BitConverter.ToUInt32(new byte[] { rcvFrame.Data[3], rcvFrame.Data[2], rcvFrame.Data[1], 0 }, 0);
                    _iSensor_SN_02.Status = HValueStatus.Good;
                    _iSensor_Unit_02.Value = rcvFrame.Data[4];
                    _iSensor_Unit_02.Status = HValueStatus.Good;
                    _iSensor_Upper_Limit_02.Value = Hart.BytesToFloat(rcvFrame.Data, 5);
                    _iSensor_Upper_Limit_02.Status = HValueStatus.Good;
                    _iSensor_Lower_Limit_02.Value = Hart.BytesToFloat(rcvFrame.Data, 9);
                    _iSensor_Lower_Limit_02.Status = HValueStatus.Good;
                }
            }
            return HartError.NoError;
        }

        /// <summary>
        /// The layout matches the WriteSensorDamping request: selector, then the damping float at
        /// Data[1..4]. A nonempty frame therefore needs at least 5 data bytes.
        /// </summary>
        private HartError Command55_ParseData(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount > 0)
            {
                byte selectIn = rcvFrame.Data[0];
                if (selectIn == 0)
                {
                    _iSensor_Damping_01.Value = Hart.BytesToFloat(rcvFrame.Data, 1);
                    _iSensor_Damping_01.Status = HValueStatus.Good;
                }
                else if (selectIn == 1)
                {
                    _iSensor_Damping_02.Value = Hart.BytesToFloat(rcvFrame.Data, 1);
                    _iSensor_Damping_02.Status = HValueStatus.Good;
                }
            }
            return HartError.NoError;

        }

        private HartError Command142_ParseData(HartFrame rcvFrame)
        {
            // At least a selector plus one 4-byte float is needed. Shorter frames and selectors
            // other than 0 or 1 leave the cache unchanged.
            if (rcvFrame.DataCount >= 5)
            {
                int selectIndex = rcvFrame.Data[0];
                if (selectIndex == 0)
                {
                    // The float at Data[1..4] uses the same position as in the
                    // WriteSensor2WireOffset request, which puts the selector first and then the
                    // byte-reversed float.
                    _iSensor_2Wire_Offset_01.Value = Hart.BytesToFloat(rcvFrame.Data, 1);
                    _iSensor_2Wire_Offset_01.Status = HValueStatus.Good;
                }
                else if (selectIndex == 1)
                {
                    _iSensor_2Wire_Offset_02.Value = Hart.BytesToFloat(rcvFrame.Data, 1);
                    _iSensor_2Wire_Offset_02.Status = HValueStatus.Good;
                }
                else
                    return HartError.NoError;
            }
            return HartError.NoError;
        }

        private HartError Command143_ParseData(HartFrame rcvFrame)
        {
            // A command 143 reply has the same selector-plus-float layout as a 142 reply, so the
            // 142 decoder stores it.
            return Command142_ParseData(rcvFrame);
        }

        /// <summary>
        /// A nonempty frame must hold at least 3 data bytes, because the options byte is read from
        /// Data[2].
        /// </summary>
        private HartError Command182_ParseData(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount > 0)
            {
                // The options byte is taken from Data[2]. Data[0] and Data[1] are not used.
                _iDeviceOptions.Value = rcvFrame.Data[2];
                // Nothing in this class sets this entry back from Good. Once one reply has been
                // parsed, ReadDeviceOptions no longer sends command 182, and ReadSensorsValue
                // keeps using this cached byte.
                _iDeviceOptions.Status = HValueStatus.Good;
            }
            return HartError.NoError;
        }

        /// <summary>
        /// The outer switch chooses the layout by ExCommand, and the inner switches choose the
        /// sensor by the selector in Data[0]. Selectors other than 0 or 1 and any ExCommand without
        /// a case are ignored. The method returns NoError on every path.
        /// </summary>
        private HartError Command31_ParseData(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount > 0)
            {
                switch (rcvFrame.ExCommand)
                {
                    case 0x400:
                        // The status byte in Data[1] is stored raw. GetSensorStatusName turns
                        // codes 0 to 3 into names and passes any other code to the base class.
                        switch (rcvFrame.Data[0])
                        {
                            case 0:
                                _iSensor_Status_01.Status = HValueStatus.Good;
                                _iSensor_Status_01.Value = rcvFrame.Data[1];
                                break;
                            case 1:
                                _iSensor_Status_02.Status = HValueStatus.Good;
                                _iSensor_Status_02.Value = rcvFrame.Data[1];
                                break;
                        }
                        break;
                    // A read reply (0x401) and a write reply (0x480) share the layout selector,
                    // type, wires. Writing a type or a wire count therefore refreshes both cached
                    // fields from the echo.
                    case 0x401:
                    case 0x480:
                        switch (rcvFrame.Data[0])
                        {
                            case 0:
                                _iSensor_Type_01.Status = HValueStatus.Good;
                                _iSensor_Type_01.Value = rcvFrame.Data[1];
                                _iWire_01.Status = HValueStatus.Good;
                                _iWire_01.Value = rcvFrame.Data[2];
                                break;
                            case 1:
                                _iSensor_Type_02.Status = HValueStatus.Good;
                                _iSensor_Type_02.Value = rcvFrame.Data[1];
                                _iWire_02.Status = HValueStatus.Good;
                                _iWire_02.Value = rcvFrame.Data[2];
                                break;
                        }
                        break;
                    // This branch reads up to Data[7], so a full 0x402 reply has at least 8 data
                    // bytes.
                    case 0x402:
                        switch (rcvFrame.Data[0])
                        {
                            case 0:
                                // Data[1] is not read here. Type is at Data[2], unit at Data[3],
                                // and the fixed value is the float at Data[4..7].
                                _iCJC_Type_01.Value = rcvFrame.Data[2];
                                _iCJC_Type_01.Status = HValueStatus.Good;
                                _iCJC_Unit_01.Value = rcvFrame.Data[3];
                                _iCJC_Unit_01.Status = HValueStatus.Good;
                                _iCJC_Fixed_Value_01.Value = Hart.BytesToFloat(rcvFrame.Data, 4);
                                _iCJC_Fixed_Value_01.Status = HValueStatus.Good;
                                break;
                            case 1:
                                _iCJC_Type_02.Value = rcvFrame.Data[2];
                                _iCJC_Type_02.Status = HValueStatus.Good;
                                _iCJC_Unit_02.Value = rcvFrame.Data[3];
                                _iCJC_Unit_02.Status = HValueStatus.Good;
                                _iCJC_Fixed_Value_02.Value = Hart.BytesToFloat(rcvFrame.Data, 4);
                                _iCJC_Fixed_Value_02.Status = HValueStatus.Good;
                                break;
                        }
                        break;
                    // WriteCJCType marks only the type Waiting, and only the type is updated here.
                    // The cached CJC unit and fixed value keep their previous status and value.
                    case 0x483:
                        switch (rcvFrame.Data[0])
                        {
                            case 0:
                                // The CJC type is taken from Data[2], not from Data[1].
                                _iCJC_Type_01.Value = rcvFrame.Data[2];
                                _iCJC_Type_01.Status = HValueStatus.Good;
                                break;
                            case 1:
                                _iCJC_Type_02.Value = rcvFrame.Data[2];
                                _iCJC_Type_02.Status = HValueStatus.Good;
                                break;
                        }
                        break;
                    // A full reply has at least 6 data bytes: selector, unit and a 4-byte float.
                    case 0x484:
                        switch (rcvFrame.Data[0])
                        {
                            case 0:
                                // This reply has the same layout as the WriteCJCValue request:
                                // index, unit, then the float at Data[2..5].
                                _iCJC_Unit_01.Value = rcvFrame.Data[1];
                                _iCJC_Unit_01.Status = HValueStatus.Good;
                                _iCJC_Fixed_Value_01.Value = Hart.BytesToFloat(rcvFrame.Data, 2);
                                _iCJC_Fixed_Value_01.Status = HValueStatus.Good;
                                break;
                            case 1:
                                _iCJC_Unit_02.Value = rcvFrame.Data[1];
                                _iCJC_Unit_02.Status = HValueStatus.Good;
                                _iCJC_Fixed_Value_02.Value = Hart.BytesToFloat(rcvFrame.Data, 2);
                                _iCJC_Fixed_Value_02.Status = HValueStatus.Good;
                                break;
                        }
                        break;
                    // Replies to 0x481 and 0x482 are accepted but update no cached value.
                    case 0x481:

                        break;
                    case 0x482:
                        break;
                }
            }
            return HartError.NoError;
        }


        /// <summary>
        /// Decodes selector, then a lower trim point float at Data[2..5] and an upper trim point
        /// float at Data[6..9], so a full reply needs 10 data bytes. Selectors other than 0 or 1
        /// change nothing.
        /// </summary>
        private HartError Command80_ParseData(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount > 0)
            {
                int selectIndex = rcvFrame.Data[0];
                if (selectIndex == 0)
                {
                    _iSensor_Lower_Trim_Point_01.Value = Hart.BytesToFloat(rcvFrame.Data, 2);
                    _iSensor_Lower_Trim_Point_01.Status = HValueStatus.Good;
                    _iSensor_Upper_Trim_Point_01.Value = Hart.BytesToFloat(rcvFrame.Data, 6);
                    _iSensor_Upper_Trim_Point_01.Status = HValueStatus.Good;
                }
                else if (selectIndex == 1)
                {
                    _iSensor_Lower_Trim_Point_02.Value = Hart.BytesToFloat(rcvFrame.Data, 2);
                    _iSensor_Lower_Trim_Point_02.Status = HValueStatus.Good;
                    _iSensor_Upper_Trim_Point_02.Value = Hart.BytesToFloat(rcvFrame.Data, 6);
                    _iSensor_Upper_Trim_Point_02.Status = HValueStatus.Good;
                }
                else
                    return HartError.NoError;
            }
            return HartError.NoError;
        }

        /// <summary>
        /// One reply refreshes the trim unit and all five trim limits of one sensor, which is why
        /// every trim getter sends the same command 81.
        /// </summary>
        private HartError Command81_ParseData(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount > 0)
            {
                int selectIndex = rcvFrame.Data[0];
                if (selectIndex == 0)
                {
                    // Data[1] is not used. The trim unit is at Data[2], followed by five 4-byte
                    // floats at 3, 7, 11, 15 and 19, so a full reply has at least 23 data bytes.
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
                }
                else if (selectIndex == 1)
                {
                    _iSensor_Trim_Unit_02.Value = rcvFrame.Data[2];
                    _iSensor_Trim_Unit_02.Status = HValueStatus.Good;
                    _iSensor_Trim_Lower_Min_Limit_02.Value = Hart.BytesToFloat(rcvFrame.Data, 3);
                    _iSensor_Trim_Lower_Min_Limit_02.Status = HValueStatus.Good;
                    _iSensor_Trim_Lower_Max_Limit_02.Value = Hart.BytesToFloat(rcvFrame.Data, 7);
                    _iSensor_Trim_Lower_Max_Limit_02.Status = HValueStatus.Good;
                    _iSensor_Trim_Upper_Min_Limit_02.Value = Hart.BytesToFloat(rcvFrame.Data, 11);
                    _iSensor_Trim_Upper_Min_Limit_02.Status = HValueStatus.Good;
                    _iSensor_Trim_Upper_Max_Limit_02.Value = Hart.BytesToFloat(rcvFrame.Data, 15);
                    _iSensor_Trim_Upper_Max_Limit_02.Status = HValueStatus.Good;
                    _iSensor_Trim_Min_Span_02.Value = Hart.BytesToFloat(rcvFrame.Data, 19);
                    _iSensor_Trim_Min_Span_02.Status = HValueStatus.Good;
                }
                else
                    return HartError.NoError;
            }
            return HartError.NoError;
        }

        /// <summary>
        /// The reply echoes the trim point request. Example: writing sensor 2's lower point sends
        /// 01 01 unit followed by four float bytes, and the reply stores Data[3..6] into
        /// _iSensor_Lower_Trim_Point_02.
        /// </summary>
        private HartError Command82_ParseData(HartFrame rcvFrame)
        {
            if (rcvFrame.DataCount > 0)
            {
                int selectIndex = rcvFrame.Data[0];
                // Data[1] is the point type: 1 for the lower point and 2 for the upper, the same
                // codes the trim writes send. Data[2] holds the unit and is skipped. Any other
                // type changes nothing.
                int selectType = rcvFrame.Data[1];
                if (selectIndex == 0)
                {
                    switch (selectType)
                    {
                        case 1:
                            _iSensor_Lower_Trim_Point_01.Value = Hart.BytesToFloat(rcvFrame.Data, 3);
                            _iSensor_Lower_Trim_Point_01.Status = HValueStatus.Good;
                            break;
                        case 2:
                            _iSensor_Upper_Trim_Point_01.Value = Hart.BytesToFloat(rcvFrame.Data, 3);
                            _iSensor_Upper_Trim_Point_01.Status = HValueStatus.Good;
                            break;
                    }
                }
                else if (selectIndex == 1)
                {
                    switch (selectType)
                    {
                        case 1:
                            _iSensor_Lower_Trim_Point_02.Value = Hart.BytesToFloat(rcvFrame.Data, 3);
                            _iSensor_Lower_Trim_Point_02.Status = HValueStatus.Good;
                            break;
                        case 2:
                            _iSensor_Upper_Trim_Point_02.Value = Hart.BytesToFloat(rcvFrame.Data, 3);
                            _iSensor_Upper_Trim_Point_02.Status = HValueStatus.Good;
                            break;
                    }
                }
                else
                    return HartError.NoError;
            }
            return HartError.NoError;
        }

        /// <summary>
        /// A command 83 reply updates no cached value, so trim points cached earlier are kept as
        /// they were.
        /// </summary>
        private HartError Command83_ParseData(HartFrame rcvFrame)
        {
            return HartError.NoError;
        }
        #endregion Command Parsers

        #region Class Functions
        #region Override Functions
        /// <summary>
        /// Returns a constant. No request is sent.
        /// </summary>
        public override TrimInfoMode DeviceTrimInfoMode
        {
            get
            {
                return TrimInfoMode.FixTrim;
            }
        }

        /// <summary>
        /// Always true, so the second sensor's properties are offered whatever sensor 2's type is.
        /// </summary>
        public override bool IsSecondSensorEnable
        {
            get
            {
                return true;
            }
        }
        #endregion Override Functions

        #region Device Options
        /// <summary>
        /// Each getter in this class passes false as the last argument to ManagerPropertyHartError,
        /// and each setter passes true. The property name string identifies the source of any error
        /// reported.
        /// </summary>
        public byte DeviceOptions
        {
            get
            {
                HartError ret = ReadDeviceOptions();
                ManagerPropertyHartError("DeviceOption", ret, false);
                return _iDeviceOptions.Value;
            }
        }

        /// <summary>
        /// Returns the cache object itself, so a caller can check Status without causing a request.
        /// If the protected setter replaces the object, later parser writes go to the new instance.
        /// </summary>
        public HValueStatus<byte> iDeviceOptions
        {
            get
            {
                return _iDeviceOptions;
            }
            protected set
            {
                _iDeviceOptions = value;
            }
        }

        #endregion Device Options

        #region Sensor Value/Status
        public override float SensorValue01
        {
            get
            {
                // Every access sends command 33, which refreshes both sensors' values, and may
                // first send 182 if the options are not yet cached.
                HartError ret = ReadSensorsValue();
                ManagerPropertyHartError("SensorValue01", ret, false);
                return _iSensor_Value_01.Value;
            }
        }

        /// <summary>
        /// Uses the same command 33 request as SensorValue01. Reading both properties one after the
        /// other therefore sends command 33 twice.
        /// </summary>
        public override float SensorValue02
        {
            get
            {
                HartError ret = ReadSensorsValue();
                ManagerPropertyHartError("SensorValue02", ret, false);
                return _iSensor_Value_02.Value;
            }
        }

        public override byte SensorStatus01
        {
            get
            {
                // Every access sends a fresh 0x400 status read, and the value is not cached
                // between calls.
                HartError ret = ReadSensorStatus(1);
                ManagerPropertyHartError("SensorStatus01", ret, false);
                return _iSensor_Status_01.Value;
            }
        }

        /// <summary>
        /// Sends 0x400 with selector 1. The answer arrives under command 31 and is stored by the
        /// 0x400 branch of Command31_ParseData.
        /// </summary>
        public override byte SensorStatus02
        {
            get
            {
                HartError ret = ReadSensorStatus(2);
                ManagerPropertyHartError("SensorStatus02", ret, false);
                return _iSensor_Status_02.Value;
            }
        }
        #endregion Sensor Value/Status

        #region Sensor Info
        /// <summary>
        /// The getter sends command 54 on every access. It also marks the serial number, limits,
        /// minimum span and damping Waiting, and the reply refreshes them. The setter sends command
        /// 53 with the new unit.
        /// </summary>
        public override byte SensorUnit01
        {
            get
            {
                HartError ret = ReadSensorInfo(1);
                ManagerPropertyHartError("SensorUnit01", ret, false);
                return _iSensor_Unit_01.Value;
            }
            set
            {
                HartError ret = WriteSensorUnit(1, value);
                ManagerPropertyHartError("SensorUnit01", ret, true);
            }
        }

        /// <summary>
        /// Sensor 2 counterpart of SensorUnit01, using selector 1 in both the 54 read and the 53
        /// write.
        /// </summary>
        public override byte SensorUnit02
        {
            get
            {
                HartError ret = ReadSensorInfo(2);
                ManagerPropertyHartError("SensorUnit02", ret, false);
                return _iSensor_Unit_02.Value;
            }
            set
            {
                HartError ret = WriteSensorUnit(2, value);
                ManagerPropertyHartError("SensorUnit02", ret, true);
            }
        }

        /// <summary>
        /// Derived from the cached type with no device read. It stays Invalid until a type reply
        /// has been parsed. The setter does nothing.
        /// </summary>
        public override SensorClass SensorClassType01
        {
            get
            {
                if (iSensor_Type_01.IsGood)
                {
                    return GetSensorClass(iSensor_Type_01.Value);
                }
                return SensorClass.Invalid;
            }
            protected set
            {
            }
        }

        /// <summary>
        /// Sensor 2 counterpart of SensorClassType01. It uses only the cached type status and
        /// value.
        /// </summary>
        public override SensorClass SensorClassType02
        {
            get
            {
                if (iSensor_Type_02.IsGood)
                {
                    return GetSensorClass(iSensor_Type_02.Value);
                }
                return SensorClass.Invalid;
            }
            protected set
            {
            }
        }

        /// <summary>
        /// The getter sends 0x401 on every access. The reply refreshes both the type and the wire
        /// count, since both share one reply.
        /// </summary>
        public override byte SensorType01
        {
            get
            {
                HartError ret = ReadSensorTypeAndWires(1);
                ManagerPropertyHartError("SensorType01", ret, false);
                return _iSensor_Type_01.Value;
            }
            set
            {
                // The cached wire count is sent with the new type, because command 0x480 always
                // carries type and wires together. WriteSensorTypeAndWires marks the type Waiting.
                // So the class checks below see the new type only if the 0x480 reply was parsed
                // during the send. Otherwise the class is Invalid and no default unit is written.
                HartError ret = WriteSensorTypeAndWires(1, value, _iWire_01.Value);
				
				if (SensorClassType01 == SensorClass.RTD ||
					SensorClassType01 == SensorClass.TC)
				{
	                // RTD and TC types get unit code 32, listed as °C in supportUnits and first in
	                // the RTD and TC unit lists.
	                WriteSensorUnit(1, 32);
				}
				else if (SensorClassType01 == SensorClass.mV)
				{
					// 32 is the fallback when the electric unit list is empty, that is, when
					// sensor 1's cached type is not one of the six electric codes.
					byte unit = 32;
					// The first key of the electric unit list is used. That list holds at most one
					// entry, chosen from sensor 1's type, so the unit follows the µV, mV or V
					// range of the new type. If the list is empty, 32 is sent.
					foreach (KeyValuePair<byte, string> kv in GetSensorElectricUnitNames())
					{
						unit = kv.Key;
						break;
					}
	                WriteSensorUnit(1, unit);
				}
				else if (SensorClassType01 == SensorClass.Resistance)
				{
					// Example: for type 1 the resistance list is {37}, so 37 is written. For type
					// 2 it is {163}, so 163 is written. Any other type gives an empty list, and 32
					// is sent.
					byte unit = 32;
					foreach (KeyValuePair<byte, string> kv in GetSensorResistanceUnitNames())
					{
						unit = kv.Key;
						break;
					}
	                WriteSensorUnit(1, unit);
				}

                // Only the result of the type write is reported. The result of the default-unit
                // write is not passed on.
                ManagerPropertyHartError("SensorType01", ret, true);
            }
        }

        /// <summary>
        /// Unlike the sensor 1 setter, this one writes no default unit after changing the type. It
        /// sends only 0x480 with sensor 2's cached wire count.
        /// </summary>
        public override byte SensorType02
        {
            get
            {
                HartError ret = ReadSensorTypeAndWires(2);
                ManagerPropertyHartError("SensorType02", ret, false);
                return _iSensor_Type_02.Value;
            }
            set
            {
                HartError ret = WriteSensorTypeAndWires(2, value, _iWire_02.Value);
                ManagerPropertyHartError("SensorType02", ret, true);
            }
        }

        /// <summary>
        /// The setter path below reads SensorClassType01, which uses only the cached type and sends
        /// no request.
        /// </summary>
        public override byte Wires01
        {
            get
            {
                // The device is queried only while the cached wire count is not Good.
                if (!_iWire_01.IsGood)
                {
                    HartError ret = ReadSensorTypeAndWires(1);
                    ManagerPropertyHartError("Wires01", ret, false);
                }
                return _iWire_01.Value;
            }
            set
            {
                // For mV and TC classes, a request for more than 2 wires returns without sending
                // anything and without reporting an error.
                if (value > 2 &&
                    (SensorClassType01 == SensorClass.mV || SensorClassType01 == SensorClass.TC))
                {
                    return;
                }
                // The cached type is resent unchanged so that only the wire count changes.
                HartError ret = WriteSensorTypeAndWires(1, _iSensor_Type_01.Value, value);
                ManagerPropertyHartError("Wires01", ret, true);
            }
        }

        /// <summary>
        /// The getter follows the same only-while-not-Good rule as Wires01. The setter makes no
        /// class check: any value is sent together with sensor 2's cached type.
        /// </summary>
        public override byte Wires02
        {
            get
            {
                if (!_iWire_02.IsGood)
                {
                    HartError ret = ReadSensorTypeAndWires(2);
                    ManagerPropertyHartError("Wires02", ret, false);
                }
                return _iWire_02.Value;
            }
            set
            {
                HartError ret = WriteSensorTypeAndWires(2, _iSensor_Type_02.Value, value);
                ManagerPropertyHartError("Wires02", ret, true);
            }
        }

        /// <summary>
        /// A command 54 read is sent only while the lower limit is not Good. The same reply also
        /// fills the upper limit and damping, so a following SensorUpperLimit01 read usually sends
        /// nothing.
        /// </summary>
        public override float SensorLowerLimit01
        {
            get
            {
                if (!_iSensor_Lower_Limit_01.IsGood)
                {
                    HartError ret = ReadSensorInfo(1);
                    ManagerPropertyHartError("SensorLowerLimit01", ret, false);
                }
                return _iSensor_Lower_Limit_01.Value;
            }
        }

        public override float SensorLowerLimit02
        {
            get
            {
                if (!_iSensor_Lower_Limit_02.IsGood)
                {
                    HartError ret = ReadSensorInfo(2);
                    ManagerPropertyHartError("SensorLowerLimit02", ret, false);
                }
                return _iSensor_Lower_Limit_02.Value;
            }
        }

        public override float SensorUpperLimit01
        {
            get
            {
                if (!_iSensor_Upper_Limit_01.IsGood)
                {
                    HartError ret = ReadSensorInfo(1);
                    ManagerPropertyHartError("SensorUpperLimit01", ret, false);
                }
                return _iSensor_Upper_Limit_01.Value;
            }
        }

        public override float SensorUpperLimit02
        {
            get
            {
                if (!_iSensor_Upper_Limit_02.IsGood)
                {
                    HartError ret = ReadSensorInfo(2);
                    ManagerPropertyHartError("SensorUpperLimit02", ret, false);
                }
                return _iSensor_Upper_Limit_02.Value;
            }
        }

        /// <summary>
        /// The getter sends command 142 on every access. The setter sends command 143 whether or
        /// not IsSensor2WireOffsetEnabled01 is true.
        /// </summary>
        public override float Sensor2WireOffset01
        {
            get
            {
                HartError ret = ReadSensor2WireOffset(1);
                ManagerPropertyHartError("Sensor2WireOffset01", ret, false);
                return _iSensor_2Wire_Offset_01.Value;
            }
            set
            {
                HartError ret = WriteSensor2WireOffset(1, value);
                ManagerPropertyHartError("Sensor2WireOffset01", ret, true);
            }
        }

        /// <summary>
        /// Sensor 2 counterpart of Sensor2WireOffset01, using selector 1.
        /// </summary>
        public override float Sensor2WireOffset02
        {
            get
            {
                HartError ret = ReadSensor2WireOffset(2);
                ManagerPropertyHartError("Sensor2WireOffset02", ret, false);
                return _iSensor_2Wire_Offset_02.Value;
            }
            set
            {
                HartError ret = WriteSensor2WireOffset(2, value);
                ManagerPropertyHartError("Sensor2WireOffset02", ret, true);
            }
        }

        public override bool IsSensor2WireOffsetEnabled01
        {
            get
            {
                // Both type and wires must come from a parsed reply. Until then, offset editing
                // stays off. Only RTD or resistance inputs on 2 wires enable it.
                if ( iSensor_Type_01.Status != HValueStatus.Good||
                   iWire_01.Status != HValueStatus.Good)
                {
                    return false;
                }

                return ((SensorClassType01 == SensorClass.RTD || SensorClassType01 == SensorClass.Resistance) && iWire_01.Value == 2);
            }
        }

        public override bool IsSensor2WireOffsetEnabled02
        {
            get
            {
                if (iSensor_Type_02.Status != HValueStatus.Good ||
                   iWire_02.Status != HValueStatus.Good)
                {
                    return false;
                }
                return ((SensorClassType02 == SensorClass.RTD || SensorClassType02 == SensorClass.Resistance) && iWire_02.Value == 2);
            }
        }

        public override bool IsCJCFixedValueEnable01
        {
            get
            {
                if (iSensor_Type_01.Status != HValueStatus.Good ||
                   iWire_01.Status != HValueStatus.Good)
                {
                    return false;
                }
                // Enabled only for a TC input whose cached wire value is 2, and only once type and
                // wires are Good.
                return ((SensorClassType01 == SensorClass.TC) && iWire_01.Value == 2);
            }
        }

        public override bool IsCJCFixedValueEnable02
        {
            get
            {
                if (iSensor_Type_02.Status != HValueStatus.Good ||
                   iWire_02.Status != HValueStatus.Good)
                {
                    return false;
                }
                return ((SensorClassType02 == SensorClass.TC) && iWire_02.Value == 2);
            }
        }

        /// <summary>
        /// The getter sends 0x402 on every access, which also refreshes the CJC unit and fixed
        /// value. The setter sends 0x483 with the new type code.
        /// </summary>
        public override byte CJCType01
        {
            get
            {
                HartError ret = ReadCJCInfo(1);
                ManagerPropertyHartError("CJCType01", ret, false);
                return _iCJC_Type_01.Value;
            }
            set
            {
                HartError ret = WriteCJCType(1, value);
                ManagerPropertyHartError("CJCType01", ret, true);
            }
        }

        public override byte CJCType02
        {
            get
            {
                HartError ret = ReadCJCInfo(2);
                ManagerPropertyHartError("CJCType02", ret, false);
                return _iCJC_Type_02.Value;
            }
            set
            {
                HartError ret = WriteCJCType(2, value);
                ManagerPropertyHartError("CJCType02", ret, true);
            }
        }

        /// <summary>
        /// Reads 0x402 only while the fixed value is not Good. A CJCType01 read marks it Waiting,
        /// so a failed type read makes the next fixed value read send again.
        /// </summary>
        public override float CJCFixedValue01
        {
            get
            {
                if (!_iCJC_Fixed_Value_01.IsGood)
                {
                    HartError ret = ReadCJCInfo(1);
                    ManagerPropertyHartError("CJCFixedValue01", ret, false);
                }
                return _iCJC_Fixed_Value_01.Value;
            }
            set
            {
                // The cached CJC unit is sent with the new value. The unit that goes out is
                // whatever the last 0x402 or 0x484 reply stored.
                HartError ret = WriteCJCValue(1, _iCJC_Unit_01.Value, value);
                ManagerPropertyHartError("CJCFixedValue01", ret, true);
            }
        }

        public override float CJCFixedValue02
        {
            get
            {
                if (!_iCJC_Fixed_Value_02.IsGood)
                {
                    HartError ret = ReadCJCInfo(2);
                    ManagerPropertyHartError("CJCFixedValue02", ret, false);
                }
                return _iCJC_Fixed_Value_02.Value;
            }
            set
            {
                HartError ret = WriteCJCValue(2, _iCJC_Unit_02.Value, value);
                ManagerPropertyHartError("CJCFixedValue02", ret, true);
            }
        }


        /// <summary>
        /// The getter reads command 54 only while the damping is not Good. The setter sends command
        /// 55. Its reply, not the setter, marks the damping Good.
        /// </summary>
        public override float SensorDamping01
        {
            get
            {
                if (!_iSensor_Damping_01.IsGood)
                {
                    HartError ret = ReadSensorInfo(1);
                    ManagerPropertyHartError("SensorDamping01", ret, false);
                }
                return _iSensor_Damping_01.Value;
            }
            set
            {
                HartError ret = WriteSensorDamping(1, value);
                ManagerPropertyHartError("SensorDamping01", ret, true);
            }
        }

        /// <summary>
        /// Write-only: sends command 82 with point type 2 for sensor 1. The reply stores the echoed
        /// value into _iSensor_Upper_Trim_Point_01.
        /// </summary>
        public override float SensorUpperTrimPoint01
        {
            set
            {
                HartError ret = WriteSensorUpperTrimPoint(1, value);
                ManagerPropertyHartError("SensorUpperTrimPoint01", ret, true);
            }
        }

        public override float SensorUpperTrimPoint02
        {
            set
            {
                HartError ret = WriteSensorUpperTrimPoint(2, value);
                ManagerPropertyHartError("SensorUpperTrimPoint02", ret, true);
            }
        }

        /// <summary>
        /// Write-only: sends command 82 with point type 1, the lower trim point.
        /// </summary>
        public override float SensorLowerTrimPoint01
        {
            set
            {
                HartError ret = WriteSensorLowerTrimPoint(1, value);
                ManagerPropertyHartError("SensorLowerTrimPoint01", ret, true);
            }
        }

        public override float SensorLowerTrimPoint02
        {
            set
            {
                HartError ret = WriteSensorLowerTrimPoint(2, value);
                ManagerPropertyHartError("SensorLowerTrimPoint02", ret, true);
            }
        }

        /// <summary>
        /// The assigned value is ignored. Any assignment sends command 83 with the sensor's
        /// selector.
        /// </summary>
        public override byte SensorTrimRestore01
        {
            set
            {
                HartError ret = ResetSensorTrim(1);
                ManagerPropertyHartError("SensorTrimRestore01", ret, true);
            }
        }

        public override byte SensorTrimRestore02
        {
            set
            {
                HartError ret = ResetSensorTrim(2);
                ManagerPropertyHartError("SensorTrimRestore02", ret, true);
            }
        }

        public override float SensorTrimLowerMinLimit01
        {
            get
            {
                // Each trim getter sends command 81 on every access, with no caching.
                HartError ret = ReadSensorTrimInfo(1);
                ManagerPropertyHartError("SensorTrimLowerMinLimit01", ret, false);
                return _iSensor_Trim_Lower_Min_Limit_01.Value;
            }
        }

        public override float SensorTrimLowerMinLimit02
        {
            get
            {
                HartError ret = ReadSensorTrimInfo(2);
                ManagerPropertyHartError("SensorTrimLowerMinLimit02", ret, false);
                return _iSensor_Trim_Lower_Min_Limit_02.Value;
            }
        }

        public override float SensorTrimLowerMaxLimit01
        {
            get
            {
                // Reading all five trim limits of one sensor one after another sends five
                // identical command 81 requests, one per property.
                HartError ret = ReadSensorTrimInfo(1);
                ManagerPropertyHartError("SensorTrimLowerMaxLimit01", ret, false);
                return _iSensor_Trim_Lower_Max_Limit_01.Value;
            }
        }

        public override float SensorTrimLowerMaxLimit02
        {
            get
            {
                HartError ret = ReadSensorTrimInfo(2);
                ManagerPropertyHartError("SensorTrimLowerMaxLimit02", ret, false);
                return _iSensor_Trim_Lower_Max_Limit_02.Value;
            }
        }

        public override float SensorTrimUpperMinLimit01
        {
            get
            {
                HartError ret = ReadSensorTrimInfo(1);
                ManagerPropertyHartError("SensorTrimUpperMinLimit01", ret, false);
                return _iSensor_Trim_Upper_Min_Limit_01.Value;
            }
        }

        public override float SensorTrimUpperMinLimit02
        {
            get
            {
                HartError ret = ReadSensorTrimInfo(2);
                ManagerPropertyHartError("SensorTrimUpperMinLimit02", ret, false);
                return _iSensor_Trim_Upper_Min_Limit_02.Value;
            }
        }

        public override float SensorTrimUpperMaxLimit01
        {
            get
            {
                HartError ret = ReadSensorTrimInfo(1);
                ManagerPropertyHartError("SensorTrimUpperMaxLimit01", ret, false);
                return _iSensor_Trim_Upper_Max_Limit_01.Value;
            }
        }

        public override float SensorTrimUpperMaxLimit02
        {
            get
            {
                HartError ret = ReadSensorTrimInfo(2);
                ManagerPropertyHartError("SensorTrimUpperMaxLimit02", ret, false);
                return _iSensor_Trim_Upper_Max_Limit_02.Value;
            }
        }

        public override float SensorTrimMinSpan01
        {
            get
            {
                HartError ret = ReadSensorTrimInfo(1);
                ManagerPropertyHartError("SensorTrimMinSpan01", ret, false);
                return _iSensor_Trim_Min_Span_01.Value;
            }
        }

        public override float SensorTrimMinSpan02
        {
            get
            {
                HartError ret = ReadSensorTrimInfo(2);
                ManagerPropertyHartError("SensorTrimMinSpan02", ret, false);
                return _iSensor_Trim_Min_Span_02.Value;
            }
        }

        /// <summary>
        /// Not an override. Like the trim limit getters it sends command 81 on every access and
        /// returns the trim unit from that reply.
        /// </summary>
        public byte SensorTrimUnit01
        {
            get
            {
                HartError ret = ReadSensorTrimInfo(1);
                ManagerPropertyHartError("SensorTrimUnit01", ret, false);
                return _iSensor_Trim_Unit_01.Value;
            }
        }


        /// <summary>
        /// Returns the cache object without sending anything. GetTrimInfo checks its IsGood to
        /// avoid an extra command 81.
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


        public byte SensorTrimUnit02
        {
            get
            {
                HartError ret = ReadSensorTrimInfo(2);
                ManagerPropertyHartError("SensorTrimUnit02", ret, false);
                return _iSensor_Trim_Unit_02.Value;
            }
        }

        public HValueStatus<byte> iSensor_Trim_Unit_02
        {
            get
            {
                return _iSensor_Trim_Unit_02;
            }
            protected set
            {
                _iSensor_Trim_Unit_02 = value;
            }
        }
        #endregion Sensor Info

        #region Read/Write Functions
        /// <summary>
        /// When the options are already Good, this returns NoError without any traffic.
        /// </summary>
        private HartError ReadDeviceOptions()
        {
            if (_iDeviceOptions.Status != HValueStatus.Good)
            {
                // The status is set to Waiting before sending, and only a parsed reply sets it
                // back to Good. A failed or unanswered request therefore leaves the value not
                // Good, and getters that read only while !IsGood try again on the next access.
                _iDeviceOptions.Status = HValueStatus.Waiting;
                // Command 182 carries no request data.
                return SendCommand(182, new byte[0]);
            }
            return HartError.NoError;
        }

        /// <param name="sensorNo">
        /// 1 : Sensor 01
        /// 2 : Sensor 02
        /// </param>
        private HartError ReadSensorStatus(int sensorNo)
        {
            // Any sensorNo other than 1 or 2 sends nothing and returns NoError.
            if (sensorNo == 1)
            {
                _iSensor_Status_01.Status = HValueStatus.Waiting;
                // 0x400 is an extended command number. Its reply is decoded under command 31 by
                // the matching ExCommand case.
                return SendCommand(0x400, new byte[1] { 0 });
            }
            else if (sensorNo == 2)
            {
                _iSensor_Status_02.Status = HValueStatus.Waiting;
                return SendCommand(0x400, new byte[1] { 1 });
            }

            return HartError.NoError;
        }

        /// <summary>
        /// Both values are marked Waiting before the DeviceOptions getter may send command 182, so
        /// a failure of either request leaves both values not Good.
        /// </summary>
        private HartError ReadSensorsValue()
        {
            _iSensor_Value_01.Status = HValueStatus.Waiting;
            _iSensor_Value_02.Status = HValueStatus.Waiting;
            // Reading DeviceOptions sends command 182 once and then returns the cached byte. When
            // it is 1, the request asks for slot codes 0 and 1. Otherwise both slots ask for code
            // 0, and the parser then fills only sensor 1, because it stores sensor 2 only when the
            // second slot's code is 1.
            if (DeviceOptions == 1)
            {
                // The request is always 4 bytes. Only the second byte differs between the two
                // branches.
                return SendCommand(33, new byte[4] { 0, 1, 0, 0 });
            }
            else
            {
                return SendCommand(33, new byte[4] { 0, 0, 0, 0 });
            }
        }

        /// <summary>
        /// Any sensorNo other than 1 or 2 sends selector 250 and changes no cached status.
        /// </summary>
        private HartError ReadSensorTypeAndWires(int sensorNo)
        {
            // Index 250 is sent unchanged for a sensorNo other than 1 or 2, and no cached status
            // is touched in that case.
            byte index = 0;
            if (sensorNo == 1)
            {
                index = 0;
                _iSensor_Type_01.Status = HValueStatus.Waiting;
                _iWire_01.Status = HValueStatus.Waiting;
            }
            else if (sensorNo == 2)
            {
                index = 1;
                _iSensor_Type_02.Status = HValueStatus.Waiting;
                _iWire_02.Status = HValueStatus.Waiting;
            }
            else
            {
                index = 250;
            }

            // The answer is decoded by the shared 0x401/0x480 case in Command31_ParseData, which
            // matches selector 0 or 1 only.
            return SendCommand(0x401, new byte[1] { index });
        }

        /// <summary>
        /// The 3-byte request is selector, type, wire count. Both fields are marked Waiting first,
        /// so until the echo is parsed, SensorClassType and the 2-wire offset and CJC checks treat
        /// the type as unknown.
        /// </summary>
        private HartError WriteSensorTypeAndWires(int sensorNo, byte type, byte wire)
        {
            byte index = 0;
            if (sensorNo == 1)
            {
                index = 0;
                _iSensor_Type_01.Status = HValueStatus.Waiting;
                _iWire_01.Status = HValueStatus.Waiting;
            }
            else if (sensorNo == 2)
            {
                index = 1;
                _iSensor_Type_02.Status = HValueStatus.Waiting;
                _iWire_02.Status = HValueStatus.Waiting;
            }
            else
            {
                index = 250;
            }

            HartError ret = SendCommand(0x480, new byte[3] { index, type, wire });

            return ret;
        }

        /// <summary>
        /// Request: selector, unit code. The command 53 reply stores the unit and marks it Good.
        /// </summary>
        private HartError WriteSensorUnit(int sensorNo, byte unit)
        {
            // For a sensorNo other than 1 or 2, selector 250 is sent and no unit status changes.
            byte index = 0;
            if (sensorNo == 1)
            {
                index = 0;
                _iSensor_Unit_01.Status = HValueStatus.Waiting;
            }
            else if (sensorNo == 2)
            {
                index = 1;
                _iSensor_Unit_02.Status = HValueStatus.Waiting;
            }
            else
            {
                index = 250;
            }
            List<byte> data = new List<byte>();
            data.Add(index);
            data.Add(unit);
            // The command 53 reply echoes selector and unit.
            return SendCommand(53, data.ToArray());
        }

        /// <summary>
        /// One command 54 reply fills the unit, serial number and sensor limits together.
        /// </summary>
        private HartError ReadSensorInfo(int sensorNo)
        {
            // The six fields marked Waiting match what the command 54 reply can fill. Any other
            // sensorNo sends nothing and returns NoError.
            if (sensorNo == 1)
            {
                _iSensor_Unit_01.Status = HValueStatus.Waiting;
                _iSensor_SN_01.Status = HValueStatus.Waiting;
                _iSensor_Lower_Limit_01.Status = HValueStatus.Waiting;
                _iSensor_Upper_Limit_01.Status = HValueStatus.Waiting;
                _iSensor_Min_Span_01.Status = HValueStatus.Waiting;
                _iSensor_Damping_01.Status = HValueStatus.Waiting;
                return SendCommand(54, new byte[1] { 0 });
            }
            else if (sensorNo == 2)
            {
                _iSensor_Unit_02.Status = HValueStatus.Waiting;
                _iSensor_SN_02.Status = HValueStatus.Waiting;
                _iSensor_Lower_Limit_02.Status = HValueStatus.Waiting;
                _iSensor_Upper_Limit_02.Status = HValueStatus.Waiting;
                _iSensor_Min_Span_02.Status = HValueStatus.Waiting;
                _iSensor_Damping_02.Status = HValueStatus.Waiting;
                return SendCommand(54, new byte[1] { 1 });
            }
            return HartError.NoError;
        }

        /// <summary>
        /// Marks the selected offset Waiting and sends command 142 with only the selector. Any
        /// other sensorNo sends nothing.
        /// </summary>
        private HartError ReadSensor2WireOffset(int sensorNo)
        {
            if (sensorNo == 1)
            {
                byte selectIndex = 0;
                _iSensor_2Wire_Offset_01.Status = HValueStatus.Waiting;
                return SendCommand(142, new byte[1] { selectIndex });
            }
            else if (sensorNo == 2)
            {
                byte selectIndex = 1; 
                _iSensor_2Wire_Offset_02.Status = HValueStatus.Waiting;
                return SendCommand(142, new byte[1] { selectIndex });
            }
            else
                return HartError.NoError;
        }

        /// <summary>
        /// The request is 5 bytes: selector, then the float most significant byte first. Its reply
        /// arrives under command 143 and is decoded by the command 142 parser.
        /// </summary>
        private HartError WriteSensor2WireOffset(int sensorNo, float value)
        {
            if (sensorNo == 1)
            {
                List<byte> data = new List<byte>();
                // BitConverter gives host byte order. Reversing it puts the float most significant
                // byte first on a little-endian host. Example: 1.0f goes out as 3F 80 00 00. The
                // same reversal is used by every float write below.
                byte[] r  = BitConverter.GetBytes(value);
                Array.Reverse(r);
                // The selector must come first, because the reply parser reads the float from
                // Data[1].
                data.Add( 0);
                data.AddRange(r);
                _iSensor_2Wire_Offset_01.Status = HValueStatus.Waiting;
                return SendCommand(143, data.ToArray());
            }
            else if (sensorNo == 2)
            {
                List<byte> data = new List<byte>();
                byte[] r  = BitConverter.GetBytes(value);
                Array.Reverse(r);
                data.Add(1);
                data.AddRange(r);
                _iSensor_2Wire_Offset_02.Status = HValueStatus.Waiting;
                return SendCommand(143, data.ToArray());
            }
            return HartError.NoError;
        }

        /// <summary>
        /// One 0x402 reply fills the CJC type, unit and fixed value together.
        /// </summary>
        private HartError ReadCJCInfo(int sensorNo)
        {
            // Marks the selected sensor's CJC type, fixed value and unit Waiting, then sends 0x402
            // with selector 0 or 1.
            if (sensorNo == 1)
            {
                _iCJC_Type_01.Status = HValueStatus.Waiting;
                _iCJC_Fixed_Value_01.Status = HValueStatus.Waiting;
                _iCJC_Unit_01.Status = HValueStatus.Waiting;

                return SendCommand(0x402, new byte[1] { 0 });
            }
            else if (sensorNo == 2)
            {
                _iCJC_Type_02.Status = HValueStatus.Waiting;
                _iCJC_Fixed_Value_02.Status = HValueStatus.Waiting;
                _iCJC_Unit_02.Status = HValueStatus.Waiting;
                return SendCommand(0x402, new byte[1] { 1 });
            }
            return HartError.NoError;
        }

        /// <summary>
        /// Request: selector (0 or 1), type code. Any other sensorNo sends nothing and returns
        /// NoError.
        /// </summary>
        private HartError WriteCJCType(int sensorNo, byte value)
        {
            // Only the type is marked Waiting, because the 0x483 reply updates only the type.
            if (sensorNo == 1)
            {
                _iCJC_Type_01.Status = HValueStatus.Waiting;
                return SendCommand(0x483, new byte[2] { 0, value });
            }
            else if (sensorNo == 2)
            {
                _iCJC_Type_02.Status = HValueStatus.Waiting;
                return SendCommand(0x483, new byte[2] { 1, value });
            }
            return HartError.NoError;
        }

        /// <summary>
        /// Request: selector, unit, then a 4-byte float, most significant byte first. The 0x484
        /// reply updates both the unit and the value.
        /// </summary>
        private HartError WriteCJCValue(int sensorNo, byte unit, float value)
        {
            // Example: sensor 1, unit 32 and 25.0f give the 6-byte request 00 20 41 C8 00 00,
            // since 25.0f is 0x41C80000 and is reversed from the host's little-endian order.
            if (sensorNo == 1)
            {
                _iCJC_Unit_01.Status = HValueStatus.Waiting;
                _iCJC_Fixed_Value_01.Status = HValueStatus.Waiting;
                byte[] conval = BitConverter.GetBytes(value);
                Array.Reverse(conval);
                List<byte> data = new List<byte>();
                data.Add(0);
                data.Add(unit);
                data.AddRange(conval);
                return SendCommand(0x484, data.ToArray());
            }
            else if (sensorNo == 2)
            {
                _iCJC_Unit_02.Status = HValueStatus.Waiting;
                _iCJC_Fixed_Value_02.Status = HValueStatus.Waiting;
                byte[] conval = BitConverter.GetBytes(value);
                Array.Reverse(conval);
                List<byte> data = new List<byte>();
                data.Add(1);
                data.Add(unit);
                data.AddRange(conval);
                return SendCommand(0x484, data.ToArray());
            }
            return HartError.NoError;
        }

        /// <summary>
        /// Only sensorNo 1 sends a request: selector 0 followed by the reversed float, 5 bytes. Any
        /// other sensorNo returns NoError without sending. No status is set to Waiting here. The
        /// command 55 reply marks the damping Good.
        /// </summary>
        private HartError WriteSensorDamping(int sensorNo, float value)
        {
            if (sensorNo == 1)
            {
                byte[] damp = BitConverter.GetBytes(value);
                Array.Reverse(damp);
                List<byte> data = new List<byte>();
                data.Add(0);
                data.AddRange(damp);
                return SendCommand(55, data.ToArray());
            }
            return HartError.NoError;
        }

        /// <summary>
        /// No cached status is changed before sending. Example: sensor 2, cached unit 32 and 100.0f
        /// give 01 02 20 42 C8 00 00, since 100.0f is 0x42C80000.
        /// </summary>
        private HartError WriteSensorUpperTrimPoint(int sensorNo, float value)
        {
            if (sensorNo == 1)
            {
                byte[] conval = BitConverter.GetBytes(value);
                Array.Reverse(conval);
                List<byte> data = new List<byte>();
                data.Add(0);
                data.Add(2);
                // The trim point goes out in the sensor unit last cached from a 53 or 54 reply, so
                // the device must still use that unit. Request layout: index, point type (2 =
                // upper, 1 = lower), unit, 4-byte float, for 7 bytes in all.
                data.Add(_iSensor_Unit_01.Value);
                data.AddRange(conval);
                return SendCommand(82, data.ToArray());
            }
            else if (sensorNo == 2)
            {
                byte[] conval = BitConverter.GetBytes(value);
                Array.Reverse(conval);
                List<byte> data = new List<byte>();
                data.Add(1);
                data.Add(2);
                data.Add(_iSensor_Unit_02.Value);
                data.AddRange(conval);
                return SendCommand(82, data.ToArray());
            }
            return HartError.NoError;
        }

        /// <summary>
        /// Same layout as the upper trim write, with point type 1. Example: sensor 1, unit 32 and
        /// 0.0f give 00 01 20 00 00 00 00.
        /// </summary>
        private HartError WriteSensorLowerTrimPoint(int sensorNo, float value)
        {
            if (sensorNo == 1)
            {
                byte[] conval = BitConverter.GetBytes(value);
                Array.Reverse(conval);
                List<byte> data = new List<byte>();
                data.Add(0);
                data.Add(1);
                data.Add(_iSensor_Unit_01.Value);
                data.AddRange(conval);
                return SendCommand(82, data.ToArray());
            }
            else if (sensorNo == 2)
            {
                byte[] conval = BitConverter.GetBytes(value);
                Array.Reverse(conval);
                List<byte> data = new List<byte>();
                data.Add(1);
                data.Add(1);
                data.Add(_iSensor_Unit_02.Value);
                data.AddRange(conval);
                return SendCommand(82, data.ToArray());
            }
            return HartError.NoError;
        }

        /// <summary>
        /// Sends only the selector. No cached status is changed, and nothing is sent for a sensorNo
        /// other than 1 or 2.
        /// </summary>
        private HartError ResetSensorTrim(int sensorNo)
        {
            // The command 83 reply updates no cache, so trim points stored earlier keep their
            // values and status after a reset.
            HartError ret = HartError.NoError;
            if (sensorNo == 1)
            {
                return SendCommand(83, new byte[1] { 0 });
            }
            else if (sensorNo == 2)
            {
                return SendCommand(83, new byte[1] { 1 });
            }
            return ret;
        }

        /// <summary>
        /// Sends command 81 with selector 0 or 1, and Command81_ParseData stores the full reply.
        /// Any other sensorNo sends nothing and returns NoError.
        /// </summary>
        private HartError ReadSensorTrimInfo(int sensorNo)
        {
            HartError ret = HartError.NoError;
            if (sensorNo == 1)
            {
                _iSensor_Trim_Lower_Limit_01.Status = HValueStatus.Waiting;
                _iSensor_Trim_Upper_Limit_01.Status = HValueStatus.Waiting;
                return SendCommand(81, new byte[1] { 0 });
            }
            else if (sensorNo == 2)
            {
                _iSensor_Trim_Lower_Limit_01.Status = HValueStatus.Waiting;
                _iSensor_Trim_Upper_Limit_01.Status = HValueStatus.Waiting;
                return SendCommand(81, new byte[1] { 1 });
            }
            return ret;
        }

        #endregion Read/Write Functions

        #region Supported Function
        /// <summary>
        /// Only codes present in supportSensors get a class. A code that falls inside one of the
        /// ranges below but is missing from that dictionary is still Invalid, so a new sensor code
        /// must be added there first. Within it, 131–148 covers every TC code, 103–112 covers RTD
        /// codes 103 through 112, and 160–160 matches 160 only.
        /// </summary>
        protected SensorClass GetSensorClass(byte sensorType)
        {
            if (supportSensors.ContainsKey(sensorType))
            {
                // The checks run in order: resistance codes 1 and 2, the six electric codes, then
                // the TC range, the RTD ranges, and finally 251. A code in supportSensors that
                // matches none of them falls through to Invalid.
                if (sensorType == 1 || sensorType == 2)
                {
                    return SensorClass.Resistance;
                }
                else if (sensorType == 128 || sensorType == 129 || sensorType == 130 ||
                    sensorType == 239 || sensorType == 240 || sensorType == 241)
                {
                    return SensorClass.mV;
                }
                else if (sensorType >= 131 && sensorType <= 148)
                {
                    return SensorClass.TC;
                }
                else if (sensorType >= 10 && sensorType <= 15 ||
                    sensorType >= 20 && sensorType <= 23 ||
                    sensorType >= 70 && sensorType <= 74 ||
                    sensorType >= 80 && sensorType <= 82 ||
                    sensorType >= 103 && sensorType <= 112 ||
                    sensorType >= 160 && sensorType <= 160 ||
                    sensorType == 3 ||
                    sensorType == 180)
                {
                    // Example: 180 matches the last RTD condition, and 137 has already returned TC
                    // from the range 131–148. 251 reaches the branch below and gives Invalid.
                    return SensorClass.RTD;
                }
                else if (sensorType == 251)
                {
                    return SensorClass.Invalid;
                }
            }
            // Reached for codes missing from supportSensors and for listed codes that match no
            // branch.
            return SensorClass.Invalid;
        }

        /// <summary>
        /// The choice is based on sensor 1's type only. If that type is not Good, a read is
        /// attempted, but the cached value is used whether or not the read succeeded. Types other
        /// than 1 and 2 give an empty dictionary, and each call returns a new dictionary.
        /// </summary>
        public override Dictionary<byte, string> GetSensorResistanceUnitNames()
        {
            // The result of the read is discarded. If the reply is parsed during the send, the
            // checks below already see the new type. Otherwise they use the old cached value.
            if (!_iSensor_Type_01.IsGood)
            {
                ReadSensorTypeAndWires(1);
            }
			if (_iSensor_Type_01.Value == 1 )
            {
                Dictionary<byte, string> units = new Dictionary<byte, string>();
                units.Add(37, "Ω");
                return units;
            }
			else if(_iSensor_Type_01.Value == 2)
            {
                Dictionary<byte, string> units = new Dictionary<byte, string>();
                units.Add(163, "KΩ");
                return units;
            }
            return new Dictionary<byte, string>();
        }

        /// <summary>
        /// Builds a new dictionary on each call with unit codes 32 to 35. The RTD list below holds
        /// the same four entries.
        /// </summary>
        public override Dictionary<byte, string> GetSensorTCUnitNames()
        {
            Dictionary<byte, string> units = new Dictionary<byte, string>();
            units.Add(32, "°C");
            units.Add(33, "°F");
            units.Add(34, "°R");
            units.Add(35, "K");
            return units;
        }

        public override Dictionary<byte, string> GetSensorRTDUnitNames()
        {
            Dictionary<byte, string> units = new Dictionary<byte, string>();
            units.Add(32, "°C");
            units.Add(33, "°F");
            units.Add(34, "°R");
            units.Add(35, "K");
            return units;
        }

        /// <summary>
        /// Like the resistance list, this depends only on sensor 1's type: 128 and 239 map to µV,
        /// 129 and 240 to mV, 130 and 241 to V. Every other type gives an empty dictionary.
        /// </summary>
        public override Dictionary<byte, string> GetSensorElectricUnitNames()
        {
            // As in the resistance list, a failed or unanswered read leaves the previous cached
            // type in use for the checks below.
            if (!_iSensor_Type_01.IsGood)
            {
                ReadSensorTypeAndWires(1);
            }
            if (_iSensor_Type_01.Value == 128 || _iSensor_Type_01.Value == 239)
            {
                Dictionary<byte, string> units = new Dictionary<byte, string>();
                // 240 here is the µV unit code from supportUnits, not sensor type 240. Sensor type
                // 240 (mV unipolar) maps to unit 36 in the next branch.
                units.Add(240, "µV");
                return units;
            }
            else if (_iSensor_Type_01.Value == 129 || _iSensor_Type_01.Value == 240)
            {
                Dictionary<byte, string> units = new Dictionary<byte, string>();
                units.Add(36, "mV");
                return units;
            }
            else if (_iSensor_Type_01.Value == 130 || _iSensor_Type_01.Value == 241)
            {
                Dictionary<byte, string> units = new Dictionary<byte, string>();
                units.Add(58, "V");
                return units;
            }

            return new Dictionary<byte, string>();
        }

        /// <summary>
        /// sensorNo is not used for codes present in supportSensors. Only unknown codes reach the
        /// base method together with sensorNo.
        /// </summary>
        public override string GetSensorName(int sensorNo, byte value)
        {
            if (supportSensors.ContainsKey(value))
                return supportSensors[value];
            return base.GetSensorName(sensorNo, value);
        }

        /// <summary>
        /// Sensor 2's choices depend on sensor 1's cached type, and no device read is made here. If
        /// sensor 1 is electric, only the same kind is allowed (µV, mV or V, bipolar or unipolar).
        /// TC allows RTD or TC. RTD allows RTD only. Resistance allows the same Ohm or kOhm entry.
        /// Any other class allows only None. Every list includes 251 None, so sensor 2 can always
        /// be switched off. Sensor 1 and any other number get the full list. The returned lists are
        /// shared fields, so a caller that modifies one changes later results.
        /// </summary>
        public override Dictionary<byte, string> GetSensorNames(int sensorNo)
        {
            if (sensorNo == 2)
            {
                // The cached type is used whether or not its status is Good. While sensor 1's type
                // is unknown, the result depends on whatever value the field holds.
                SensorClass sensorClass1 = GetSensorClass(_iSensor_Type_01.Value);
                if (sensorClass1 == SensorClass.mV)
                {
                    // Every code GetSensorClass maps to mV has a case here, so the mV branch
                    // always returns one of the six two-entry lists.
                    switch(_iSensor_Type_01.Value)
                    {
                        case 128:
                            return supportSensorsµVb;
                        case 239:
                            return supportSensorsµVu;
                        case 129:
                            return supportSensorsmVb;
                        case 240:
                            return supportSensorsmVu;
                        case 130:
                            return supportSensorsVb;
                        case 241:
                            return supportSensorsVu;
                    }
                }
                else if (sensorClass1 == SensorClass.TC)
                {
                    return supportSensorsRTDAndTC;
                }
                else if (sensorClass1 == SensorClass.RTD)
                {
                    return supportSensorsRTD;
                }
                else if (sensorClass1 == SensorClass.Resistance)
                {
                    // Only codes 1 and 2 are classed as resistance, so the else branch applies to
                    // type 2.
                    if (_iSensor_Type_01.Value == 1)
                        return supportSensorsOHM;
                    else
                        return supportSensorsKOHM;
                }
                // Reached when sensor 1's class is Invalid or unrecognised. A new dictionary is
                // built on each call.
                Dictionary<byte, string> supportSensorsU = new Dictionary<byte, string>()
                {
                    {251,"None"},
                };
                return supportSensorsU;
            }
            return supportSensors;
        }

        /// <summary>
        /// Known wire counts 2, 3 and 4 are named here. Any other value is passed to the base
        /// method.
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

        /// <summary>
        /// Both sensors get the same shared supportWires instance, so a caller that changes it
        /// changes later results for both.
        /// </summary>
        public override Dictionary<byte, string> GetWiresNames()
        {
            return supportWires;
        }
        public override Dictionary<byte, string> GetSensor02WiresNames()
        {
            return supportWires;
        }

        /// <summary>
        /// Offers only the 2-wire entry, taken from supportWires.
        /// </summary>
        public override Dictionary<byte, string> Get2WireName()
        {
            // A new one-entry dictionary is built on each call. The indexer throws
            // KeyNotFoundException if key 2 is ever removed from supportWires.
            Dictionary<byte, string> units = new Dictionary<byte, string>();
            units.Add(2, supportWires[2]);
            return units;
        }

        /// <summary>
        /// Codes 0 to 3 are named from supportStatus. Other status bytes go to the base method.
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
        /// sensorNo is not used for known codes, and the fallback passes 1 as sensorNo whatever was
        /// requested.
        /// </summary>
        public override string GetCJCTypeName(int sensorNo, byte value)
        {
            if (supportCJCTypes.ContainsKey(value))
            {
                return supportCJCTypes[value];
            }
            else
            {
                return base.GetCJCTypeName(1, value);
            }

        }
        /// <summary>
        /// The same shared supportCJCTypes instance is returned for every sensorNo.
        /// </summary>
        public override Dictionary<byte, string> GetCJCTypeNames(int sensorNo)
        {
            return supportCJCTypes;
        }

        /// <summary>
        /// Reading SensorTrimUpperMinLimit sends command 81, whose reply fills all trim fields at
        /// once. The IsGood checks below therefore normally use cached values and read again only
        /// for fields the reply did not mark Good. Success requires both the lower minimum and the
        /// upper maximum to be present, and lrv and urv keep whatever the base method set.
        /// </summary>
        public override bool GetTrimInfo(int sensorNo, out string[] trimInfo, out float lrv, out float urv)
        {
            // The base call runs first so that lrv and urv receive their values. trimInfo from it
            // is then discarded.
            base.GetTrimInfo(sensorNo, out trimInfo, out lrv, out urv);

            bool ret = false;
            // Reset after the base call, so trimInfo stays null unless both limits below are
            // present.
            trimInfo = null;
            HartError err = HartError.NoError;

            // NaN marks a value not obtained. For a sensorNo other than 1 or 2 neither branch
            // runs, both checked limits stay NaN, and the method returns false with trimInfo null.
            float sensorTrimUpperMaxLimit = float.NaN;
            float sensorTrimUpperMinLimit = float.NaN;
            float sensorTrimLowerMaxLimit = float.NaN;
            float sensorTrimLowerMinLimit = float.NaN;
            float sensorTrimMinSpan = float.NaN;
            byte sensorTrimUnit01 = 0;
            byte sensorUnit01 = 0;

            try
            {
                if (sensorNo == 1)
                {
                    // This first read always sends command 81 and fills the cache. The IsGood
                    // checks that follow then mostly read cached fields without further requests.
                    sensorTrimUpperMinLimit = SensorTrimUpperMinLimit01;

                    if (_iSensor_Trim_Upper_Max_Limit_01.IsGood)
                    {
                        sensorTrimUpperMaxLimit = _iSensor_Trim_Upper_Max_Limit_01.Value;
                    }
                    else
                    {
                        sensorTrimUpperMaxLimit = SensorTrimUpperMaxLimit01;
                    }
                    if (_iSensor_Trim_Lower_Min_Limit_01.IsGood)
                    {
                        sensorTrimLowerMinLimit = _iSensor_Trim_Lower_Min_Limit_01.Value;
                    }
                    else
                    {
                        sensorTrimLowerMinLimit = SensorTrimLowerMinLimit01;
                    }
                    if (_iSensor_Trim_Lower_Max_Limit_01.IsGood)
                    {
                        sensorTrimLowerMaxLimit = _iSensor_Trim_Lower_Max_Limit_01.Value;
                    }
                    else
                    {
                        sensorTrimLowerMaxLimit = SensorTrimLowerMaxLimit01;
                    }
                    if (_iSensor_Trim_Min_Span_01.IsGood)
                    {
                        sensorTrimMinSpan = _iSensor_Trim_Min_Span_01.Value;
                    }
                    else
                    {
                        sensorTrimMinSpan = SensorTrimMinSpan01;
                    }
                    if (_iSensor_Trim_Unit_01.IsGood)
                    {
                        sensorTrimUnit01 = _iSensor_Trim_Unit_01.Value;
                    }
                    else
                    {
                        // Falling back to the property sends command 81 again, because
                        // SensorTrimUnit01 has no cache check.
                        sensorTrimUnit01 = SensorTrimUnit01;
                    }
                    if (_iSensor_Trim_Unit_01.IsGood)
                    {
                        sensorUnit01 = _iSensor_Trim_Unit_01.Value;
                    }
                    else
                    {
                        sensorUnit01 = SensorUnit01;
                    }
                }
                else if (sensorNo == 2)
                {
                    // Same sequence as for sensor 1, using the sensor 2 cache fields and the *02
                    // properties.
                    sensorTrimUpperMinLimit = SensorTrimUpperMinLimit02;
                    if (_iSensor_Trim_Upper_Max_Limit_02.IsGood)
                    {
                        sensorTrimUpperMaxLimit = _iSensor_Trim_Upper_Max_Limit_02.Value;
                    }
                    else
                    {
                        sensorTrimUpperMaxLimit = SensorTrimUpperMaxLimit02;
                    }
                    if (_iSensor_Trim_Lower_Min_Limit_02.IsGood)
                    {
                        sensorTrimLowerMinLimit = _iSensor_Trim_Lower_Min_Limit_02.Value;
                    }
                    else
                    {
                        sensorTrimLowerMinLimit = SensorTrimLowerMinLimit02;
                    }
                    if (_iSensor_Trim_Lower_Max_Limit_02.IsGood)
                    {
                        sensorTrimLowerMaxLimit = _iSensor_Trim_Lower_Max_Limit_02.Value;
                    }
                    else
                    {
                        sensorTrimLowerMaxLimit = SensorTrimLowerMaxLimit02;
                    }
                    if (_iSensor_Trim_Min_Span_02.IsGood)
                    {
                        sensorTrimMinSpan = _iSensor_Trim_Min_Span_02.Value;
                    }
                    else
                    {
                        sensorTrimMinSpan = SensorTrimMinSpan02;
                    }
                    if (_iSensor_Trim_Unit_02.IsGood)
                    {
                        sensorTrimUnit01 = _iSensor_Trim_Unit_02.Value;
                    }
                    else
                    {
                        sensorTrimUnit01 = SensorTrimUnit02;
                    }
                    if (_iSensor_Trim_Unit_02.IsGood)
                    {
                        sensorUnit01 = _iSensor_Trim_Unit_02.Value;
                    }
                    else
                    {
                        sensorUnit01 = SensorUnit02;
                    }
                }
                // Only the lower minimum and upper maximum decide success. The other three values
                // may still be NaN and then appear as "NaN" in trimInfo.
                if (!float.IsNaN(sensorTrimLowerMinLimit) && !float.IsNaN(sensorTrimUpperMaxLimit))
                {
                    ret = true;
                    // float.ToString uses the current culture, so the decimal separator in these
                    // strings follows the thread culture.
                    trimInfo = new string[]
                    {
                        sensorTrimLowerMinLimit.ToString(),
                        sensorTrimLowerMaxLimit.ToString(),
                        sensorTrimUpperMinLimit.ToString(),
                        sensorTrimUpperMaxLimit.ToString(),
                        sensorTrimMinSpan.ToString()
                    };
                }
            }
            catch (Exception)
            {
                // An exception from any property read or string conversion ends in false. trimInfo
                // stays null, because it is assigned only after all five strings are built.
                ret = false;
            }
            return ret;
        }
        #endregion Supported Function

        #region Temperature Fromula Function
        /// <summary>
        /// Reading SensorType01 or SensorType02 here sends a 0x401 read. Codes without a case below
        /// leave the result null, including the "x" variants, the calibrated RTD, the electric and
        /// resistance types, W3, W5 and 251. TransferSensor is overwritten even when the result is
        /// null, and an unknown string also gives null.
        /// </summary>
        public override TemperatureSensor GetTransferSensor(string sensorType)
        {
            // Example: a cached type of 137 gives TC.K, and 10 gives null because the Pt x variant
            // has no case.
            TemperatureSensor sensor = null;

            byte? sensorValue = null;
            // The names are compared exactly, including case. Any other string leaves sensorValue
            // null and skips the switch.
            if (sensorType == "SensorType01")
            {
                sensorValue = this.SensorType01;
            }
            else if (sensorType == "SensorType02")
            {
                sensorValue = this.SensorType02;
            }

            if (sensorValue != null)
            {
                // Reading SensorType01 or SensorType02 above sends a 0x401 request first. If that
                // request fails, the value stored by an earlier reply is used.
                switch (sensorValue)
                {
                    case 12:
                        sensor = RTD.Pt100_385;
                        break;
                    case 11:
                        sensor = RTD.Pt50_385;
                        break;
                    case 13:
                        sensor = RTD.Pt200_385;
                        break;
                    case 14:
                        sensor = RTD.Pt500_385;
                        break;
                    case 15:
                        sensor = RTD.Pt1000_385;
                        break;
                    case 22:
                        sensor = RTD.Pt100_3916;
                        break;
                    case 72:
                        sensor = RTD.Ni100_618;
                        break;
                    case 73:
                        sensor = RTD.Ni120_672;
                        break;
                    case 74:
                        sensor = RTD.Ni1000;
                        break;
                    case 81:
                        sensor = RTD.Cu10_427;
                        break;
                    case 82:
                        sensor = RTD.Cu100_100M;
                        break;
                    case 103:
                        sensor = RTD.Cu50_426;
                        break;
                    case 104:
                        sensor = RTD.Cu50_428;
                        break;
                    case 105:
                        sensor = RTD.Cu100_428;
                        break;
                    case 108:
                        sensor = RTD.Cu100_426;
                        break;
                    case 112:
                        sensor = RTD.Ni100_617;
                        break;

                    // TC codes: each IEC 584 and DIN 43710 type plus 148 maps to a TC formula. 133
                    // and 132 have no case.
                    case 131:
                        sensor = TC.B;
                        break;
                    case 134:
                        sensor = TC.E;
                        break;
                    case 136:
                        sensor = TC.J;
                        break;
                    case 137:
                        sensor = TC.K;
                        break;
                    case 138:
                        sensor = TC.N;
                        break;
                    case 139:
                        sensor = TC.R;
                        break;
                    case 140:
                        sensor = TC.S;
                        break;
                    case 141:
                        sensor = TC.T;
                        break;
                    case 142:
                        sensor = TC.L;
                        break;
                    case 143:
                        sensor = TC.U;
                        break;
                    case 148:
                        sensor = TC.LR;
                        break;
                }
            }
            // Overwritten on every call, so an unknown type or an unmatched code clears any
            // earlier TransferSensor.
            TransferSensor = sensor;
            return sensor;
        }
        #endregion Temperature Fromula Function
        #endregion Class Functions
    }
}
