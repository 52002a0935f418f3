/*
 * Holds a channel's two ACM settings, PVSetting and ACMtype; the parameterless constructor sets
 * both to AC, and == and != compare configs by value.
 */
namespace SOLVIZA.Module.ChannelConfigs
{
    using XmasCE.Application.Core;
    public class ACMConfig : ChannelConfig
    {
        private ACMPV _pvSetting;
        private ACMType _defaultACMType;
        public ACMPV PVSetting
        {
            get => _pvSetting;
            set => _pvSetting = value;
        }
        public ACMType ACMtype
        {
            get => _defaultACMType;
            set => _defaultACMType = value;
        }
        public ACMConfig()
        {
            this.PVSetting = ACMPV.AC;
            this.ACMtype = ACMType.AC;
        }
        public ACMConfig(ACMPV pvSetting, ACMType defaultACMType)
        {
            this.PVSetting = pvSetting;
            this.ACMtype = defaultACMType;
        }

        /// <summary>
        /// Two non-null configs are equal when both settings match. If either side is null,
        /// object.Equals makes two nulls equal and a null never equal to an instance.
        /// </summary>
        public static bool operator ==(ACMConfig config1, ACMConfig config2)
        {
            if (object.Equals(config1, null) || object.Equals(config2, null))
                return object.Equals(config1, config2);

            if (config1.PVSetting == config2.PVSetting && config1.ACMtype == config2.ACMtype)
                return true;

            return false;
        }

        public static bool operator !=(ACMConfig config1, ACMConfig config2)
        {
            // Defined as the negation of ==, so the null rules carry over unchanged.
            return !(config1 == config2);
        }
    }
}
