using System;
using System.Linq;
using SDCModule.SDCDrawClass;
using SOLVIZA.SDCControls.BaseComponent;
using SOLVIZA.SDCControls.DrawBaseListItem;
using SDCModule;
using SOLVIZA.SDCControls.DrawLayoutListItem;
using System.Drawing;

namespace SOLVIZA.SDCControls
{
    // HART Device control sizes: 100 x 20 (72dpi) referance from EDDL standard Symbol.h

    public class SDCDynamicControlsBuilder
    {
        /// <summary>
        /// One small column width 100 pixel in 72DPI, Use draw unit * SmallUnitInPixel to get the actual ge.drawUnitsToPixels(drawUnit) in current DPI
        /// </summary>
        public static readonly int SmallColumnStepInPixel = 100;
        /// <summary>
        /// ONE small row height 20 pixel in 72DPI, Use draw unit * SmallUnitInPixel to get the actual ge.drawUnitsToPixels(drawUnit) in current DPI
        /// </summary>
        public static readonly int SmallRowStepInPixel = 20;
        /// <summary>
        /// One small column width 300 pixel in 72DPI, Use draw unit * SmallUnitInPixel to get the actual ge.drawUnitsToPixels(drawUnit) in current DPI
        /// </summary>
        public static readonly int DDColumnStepInPixel = SmallColumnStepInPixel * 3;
        /// <summary>
        /// ONE small row height 20 pixel in 72DPI, Use draw unit * SmallUnitInPixel to get the actual ge.drawUnitsToPixels(drawUnit) in current DPI
        /// </summary>
        public static readonly int DDRowStepInPixel = SmallRowStepInPixel;
        /// <summary>
        /// default control size for small controls 100 x 20
        /// </summary>
        public static readonly Size SmallControlDefaultSizeInPixel = new Size(SmallColumnStepInPixel, SmallRowStepInPixel);

        /// <summary>
        /// 3 DD controls for one small row, used for DD Table, DD Image, DD IndexItemArray, DD Grid, and DD Method
        /// </summary>
        public static readonly int SupportDDColumn = 3;

        /// <summary>
        /// 300 * 3 = 900 pixels
        /// </summary>
        public static readonly int CanvasInPixel = SupportDDColumn * DDColumnStepInPixel;

        /// <summary>
        /// Returns true only when an item was built and the parent accepted it. Returns false for
        /// null arguments, for Unknown or unlisted styles, and for images without a label.
        /// </summary>
        public static bool CreateDynamicControl(ucSDCDrawBasePageGrid parentControl, SDCDrawBase controlData)
        {
            bool ret = false;
            if (controlData == null || parentControl == null)
            {
                return false;
            }

            SDCDrawBaseListItem listItem = null;
            switch (controlData.DisplayType)
            {
                case menuItemDrawingStyles.Table:
                case menuItemDrawingStyles.Refresh:
                case menuItemDrawingStyles.OpenPage:
                case menuItemDrawingStyles.Closepage:
                case menuItemDrawingStyles.Method:
                case menuItemDrawingStyles.IndexItemArray:
                case menuItemDrawingStyles.Page:
                case menuItemDrawingStyles.Group:
                    // Layout-like styles all share the table item. The "as" cast yields null when
                    // the data is not of the expected type, and that null is passed on as is.
                    listItem = new SDCDrawTableListItem(controlData as SDCDrawLayout);
                    break;
                case menuItemDrawingStyles.BitEnumeration:
                    listItem = new SDCDrawBitEnumListItem(controlData as SDCDrawBitEnum);
                    break;
                case menuItemDrawingStyles.Variable:
                    listItem = new SDCDrawVariableListItem(controlData as SDCDrawVariable);
                    break;
                case menuItemDrawingStyles.Bit:
                    listItem = new SDCDrawBitListItem(controlData as SDCDrawBit);
                    break;
                case menuItemDrawingStyles.EditDisplay:
                    listItem = new SDCDrawEditDisplayListItem(controlData as SDCDrawEditDisplay);
                    break;
                case menuItemDrawingStyles.Enumeration:
                    listItem = new SDCDrawEnumListItem(controlData as SDCDrawEnum);
                    break;
                case menuItemDrawingStyles.Grid:
                    listItem = new SDCDrawGridListItem(controlData as SDCDrawGrid);
                    break;
                case menuItemDrawingStyles.Image:
                    listItem = new SDCDrawImageListItem(controlData as SDCDrawImage);
                    // An image item with no label is disposed and dropped, so nothing is added for
                    // it.
                    if (listItem != null && String.IsNullOrEmpty(listItem.HeadText))
                    {
                        listItem.Dispose();
                        listItem = null;
                    }
                    break;
                case menuItemDrawingStyles.IndexItemArrayElement:
                    listItem = new SDCDrawIndexListItem(controlData as SDCDrawIndex);
                    break;
                case menuItemDrawingStyles.MethodInvoke:
                    listItem = new SDCDrawMethodListItem(controlData as SDCDrawMethod);
                    break;
                // Leaves listItem null, like any style not listed here, so nothing is added and
                // false is returned.
                case menuItemDrawingStyles.Unknown:
                    break;
            }

            if (listItem != null)
            {
                ret = parentControl.AddItem(listItem);
            }

            return ret;
        }
    }
}
