/*
 * A base for temperature instruments that holds the sensor setup. This covers whether the sensor
 * is a thermocouple, its name and serial number, the wiring, and the cold-junction compensation
 * settings. The TSensor and CJCSensor getters resolve those names into TemperatureSensor objects
 * each time they are read. They search the sensor table by name and serial number, fall back to
 * built-in sensors, and record any matched TemperatureSensorInfo as a side effect. TSensosInfoStr
 * serializes whichever sensor info was last recorded. The constructors, copy, Edit and the DI
 * constructor copy the same fields, keeping the fixed CJC value only when the CJC type is
 * FixedValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Error;
using XmasCE.Formulae;
using SOLVIZA.Documenting.Search;
using XmasCE.Application.Core;
using SOLVIZA.Core;
using SOLVIZA.Core.Module;
using SOLVIZA.Module;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using XmasCE.SensorLib;
using SOLVIZA.Module.ExternalModules;
using SOLVIZA.Module.ChannelConfigs;
using XmasCE.Formulae.Temperature;
using XmasCE.Formulae.Temperature.TCS;
using XmasCE.Formulae.Temperature.RTDS;
using XmasCE.SensorLib.DataAccess;
using SearchCondition = XmasCE.SensorLib.DataAccess.SearchCondition;
namespace SOLVIZA.Documenting.Instruments
{
    /// <summary>
    /// Base class for calibrator which can output thermocouple and resistor temperature device
    /// </summary>
    [Serializable]
    public abstract class TemperatureInstrument : Instrument
    {
        /// <summary>
        /// A new instance starts as a non-thermocouple sensor with four-wire connection.
        /// </summary>
        private bool _isTC = false;
        private Wires _wire = Wires.Four;

        /// <summary>
        /// By default compensation uses a fixed value of 0 with inner compensation off. The fixed
        /// value changes only where the CJC type is FixedValue at assignment time.
        /// </summary>
        private CJCType _CJCType = CJCType.FixedValue;
        private bool _InnerCJCEnable = false;
        private float _cjcFixedValue = 0;
        #region Properties
        /// <summary>
        /// Subclasses such as TemperatureIndicatorWithSensor override this default category.
        /// </summary>
        public override InstrumentCategory InstrumentCategory
        {
            get { return InstrumentCategory.TemperatureIndicator; }
        }


        /// <summary>
        /// 是否是热电偶
        /// </summary>
        public bool IsTC
        {
            get { return _isTC; }
            set { _isTC = value; }
        }

        /// <summary>
        /// 线制
        /// </summary>
        public Wires Wire
        {
            get { return _wire; }
            set { _wire = value; }
        }
        private string _tSensorName;

        /// <summary>
        /// 传感器名称
        /// </summary>
        public string TSensorName
        {
            get { return _tSensorName; }
            set { _tSensorName = value; }
        }

        private string _tSensorSN;

        /// <summary>
        /// 传感器序列号
        /// </summary>

        public string TSensorSN
        {
            get { return _tSensorSN; }
            set { _tSensorSN = value; }
        }
        /// <summary>
        /// 冷端补偿类型(内部补偿，固定值，传感器)
        /// </summary>
        public CJCType CJCType
        {
            get { return _CJCType; }
            set { _CJCType = value; }
        }

        /// <summary>
        /// 冷端补偿类型为(内部补偿，固定值)时使用有效
        /// </summary>
        public bool InnerCJCEnable
        {
            get { return _InnerCJCEnable; }
            set { _InnerCJCEnable = value; }
        }
        private string _CJCSensorName;



        /// <summary>
        /// 冷端补偿传感器名称
        /// </summary>
        public string CJCSensorName
        {
            get { return _CJCSensorName; }
            set { _CJCSensorName = value; }
        }

        private string _CJCSensorSN;


        /// <summary>
        /// 冷端补偿传感器序列号
        /// </summary>
        public string CJCSensorSN
        {
            get { return _CJCSensorSN; }
            set { _CJCSensorSN = value; }

        }

        /// <summary>
        /// 冷端补偿传感器固定值
        /// </summary>
        public float CjcFixedValue
        {
            get { return _cjcFixedValue; }
            set { _cjcFixedValue = value; }
        }

        #region 传感器相关属性

        #region 冷端补偿类型为传感器
        /// <summary>
        /// 传感器描述信息
        /// </summary>
        private TemperatureSensorInfo _tCJCSeneorInfo;

        /// <summary>
        /// 冷端补偿传感器描述信息
        /// </summary>
        public TemperatureSensorInfo TCJCSensorInfo
        {
            // Written by the CJCSensor getter when a table match is found. It is not touched when
            // no name and serial number match.
            get { return _tCJCSeneorInfo; }
            set { _tCJCSeneorInfo = value; }
        }
        #endregion

        /// <summary>
        /// 传感器描述信息
        /// </summary>
        private TemperatureSensorInfo _tsensorInfo;

        /// <summary>
        /// 传感器描述信息
        /// </summary>
        public TemperatureSensorInfo TSensosInfo
        {
            // Null until TSensor finds a table match or a caller assigns it. Reading TSensor can
            // therefore change what this returns.
            get { return _tsensorInfo; }
            set { _tsensorInfo = value; }
        }

        #region 传感器描述(存库用)
        /// <summary>
        /// 传感器信息串（存入Item_Instrument数据库时用到）
        /// </summary>
        public string TSensosInfoStr
        {
            get
            {
                // TSensosInfoStr does not read TSensor itself, so before any resolution it returns
                // an empty string.
                string retStr = string.Empty;
                StringBuilder sbTSensorInfo = new StringBuilder();
                if (TSensosInfo != null)
                {
                    ushort sectionCount = 0;
                    string tSensorCalInfoStr = string.Empty;
                    // Only the two out values, the calibration string and the section count, go
                    // into the text built below.
                    byte[] bytes = TemperatureSensorInfo.SerializeTemperatureSensorInfo(TSensosInfo, out tSensorCalInfoStr, out sectionCount); ;

                    // Builds seven comma-separated fields: type, id, name, serial number, 1 or 0
                    // for read-only, calibration string and section count. A writable sensor with
                    // two sections, for example, ends in ",0,<cal>,2".
                    sbTSensorInfo.Append(string.Format("{0},{1},{2},{3},{4},{5},{6}", TSensosInfo.Type.ToString(), TSensosInfo.Id, TSensosInfo.Name, TSensosInfo.SN, TSensosInfo.IsReadOnly ? 1 : 0, tSensorCalInfoStr, sectionCount));
                    retStr = sbTSensorInfo.ToString();
                }
                return retStr;
            }
        }
        #endregion

        #region 传感器类
        /// <summary>
        /// 传感器类
        /// </summary>
        public TemperatureSensor TSensor
        {
            // Nothing is cached, so each read repeats the lookups, which may query the sensor
            // table again.
            get
            {
                TemperatureSensor thsensor = null;

                if (this.IsTC)
                {
                    // Thermocouples try the built-in type by name first, so a name such as "K"
                    // never reaches the sensor table.
                    thsensor = XmasCE.Formulae.Temperature.TCS.TC.GetTCByName(this.TSensorName);
                    if (thsensor == null)
                    {
                        // Only sensors whose read-only flag is false are returned, so a read-only
                        // sensor with a matching name and serial number is never chosen.
                        SearchCondition sc = new SearchCondition();
                        sc.SearchAll = false;
                        sc.IsReadOnlyEnable = true;
                        sc.IsReadOnly = false;//判断传感器的合法性，是否为只读
                        sc.SensorString = TSensorName;//搜索传感器信息，根据传感器名称
                        List<TemperatureSensorInfo> lTSenorInfo = TableUUTSensor.GetSensorInfo(sc);
                        TemperatureSensorInfo temperInfo = null;
                        foreach (TemperatureSensorInfo info in lTSenorInfo)
                        {
                            // Both the name and the serial number must match, ignoring case, so
                            // "tc-1" matches "TC-1". The first match in the returned list wins and
                            // the loop stops.
                            if (info.Name.Equals(this.TSensorName, StringComparison.OrdinalIgnoreCase) && info.SN.Equals(this.TSensorSN, StringComparison.OrdinalIgnoreCase)) //根据传感器名称和传感器序列号查找传感器
                            {
                                // The full info is reloaded by Id and stored in TSensosInfo, even
                                // when it comes back null.
                                temperInfo = TableUUTSensor.GetSensor(info.Id);
                                this.TSensosInfo = temperInfo;
                                break;
                            }
                        }
                        if (temperInfo != null)
                        {
                            thsensor = SensorInfosMgr.GetSensor(temperInfo);//读取传感器信息
                        }
                    }
                    // Because of this fallback, the thermocouple path never returns null.
                    if (thsensor == null)//如果没有的话，取K型热电偶
                        thsensor = XmasCE.Formulae.Temperature.TCS.TC.K;
                }
                else
                {
                    // Uses the same filter as the thermocouple path, written as an object
                    // initializer.
                    List<TemperatureSensorInfo> lTSenorInfo = TableUUTSensor.GetSensorInfo(new SearchCondition() { SearchAll = false, IsReadOnlyEnable = true, IsReadOnly = false, SensorString = TSensorName });
                    TemperatureSensorInfo temperInfo = null;
                    foreach (TemperatureSensorInfo info in lTSenorInfo)
                    {
                        if (info.Name.Equals(this.TSensorName, StringComparison.OrdinalIgnoreCase) && info.SN.Equals(this.TSensorSN, StringComparison.OrdinalIgnoreCase))
                        {
                            temperInfo = TableUUTSensor.GetSensor(info.Id);
                            this.TSensosInfo = temperInfo;
                            break;
                        }
                    }
                    // For resistance sensors the order is reversed compared with thermocouples:
                    // first the table sensor with a matching serial number, then the built-in
                    // sensor by name, then Pt100_385. The result is therefore never null.
                    if (temperInfo != null)
                        thsensor = SensorInfosMgr.GetSensor(temperInfo);//先取指定序列号的传感器
                    if (thsensor == null)
                        thsensor = RTD.GetRTDByName(TSensorName, false);//如果上面的传感器名称在系统中没有
                    if (thsensor == null)
                        thsensor = RTD.Pt100_385;//如果没有的话，取Pt100_385型热电阻
                }
                return thsensor;
            }
        }


        /// <summary>
        /// 冷补传感器
        /// </summary>
        public TemperatureSensor CJCSensor
        {
            // IsTC and CJCType are not consulted here. The lookup always ends in a resistance
            // sensor or a table sensor, and defaults to Pt100_385.
            get
            {
                TemperatureSensor cjcsensor = null;
                SearchCondition sc = new SearchCondition();
                sc.SearchAll = false;
                sc.IsReadOnlyEnable = true;
                sc.IsReadOnly = false;//判断传感器的合法性，是否为只读
                sc.SensorString = CJCSensorName;//搜索传感器信息，根据传感器名称                
                List<TemperatureSensorInfo> lTSenorInfo = TableUUTSensor.GetSensorInfo(sc);
                TemperatureSensorInfo temperInfo = null;
                foreach (TemperatureSensorInfo info in lTSenorInfo)
                {
                    // The match rule is the same as for TSensor: the name and serial number must
                    // both be equal, ignoring case, and the first match wins.
                    if (info.Name.Equals(this.CJCSensorName, StringComparison.OrdinalIgnoreCase) && info.SN.Equals(this.CJCSensorSN, StringComparison.OrdinalIgnoreCase)) //根据传感器名称和传感器序列号查找传感器
                    {
                        temperInfo = TableUUTSensor.GetSensor(info.Id);
                        this.TCJCSensorInfo = temperInfo;
                        break;
                    }
                }
                if (temperInfo != null)
                {
                    cjcsensor = SensorInfosMgr.GetSensor(temperInfo);//读取传感器信息
                }
                if (cjcsensor == null)//如果没取到则按名称取热电阻
                    cjcsensor = RTD.GetRTDByName(CJCSensorName, false);
                if (cjcsensor == null)
                    cjcsensor = RTD.Pt100_385;//默认为Pt100_385型热电阻                
                return cjcsensor;
            }
        }
        #endregion


        #endregion
        #endregion


        #region Ctors
        /// <summary>
        /// fixedCjc comes before cjcSensorName and cjcSensorSN in this signature.
        /// </summary>
        public TemperatureInstrument(string name, string sn
            , string note, string owner
            , string location, string model, CreationFlag creationFlag
            , TRange input, TRange output, TXferFunction xferFunction
            , TError error, TTestInfo testInfo, Guid groupID
            , int resultCount, TaskFuzzySearchKey searchKey

            , bool isTC, string sensorName, string sensorSN, bool innerCjc, CJCType cjcType,
            float fixedCjc, string cjcSensorName, string cjcSensorSN, Wires wire)
            : base(name, sn, note, owner, location, model, creationFlag, input, output, xferFunction,
            error, testInfo, groupID, resultCount, searchKey)
        {
            this.IsTC = isTC;
            this.TSensorName = sensorName;
            this.TSensorSN = sensorSN;
            // Writes the field directly; the Wire setter does the same, since it is a plain
            // assignment.
            this._wire = wire;

            this.CJCType = cjcType;
            this.InnerCJCEnable = innerCjc;
            this.CJCSensorName = cjcSensorName;
            this.CJCSensorSN = cjcSensorSN;
            // For example, with cjcType Sensor and fixedCjc 20, CjcFixedValue stays at its initial
            // 0.
            if (this.CJCType == CJCType.FixedValue)
            {
                this.CjcFixedValue = fixedCjc;
            }           
        }

        /// <summary>
        /// A copy keeps the source's CjcFixedValue only when the type is FixedValue; otherwise the
        /// copy's value is 0.
        /// </summary>
        public TemperatureInstrument(TemperatureInstrument device, string name, string sn)
            : base(device, name, sn)
        {
            this.IsTC = device.IsTC;
            this.TSensorName = device.TSensorName;
            this.TSensorSN = device.TSensorSN;
            this._wire = device._wire;

            this.CJCType = device.CJCType;
            this.InnerCJCEnable = device.InnerCJCEnable;
            this.CJCSensorName = device.CJCSensorName;
            this.CJCSensorSN = device.CJCSensorSN;
            if (this.CJCType == CJCType.FixedValue)
            {
                this.CjcFixedValue = device.CjcFixedValue;
            }  
        }
        #endregion

        #region Interface Methods

        /// <summary>
        /// Sensor fields are copied only from a TemperatureInstrument source, and before base.Edit
        /// runs. When the new CJCType is not FixedValue, CjcFixedValue keeps this instance's
        /// earlier value instead of being reset.
        /// </summary>
        public override void Edit(Instrument srcInstrument)
        {
            TemperatureInstrument srcInstr = srcInstrument as TemperatureInstrument;
            if (srcInstr != null)
            {
                this.IsTC = srcInstr.IsTC;
                this.TSensorName = srcInstr.TSensorName;
                this.TSensorSN = srcInstr.TSensorSN;
                this.CJCType = srcInstr.CJCType;
                this.InnerCJCEnable = srcInstr.InnerCJCEnable;
                this.Wire = srcInstr.Wire;
                this.CJCSensorName = srcInstr.CJCSensorName;
                this.CJCSensorSN = srcInstr.CJCSensorSN;
                if (this.CJCType == CJCType.FixedValue)
                {
                    this.CjcFixedValue = srcInstr.CjcFixedValue;
                }
            } 
            
            base.Edit(srcInstrument);
        }
        #endregion

        /// <summary>
        /// Reads the sensor and cold-junction fields from the data form after Instrument has been
        /// rebuilt from it, using the same FixedValue rule for CjcFixedValue.
        /// </summary>
        internal TemperatureInstrument(SOLVIZA.Documenting.DataInterface.Instruments.DITemperatureInstrument diInstrument)
            : base(diInstrument)
        {
            this.IsTC = diInstrument.IsTC;
            this.TSensorName = diInstrument.TSensorName;
            this.TSensorSN = diInstrument.TSensorSN;
            this.Wire = diInstrument.Wire;
            this.CJCType = diInstrument.CJCType;
            this.CJCSensorName = diInstrument.CJCSensorName;
            this.CJCSensorSN = diInstrument.CJCSensorSN;
            if (this.CJCType == CJCType.FixedValue)
            {
                this.CjcFixedValue = diInstrument.CjcFixedValue;
            }  
        }
    }
}
