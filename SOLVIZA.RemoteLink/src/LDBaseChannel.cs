/*
 * Base protobuf contract for a live-data channel, copying the type and online state from a module
 * channel. ProtoInclude tags 3 to 5 select the subclass on the wire, so they must stay distinct
 * from member tags 1 and 2.
 */
using ProtoBuf;

namespace SOLVIZA.RemoteLink
{
    [ProtoContract]
    [ProtoInclude(3,typeof(LDEle_Channel))]
    [ProtoInclude(4, typeof(LDSwitch_Channel))]
    [ProtoInclude(5, typeof(LDPressure_Channel))]
    public class LDBaseChannel
    {
        [ProtoMember(1, IsRequired = true)]
        public SOLVIZA.Module.Base.FunctionType ChannelType { get; set; }

        [ProtoMember(2)]
        public bool Enable { get; set; }

        public LDBaseChannel() { }
        public LDBaseChannel(SOLVIZA.Module.BaseChannels.BaseChannel channel)
        {
            // A null channel leaves ChannelType at its default value and Enable false.
            if (channel != null)
            {
                this.ChannelType = channel.FunctionType;
                this.Enable = channel.IsOnline;
            }
        }
    }
}
