// The transfer (DI*) classes name the enums they store under DI* names, and assign them to and
// from the working classes' enums without a cast: each DI* name is the working enum itself.
global using DIUnitType = XmasCE.Application.Core.UnitType;
global using DIPressureType = XmasCE.Application.Core.PressureType;
global using DISwitchStatus = SOLVIZA.Module.Common.SwitchStatus;
global using DIStroke = SOLVIZA.Module.Common.Stroke;
