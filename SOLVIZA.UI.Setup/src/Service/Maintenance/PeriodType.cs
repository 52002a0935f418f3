/*
 * Declares three period granularities, year, month and day, numbered 0 to 2.
 */
using SOLVIZA.Core;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.Resources;
using XmasCE.OS;
using XmasCE.IO.Log;
using XmasCE.Application.Core;

namespace SOLVIZA.UI.Setup.Service.Maintenance
{
    public enum PeriodType
    {
        Year,
        Month,
        Day
    }
}
