using SOLVIZA.Documenting.Common;
using SOLVIZA.Module.Base;
using System.Collections.Generic;
using System.Drawing;

namespace SOLVIZA.Documenting.Base
{
    /// <summary>
    /// Handlers receive the state value just stored in TRunningInfo.RunningState.
    /// </summary>
    public delegate void OnRunningStateChangedEventHandler(RunningState state);

    //채널, 태스크, 모듈연결도, 실행 정보
    /// <summary>
    /// 채널, 태스크, 모듈연결도, 실행 정보
    /// </summary>
    public class TRunningInfo
    {
        /// <summary>
        /// Raised only from the RunningState setter, and only when the value actually changes.
        /// Handlers run synchronously inside the setter.
        /// </summary>
        public event OnRunningStateChangedEventHandler OnRunningStateChanged = null;

        private RunningState _runningState = RunningState.None;
        /// <summary>
        /// 실행정보의 상태
        /// </summary>
        public RunningState RunningState
        {
            get { return _runningState; }
            set
            {
                // Assigning the current state again is a no-op, so listeners never see the same
                // state twice in a row.
                if (_runningState != value)
                {
                    _runningState = value;
                    // No handler may be attached, so the event is raised only when it is non-null.
                    if (OnRunningStateChanged != null)
                        OnRunningStateChanged(_runningState);
                }
            }
        }

        private Image _connectionGraph;
        /// <summary>
        /// 모듈연결도
        /// </summary>
        public Image ConnectionGraph
        {
            get { return _connectionGraph; }
            set { _connectionGraph = value; }
        }

        private TTask _task;
        /// <summary>
        /// 실행할 태스크 정보
        /// </summary>
        public TTask Task
        {
            get { return _task; }
            set { _task = value; }
        }

        private TRunningPointList _runningPointList;
        /// <summary>
        /// 실행할 포인트 정보
        /// </summary>
        public TRunningPointList RunningPointList
        {
            get { return _runningPointList; }
            set { _runningPointList = value; }
        }

        private IChannel _inputCH;
        /// <summary>
        /// 연결된 입력 채널 정보
        /// </summary>
        public IChannel InputCH
        {
            get { return _inputCH; }
            set { _inputCH = value; }
        }

        private IChannel _outputCH;
        /// <summary>
        /// 연결된 출력 채널정보
        /// </summary>
        public IChannel OutputCH
        {
            get { return _outputCH; }
            set { _outputCH = value; }
        }

        private object inputCHSensorInfo;
        //인풋 채널에 입력된 센서의 정보
        public object InputCHSensorInfo
        {
            get { return inputCHSensorInfo; }
            set { inputCHSensorInfo = value; }
        }

        private object outputCHSensorInfo;
        //아웃풋 채널에 입력된 센서의 정보
        public object OutputCHSensorInfo
        {
            get { return outputCHSensorInfo; }
            set { outputCHSensorInfo = value; }
        }

        private IChannel _secondOutputCH;
        /// <summary>
        /// 연결된 보조 출력 채널정보
        /// </summary>
        public IChannel SecondOutputCH
        {
            get { return _secondOutputCH; }
            set { _secondOutputCH = value; }
        }

        /// <summary>
        /// Created with the object and exposed without a setter, so it is never null. Callers fill
        /// this list in place.
        /// </summary>
        private TProcessRunningResultPointList _processRunningResultPointList = new TProcessRunningResultPointList();
        /// <summary>
        /// 프로세스 채널의 실행 결과 포인트정보에 대한 데이터 리스트
        /// </summary>
        public TProcessRunningResultPointList ProcessRunningResultPointList
        {
            get { return _processRunningResultPointList; }
        }

        /// <summary>
        /// Two slots that start out null. The setter is absent, so callers assign the slots, not
        /// the array. ConvertToContactResultPointLists skips empty slots.
        /// </summary>
        private TContactRunningResultPointList[] _contactRunningResultPointListArray = new TContactRunningResultPointList[2];
        /// <summary>
        /// 접점의 실행 결과 포인트정보에 대한 데이터 리스트
        /// </summary>
        public TContactRunningResultPointList[] ContactRunningResultPointListArray
        {
            get { return _contactRunningResultPointListArray; }
        }

        /// <summary>
        /// 생성자 모듈
        /// 실행에 필요한 모든 요소를 입력할때
        /// </summary>
        /// <param name="connectionGraph">모듈연결도</param>
        /// <param name="task">실행할 태스크 정보</param>
        /// <param name="pointList">실행할 포인트 정보</param>
        /// <param name="input">연결된 입력 채널 정보</param>
        /// <param name="output">연결된 출력 채널정보</param>
        public TRunningInfo(Image connectionGraph, TTask task, TRunningPointList pointList, IChannel input, IChannel output)
        {
            // This overload leaves both sensor-info properties null. The secondary output channel
            // is set to null explicitly.
            this.ConnectionGraph = connectionGraph;
            this.Task = task;
            this.RunningPointList = pointList;
            this.InputCH = input;
            this.OutputCH = output;
            this.SecondOutputCH = null;
        }

