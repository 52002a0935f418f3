using ProtoBuf;

namespace SOLVIZA.RemoteLink
{
    public enum ChannelType
    {
        None,  //无
        RTD,    //温度
        TC,    //TC
        mA,  //电流
        V,  //电压
        Switch, //状态
        Hart    //hart
    }

    //value value status
    public enum ValueStatus
    {
        /// <summary>
        /// Starts at 1, so OverRange = 2 and OverAndNaN = 3. Zero is not a named member.
        /// </summary>
        Normal = 1,  //没有超量程
        OverRange,  //超量程
        OverAndNaN  //超量程并且没有稳点,既是超量程又抖动
    }
}
