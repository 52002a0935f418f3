// Stand-in for the outside framework's XmasCE.Application.Core.CalibrationRole: who calibrates.
// The parts name the same role several ways; those names are aliases of one value.
namespace XmasCE.Application.Core
{
    public enum CalibrationRole
    {
        /// <summary>The user's own (field) calibration, data type 70.</summary>
        User = 0,
        USER = User,
        Customer = User,
        Operator = User,
        Assemble = User,
        UserSpec = User,

        /// <summary>The maker's calibration, data type 85.</summary>
        Factory = 1,
        FACTORY = Factory,
        Manufacturer = Factory,
        Manufacture = Factory,
        Master = Factory,
        ProduceDealer = Factory,
        FactoryCal = Factory,
        DeviceCal = Factory,

        Engineer = 2,
        ENGINEER = Engineer,

        /// <summary>Entered with the boot-up password.</summary>
        Maintenance = 3,
        MaintainImage = Maintenance,

        Marketing = 4,
        Service,
        Admin,
        Qualified,
        Work,
        Trim,
        Precision,
        Hfl,
        Source,
        Standard,
        Sensor,
        External,
        Analog,
        DataReading,
        ReadOnly,
        TransmitAI,
        TransmitAO,
        COMMISSIONING
    }
}