        /// <summary>
        /// 생성자 모듈
        /// 실행에 필요한 모든 요소를 입력할때
        /// </summary>
        /// <param name="connectionGraph">모듈연결도</param>
        /// <param name="task">실행할 태스크 정보</param>
        /// <param name="pointList">실행할 포인트 정보</param>
        /// <param name="input">연결된 입력 채널 정보</param>
        /// <param name="output">연결된 출력 채널정보</param>
        /// <param name="intputSensorInfo">입력채널 센서정보</param>
        /// <param name="outputSensorInfo">출력채널 센서정보</param>
        public TRunningInfo(Image connectionGraph, TTask task, TRunningPointList pointList, IChannel input, IChannel output, object intputSensorInfo, object outputSensorInfo)
        {
            this.ConnectionGraph = connectionGraph;
            this.Task = task;
            this.RunningPointList = pointList;
            this.InputCH = input;
            this.OutputCH = output;
            this.SecondOutputCH = null;

            // Sensor info is kept as an untyped object exactly as passed. Readers must know the
            // type they expect.
            this.InputCHSensorInfo = intputSensorInfo;
            this.OutputCHSensorInfo = outputSensorInfo;
        }

        /// <summary>
        /// 생성자 모듈
        /// 실행에 필요한 모든 요소를 입력할때
        /// </summary>
        /// <param name="connectionGraph">모듈연결도</param>
        /// <param name="task">실행할 태스크 정보</param>
        /// <param name="pointList">실행할 포인트 정보</param>
        /// <param name="input">연결된 입력 채널 정보</param>
        /// <param name="output">연결된 출력 채널정보</param>
        /// <param name="secondOutput">연결된 보조 출력 채널정보</param>
        public TRunningInfo(Image connectionGraph, TTask task, TRunningPointList pointList, IChannel input, IChannel output, IChannel secondOutput)
        {
            this.ConnectionGraph = connectionGraph;
            this.Task = task;
            this.RunningPointList = pointList;
            this.InputCH = input;
            this.OutputCH = output;
            this.SecondOutputCH = secondOutput;
        }

        /// <summary>
        /// 접점에 실행된 리스트들을 결과용 접점 리스트로 변환
        /// </summary>
        /// <returns>변환된 결과용 접점 리스트</returns>
        public List<TResultContactPointList> ConvertToContactResultPointLists()
        {
            // The capacity of 2 matches the slot array. The result is an empty list, never null,
            // when no contact results exist.
            List<TResultContactPointList> ret = new List<TResultContactPointList>(2);
            if (ContactRunningResultPointListArray != null)
                foreach (var item in ContactRunningResultPointListArray)
                {
                    if (item != null)
                    {
                        TResultContactPointList resultCon = item.ConvertToContactResultPointList();
                        // Conversions that yield null are dropped. The returned list can therefore
                        // be shorter than the number of filled slots.
                        if (resultCon != null)
                            ret.Add(resultCon);
                    }
                }

            return ret;
        }
    }

    /// <summary>
    /// 결과저장용 실행결과 정보
    /// </summary>
    public class TResultData
    {
        private TResultProcessPointList _processPointList;
        /// <summary>
        /// 프로세스 채널의 실행 결과 포인트정보에 대한 데이터 리스트
        /// </summary>
        public TResultProcessPointList ProcessPointList
        {
            get { return _processPointList; }
            set { _processPointList = value; }
        }

        /// <summary>
        /// Starts as an empty list, but either constructor may replace it with whatever it is
        /// given.
        /// </summary>
        private List<TResultContactPointList> _contactPointLists = new List<TResultContactPointList>(2);
        /// <summary>
        /// 접점의 실행 결과 포인트정보에 대한 데이터 리스트
        /// </summary>
        public List<TResultContactPointList> ContactPointLists
        {
            get { return _contactPointLists; }
            set { _contactPointLists = value; }
        }

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="processPointList">프로세스 채널의 실행 결과 포인트정보</param>
        /// <param name="contactPointList">접점의 실행 결과 포인트정보</param>
        public TResultData(TResultProcessPointList processPointList, List<TResultContactPointList> contactPointList)
        {
            this.ProcessPointList = processPointList;
            // Both arguments are stored as given and may be null. Unlike the field initializer,
            // nothing here guarantees a non-null list.
            this.ContactPointLists = contactPointList;
        }

        /// <summary>
        /// resultData must not be null. The implicit conversion below checks for null before
        /// calling this. A null process list leaves ProcessPointList null. A null or empty contact
        /// array keeps the default empty list.
        /// </summary>
        public TResultData(Documenting.DataInterface.Base.DITResultData resultData)
        {
            if (resultData.ProcessPointList != null)
                this.ProcessPointList = resultData.ProcessPointList;

            if (resultData.ContactPointLists != null && resultData.ContactPointLists.Length > 0)
            {
                // Each element is cast individually, so every entry must convert to
                // TResultContactPointList.
                this.ContactPointLists.Clear();
                for (int i = 0; i < resultData.ContactPointLists.Length; i++)
                    ContactPointLists.Add((TResultContactPointList)resultData.ContactPointLists[i]);
            }
        }

        /// <summary>
        /// A null value converts to null in both directions instead of throwing.
        /// </summary>
        public static implicit operator TResultData(Documenting.DataInterface.Base.DITResultData diResultData)
        {
            return diResultData == null ? null : new TResultData(diResultData);
        }

        public static implicit operator Documenting.DataInterface.Base.DITResultData(TResultData resultData)
        {
            return resultData == null ? null : new Documenting.DataInterface.Base.DITResultData(resultData);
        }
    }
}
