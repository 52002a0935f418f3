using System;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Resources;
using XmasCE.Application.Core;

namespace SOLVIZA.Module.ElectricM.Channels
{
    /// <summary>
    /// An input the board measures as one item over a fixed range (voltage, current, frequency,
    /// HART loop current); loading it selects the item on the board.
    /// </summary>
    public abstract class EMItemChannel : ElectricMChannel
    {
        public override string ItemText { get { return Name; } }

        protected EMItemChannel(byte guid, string name, FunctionType funcType, byte itemCode, ElectricUnit unit,
            double lrv, double urv, double lrvLimit, double urvLimit, string taskKey)
            : base(new Guid(0, 100, 1, 0, 0, 0, 0, 0, 0, 0, guid), name, funcType, itemCode,
            new TRange(unit.Name, 8, lrv, urv, unit, String.Empty, lrv, urv, 8),
            new TRange(unit.Name, 8, lrv, urv, unit, String.Empty, lrv, urv, 8),
            ImagesManager.Channel.Input, ImagesManager.Channel.Input_Active)
        {
            InnerRange = new TRange(unit.Name, 8, lrv, urv, unit, String.Empty, lrvLimit, urvLimit, 8);
            TaskName = StringsManager.GetString(taskKey);
        }

        /// <summary>
        /// The board measures the item from now on (with the loop power that a current input's
        /// config asks for); the profile keeps the channel unless noSave.
        /// </summary>
        public override bool Load(bool noSave, ChannelConfig config)
        {
            bool withloop = false;
            // A current input's config (the HART wiring) chooses the loop power.
            EMmAConfig mAConfig = config as EMmAConfig;
            if (mAConfig != null) ElectricityM.Entity.SetLoopPower(mAConfig.LoopPowerEnabled);
            if (OnGetLoopPowerEnabled != null) withloop = OnGetLoopPowerEnabled();
            if (ElectricityM.Commands.SetMeasureItem(ItemCode, false, withloop))
            {
                if (!noSave) EMChannelProfile.ChannelType = FunctionType;
                return true;
            }
            return false;
        }
    }
}
