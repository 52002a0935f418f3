/*
 * Touch control that looks like a combo box. A top band shows a head text on the left and an
 * optional value text on the right, and the area below shows the text or image of the selected
 * option. A tap sets the drop-down flag and opens a nested popup form with one radio item per
 * option. Tapping an item stores the new SelectedIndex, raises OnOptionsSelectedChanged if the
 * index changed, and closes the popup. Deactivating the popup clears the flag, which repaints the
 * control in normal colours. The popup is cached, and assigning new option texts or images closes
 * it so the next tap rebuilds it with the current option count.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using XmasCE.OS;
using SOLVIZA.Resources;

namespace SOLVIZA.Windows.Forms
{
  /// <summary>
  /// This is a compound control of which derived from ucBaseControl class and reference SOLVIZA.Resources.ThemesManager.
  /// Just like a combo box, but multi-feature supporting for touch screen including autosizing font.
  /// </summary>
  public class ucComboButton : ucBaseControl
  {
    #region Designer Property

    /// <summary>
    /// If options is selected, this method will be invoked.
    /// </summary>
    public event OnOptionsSelectedChangedHandler OnOptionsSelectedChanged = null;

    /// <summary>
    /// Object Text that can Bind DataList
    /// </summary>
    public object BindingObject
    {
      get
      {
        return bindingObject;
      }

      set
      {
        bindingObject = value;
      }
    }
    private object bindingObject = null;

    /// <summary>
    /// The Windows Forms designer finds ShouldSerialize methods by name. Returning false keeps the
    /// property out of generated code, as several of the methods below do unconditionally.
    /// </summary>
    private bool ShouldSerializeBindingObject()
    {
      return (BindingObject != null);
    }

    /// <summary>
    /// Actived or not.
    /// </summary>
    public bool Active
    {
      get
      {
        return active;
      }
      set
      {
        // Repaints only on a real change. While the popup is open the refresh is skipped, because
        // OnPaint then uses the active colours anyway.
        if (active != value)
        {
          active = value;
          if (!IsDropDowning)
          {
            this.Refresh();
          }
        }
      }
    }
    private bool active = false;

    private bool ShouldSerializeActive()
    {
      return false;
    }

    /// <summary>
    /// The color of the box back.
    /// </summary>
    public Color BoxBackColor
    {
      get
      {
        return _BoxBackColor;
      }
      set
      {
        _BoxBackColor = value;
      }
    }
    /// <summary>
    /// Theme colours are read when each instance is created, so a later theme switch does not reach
    /// existing controls unless the property is set again.
    /// </summary>
    private Color _BoxBackColor = ThemesManager.Theme.LabelBoxBackColor;

    private bool ShouldSerializeBoxBackColor()
    {
      return false;
    }

    private bool ShouldSerializeFont()
    {
      // True when the name, size or style differs from the font set in the constructor.
      return (!Font.Name.Equals("Lucida Sans Unicode") ||
          Font.Size != 16.0F ||
          Font.Style != FontStyle.Bold);
    }

    /// <summary>
    /// The font of custom drawing text.
    /// </summary>
    public Font TextFont
    {
      get
      {
        return textFont;
      }
      set
      {
        // In design mode the assignment is ignored entirely. Otherwise the replaced font is
        // disposed unless the theme's static font list holds it, so shared theme fonts survive
        // while a font passed from outside is disposed when replaced.
        if (!IsDesignMode)
        {
          // Demoted in order to reused font created by outside
          // When releasing font, check if it's in the static list
          if (textFont != value)
          {
            Font oldValue = textFont;
            textFont = value;
            if (oldValue != null)
            {
              if (!ThemesManager.Theme.StaticFontList.Contains(oldValue))
              {
                oldValue.Dispose();
                oldValue = null;
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Used for the top value text and the option text; the head text is drawn with the control's
    /// Font instead.
    /// </summary>
    private Font textFont = new Font("Lucida Sans Unicode", 16.0F, FontStyle.Bold);

    private bool ShouldSerializeTextFont()
    {
      return (!textFont.Name.Equals("Lucida Sans Unicode") ||
          textFont.Size != 16.0F ||
          textFont.Style != FontStyle.Bold);
    }

    /// <summary>
    /// Setting text of the control.
    /// </summary>
    public string HeadText
    {
      get
      {
        // A keyword whose lookup succeeds wins. The stored headText is returned only when the
        // keyword is empty or its translation is null or empty.
        if (!String.IsNullOrEmpty(LocalizableHeadTextKeyword))
        {
          string tempLocalizableText = StringsManager.GetString(LocalizableHeadTextKeyword);
          if (!String.IsNullOrEmpty(tempLocalizableText))
          {
            return tempLocalizableText;
          }
        }
        return headText;
      }
      set
      {
        headText = value;
      }
    }
    private string headText = null;

    private bool ShouldSerializeHeadText()
    {
      return !String.IsNullOrEmpty(HeadText);
    }

    /// <summary>
    /// An string to Translate into the localized text
    /// </summary>
    public string LocalizableHeadTextKeyword
    {
      get
      {
        return localHeadTextKeyword;
      }
      set
      {
        localHeadTextKeyword = value;
        // Repaints at once so the new translation appears without waiting for another change.
        Refresh();
      }
    }
    private string localHeadTextKeyword = String.Empty;

    private bool ShouldSerializeLocalizableTextKeyword()
    {
      return !String.IsNullOrEmpty(LocalizableHeadTextKeyword);
    }

    public string TopValueText
    {
      get
      {
        return _topValueText;
      }
      set
      {
        _topValueText = value;
        Refresh();
      }
    }
    private string _topValueText = String.Empty;

    private bool ShouldSerializeTopValueText()
    {
      return !String.IsNullOrEmpty(_topValueText);
    }

    /// <summary>
    /// The text padding, including left and right. 10 Px as default at each side.
    /// </summary>
    public int TextPadding
    {
      get
      {
        return _TextPadding;
      }
      set
      {
        // Inset applied to both sides of both text boxes in OnPaint. For example, at the default
        // width of 360 the boxes start at x = 10 and are 340 wide.
        _TextPadding = value;
      }
    }
    private int _TextPadding = 10;

    private bool ShouldSerializeTextPadding()
    {
      return false;
    }

    /// <summary>
    /// The text height, not including the options'.
    /// </summary>
    public int TextHeight
    {
      get
      {
        return textHeight;
      }
      set
      {
        // Splits the control into a top band of this height and an option area below it. At the
        // default 360×60 size with a value of 30, the boxes are (10, 0, 340, 30) and (10, 30, 340,
        // 30).
        textHeight = value;
      }
    }
    private int textHeight = 30;

    /// <summary>
    /// Set to auto adjustment font size.
    /// </summary>
    public bool AutoAdjustmentFont
    {
      get
      {
        return autoAdjustmentFont;
      }
      set
      {
        autoAdjustmentFont = value;
      }
    }
    private bool autoAdjustmentFont = true;

    private bool ShouldSerializeAutoAdjustmentFont()
    {
      return !autoAdjustmentFont;
    }

    /// <summary>
    /// The color of the tail text, which is located in upper-right side of the control.
    /// </summary>
    public Color TailTextColor
    {
      get
      {
        return tailTextColor;
      }
      set
      {
        tailTextColor = value;
      }
    }
    private Color tailTextColor = ThemesManager.Theme.ListComboItemTailTextClor;

    private bool ShouldSerializeTailTextColor()
    {
      return false;
    }

    /// <summary>
    /// The count for set(option) displayed in the control.
    /// </summary>
    public int OptionsCount
    {
      // Set only when a non-null array is assigned to OptionsTexts or OptionImages. It decides how
      // many rows the popup builds and which indexes SelectedIndex accepts, and it keeps its last
      // value when null is assigned.
      get;
      private set;
    }

    /// <summary>
    /// Setting text of each(option) displayed in the control.
    /// </summary>
    public string[] OptionsTexts
    {
      get
      {
        // When a non-empty keyword array is set, the array is rebuilt and translated again on every
        // read, so texts assigned through the setter are replaced. An empty keyword yields an empty string.
        if (LocalizeableOptionsTextKeywords == null || LocalizeableOptionsTextKeywords.Length == 0) return _OptionTexts;

        _OptionTexts = new string[LocalizeableOptionsTextKeywords.Length];

        for (int i = 0; i < LocalizeableOptionsTextKeywords.Length && i < _OptionTexts.Length; i++)
        {
          if (!String.IsNullOrEmpty(LocalizeableOptionsTextKeywords[i]))
            _OptionTexts[i] = StringsManager.GetString(LocalizeableOptionsTextKeywords[i]);
          else
            _OptionTexts[i] = String.Empty;
        }
        return _OptionTexts;
      }
      set
      {
        // A non-null array also closes the cached popup so its rows are rebuilt for the new count.
        // Assigning null keeps both the count and the popup.
        _OptionTexts = value;

        if (_OptionTexts != null)
        {
          OptionsCount = _OptionTexts.Length;
          CloseComboOptions();
        }
      }
    }
    private string[] _OptionTexts = null;

    private bool ShouldSerializeOptionTexts()
    {
      return (_OptionTexts != null);
    }

    public string[] LocalizeableOptionsTextKeywords
    {
      get
      {
        return _LocalizableOptionsTextKeywords;
      }
      set
      {
        // Translates eagerly into _OptionTexts. OptionsCount and the cached popup are left as they
        // were from the last OptionsTexts or OptionImages assignment.
        _LocalizableOptionsTextKeywords = value;

        if (_LocalizableOptionsTextKeywords != null && _LocalizableOptionsTextKeywords.Length > 0)
        {
          _OptionTexts = new string[_LocalizableOptionsTextKeywords.Length];
          for (int i = 0; i < LocalizeableOptionsTextKeywords.Length; i++)
          {
            if (!String.IsNullOrEmpty(LocalizeableOptionsTextKeywords[i]))
              _OptionTexts[i] = StringsManager.GetString(LocalizeableOptionsTextKeywords[i]);
            else
              _OptionTexts[i] = String.Empty;
          }
        }
      }
    }
    private string[] _LocalizableOptionsTextKeywords = null;

    /// <summary>
    /// The background color of each(option) displayed in the control.
    /// </summary>
    public Color OptionTextBackColor
    {
      get
      {
        return optionTextBackColor;
      }
      set
      {
        optionTextBackColor = value;
      }
    }
    private Color optionTextBackColor = ThemesManager.Theme.ListComboItemOptionsBackColor;

    private bool ShouldSerializeOptionTextBackColor()
    {
      return false;
    }

    /// <summary>
    /// The text aligment of each(option) displayed in the control.
    /// </summary>
    public Alignment Alignment
    {
      get
      {
        return alignment;
      }
      set
      {
        // Used only for the option text in the lower box; the head text and top value use fixed
        // alignments.
        alignment = value;
      }
    }
    private Alignment alignment = Alignment.MiddleRight;

    private bool ShouldSerializeAlignment()
    {
      return (this.Alignment != Alignment.MiddleRight);
    }

    /// <summary>
    /// The images of each(option) displayed in the control, if you do not define the option text.
    /// </summary>
    public System.Drawing.Image[] OptionImages
    {
      get
      {
        return _OptionImages;
      }
      set
      {
        _OptionImages = value;
        if (_OptionImages != null)
        {
          OptionsCount = _OptionImages.Length;
          CloseComboOptions();
        }
      }
    }
    private Image[] _OptionImages = null;

    private bool ShouldSerializeOptionImages()
    {
      return (_OptionImages != null);
    }

    /// <summary>
    /// The index of option that selected.
    /// </summary>
    public int SelectedIndex
    {
      get
      {
        return _SelectedIndex;
      }
      set
      {
        // Out-of-range values are ignored silently. For example, with OptionsCount 3, assigning 3
        // or -1 keeps the current index; the initial 0 stands even when there are no options.
        if (value < OptionsCount && value >= 0 && _SelectedIndex != value)
        {
          _SelectedIndex = value;
          if (Visible) Refresh();
        }
      }
    }
    private int _SelectedIndex = 0;

    private bool ShouldSerializeSelectedIndex()
    {
      return false;
    }

    /// <summary>
    /// When the text exceed the max-width, whether to display Ellipsis or not.
    /// </summary>
    public bool IsEllipsis
    {
      get
      {
        return isEllipsis;
      }
      set
      {
        isEllipsis = value;
      }
    }
    private bool isEllipsis = false;

    private bool ShouldSerializeIsEllipsis()
    {
      return isEllipsis;
    }

    #endregion
    #region Internal Property

    /// <summary>
    /// Static, so it is read from the theme once for the type rather than per instance.
    /// </summary>
    private static Color SelectedBorderColor = ThemesManager.Theme.LabelBoxSelectedBorderClr;
    private bool _IsDropDowning = false;
    private bool IsDropDowning
    {
      get
      {
        return _IsDropDowning;
      }
      set
      {
        bool invalidateNeeded = false;

        if (_IsDropDowning != value)
        {

          // Reads the old value before the assignment at 799, so only the open-to-closed
          // transition clears Active. Active's own refresh is skipped because the flag is still
          // true, and the single Refresh below repaints once.
          if (this.IsDropDowning)
          {
            this.Active = false;
            invalidateNeeded = true;
          }

          _IsDropDowning = value;

          if (invalidateNeeded)
          {
            this.Refresh();
          }
        }
      }
    }
    private ComboButtonOptionsForm OptionsForm = null;

    /// <summary>
    /// Handles Class Resource Releasing.
    /// </summary>
    /// <param name="disposing">Indicating whether releasing resources</param>
    protected override void Dispose(bool disposing)
    {
      try
      {
        // Assigning null to OptionImages or OptionsTexts does not close the popup, because those
        // setters close it only for non-null values; the explicit CloseComboOptions below does
        // that.
        if (disposing)
        {
          bindingObject = null;
          OptionImages = null;
          headText = String.Empty;
          OptionsTexts = null;
          LocalizableHeadTextKeyword = String.Empty;


          if (!IsDesignMode && textFont != null)
          {
            if (!ThemesManager.Theme.StaticFontList.Contains(textFont))
            {
              textFont.Dispose();
              textFont = null;
            }
          }

          CloseComboOptions();
        }
      }
      catch
      {
      }
      finally
      {
        // Runs even if cleanup throws, since the catch above discards any exception.
        base.Dispose(disposing);
      }
    }


    #endregion

    #region Public Methods

    /// <summary>
    /// Class Constructor.
    /// </summary>
    public ucComboButton()
    {
      // Layout is suspended while the defaults are applied so the size and font changes trigger no
      // intermediate layout passes.
      this.SuspendLayout();

      this.Size = new Size(360, 60);
      this.BackColor = ThemesManager.Theme.WorkspaceBackClr;
      this.ForeColor = ThemesManager.Theme.LabelBoxHeadTextForeClr;
      this.Font = new Font("Lucida Sans Unicode", 16.0F, FontStyle.Bold);

      this.ResumeLayout(false);

    }

    #endregion

    #region GUI Event and Handlers

    /// <summary>
    /// Left empty because OnPaint fills the whole client area from its own bitmap, so a separate
    /// background pass would only be painted over.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {

    }

    protected override void OnPaint(PaintEventArgs e)
    {
      // Everything is drawn into an offscreen bitmap first and copied to the screen in one
      // DrawImage call at the end.
      Bitmap finalImage = new Bitmap(this.Width, this.Height);
      Graphics finalGraphics = Graphics.FromImage(finalImage);
      int width = this.Width - 2 * TextPadding;
      System.Drawing.Rectangle box = new System.Drawing.Rectangle(TextPadding, 0, width, TextHeight);
      System.Drawing.Rectangle box2 = new System.Drawing.Rectangle(TextPadding, TextHeight, width, this.Height - TextHeight);

      finalGraphics.Clear(this.BackColor);

      Color boxBackColor;

      // The box uses the activated back colour while the popup is open or the control is pressed,
      // and BoxBackColor otherwise.
      if (this.IsDropDowning)
      {
        boxBackColor = ThemesManager.Theme.LabelBoxActivedBackColor;
      }
      else
        boxBackColor = Active ? ThemesManager.Theme.LabelBoxActivedBackColor : this.BoxBackColor;

      Native.RoundRect(finalGraphics, System.Drawing.Drawing2D.DashStyle.Solid, 1, boxBackColor, boxBackColor, new System.Drawing.Rectangle(0, 0, this.Width, this.Height), 8, 8);

      string headerAreaText = this.HeadText;
      if (!String.IsNullOrEmpty(headerAreaText))
      {
        Color drawingTextColor;

        // Enabled, Disabled
        if (Enabled)
        {
          if (this.IsDropDowning)
            drawingTextColor = ThemesManager.Theme.LabelBoxTextActivedForeClr;
          else
            drawingTextColor = Active ? ThemesManager.Theme.LabelBoxTextActivedForeClr : this.ForeColor;
        }
        else
          drawingTextColor = ThemesManager.Theme.LabelBoxTextDisabledForeClr;

        // Text Owner Drawing
        GraphicsHelper.DrawString(
            finalGraphics,
            headerAreaText,
            this.Font,
            drawingTextColor,
            box,
            Alignment.MiddleLeft,
            this.AutoAdjustmentFont,
            this.IsEllipsis
            );
      }

      // Tail Text Area
      Color tailTextColor;

      // Enabled, Disabled
      if (Enabled)
      {
        if (this.IsDropDowning)
          tailTextColor = ThemesManager.Theme.LabelBoxTextActivedForeClr;
        else
          tailTextColor = Active ? ThemesManager.Theme.LabelBoxTextActivedForeClr : this.TailTextColor;
      }
      else
        tailTextColor = ThemesManager.Theme.LabelBoxTextDisabledForeClr;

      if (!String.IsNullOrEmpty(this.TopValueText))
      {
        GraphicsHelper.DrawString(
            finalGraphics,
            this.TopValueText,
            this.TextFont,
            tailTextColor,
            box,
            Alignment.MiddleRight,
            this.AutoAdjustmentFont,
            this.IsEllipsis
            );
      }

      // Option Area
      string[] personalOptionTexts = OptionsTexts;
      string optionText = String.Empty;
      // Reading OptionsTexts may rebuild the array from the keywords. The index is checked against
      // its length so a stale SelectedIndex draws nothing rather than reading past the end.
      if (personalOptionTexts != null && this.SelectedIndex < personalOptionTexts.Length)
        optionText = personalOptionTexts[this.SelectedIndex];

      if (!String.IsNullOrEmpty(optionText))
      {
        GraphicsHelper.DrawString(
            finalGraphics,
            optionText,
            this.TextFont,
            tailTextColor,
            box2,
            this.Alignment,
            this.AutoAdjustmentFont,
            this.IsEllipsis
            );
      }

      // The image is placed 20 px in from the right edge at the top of the option area. For
      // example, a width of 360 and a 40 px image give x = 300.
      if (OptionImages != null && this.SelectedIndex < OptionImages.Length)
      {
        Image optionImage = OptionImages[this.SelectedIndex];
        GraphicsHelper.DrawImageWithDefaultColorKey(finalGraphics,
            optionImage,
            new Rectangle(this.Width - optionImage.Width - 20, TextHeight, optionImage.Width, optionImage.Height)
            );
      }

      // The selection border is left out while the popup is open, so only the normal state shows
      // it.
      if (Selected && !this.IsDropDowning)
      {
        GraphicsHelper.DrawHollowRoundRectangle(
            finalGraphics,
            System.Drawing.Drawing2D.DashStyle.Solid,
            2,
            SelectedBorderColor,
            new Rectangle(
                ClientRectangle.X + 1,
                ClientRectangle.Y + 1,
                ClientRectangle.Width - 2,
                ClientRectangle.Height - 2
                ),
            24,
            24
            );
      }

      e.Graphics.DrawImage(finalImage, 0, 0);
      finalGraphics.Dispose();
      finalImage.Dispose();
    }

    protected override void OnTap(GestureEventArgs e)
    {
      // The flag is set before the popup is shown; the popup's OnDeactivate clears it again.
      if (Enabled && !Locked)
      {
        Utils.TouchingSound();
        this.IsDropDowning = true;
        ShowComboOptions();
      }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      // The pressed highlight is set on mouse down and cleared on mouse up. The base handlers run
      // only when the control is enabled and unlocked.
      if (Enabled && !Locked)
      {
        this.Active = true;
        base.OnMouseDown(e);
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      if (Enabled && !Locked)
      {
        this.Active = false;
        base.OnMouseUp(e);
      }
    }

    protected override void OnHold(GestureEventArgs e)
    {
      // Unlike tap and mouse handling, this checks only Locked, so a disabled control still plays
      // the sound and becomes active on hold.
      if (!Locked)
      {
        Utils.TouchingSound();
        Active = true;
        base.OnHold(e);
      }
    }

    #endregion
    #region Support functions

    private void ShowComboOptions()
    {
      // The popup is cached until the options change or it is closed. Its top is reset to just
      // below the control on every show when it fits there.
      if (OptionsForm == null)
        OptionsForm = new ComboButtonOptionsForm(this);

      // Screen y just under the control. For example, a control at screen y 300 with height 60
      // gives 360, which is used only if the popup's bottom stays on screen.
      int belowTop = this.PointToScreen(new Point(0, 0)).Y + this.Height;
      if (belowTop + OptionsForm.Height <= Utils.ScreenRectangle.Height)
        OptionsForm.Top = belowTop;
      OptionsForm.Show(this);
    }
    private void CloseComboOptions()
    {
      // Any exception from Close is discarded. The reference is cleared in every case so the next
      // ShowComboOptions creates a fresh form.
      try
      {
        if (OptionsForm != null)
        {
          OptionsForm.Close();
        }
      }
      catch
      {
      }
      finally
      {
        OptionsForm = null;
      }
    }

    #endregion

    /// <summary>
    /// Popup listing one radio item per option of the owning combo button. It positions itself
    /// under or above the owner and writes the chosen index back.
    /// </summary>
    private class ComboButtonOptionsForm : ucPopupForm
    {
      #region Private Properties

      private ucComboButton ListComboItem
      {
        get;
        set;
      }

      private int ItemHeight
      {
        get;
        set;
      }

      private int ItemWidth
      {
        get;
        set;
      }

      private int BorderWidth
      {
        get;
        set;
      }

      #endregion

      #region Constructors

      public ComboButtonOptionsForm(ucComboButton listComboItem)
      {
        ListComboItem = listComboItem;
        ItemHeight = 55;
        // A control wider than 400 px gets a popup half its width; for example, 500 gives 250 and
        // 360 gives 360.
        ItemWidth = (ListComboItem.Width > 400 ? ListComboItem.Width / 2 : ListComboItem.Width);
        BorderWidth = 0;

        // Enabled properties.
        this.ForeColor = ThemesManager.Theme.ListComboItemOptionsForeColor;
        this.BackColor = ThemesManager.Theme.ListComboItemOptionsBackColor;

        // One 55 px row per option; for example, 4 options give a height of 220.
        this.Height = ListComboItem.OptionsCount * ItemHeight + BorderWidth;
        this.Width = ItemWidth + 2 * BorderWidth;

        // Right-aligns the popup under the control; a popup wider than the control is clamped to
        // start at the control's left edge.
        int xDelta = ListComboItem.Width - this.Width;
        Point newLocation = ListComboItem.PointToScreen(new Point(xDelta < 0 ? 0 : xDelta, ListComboItem.Height));
        int extraTopMargin = 0;

        //Rule of Position Correction
        if (!this.Location.Equals(newLocation))
        {
          // The popup flips above the control only when the room below is too small and smaller
          // than the room above. For example, with a 480 px screen, a control bottom at 400, a
          // height of 60 and a popup of 220: room below is 80 and room above is 340, so Y becomes
          // 400 − 60 − 220 = 120.
          int remainingToBottom = Utils.ScreenRectangle.Height - newLocation.Y;
          if (remainingToBottom < this.Height && remainingToBottom < newLocation.Y - ListComboItem.Height)
          {
            newLocation.Y = newLocation.Y - ListComboItem.Height - this.Height;
            extraTopMargin = BorderWidth;
          }
          this.Location = newLocation;
        }

        Point po = ListComboItem.PointToScreen(new Point(xDelta < 0 ? 0 : xDelta, ListComboItem.Height));
        // && binds tighter than ||, so the popup is pinned at y = 62 either when it fits neither
        // below nor above by that measure, or when its top is above 60.
        if (this.Height > Utils.ScreenRectangle.Height - newLocation.Y &&
            this.Height > po.Y - 60 ||
            this.Location.Y < 60)
          this.Location = new Point(this.Location.X, 62);

        // Creating the option(items) and Add each event item one by one.
        for (int i = 0; i < ListComboItem.OptionsCount; i++)
        {
          ucRadioItem item = new ucRadioItem();
          // The index is kept in Tag and read back in item_Tapped to set SelectedIndex.
          item.Tag = i;
          item.Tapped += new EventHandler(item_Tapped);
          item.Size = new System.Drawing.Size(ItemWidth, ItemHeight);
          item.Location = new Point(BorderWidth, i * ItemHeight + extraTopMargin);
          item.ImageAlignment = Alignment.MiddleLeft;

          // Texts take precedence over images. Index i assumes the chosen array has at least
          // OptionsCount entries.
          if (ListComboItem.OptionsTexts != null)
            item.Text = ListComboItem.OptionsTexts[i];
          else if (ListComboItem.OptionImages != null)
          {
            item.CheckedImage = item.UnCheckedImage = ListComboItem.OptionImages[i];
            item.TextImageRelationStyle = TextImageRelationStyle.Overlay;
          }
          item.BorderWidth = 1;


          if (i == ListComboItem.SelectedIndex)
            item.Checked = true;
          else
            item.Checked = false;

          item.BorderColor = ThemesManager.Theme.ListComboItemOptionsSeparateLineColor;
          item.TextAlignment = Alignment.MiddleRight;
          // The last row has no border, so no separator line is drawn under the final option.
          if (i == ListComboItem.OptionsCount - 1)
          {
            item.Border = false;
          }
          item.SetSelectedFeatures(i, 0);
          item.Parent = this;
        }
      }

      #endregion

      #region Event Handlers

      private void item_Tapped(object sender, EventArgs e)
      {
        ucRadioItem item = sender as ucRadioItem;
        // The event is raised only when the index really changes, and the popup form, not the
        // combo button, is passed as sender.
        int newIndex = (int)item.Tag;

        // If there is a distinguish Index and Raise OptionSelectedChange event.
        if (newIndex != ListComboItem.SelectedIndex)
        {
          ListComboItem.SelectedIndex = newIndex;
          if (ListComboItem.OnOptionsSelectedChanged != null)
            ListComboItem.OnOptionsSelectedChanged(this, EventArgs.Empty);
        }

        // Close this form.
        this.Close();
        // Clearing the owner's cached reference makes the next tap build a new popup.
        ListComboItem.OptionsForm = null;
      }

      protected override void OnDeactivate(EventArgs e)
      {
        // Clearing the flag on the owner sets Active to false and repaints it in normal colours.
        ListComboItem.IsDropDowning = false;
        base.OnDeactivate(e);
      }

      protected override void OnPaint(PaintEventArgs e)
      {
        Bitmap finalImage = new Bitmap(this.Width, this.Height);
        Graphics finalGraphics = Graphics.FromImage(finalImage);

        finalGraphics.Clear(this.BackColor);

        // BorderWidth is 0 here, so the border pen uses the thinnest width GDI+ draws.
        Pen borderPen = new Pen(ThemesManager.Theme.ListComboItemOptionsBorderColor, BorderWidth);
        GraphicsHelper.DrawRectangle(finalGraphics, borderPen, this.ClientRectangle);
        borderPen.Dispose();

        e.Graphics.DrawImage(finalImage, 0, 0);
        finalImage.Dispose();
        finalGraphics.Dispose();
      }

      protected override bool ProcessKeyUp(XKeyEventArgs e)
      {
        bool done = false;

        // The current selection gets the key first; Escape is handled here only if the selection
        // did not take it.
        if (Selection != null)
        {
          done = Selection.ProcessKeyUp(e);
        }
        if (!done)
        {

          Keys keyCode = e.KeyCode;
          switch (keyCode)
          {
            case Keys.Escape:
              // The first Escape drops the selection, and a second one hides the popup and turns
              // touch input back on. Hiding keeps the owner's cached reference, so the next tap
              // shows the same form again.
              if (Selection != null)
              {
                Selection = null;
              }
              else
              {
                Hide();
                Utils.TouchEnabled = true;
              }
              done = true;
              break;
          }
        }
        if (!done)
        {
          base.ProcessKeyUp(e);
        }
        // Always reports the key as handled, whatever the branches above decided.
        return true;
      }


      #endregion
    }
  }

}
