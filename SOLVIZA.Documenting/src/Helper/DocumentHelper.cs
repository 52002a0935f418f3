/*
 * Maps an instrument category to display resources: a small image from ImagesManager and a
 * localized name from StringsManager. Both methods are static switches over InstrumentCategory
 * that return null for any category they do not list, so callers must handle null. The name lookup
 * covers fewer categories than the image lookup, so a category can have an image but no name.
 */
using System;
using System.Text;

using Drawing = System.Drawing;

using SOLVIZA.Documenting.Common;
using SOLVIZA.Resources;

namespace SOLVIZA.Documenting.Helper
{
    public class DocumentHelper
    {
        /// <summary>
        /// Several categories share one image: the temperature indicator, switch and transmitter
        /// variants with and without a sensor reuse the base image, and all four flow categories
        /// use the flowmeter image. A new category needs a case here, otherwise it falls to default
        /// and yields null.
        /// </summary>
        public static Drawing.Image GetInstrumentSmallImageByCategory(InstrumentCategory category)
        {
            Drawing.Image image = null;
            // The switch compares only the enum value; a value outside the listed members also
            // reaches default.
            switch (category)
            {

                ///Pressure Related

                //Pressure Dial Gauge
                case InstrumentCategory.PressureDialGauge:
                    image = ImagesManager.Instruments.pressureDialGauge;
                    break;
                //Pressure Digital Gauge
                case InstrumentCategory.PressureDigitalGauge:
                    image = ImagesManager.Instruments.pressureDigitalGauge;
                    break;
                //Pressure Transmitter
                case InstrumentCategory.PressureTransmitter:
                    image = ImagesManager.Instruments.pressureTransmitter;
                    break;
                //Pressure Switch
                case InstrumentCategory.PressureSwitch:
                    image = ImagesManager.Instruments.pressureSwitch;
                    break;
                //IP Converter
                case InstrumentCategory.IPConverter:
                    image = ImagesManager.Instruments.IPConverter;
                    break;
                case InstrumentCategory.PressureSensor:
                    image = ImagesManager.Instruments.pressureSensor;
                    break;
                //Loop Displayer
                case InstrumentCategory.LoopDisplayer:
                    image = ImagesManager.Instruments.taskLoopDisplay;
                    break;
                //Loop Transmitter
                case InstrumentCategory.LoopTransmitter:
                    // Loop transmitter reuses the generic sensor image rather than one of its own.
                    image = ImagesManager.Instruments.sensor;
                    break;
                //Signal Isolator
                case InstrumentCategory.SignalIsolator:
                    image = ImagesManager.Instruments.signalIsolator;
                    break;






                //Temperature Related

                case InstrumentCategory.LimitSwitch:
                    // Limit switch is shown with the temperature switch image.
                    image = ImagesManager.Instruments.temperatureSwitch;
                    break;
                //Temperature Indicator
                case InstrumentCategory.TemperatureIndicator:
                    image = ImagesManager.Instruments.temperatureIndicator;
                    break;
                //Temperature Indicator With Sensor
                case InstrumentCategory.TemperatureIndicatorWithSensor:
                    // The with-sensor variant gets the same image as the plain indicator, so the
                    // image alone cannot tell the two apart.
                    image = ImagesManager.Instruments.temperatureIndicator;
                    break;
                //Temperature Switch
                case InstrumentCategory.TemperatureSwitch:
                    image = ImagesManager.Instruments.temperatureSwitch;
                    break;
                //Temperature Switch With Sensor
                case InstrumentCategory.TemperatureSwitchWithSensor:
                    image = ImagesManager.Instruments.temperatureSwitch;
                    break;
                //Temperature Transmitter
                case InstrumentCategory.TemperatureTransmitter:
                    image = ImagesManager.Instruments.temperatureTransmitter;
                    break;
                //Temperature Transmitter With Sensor
                case InstrumentCategory.TemperatureTransmitterWithSensor:
                    image = ImagesManager.Instruments.temperatureTransmitter;
                    break;


                #region FlowMeter Related(Except Column and HP)

                // Differential Pressure flowmeter
                case InstrumentCategory.DPFlowmeter:
                    image = ImagesManager.Instruments.flowmeter;
                    break;
                //Flow Integrator
                case InstrumentCategory.FlowIntegrator:
                    image = ImagesManager.Instruments.flowmeter;
                    break;
                //Instantaneous flowmeter
                case InstrumentCategory.InstantaneousFlowmeter:
                    image = ImagesManager.Instruments.flowmeter;
                    break;
                //Turbine/Vortex/Positive/Coriolis flowmeter
                case InstrumentCategory.VortexFlowmeter:
                    image = ImagesManager.Instruments.flowmeter;
                    break;
                #endregion

                //Group
                case InstrumentCategory.Group:
                    // Group gets the general folder image from ImagesManager.General instead of an
                    // instrument image.
                    image = ImagesManager.General.Folder;
                    break;
                case InstrumentCategory.ValveOpeningMeter:
                    image = ImagesManager.Instruments.ValveOpeningGaugeSmall;
                    break;
                // Any other category leaves image null, and the method returns null.
                default:
                    break;
            }
            // The caller receives the ImagesManager image as returned, or null.
            return image;
        }
        /// <summary>
        /// Returns the localized display name for the five listed categories, each looked up by a
        /// fixed resource key; for example ValveOpeningMeter uses the key ValveOpeningGauge, not
        /// its enum name, so the key must match the resource entry rather than the enum member.
        /// </summary>
        public static string GetCategoryName(SOLVIZA.Documenting.Common.InstrumentCategory category)
        {
            string strCategory = null;
            switch (category)
            {
                //Pressure Dial Gauge
                case InstrumentCategory.PressureDialGauge:
                    // The four pressure cases use keys identical to their enum member names.
                    strCategory = StringsManager.GetString("PressureDialGauge");
                    break;
                //Pressure Digital Gauge
                case InstrumentCategory.PressureDigitalGauge:
                    strCategory = StringsManager.GetString("PressureDigitalGauge");
                    break;
                //Pressure Transmitter
                case InstrumentCategory.PressureTransmitter:
                    strCategory = StringsManager.GetString("PressureTransmitter");
                    break;
                //Pressure Switch
                case InstrumentCategory.PressureSwitch:
                    strCategory = StringsManager.GetString("PressureSwitch");
                    break;
                //VlaveOpeningGauge
                case InstrumentCategory.ValveOpeningMeter:
                    strCategory = StringsManager.GetString("ValveOpeningGauge");
                    break;
                // Every other category, including those that have an image in the method above,
                // returns null.
                default:
                    break;
            }
            return strCategory;
        }
    }
}
