/*
 * Represents one page of a ucTabControl, a panel with a title, title images and a title font. The
 * title can come from a localization key looked up through StringsManager, with a stored text as
 * fallback. When the page is re-parented, OnParentChanged removes it from the old control's
 * TabPages. If the new parent is a ucTabControl, it fits the page below that control's header and
 * adds it to the control's page list. The ShouldSerialize methods decide which values the designer
 * writes out.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;

using SOLVIZA.Resources;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// 表示ucTabControl中的一个页
    /// </summary>
    public class ucTabPage : ucPanel
    {
        #region 属性

        public ucTabPage()
            : base()
        {

        }

        /// <summary>
        /// 标题文本
        /// </summary>
        private string _Title = "Tab Page"; //标题文本
        public string TitleText
        {
            get
            {
                // A non-empty keyword whose lookup returns a non-empty string wins. Otherwise the
                // stored _Title is shown, and a failed lookup falls back to it silently.
                if (!string.IsNullOrEmpty(LocalizableTitleKeyword))
                {
                    string temp = StringsManager.GetString(LocalizableTitleKeyword);

                    if (!string.IsNullOrEmpty(temp))
                        return temp;
                }

                return _Title;
            }
            set
            {
                // Stores only the fallback title; a successful localized lookup still takes
                // precedence over it.
                _Title = value;
                Refresh();
            }
        }

        /// <summary>
        /// 是否需要保存文本，继续保存
        /// </summary>
        private bool ShouldSerializeTitle()
        {
            // The designer writes the stored title only when it is non-empty.
            return !string.IsNullOrEmpty(_Title);
        }

        /// <summary>
        /// 本地化多语言所需的字符串索引
        /// </summary>
        string _LocalizableTextKeyword = string.Empty; //标题本地化多语言显示需要的索引
        public string LocalizableTitleKeyword
        {
            get
            {
                return _LocalizableTextKeyword;
            }
            set
            {
                _LocalizableTextKeyword = value;
                Refresh();
            }
        }

        /// <summary>
        /// 是否需要继续保存本地化多语言所需的字符串索引
        /// </summary>
        private bool ShouldSerializeLocalizableTextKeyword()
        {
            // Returns true only when a localization keyword is set, so a blank keyword is not
            // written out.
            return !string.IsNullOrEmpty(LocalizableTitleKeyword);
        }

        /// <summary>
        /// 标题图片
        /// </summary>
        Image titleImage = null; //标题图片
        /// <summary>
        /// TitleImage and TitleActiveImage are never persisted by the designer, so they have to be
        /// assigned in code at run time.
        /// </summary>
        public Image TitleImage
        {
            get
            {
                return titleImage;
            }
            set
            {
                titleImage = value;
            }
        }

        /// <summary>
        /// 是否需要持久保存标题图片
        /// </summary>
        private bool ShouldSerializeTitleImage()
        {
            return false;
        }

        /// <summary>
        /// 标题激活图片
        /// </summary>
        Image titleActiveImage = null;
        public Image TitleActiveImage
        {
            get
            {
                return titleActiveImage;
            }
            set
            {
                titleActiveImage = value;
            }
        }

        /// <summary>
        /// 是否需要持久保存标题激活图片
        /// </summary>
        private bool ShouldSerializeTitleActiveImage()
        {
            return false;
        }

        /// <summary>
        /// 标题文本字体
        /// </summary>
        Font titleFont = new Font("Lucida Sans Unicode", 16F, FontStyle.Bold);//标题的文本字体
        /// <summary>
        /// The title font is fixed at construction, since the setter is private. The page disposes
        /// it on Dispose.
        /// </summary>
        public Font TitleFont
        {
            get
            {
                return titleFont;
            }

            private set
            {
                titleFont = value;
            }
        }

        /// <summary>
        /// 是否需要持久保存标题文本字体
        /// </summary>
        private bool ShouldSerializeTitleFont()
        {
            return false;
        }

        /// <summary>
        /// The ucTabControl this page last joined. OnParentChanged uses it to take the page out of
        /// that control's list.
        /// </summary>
        internal ucTabControl tabOwner;
        #endregion

        #region 方法
        /// <summary>
        /// 释放ucTabPage对象资源
        /// </summary>
        /// <param name="disposing">可显式释放</param>
        protected override void Dispose(bool disposing)
        {
            // The finally block makes base disposal run even if disposing the font throws. The
            // title images are only dropped, not disposed.
            try
            {
                if (disposing)
                {
                    _Title = string.Empty;
                    _LocalizableTextKeyword = string.Empty;

                    titleActiveImage = null;
                    titleImage = null;

                    if (titleFont != null)
                    {
                        titleFont.Dispose();
                        titleFont = null;
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// 从原所属的ucTabControl中移除本页，
        /// 若新的父控件是ucTabControl，则调整位置大小并加入其页列表
        /// </summary>
        /// <param name="e">事件消息</param>
        protected override void OnParentChanged(EventArgs e)
        {
            // The page is first removed from the previous owner's list, so re-parenting never
            // leaves it in two lists. tabOwner stays set when the new parent is not a
            // ucTabControl; a later change then finds index -1 and removes nothing.
            if (tabOwner != null)
            {
                int i = tabOwner.TabPages.IndexOf(this);
                if (i != -1)
                    tabOwner.TabPages.RemoveAt(i);
            }

            if (Parent is ucTabControl)
            {
                tabOwner = Parent as ucTabControl;

                // The page sits 1 pixel in from each side, below the header. Example: a 400×300
                // owner with a 40-pixel header gives Location (1, 40) and Size (398, 260).
                Location = new Point(1, tabOwner.HeadRectangle.Height);
                Size = new Size(tabOwner.Width - 2, tabOwner.Height - tabOwner.HeadRectangle.Height);

                tabOwner.TabPages.Add(this);
            }

            base.OnParentChanged(e);
        }

        /// <summary>
        /// 如果控件在设计器模式并且不是显示模式，本控件就不显示出来
        /// </summary>
        /// <param name="e">事件消息</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // In design mode an invisible page skips painting entirely.
            if (IsDesignMode && !Visible)
            {//在设计模式并且不是显示模式
                return;
            }

            base.OnPaint(e);
        }
        #endregion
    }
}
