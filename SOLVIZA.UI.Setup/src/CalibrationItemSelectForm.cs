/*
 * Lists the channels of an electric measurement or electric source module that have a calibration
 * item, and opens a calibration dialog for the one tapped. The constructor picks the channel set
 * by module type and fills Items, then InitLiBox gives the list box the row count and three
 * callbacks. The list box pulls rows through GetData, paints them with OnDrawItem and reports taps
 * to OnItemClicked. On a tap the module's calibration info is looked up, the channel is loaded
 * through ChannelManager, and CalibrationSelectForm is shown modally with the role given at
 * construction. A failed lookup or load plays an error sound and shows a warning popup.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using XmasCE.Application.Core;

namespace SOLVIZA.UI.Setup
{
    public partial class CalibrationItemSelectForm : ucForm
    {
        /// <summary>
        /// The role is kept for every calibration dialog this form opens; the module decides which
        /// channel set is listed and which branch handles a tap.
        /// </summary>
        public CalibrationItemSelectForm(CalibrationRole role, SOLVIZA.Module.Base.IModule module)
        {
            // Must run first, because titleBar and liBox are created there and both are used
            // below.
            InitializeComponent();
            this.Module = module;
            Role = role;
            titleBar.Style = TitleBarStyle.Back;
            // The tests are against concrete module classes, so a module of any other type leaves
            // Items empty and the list shows no rows.
            if (this.Module is SOLVIZA.Module.ElectricM.ElectricityM)
            {
                // The EM array is static and shared by all instances; AddRange copies its channel
                // references into this form's own list.
                Items.AddRange(EMCanCalibrateChannels);
            }
            else if (this.Module is SOLVIZA.Module.ElectricS.ElectricityS)
            {
                // The static arrays are rebuilt from ChannelDic (which holds the channels of the
                // board's generation) every time a form opens for an ElectricityS module.
                if (SOLVIZA.Module.ElectricS.ElectricityS.Entity.isES2)
                {
                    ES2CanCalbrateChannels = SourceItems();
                    Items.AddRange(ES2CanCalbrateChannels);
                }
                else
                {
                    ESCanCalibrateChannels = SourceItems();
                    Items.AddRange(ESCanCalibrateChannels);
                }
            }
            // Runs after Items is filled, because the row count is handed to the list box only
            // once, here.
            InitLiBox();
        }

        private void InitLiBox()
        {
            if (Items != null)
            {
                // Items added after this point are not reported to the list box.
                liBox.TotalItemCount = Items.Count;
                // Overrides the 65 set in the designer file.
                liBox.ItemHeight = 70;
                liBox.OnItemClicked = OnItemClicked;
                liBox.DrawItem = OnDrawItem;
                liBox.GetData = GetData;
            }
        }

        /// <summary>
        /// Returns the slice starting at index, clipped at the end of Items. Example: 12 items,
        /// index 8, count 10 gives itemCount 12 - 8 = 4, so items 8 to 11 are returned. index must
        /// not exceed Items.Count, or GetRange throws.
        /// </summary>
        private List<object> GetData(int index, int count)
        {
            var listCount = Items.Count;
            int itemCount = (index + count) > listCount ? listCount - index : count;
            List<SOLVIZA.Module.Base.IChannel> items = Items.GetRange(index, itemCount);
            return items.ConvertAll<object>(x => (object)x);
        }

        private void OnDrawItem(Graphics g, LBItem lbItem)
        {
            // Rows are expected to hold BaseChannel instances; a null context draws nothing.
            var channel = (BaseChannel)lbItem.BindingContext;

            if (channel != null)
            {
                StringFormat strFormat = new StringFormat();
                strFormat.LineAlignment = StringAlignment.Center;
                strFormat.Alignment = StringAlignment.Near;

                Brush fontBrush = lbItem.TextBrush;

                // xS is the horizontal offset from the row's left edge: 10 px of padding, plus the
                // icon width when an icon is drawn, so the name starts to the right of the icon.
                int xS = 10;
                if (channel.ActiveImage != null)
                {
                    // Centres the icon vertically. Example: a 70 px row and a 40 px image give yS
                    // = 15. An image taller than the row is drawn at the top.
                    int yS = lbItem.Rect.Height > channel.ActiveImage.Height ? (lbItem.Rect.Height - channel.ActiveImage.Height) / 2 : 0;
                    g.DrawImage(channel.ActiveImage, lbItem.Rect.X + xS, lbItem.Rect.Y + yS);
                    xS += channel.ActiveImage.Width;
                }

                // Near alignment with centred LineAlignment puts the name at the left of its
                // rectangle and in the vertical middle of the row.
                g.DrawString(channel.Name, lbItem.TextFont, fontBrush,
                    new RectangleF(lbItem.Rect.X + xS, lbItem.Rect.Y,
                        lbItem.Rect.Width, lbItem.Rect.Height),
                    strFormat);
                // A new StringFormat is created for each row, so it is released after each draw.
                strFormat.Dispose();

            }
        }

        private void OnItemClicked(LBItem lbItem)
        {
            // Taps on empty rows, or rows without a bound channel, are ignored.
            if (lbItem != null && lbItem.BindingContext != null)
            {
                var channel = (SOLVIZA.Module.Base.IChannel)lbItem.BindingContext;

                if (this.Module is SOLVIZA.Module.ElectricM.ElectricityM)
                {
                    // An EM calibration item is found by function type alone; the source branch
                    // below also needs ItemCode.
                    var calItemInfo = SOLVIZA.Module.ElectricM.ElectricityM.GetCalItemInfo(((SOLVIZA.Module.ElectricM.Channels.ElectricMChannel)channel).FunctionType);

                    // LoadChannel is only tried when calibration info exists, and either failure
                    // falls through to the error path.
                    if (calItemInfo != null && UI.Base.ChannelManager.Entity.LoadChannel(calItemInfo.FunType))
                    {
                        // ShowDialog blocks until the dialog closes, and using disposes it then,
                        // so only one calibration dialog is open at a time.
                        using (var dialog = new Calibration.CalibrationSelectForm(Role, channel, calItemInfo))
                        {
                            dialog.Title = channel.Name;
                            dialog.ShowDialog();
                        }
                    }
                    else
                    {
                        Sound.Error();
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_ChannelLoadFailed"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else if (this.Module is SOLVIZA.Module.ElectricS.ElectricityS)
                {
                    var thisChannel = channel as SOLVIZA.Module.ElectricS.Channels.ElectricSChannel;
                    // Source items are keyed by function type and ItemCode together, so two
                    // channels of the same type can map to different calibration items.
                    var calItemInfo = SOLVIZA.Module.ElectricS.ElectricityS.GetCalItemInfo(thisChannel.FunctionType, thisChannel.ItemCode);
                    SOLVIZA.Module.ChannelConfigs.ChannelConfig cfg = null;
                    // The config passed to LoadChannel depends on the FunctionType. Frequency
                    // gets a Hz frequency config built with 5, switched to a triangle wave when
                    // ItemCode equals 9. The small and huge span voltages get a default unit
                    // config, the millivoltage gets mV, and any other type passes a null cfg.
                    switch (thisChannel.FunctionType)
                    {
                        case SOLVIZA.Module.Base.FunctionType.ElectricS_Frequency:
                            {
                                cfg = new SOLVIZA.Module.ChannelConfigs.ESFrequencyConfig(XmasCE.Application.Core.ElectricUnit.Hz, 5);
                                if (thisChannel.ItemCode == 9)
                                {
                                    (cfg as SOLVIZA.Module.ChannelConfigs.ESFrequencyConfig).Wave = SOLVIZA.Module.ChannelConfigs.ESWaveShape.Triangle;
                                }
                                // The dialog receives the shared frequency channel from
                                // ChannelDic in place of the clicked channel. Its title still uses
                                // the clicked channel's name.
                                channel = SOLVIZA.Module.ElectricS.ElectricityS.ChannelDic[SOLVIZA.Module.Base.FunctionType.ElectricS_Frequency];
                                break;
                            }
                        case SOLVIZA.Module.Base.FunctionType.ElectricS_SmallSpanVoltage:
                        case SOLVIZA.Module.Base.FunctionType.ElectricS_HugeSpanVoltage:
                            {
                                cfg = new SOLVIZA.Module.ChannelConfigs.ESVUnitConfig();
                                break;
                            }
                        case SOLVIZA.Module.Base.FunctionType.ElectricS_MillVoltage:
                            {
                                cfg = new SOLVIZA.Module.ChannelConfigs.ESVUnitConfig(XmasCE.Application.Core.ElectricUnit.mV);
                                break;
                            }
                        default:
                            break;
                    }

                    // cfg is null for function types not listed in the switch; LoadChannel
                    // receives it as is.
                    if (calItemInfo != null && UI.Base.ChannelManager.Entity.LoadChannel(calItemInfo.FunType, cfg))
                    {
                        using (var dialog = new Calibration.CalibrationSelectForm(Role, channel, calItemInfo))
                        {
                            // The title comes from thisChannel, because channel may have been
                            // replaced by the shared frequency channel above.
                            dialog.Title = thisChannel.Name;
                            dialog.ShowDialog();
                        }
                    }
                    else
                    {
                        Sound.Error();
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Calibration_ChannelLoadFailed"), StringsManager.GetString("Services_Calibration"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// 可校准项目列表
        /// </summary>
        List<SOLVIZA.Module.Base.IChannel> Items = new List<SOLVIZA.Module.Base.IChannel>();
        /// <summary>
        /// Set once in the constructor and tested again on each tap to pick the click branch.
        /// </summary>
        private SOLVIZA.Module.Base.IModule Module;

        /// <summary>
        /// The EM list is built once, when the class is first used, from ChannelDic: the channels
        /// that have a calibration item (ElectricityM.GetCalItemInfo).
        /// </summary>
        public static SOLVIZA.Module.ElectricM.Channels.ElectricMChannel[] EMCanCalibrateChannels = SOLVIZA.Module.ElectricM.ElectricityM.ChannelDic.Values
            .Where(c => SOLVIZA.Module.ElectricM.ElectricityM.GetCalItemInfo(c.FunctionType) != null).ToArray();

        /// <summary>The source channels that have a calibration item (ElectricityS.GetCalItemInfo).</summary>
        public static SOLVIZA.Module.ElectricS.Channels.ElectricSChannel[] SourceItems()
        {
            // The query runs at each call, so the result reflects ChannelDic as it is when a form
            // opens.
            return SOLVIZA.Module.ElectricS.ElectricityS.ChannelDic.Values
                .Where(c => SOLVIZA.Module.ElectricS.ElectricityS.GetCalItemInfo(c.FunctionType, c.ItemCode) != null).ToArray();
        }
        /// <summary>
        /// Null until the first form opens for a non-ES2 source module; after that it holds the
        /// array built on the latest such open.
        /// </summary>
        public static SOLVIZA.Module.ElectricS.Channels.ElectricSChannel[] ESCanCalibrateChannels = null;

        public static SOLVIZA.Module.ElectricS.Channels.ElectricSChannel[] ES2CanCalbrateChannels = null;
    }
}
