/*
 * Declares the direction enum and the delegate signatures that the components in this namespace
 * use for taps, value and unit changes, selection callbacks and timer steps.
 */
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using XmasCE.Conversion;
using XmasCE.Application.Core;
using XmasCE.OS;
using SOLVIZA.Resources;
using System.Drawing.Drawing2D;
using SOLVIZA.UI.Components.Chart;

namespace SOLVIZA.UI.Components.Components
{
	/// <summary>
	/// This is an enum passed directly to OnButtonTappedEventHandler, not an EventArgs type. Soar
	/// follows the four directions as 4.
	/// </summary>
	public enum DirectionEventArgs : int
	{
		Up = 0,
		Down = 1,
		Left = 2,
		Right = 3,
		Soar = 4
	}

	public delegate void OnButtonTappedEventHandler(DirectionEventArgs direction);

	/// <summary>
	/// Unlike the other delegates here, this one returns bool, so the caller can act on the
	/// handler's answer.
	/// </summary>
	public delegate bool ClickCallBack(string obj);

	public delegate void RightButtonTapHandler(SelectionsBoxForm selectionsBoxForm);

	public delegate void OnCustomUnitChangedEventHandler();

	public delegate void OnValueChangedHandle(object sender, double value);

	public delegate void NumericRangeBoxUnitHandler(NumericRangeBox rangeBox, ucButton btnUnit, Unit unit);

	public delegate void NewNumericRangeBoxUnitHandler(NewNumericRangeBox rangeBox, ucButton btnUnit, Unit unit);

	internal delegate void TimerAction();
}
