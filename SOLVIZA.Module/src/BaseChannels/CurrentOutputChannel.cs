/*
 * Declares an internal class with no members, fields or base type in this namespace.
 */
using XmasCE.Application.Core;
using XmasCE.Conversion;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Functions;
using SOLVIZA.Resources;

namespace SOLVIZA.Module.BaseChannels
{
    class CurrentOutputChannel
    {
    }
}
