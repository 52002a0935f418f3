/*
 * Builds two fixed catalogues of wiring diagrams, each entry pairing a localized label with an
 * image resource key, and opens a dialog showing a chosen slice of them. The static constructor
 * fills channelWires in a set order of groups, then fills taskWires with three calibration
 * entries. show maps a mode string to a subset of these lists by fixed positions, moves the start
 * page when HART or fieldbus entries are dropped, and passes both to WireDisplayNewForm as a modal
 * dialog.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using SOLVIZA.Resources;
using SOLVIZA.Core.Settings;

namespace SOLVIZA.UI.WireHelper
{
    public class Helper
    {
        /// <summary>
        /// Holds 19 entries, and show depends on their positions: 0-3 loop input, 4-8 loop output,
        /// 9-13 HART, 14-15 fieldbus, 16-18 current output. Inserting or reordering entries shifts
        /// every case in show.
        /// </summary>
        public static List<Pair> channelWires;
        /// <summary>
        /// Three calibration task diagrams, all shown together by the TASK mode.
        /// </summary>
        public static List<Pair> taskWires;

        /// <summary>
        /// Labels are looked up once here, so they keep the language that is in effect when the
        /// class is first used.
        /// </summary>
        static Helper()
        {
            List<Pair> channelList = new List<Pair>();
            //LOOP INPUT
            channelList.Add(new Pair(StringsManager.GetString("Wiring_Voltage_Measure"), "Wiring.Wirehelp.emV"));
            channelList.Add(new Pair(StringsManager.GetString("Wiring_Current_Measure"), "Wiring.Wirehelp.emmASink"));
            channelList.Add(new Pair(StringsManager.GetString("Wiring_Current_Measure") + "&24V", "Wiring.Wirehelp.emmASRC"));
            channelList.Add(new Pair("V&24V", "Wiring.Wirehelp.V24V"));
            //LOOP OUTPUT
            channelList.Add(new Pair(StringsManager.GetString("Wiring_Voltage_Output"), "Wiring.Wirehelp.esV"));
            channelList.Add(new Pair(StringsManager.GetString("Wiring_Current_Output"), "Wiring.Wirehelp.esmASRC"));
            channelList.Add(new Pair(StringsManager.GetString("Wiring_Current_Output") + "&" + StringsManager.GetString("BackTest"), "Wiring.Wirehelp.esmASRC_Measure"));
            channelList.Add(new Pair(StringsManager.GetString("mASinkOutput"), "Wiring.Wirehelp.esmASink"));
            channelList.Add(new Pair(StringsManager.GetString("mASinkOutput") + "&" + StringsManager.GetString("BackTest"), "Wiring.Wirehelp.esmASink_Measure"));
            //HART
            channelList.Add(new Pair("HART:" + StringsManager.GetString("HART_IPIR"), "Wiring.Wirehelp.hartInt"));
            channelList.Add(new Pair("HART:" + StringsManager.GetString("HART_EPER"), "Wiring.Wirehelp.HartExtAll"));
            channelList.Add(new Pair("HART:" + StringsManager.GetString("HART_EPIR"), "Wiring.Wirehelp.HartExtInt"));
            channelList.Add(new Pair("HART:" + StringsManager.GetString("HART_EPER_Loop"), "Wiring.Wirehelp.hartExt"));
            channelList.Add(new Pair("HART:" + StringsManager.GetString("ValveOpeningGauge"), "Wiring.Wirehelp.HART_Valve"));
            
            //Fieldbus
            channelList.Add(new Pair(StringsManager.GetString("Fieldbus_IPower"), "Wiring.Wirehelp.FieldbusWireHelp_IP"));
            channelList.Add(new Pair(StringsManager.GetString("Fieldbus_EPower"), "Wiring.Wirehelp.FieldbusWireHelp_EP"));

            //Current Output
            channelList.Add(new Pair(StringsManager.GetString("Ext_Output") + ": 24V", "Wiring.Wirehelp.CurrentOutput24V"));
            channelList.Add(new Pair(StringsManager.GetString("Ext_Output") + ":" + StringsManager.GetString("Wiring_Current_Output"), "Wiring.Wirehelp.CurrentOutputSRC"));
            channelList.Add(new Pair(StringsManager.GetString("Ext_Output") + ":" + StringsManager.GetString("mASinkOutput"), "Wiring.Wirehelp.CurrentOutputSink"));
            
            channelWires = channelList;

            List<Pair> taskList = new List<Pair>();
            taskList.Add(new Pair(StringsManager.GetString("Calibration Transmitter"), "Wiring.Wirehelp.Calibrationtransmitter"));
            taskList.Add(new Pair(StringsManager.GetString("Calibration P/I Transmitter"), "Wiring.Wirehelp.PItransmitter"));
            taskList.Add(new Pair(StringsManager.GetString("Calibration I/P Transmitter"), "Wiring.Wirehelp.IPTransmitter"));
          
            taskWires = taskList;

        }

        /// <summary>
        /// Has no body; calling it only makes the static constructor run if it has not run yet.
        /// </summary>
        public static void Initial()
        {
        }

        /// <summary>
        /// str picks the subset, and startIndex is the first page to open. For CHANNEL it counts
        /// positions in the full channel list; every other mode uses it directly as a position in
        /// the chosen subset.
        /// </summary>
        public static void show(string str, int startIndex)
        {
            List<Pair> list = new List<Pair>();
            switch (str)
            {
                case "EMV":
                    //EMV
                    list.Add(channelWires[0]);
                    break;                        
                case "EMV&24V":
                    //EMV&24V
                    list.Add(channelWires[0]);
                    list.Add(channelWires[3]);
                    break;
                case "EMMA":
                    //EMA
                    list.AddRange(channelWires.GetRange(1,2));
                    break;
                case "ESV":
                    //ESV 
                    list.Add(channelWires[4]);
                    break;                    
                case "ESMA":
                    //ESMA
                    list.AddRange(channelWires.GetRange(5, 4));
                    break;
                case "FIELDBUS":
                    //Fieldbus
                    list.Add(channelWires[14]);
                    list.Add(channelWires[15]);
                    break;
                case "CURRENTOUTPUT":// Current Output
                    // Takes entries 16 to 18, the three external output diagrams.
                    list.AddRange(channelWires.GetRange(16,3));
                    break;
                case "CHANNEL":
                    list.AddRange(channelWires);
                    // Keeps the caller's value so that both checks below compare against positions
                    // in the full list, not against the already shifted index.
                    int channelIndex = startIndex;
                    if (!SOLVIZAHost.HARTEnable)
                    {
                        // Drops the five HART entries at 9-13, so every later page moves down by
                        // five.
                        list.RemoveRange(9, 5);
                        if(channelIndex <14)
                        {
                        }
                        else
                        {
                            startIndex -= 5;
                        }
                    }
                    if (!SOLVIZAHost.FieldbusEnable)
                    {
                        // Removes by reference, so it finds the fieldbus entries whether or not
                        // the HART block was removed first.
                        list.Remove(channelWires[14]);
                        list.Remove(channelWires[15]);
                        if (channelIndex < 16)
                        {
                        }
                        else
                        {
                            // Example with both options off and startIndex 17: 17 - 5 - 2 = 10.
                            // The reduced list holds entries 0-8 and then 16, 17, 18, so position
                            // 10 is entry 17.
                            startIndex -= 2;
                        }
                    }
                    break;
                case "TASK":
                    list.AddRange(taskWires);
                    break;
                // An unknown mode leaves the list empty, and the dialog still opens.
                default:
                    break;
            }
            // Blocks until the dialog closes, then disposes it.
            using(WireDisplayNewForm dispalyForm =new WireDisplayNewForm(list,startIndex))
            {
                dispalyForm.ShowDialog();
            }
        }
    }
    /// <summary>
    /// A display label plus the theme resource key of its wiring image.
    /// </summary>
    public class Pair
    {
        private string _wireImg;
        private string _name;

        public string WireImage
        {
            get { return _wireImg; }
            set { _wireImg = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public Pair()
        { }
        public Pair(string name, string imageName)
        {
            this.Name = name;
            this.WireImage = imageName;
        }

        /// <summary>
        /// Fetches the image from the theme resources on every call instead of caching it.
        /// </summary>
        public Image GetImage()
        {
           return  SOLVIZA.Resources.Themes.ThemeResourceManager.GetImage(WireImage);
        }
    }
}
