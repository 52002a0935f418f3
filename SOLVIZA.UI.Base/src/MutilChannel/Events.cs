/*
 * Delegates for multichannel run state, switching record mode between auto and manual, stopping
 * recording and value changes, plus PointType, which distinguishes one point from many.
 */
using SOLVIZA.Module.BaseChannels;
using System.Collections.Generic;

namespace SOLVIZA.UI.Base.MutilChannel
{
    public delegate void OnRunningEventHandler(string name, bool isRun, List<BaseChannel> channels);
    public delegate void OnRecordTypeChangeEventHandler(bool isAuto);
    public delegate void OnStopRecordEventHandler(bool isStop);
    public delegate void OnRecordValueChangeEventHandler();
    public enum PointType
    {
        OnePoint = 0,
        MultiPoint,
    }
}
