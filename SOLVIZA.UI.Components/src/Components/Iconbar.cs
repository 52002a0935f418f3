/*
 * Shows a row of channel-feature indicator icons. The control keeps a map from four indicator
 * images to on/off flags. OnChannelFeatureStateChanged turns the flag for Filter, Scale or Tare on
 * or off inside a delegate given to UIHelper.UIThread, then repaints. OnPaint draws only the
 * images whose flag is on, packed from the right edge leftward, into an off-screen bitmap and
 * copies that bitmap to the screen in one call.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Module.Base;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;

namespace SOLVIZA.UI.Components.Components
{
    /// <summary>
    /// 图标控件类
    /// </summary>
    public partial class Iconbar : ucUserControl
    {
        #region 私有成员

        /// <summary>
        /// Keyed by image instance: the value says whether that image is drawn. OnPaint reads it,
        /// and only OnChannelFeatureStateChanged writes it after construction.
        /// </summary>
        private Dictionary<Image, bool> _images;

        #endregion

        #region 公有成员
        /// <summary>
        /// 更换图标后过滤器的默认图像
        /// </summary>
        public Image FilterDefaultImage = ImagesManager.ChannelIndicators.Filter;
        /// <summary>
        /// 更换图标后回路电源的默认图像
        /// </summary>
        public Image LoopPowerDefaultImage = ImagesManager.ChannelIndicators.LoopPower;
        /// <summary>
        /// 更换图标后比例缩放的默认图像
        /// </summary>
        public Image ScaleDefaultImage = ImagesManager.ChannelIndicators.Scale;
        /// <summary>
        /// 更换图标后去皮的默认图像
        /// </summary>
        public Image TareDefaultImage = ImagesManager.ChannelIndicators.Tare;

        /// <summary>
        /// _interval is the gap in pixels between icons, and _location_X is the margin from the
        /// right edge. Both start at 0 and nothing in this class changes them, so icons touch each
        /// other and the first one sits against the right edge.
        /// </summary>
        private int _interval = 0;
        private int _location_X = 0;

        #endregion

        #region 构造函数
        
        /// <summary>
        /// 图标控件构造函数
        /// </summary>
        public Iconbar()
        {
            InitializeComponent();
            // Field initializers run before this body, so the keys are the instances then held in
            // the four public image fields, and all start hidden. The indexer setter adds a key it
            // does not find, so reassigning one of those fields later makes the switch write a new
            // entry next to the old image.
            _images=new Dictionary<Image, bool> {
                {FilterDefaultImage,false},
                {LoopPowerDefaultImage,false},
                {ScaleDefaultImage,false},
                {TareDefaultImage,false}
            };
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 频道状态值更改时的处理函数
        /// </summary>
        /// <param name="item">功能模块的类型</param>
        /// <param name="isRunning">是否正在运行</param>
        public void OnChannelFeatureStateChanged(FeatureType item, bool isRunning)
        {
            UIHelper.UIThread(this,(() =>
            {
                // Feature types other than Filter, Scale and Tare change no flag but still lead to
                // the repaint below.
                switch (item)
                {
                    case FeatureType.Filter:
                        _images[FilterDefaultImage] = isRunning;
                        break;
                    case FeatureType.Scale:
                        _images[ScaleDefaultImage] = isRunning;
                        break;
                    case FeatureType.Tare:
                        _images[TareDefaultImage] = isRunning;
                        break;
                    default:
                        break;
                }
                // Refresh repaints at once, so OnPaint sees the flag that was just written.
                Refresh();
            }),()=>{
            });
        }
        #endregion

        #region 重写事件

        /// <summary>
        /// 绘制事件的重写方法
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // tmpx is the distance already used from the right edge. Example: Width 200 with
            // active icons 30 and 20 wide. The first is drawn at x = 200 - 0 - 30 = 170 and tmpx
            // becomes 30. The second is drawn at x = 200 - 30 - 20 = 150.
            int tmpx = _location_X;
            Bitmap memory = new Bitmap(Width,Height);
            Graphics g = Graphics.FromImage(memory);            

            Region r = new Region(ClientRectangle);
            g.Clip = r;

            g.Clear(BackColor);
            foreach (KeyValuePair<Image, bool> item in _images) {
                // Inactive images take no space, so the active ones close up against the right in
                // the dictionary's enumeration order.
                if ((item.Key != null) && item.Value) {
                    GraphicsHelper.DrawImageWithDefaultColorKey(
                    g,item.Key,
                        new Rectangle(Width - tmpx - item.Key.Width,0,item.Key.Width,item.Key.Height));
                    tmpx += item.Key.Width + _interval;
                }
            }
            // The whole bitmap is copied in one draw, so the cleared background and the icons
            // appear together. The bitmap, graphics and region are then disposed on each paint.
            e.Graphics.DrawImage(memory, 0, 0);
            memory.Dispose();
            memory = null;
            g.Dispose();
            g = null;
            r.Dispose();
        }

        #endregion
    }
}
