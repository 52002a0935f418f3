using System;
using System.Collections.Generic;
using XmasCE.OS;
using XmasCE.OS.Async;
using XmasCE.Application.Core;
using XmasCE.IO.Log;
using SOLVIZA.Core;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Fieldbus.FieldbusUI.SubUI
{
    public class ucSensorTrimDUTChannelControl : ucUserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblChOptions = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblValue = new SOLVIZA.Windows.Forms.ucNumericLabel();
            this.lblUnit = new SOLVIZA.Windows.Forms.ucLabel();
            this.SuspendLayout();
            // 
            // lblChOptions
            // 
            this.lblChOptions.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleLeft;
            this.lblChOptions.Name = "lblChOptions";
            this.lblChOptions.TabIndex = 2;
            this.lblChOptions.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageBeforeText;
            this.lblChOptions.Size = new System.Drawing.Size(480, 50);
            // 
            // lblUnit
            // 
            this.lblUnit.Location = new System.Drawing.Point(300, 50);
            this.lblUnit.Size = new System.Drawing.Size(180, 50);
            this.lblUnit.TabIndex = 5;
            this.lblUnit.Font = new System.Drawing.Font("Arial", 22F);
            this.lblUnit.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.lblUnit.Name = "lblUnit";
            // 
            // lblValue
            // 
            this.lblValue.Location = new System.Drawing.Point(0, 100);
            this.lblValue.Alignment = SOLVIZA.Windows.Forms.Alignment.MiddleCenter;
            this.lblValue.Name = "lblValue";
            this.lblValue.Font = new System.Drawing.Font("Arial", 51F);
            this.lblValue.Size = new System.Drawing.Size(480, 100);
            // 
            // ucSensorTrimDUTChannelControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.lblChOptions);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.lblUnit);
            this.Name = "ucSensorTrimDUTChannelControl";
            this.Size = new System.Drawing.Size(480, 205);
            this.ResumeLayout(false);
        }

        #endregion

        public int Decimals 
        { 
            get{ return _Decimals; }
            set{ _Decimals = value; }
        }
        protected int _Decimals = 4;
        public int RangeDecimals = 2;


        private float _allowableLrv;//设备测量范围lrv
        private float _allowableUrv;//设备测量范围Urv
        public float AllowableLrv 
        {
            get
            {
                return _allowableLrv;
            }
        }
        public float AllowableUrv 
        {
            get
            {
                return _allowableUrv;
            }
        }
        public float SensorLRV { get; private set; }
        public float SensorURV { get; private set; }

        // 设定的转换后的显示单位 
        private Unit conformTrimUnit =null;
        public Unit ConformTrimUnit
        {
            get => conformTrimUnit;
            set
            {
                if (value != null)
                {
                    conformTrimUnit = value;
                    if (conformTrimUnit != null)
                        lblUnit.Text = conformTrimUnit.Name;
                }
            }
        } 


        private byte GetProcessValueFailedCnt = 0;
        public ucSensorTrimDUTChannelControl() : base()
        {
            BottomBorder = true;
            InitializeComponent();
            Disposed += ucSensorTrimDUTChannelControl_Disposed;
        }

        public ucSensorTrimDUTChannelControl(FieldbusType Fieldbustype, Unit trimUnit) : this()
        {
            this.fieldbusType = Fieldbustype;
            ConformTrimUnit = trimUnit;
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent += OnNotifyFieldbusModuleOffline;

            GetProcessValueFailedCnt = 0;
        } 

        //通讯超时加载界面调用的往功能栏发消息
        private void OnNotifyFieldbusModuleOffline(string notifyInfo)
        {
            try
            {
                this.UIThread(() =>
                {
                    LogHelper.WriteInfo(typeof(ucSensorTrimDUTChannelControl), "OnNotifyFieldbusModuleOffline() Excute-----");
                    FieldbusService.Entity.ClearConnectedDevices();
                    ucSensorTrimDUTChannelControl_WorkerClearList();
                    SearchingForm.ShowMessagePopupFieldbusOfflineTip(notifyInfo); //功能栏触发界面
                }, () =>
                {
                    FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
                });

            }
            catch (Exception e)
            {
                FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
                Sound.Error();
                LogHelper.WriteDebug(typeof(ucSensorTrimDUTChannelControl), "OnNotifyFieldbusModuleOffline Excute Faield!---");
            }
        }
        #region Variables

        private FieldbusType fieldbusType;
        private T_CalDisplayItem DisplayInfo;

        private Param PrimaryVarible; // 主变量
        private Param lrvParam;
        private Param urvParam;
        #endregion

        #region Methods to initialize form
        // trying to get configuration parameters.
        private bool InitializeParam()
        {
            bool result = false;
            string strPV = System.Text.Encoding.UTF8.GetString(DisplayInfo.mPrimaryVarible, 0, 64).Trim();
            string strUnit = string.Empty;
            PrimaryVarible = FieldbusIpcMethod.InitialParam(fieldbusType, DisplayInfo.CurrAddress, strPV);
            if (PrimaryVarible != null)
            {
                FieldbusIpcMethod.GetParamUnitEx(fieldbusType, DisplayInfo.CurrAddress, PrimaryVarible.strName, ref strUnit);
                PrimaryVarible.strUnit = strUnit;
                if (!String.IsNullOrEmpty(PrimaryVarible.strUnit))
                {
                    conformTrimUnit = Units.GetUnitByName(PrimaryVarible.strUnit);
                    if (conformTrimUnit == null)
                    {
                        LogHelper.WriteDebug(typeof(ucSensorTrimDUTChannelControl), "InitializeParam() Units.GetUnitByName Failed:" + PrimaryVarible.strUnit);
                        int unitID = 0;
                        FieldbusIpcApi.GetParamUnitID(fieldbusType, DisplayInfo.CurrAddress, PrimaryVarible.strName, ref unitID);
                        if (unitID > 0)
                        {
                            conformTrimUnit = FieldbusUnit.GetUnitById(unitID);
                            LogHelper.WriteDebug(typeof(ucSensorTrimDUTChannelControl), PrimaryVarible.strName + " unitID : " + unitID);
                        }
                    }
                }

                result = true;

                //这里如果是HT_PRESS.xxxx.xx形式要处理一下
                List<string> llist = new List<string>(strPV.Split('.'));
                if (llist.Count > 1) strPV = llist[0];

                if (FieldbusService.Entity.dictProcessVariableResolution.ContainsKey(strPV))
                {
                    Decimals = FieldbusService.Entity.dictProcessVariableResolution[strPV];
                }
               
            }
            else
                LogHelper.WriteDebug(typeof(ucSensorTrimDUTChannelControl), "Read  PrimaryVarible param failed!------");

            strPV = System.Text.Encoding.UTF8.GetString(DisplayInfo.mLrv, 0, 64).Trim();
            strUnit = string.Empty;
            lrvParam = FieldbusIpcMethod.InitialParam(fieldbusType, DisplayInfo.CurrAddress, strPV);
            if (lrvParam != null)
            {
                FieldbusIpcMethod.GetParamUnitEx(fieldbusType, DisplayInfo.CurrAddress, lrvParam.strName, ref strUnit);
                lrvParam.strUnit = strUnit;
            }
            else
                LogHelper.WriteDebug(typeof(ucSensorTrimDUTChannelControl), "Read  lrvParam failed!------");
            strPV = System.Text.Encoding.UTF8.GetString(DisplayInfo.mUrv, 0, 64).Trim();
            strUnit = string.Empty;
            urvParam = FieldbusIpcMethod.InitialParam(fieldbusType, DisplayInfo.CurrAddress, strPV);
            if (urvParam != null)
            {
                FieldbusIpcMethod.GetParamUnitEx(fieldbusType, DisplayInfo.CurrAddress, urvParam.strName, ref strUnit);
                urvParam.strUnit = strUnit;
            }
            else
                LogHelper.WriteDebug(typeof(ucSensorTrimDUTChannelControl), "Read  urvParam failed!------");
                        
            return result;
        }
        // 初始化界面
        private bool InitializeForm()
        {
            if (Worker == null)
            {
                Worker = new XAsyncWorker();
            }
            Worker.Start();

            if (InitialRangeValue())
            {
                InitialProcessValue();
            }
            else
            {
                LogHelper.WriteDebug(typeof(ucSensorTrimDUTChannelControl), "InitialRangeValue() failed!------");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Add the async method call to worker
        /// </summary>
        /// <returns></returns>
        private bool InitialProcessValue()
        {
            GetProcessValueFailedCnt = 0;
            XAsyncCall call = new XAsyncCall(null, new XAsyncCallBack(GetProcessValue), -1, lblValue);
            Worker.Add(call);

            return true;
        }

        void ucSensorTrimDUTChannelControl_Disposed(object sender, EventArgs e)
        {
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
            if (Worker != null)
            {
                Worker.ClearList();
            }
        }

        public void ucSensorTrimDUTChannelControl_WorkerClearList()
        {
            if (Worker != null)
            {
                Worker.ClearList();
            }
        }
        /// <summary> 暂停async线程
        /// 
        /// </summary>
        public void ucSensorTrimDUTChannelControl_WorkerPauseThread()
        {
            if (Worker != null)
            {
                Worker.PauseThread();
            }
        }
        /// <summary> 重启async线程
        /// 
        /// </summary>
        public void ucSensorTrimDUTChannelControl_WorkerRestartThread()
        {
            if (Worker != null)
            {
                Worker.RestartThread();
            }
        }
        /// <summary> 模拟AI 有内部流程 只能add call 不要直接调用 asyncworker把call加入list中然后执行的
        /// 
        /// </summary>
        /// <param name="call"></param>
        /// <param name="callResult"></param>
        private void GetProcessValue(XAsyncCall call, out XAsyncCallResult callResult)
        {
            if (!FieldbusService.Entity.FieldbusModuleIsOnline)
            {
                callResult = XAsyncCallResult.Execute | XAsyncCallResult.RemoveFromList;
                Worker.ClearList();
                return;
            }
            ucLabel label = call.UserData as ucLabel;
            callResult = XAsyncCallResult.Execute;
            string valueText = "---";
            string unitText = "--";
            try
            {
                string strValue = "";
                short runResult = FieldbusIpcMethod.GetParamValue(fieldbusType, DisplayInfo.CurrAddress, PrimaryVarible.strName, ref strValue);
                if (runResult == 0 && !string.IsNullOrEmpty(strValue))
                {
                    float value = float.Parse(strValue);
                    valueText = TextFormat.Format(value, Decimals);
                    // 获取单位名称字符串
                    if (conformTrimUnit == null)
                    {
                        Unit gotUnit = Units.GetUnitByName(PrimaryVarible.strUnit);
                        if (gotUnit == null)
                        {
                            int unitID = 0;
                            FieldbusIpcApi.GetParamUnitID(fieldbusType, DisplayInfo.CurrAddress, PrimaryVarible.strName, ref unitID);
                            if (unitID > 0)
                            {
                                conformTrimUnit = FieldbusUnit.GetUnitById(unitID);
                                LogHelper.WriteDebug(typeof(ucSensorTrimDUTChannelControl), PrimaryVarible.strName + " unitID : " + unitID);
                            }
                          
                        }
                        else
                        {
                            conformTrimUnit = gotUnit;
                            unitText = ConformTrimUnit.ToString();
                        }
                    }
                    GetProcessValueFailedCnt = 0;
                }
                else
                {
                    GetProcessValueFailedCnt++;
                    string runResultInfo = null;
                    if (FieldbusService.Entity.GetParamReadWriteErrorInfo(runResult, ref runResultInfo) == (int)ResultCode.FUNCTION_OK)
                    {
                    }
                }
                if (GetProcessValueFailedCnt < FieldbusService.ReadParamMaxRetryTimes)
                {
                    callResult = XAsyncCallResult.Execute;
                }
                else
                {
                    callResult = XAsyncCallResult.Execute | XAsyncCallResult.RemoveFromList;
                    Worker.ClearList();
                }
                              
            }
            catch (Exception e)
            {
                callResult = XAsyncCallResult.Execute | XAsyncCallResult.RemoveFromList;
                LogHelper.WriteDebug(typeof(ucSensorTrimDUTChannelControl), e.StackTrace + "\n error info:" + e.Message);
            }
            finally
            {
                this.UIThread(() =>
                {
                    label.Text = valueText;     

                    if (ConformTrimUnit == null)
                    {
                        lblUnit.Text = PrimaryVarible.strUnit;
                    }
                    else
                        lblUnit.Text = ConformTrimUnit.ToString();

                }, () =>
                {
                });
            }
         }


        //获取范围上下限
        private bool InitialRangeValue()
        {
            return GetRangeValue();
        }

        private bool GetRangeValue()
        { 
            string rangeUnitText = "---";
            String lowerLevelText = "--";
            try
            {
                 

                string strLrv = "";
                string strUrv = "";
                 
                short runFaultLrvResult = FieldbusIpcMethod.GetParamValue(fieldbusType, DisplayInfo.CurrAddress, lrvParam.strName, ref strLrv);
                short runFaultUrvsult = FieldbusIpcMethod.GetParamValue(fieldbusType, DisplayInfo.CurrAddress, urvParam.strName, ref strUrv);

                if (runFaultLrvResult == 0 && runFaultUrvsult == 0)
                {
                    lowerLevelText = lrvParam.strUnit;
                    Unit gotUnit = Units.GetUnitByName(lowerLevelText);
                    if (gotUnit == null)
                    {
                        LogHelper.WriteDebug(typeof(ucSensorTrimDUTChannelControl), "GetRangeValue() Units.GetUnitByName Failed:" + lowerLevelText);
                        int unitID = 0;
                        FieldbusIpcApi.GetParamUnitID(fieldbusType, DisplayInfo.CurrAddress, lrvParam.strName, ref unitID);
                        if (unitID > 0)
                        {
                            conformTrimUnit = FieldbusUnit.GetUnitById(unitID);
                            LogHelper.WriteDebug(typeof(ucSensorTrimDUTChannelControl), lrvParam.strName + " unitID : " + unitID);
                        }
                    }

                    if (conformTrimUnit == null && gotUnit != null)
                    {
                        conformTrimUnit = gotUnit;
                    }


                    _allowableLrv = float.Parse(strLrv);
                    _allowableUrv = float.Parse(strUrv);

                    if (gotUnit != null && gotUnit != ConformTrimUnit)
                    {
                        float lrv, urv;
                        gotUnit.Convert(_allowableLrv, conformTrimUnit, out lrv);
                        gotUnit.Convert(_allowableUrv, conformTrimUnit, out urv);

                        _allowableLrv = lrv;
                        _allowableUrv = urv;
                    }

                    strLrv = TextFormat.Format(_allowableLrv, RangeDecimals);
                    strUrv = TextFormat.Format(_allowableUrv, RangeDecimals);

                    if(SensorLRV>0 || SensorURV > 0)
                    {
                        strLrv = TextFormat.Format(SensorLRV, RangeDecimals);
                        strUrv = TextFormat.Format(SensorURV, RangeDecimals);
                    }
                    else
                    {
                        SensorLRV = float.Parse(strLrv);
                        SensorURV = float.Parse(strUrv);
                    }


 

                    if (conformTrimUnit != null)
                    {
                        rangeUnitText = String.Format("({0}~{1}){2}", strLrv, strUrv, conformTrimUnit.ToString());
                    }
                    else
                        rangeUnitText = String.Format("({0}~{1}){2}", strLrv, strUrv, lowerLevelText);

                    return true;
                }
                else
                {

                    LogHelper.WriteDebug(typeof(ucSensorTrimDUTChannelControl), lrvParam.strName + " : " + strLrv + " ,result:" + runFaultLrvResult);
                    LogHelper.WriteDebug(typeof(ucSensorTrimDUTChannelControl), urvParam.strName + " : " + strUrv + " ,result:" + runFaultUrvsult);
 
                    string runResultInfo = null; 
                    if (runFaultLrvResult > 0 && FieldbusService.Entity.GetParamReadWriteErrorInfo(runFaultLrvResult, ref runResultInfo) == (int)ResultCode.FUNCTION_OK)
                    {
                    }
                    if (runFaultLrvResult > 0 && FieldbusService.Entity.GetParamReadWriteErrorInfo(runFaultUrvsult, ref runResultInfo) == (int)ResultCode.FUNCTION_OK)
                    {
                    }
                }

            }
            catch (Exception e)
            {
                LogHelper.WriteDebug(typeof(ucSensorTrimDUTChannelControl), e.StackTrace + "\n error info:" + e.Message);
            }
            finally
            {
                lblChOptions.Text = rangeUnitText;

            }
            return false; 
        }

 
        #endregion


        public bool InitializeControl(T_CalDisplayItem display)
        {
            bool  Result = false;
            this.UIThread(() =>
            {
                DisplayInfo = display;//板卡地址，精度，通道名称

                Result = InitializeParam();
                if (Result)
                {
 
                    Result = InitializeForm();
                    if (!Result)
                    {
                        LogHelper.WriteDebug(typeof(ucSensorTrimDUTChannelControl), "InitializeForm() failed!------");
                    }
                }
                else
                {
                    LogHelper.WriteDebug(typeof(ucSensorTrimDUTChannelControl), "InitializeParam() failed!------");
                }
                if (fieldbusType == FieldbusType.FF)
                {
                    lblChOptions.Image = SOLVIZA.Resources.ImagesManager.Channel.FF_Active;
                }
                else
                {
                    lblChOptions.Image = SOLVIZA.Resources.ImagesManager.Channel.PA_Active;
                }
            },  () =>
            {
            });
            return Result;
        }

           

        #region Controls

        protected SOLVIZA.Windows.Forms.ucLabel lblChOptions; //通道信息
        public        SOLVIZA.Windows.Forms.ucNumericLabel lblValue;
        protected     SOLVIZA.Windows.Forms.ucLabel lblUnit;

        private XAsyncWorker Worker;
        #endregion 

    }
}
