/*
 * Abstract base for a table cell that stores the cell's row and column number, its pixel
 * rectangle, text, image, font, colours, border and alignment. It also provides drawing hooks that
 * derived cells override. The position and size are fixed by the constructors through private
 * setters, while the row and column numbers can also be changed by derived classes. The three main
 * constructors differ only in how they treat empty colours, and the copy constructor builds on the
 * first one. Disposal follows the usual pattern: the font is disposed, and the image and text are
 * cleared.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using XmasCE.OS;

namespace SOLVIZA.Windows.Forms
{

  /// <summary>
  /// Just a base table cell for table.
  /// </summary>
  public abstract class BaseTableCell : IDisposable
  {
    private int _X = 0;
    /// <summary>
    /// Virtual with a private setter, so the value comes only from a constructor, though an
    /// override may report a different position. The same holds for Y, Width and Height.
    /// </summary>
    public virtual int X
    {
      get
      {
        return _X;
      }
      private set
      {
        _X = value;
      }
    }

    private int _Y = 0;
    public virtual int Y
    {
      get
      {
        return _Y;
      }
      private set
      {
        _Y = value;
      }
    }

    private int _Width = 0;
    public virtual int Width
    {
      get
      {
        return _Width;
      }
      private set
      {
        _Width = value;
      }
    }

    private int _Height = 0;
    public virtual int Height
    {
      get
      {
        return _Height;
      }
      private set
      {
        _Height = value;
      }
    }

    private int _RowNumber = -1;
    /// <summary>
    /// The -1 initialiser is always overwritten by a constructor. The protected setter lets derived
    /// cells renumber themselves, for example after rows are inserted.
    /// </summary>
    public virtual int RowNumber
    {
      get
      {
        return _RowNumber;
      }
      protected set
      {
        _RowNumber = value;
      }
    }

    private int _ColumnNumber = -1;
    public virtual int ColumnNumber
    {
      get
      {
        return _ColumnNumber;
      }
      protected set
      {
        _ColumnNumber = value;
      }
    }

    /// <summary>
    /// Dispose(true) disposes whatever font is held here, so a font handed to a constructor or to
    /// the setter becomes the cell's to release.
    /// </summary>
    private Font font;
    public Font Font
    {
      get
      {
        return font;
      }
      set
      {
        font = value;
      }
    }

    /// <summary>
    /// Color.Empty stays only when a caller passes it to the first constructor. The other
    /// constructors replace an empty back colour with TableCell.DefaultBackColor.
    /// </summary>
    private Color backColor = Color.Empty;
    public Color BackColor
    {
      get
      {
        return backColor;
      }
      set
      {
        backColor = value;
      }
    }

    private Color foreColor = Color.Empty;
    public Color ForeColor
    {
      get
      {
        return foreColor;
      }
      set
      {
        foreColor = value;
      }
    }

    private Color borderColor = Color.Empty;
    public Color BorderColor
    {
      get
      {
        return borderColor;
      }
      set
      {
        borderColor = value;
      }
    }

    private int borderWidth;
    public int BorderWidth
    {
      get
      {
        return borderWidth;
      }
      set
      {
        borderWidth = value;
      }
    }

    private Alignment alignment;
    public Alignment Alignment
    {
      get
      {
        return alignment;
      }
      set
      {
        alignment = value;
      }
    }

    private string text;
    public string Text
    {
      get
      {
        return text;
      }
      set
      {
        text = value;
      }
    }

    private Image image;
    public Image Image
    {
      get
      {
        return image;
      }
      set
      {
        image = value;
      }
    }

    #region IDisposable Members

    /// <summary>
    /// Standard dispose pattern: release managed objects now and skip the finalizer, which would
    /// otherwise run Dispose(false) later.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Runs only if Dispose was never called, and managed objects are left alone on this path.
    /// </summary>
    ~BaseTableCell()
    {
      Dispose(false);
    }

    /// <summary>
    /// Guards against repeated calls, so a second Dispose does nothing.
    /// </summary>
    private bool disposed = false;
    protected virtual void Dispose(bool disposing)
    {
      if (disposed) return;

      if (disposing)
      {
        if (font != null)
        {
          font.Dispose();
          font = null;
        }

        // The image is released by dropping the reference, not disposed, so a caller holding the
        // same image can keep using it.
        Image = null;

        text = String.Empty;
      }

      disposed = true;
    }

    #endregion

    /// <summary>
    /// Stores every colour exactly as given, Color.Empty included, with no substitution of
    /// defaults.
    /// </summary>
    public BaseTableCell(string text, int rowNum, int colNum, int x, int y, int w, int h, Font font, Color foreColor, Alignment align, Color backColor, Color borderColor, int borderWidth)
    {
      this.text = text;
      RowNumber = rowNum;
      ColumnNumber = colNum;
      X = x;
      Y = y;
      Width = w;
      Height = h;
      alignment = align;
      this.font = font;
      this.foreColor = foreColor;
      this.backColor = backColor;
      this.borderColor = borderColor;
      this.borderWidth = borderWidth;
    }

    /// <summary>
    /// Passes Color.Empty for both the text and back colour, so the constructor below substitutes
    /// TableCell.DefaultForeColor and TableCell.DefaultBackColor.
    /// </summary>
    public BaseTableCell(string text, int rowNum, int colNum, int x, int y, int w, int h, Font font, Alignment align, Color borderColor, int borderWidth)
      : this(text, rowNum, colNum, x, y, w, h, font, align, borderColor, borderWidth, Color.Empty, Color.Empty)
    {
    }

    public BaseTableCell(string text, int rowNum, int colNum, int x, int y, int w, int h, Font font, Alignment align, Color borderColor, int borderWidth, Color textColor, Color backColor)
    {
      this.text = text;
      RowNumber = rowNum;
      ColumnNumber = colNum;
      X = x;
      Y = y;
      Width = w;
      Height = h;
      alignment = align;
      this.font = font;
      // An empty colour falls back to the TableCell default. For example, passing Color.Empty as
      // textColor gives DefaultForeColor, while the border colour is always kept as given.
      this.foreColor = textColor.IsEmpty ? TableCell.DefaultForeColor : textColor;
      this.backColor = backColor.IsEmpty ? TableCell.DefaultBackColor : backColor;
      this.borderColor = borderColor;
      this.borderWidth = borderWidth;
    }

    /// <summary>
    /// Goes through the constructor that keeps colours as given, so empty colours are copied as
    /// empty. The copy gets its own font with the same name, size and style, and the image is not carried over.
    /// </summary>
    public BaseTableCell(BaseTableCell cell)
      : this(cell.Text, cell.RowNumber, cell.ColumnNumber, cell.X, cell.Y, cell.Width, cell.Height, cell.Font == null ? null : new Font(cell.Font.Name, cell.Font.Size, cell.Font.Style), cell.ForeColor, cell.Alignment, cell.BackColor, cell.BorderColor, cell.BorderWidth)
    {
    }

    internal virtual Rectangle OnDraw(Graphics g, IntPtr handle)
    {
      // Draws at offset (0, 0) by forwarding to the overload that takes an origin.
      return OnDraw(g, handle, 0, 0);
    }

    internal virtual Rectangle OnDraw(Graphics g, IntPtr handle, int x0, int y0)
    {
      // The base draws nothing and reports an empty rectangle; derived cells override this to draw
      // at the origin (x0, y0).
      return Rectangle.Empty;
    }

    public virtual Rectangle SetText(Graphics g, IntPtr handle, string text, Font font, Color textColor, Color backColor)
    {
      // The base ignores its arguments and reports an empty rectangle; derived cells override this
      // to replace the text.
      return Rectangle.Empty;
    }
  }
}
