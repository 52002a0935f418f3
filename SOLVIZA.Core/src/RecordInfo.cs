/*
 * Holds a record's position and length as a mutable pair, set by the constructor and through the
 * properties, with no range checks.
 */
namespace SOLVIZA.Core
{
  public class RecordInfo
  {
    #region Member

    private int _recordPosition;

    private int _recordLength;

    public int RecordPosition
    {
      get { return _recordPosition; }
      set { _recordPosition = value; }
    }

    public int RecordLength
    {
      get { return _recordLength; }
      set { _recordLength = value; }
    }
    #endregion

    #region Constructor

    public RecordInfo(int position, int length)
    {
      RecordPosition = position;
      RecordLength = length;
    }
    #endregion
  }
}
