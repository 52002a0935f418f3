using System;
using System.Collections.Generic;
using System.Globalization;

namespace SOLVIZA.Module.Fieldbus
{
    /// <summary>
    /// The calibration methods of a connected device (sensor zero, span trims and reset) as the
    /// comm server runs them, and the parameter reads the trim screens make on the way.
    /// </summary>
    public static class FieldbusIpcMethod
    {
        /// <summary>The methods of the device; req.FuncNum 0xFF asks for all of them.</summary>
        public static int GetCalibrationItems(ref T_CaliServiceReq req, List<T_CalibrationItem> items)
        {
            string[] answer;
            int rc = FieldbusIpcComm.Call("Methods", out answer, req.Address);
            if (rc != 0)
                return rc;
            // Three fields a method: number, method type, name.
            for (int i = 0; i + 2 < answer.Length; i += 3)
            {
                T_CalibrationItem item = new T_CalibrationItem();
                item.currAddress = req.Address;
                item.FuncNum = byte.Parse(answer[i], CultureInfo.InvariantCulture);
                item.MethodCode = (MethodType)int.Parse(answer[i + 1], CultureInfo.InvariantCulture);
                item.Name = answer[i + 2];
                if (req.FuncNum == 0xFF || req.FuncNum == item.FuncNum)
                    items.Add(item);
            }
            return rc;
        }

        /// <summary>The names of the parameters that a trim shows: primary variable, lower and upper range value.</summary>
        public static int GetCalDisplayItems(ref T_CaliServiceReq req, ref T_CalDisplayItem display)
        {
            string[] answer;
            int rc = FieldbusIpcComm.Call("MethodItems", out answer, req.Address, req.FuncNum);
            if (rc == 0)
            {
                display.CurrAddress = req.Address;
                display.mPrimaryVarible = FieldbusIpcComm.ToBuffer(answer[0]);
                display.mLrv = FieldbusIpcComm.ToBuffer(answer[1]);
                display.mUrv = FieldbusIpcComm.ToBuffer(answer[2]);
            }
            return rc;
        }

        /// <summary>The parameter that takes the reference value of a span trim.</summary>
        public static int GetControlParam(ref T_CaliServiceReq req, ref T_ParamResponse response)
        {
            string[] answer;
            int rc = FieldbusIpcComm.Call("MethodItems", out answer, req.Address, req.FuncNum);
            if (rc == 0)
            {
                string value = string.Empty;
                GetParamValue(req.Type, req.Address, answer[3], ref value);
                response.m_strName = FieldbusIpcComm.ToBuffer(answer[3]);
                response.m_strValueBuffer = FieldbusIpcComm.ToBuffer(value);
            }
            return rc;
        }

        /// <summary>Takes the device's blocks out of service for the method.</summary>
        public static void BeforeSensorTrim(ref T_CaliServiceReq req, ref T_CaliServiceRes res)
        {
            Run("MethodBegin", ref req, ref res);
        }

        /// <summary>Runs the method: the device trims its sensor.</summary>
        public static void SensorTrimProceed(ref T_CaliServiceReq req, ref T_CaliServiceRes res)
        {
            Run("MethodRun", ref req, ref res);
        }

        /// <summary>Puts the device's blocks back in service.</summary>
        public static void AfterSensorTrim(ref T_CaliServiceReq req, ref T_CaliServiceRes res)
        {
            Run("MethodEnd", ref req, ref res);
        }

        /// <summary>Writes the reference value of a span trim into its control parameter.</summary>
        public static void SetControlPoint(ref T_CaliServiceReq req, ref T_ParamRequest param, ref T_CaliServiceRes res)
        {
            res.rc = FieldbusIpcApi.SetParamValue(param.Type, param.Address, param.Name, param.Value);
            res.detail = res.rc == 0 ? string.Empty : FieldbusService.GetErrorText(res.rc);
        }

        /// <summary>The description of a parameter, null where the device has none.</summary>
        public static Param InitialParam(FieldbusType type, byte address, string name)
        {
            return string.IsNullOrEmpty(name) ? null : FieldbusIpcApi.GetParam(address, name);
        }

        /// <summary>The unit of a parameter's value: the last of the units the device gives.</summary>
        public static short GetParamUnitEx(FieldbusType type, byte address, string name, ref string unit)
        {
            string units = string.Empty;
            short rc = FieldbusIpcApi.GetParamUnit(type, address, name, ref units);
            if (rc == 0)
            {
                string[] list = units.Split(',');
                unit = list[list.Length - 1].Trim();
            }
            return rc;
        }

        /// <summary>The number of a parameter's value: its first field on FF, its second on PA.</summary>
        public static short GetParamValue(FieldbusType type, byte address, string name, ref string value)
        {
            string read = string.Empty;
            short rc = FieldbusIpcApi.GetParamValue(type, address, name, ref read);
            if (rc == 0)
            {
                string[] fields = read.Split(',');
                value = (type == FieldbusType.PA && fields.Length > 1 ? fields[1] : fields[0]).Trim();
            }
            return rc;
        }

        private static void Run(string step, ref T_CaliServiceReq req, ref T_CaliServiceRes res)
        {
            string[] answer;
            res.rc = FieldbusIpcComm.Call(step, out answer, req.Address, req.FuncNum);
            res.detail = res.rc == 0 ? string.Empty : answer.Length > 0 ? answer[0] : FieldbusService.GetErrorText(res.rc);
        }
    }
}
