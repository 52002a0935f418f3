using System;

using System.Windows.Forms;

using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using System.Drawing.Drawing2D;
using XmasCE.Conversion;
using XmasCE.OS;
using XmasCE.Application.Core;
using XmasCE.IO.Log;
using SOLVIZA.Core;

namespace SOLVIZA.UI.Components
{
	/// <summary>
	/// The values are explicit and not contiguous (1, 2, 10), so the numeric value does not match
	/// the declaration position.
	/// </summary>
	public enum DateType : int
	{
		YearMonthDay = 1,
		HourMinuteSecond = 2,
		TimeSpan = 10
	}

	public delegate bool ValidatedHandle();

	public delegate bool ValidatingHandle();

	public delegate bool ValidatingInputRangeHandler(double inputValue);

	/// <summary>
	/// None is 0, the default of ucTitleBar's style field. ucTitleBar.Style has no case for it, so
	/// setting None leaves the buttons as they were.
	/// </summary>
	public enum TitleBarStyle : int
	{
		None = 0,
		Back = 1,
		Cancel = 2,
		BackOK = 3,
		CancelOK = 4,
		BackRightCustom = 5,
		CancelRightCustom = 6,
		LeftCustomRightCustom = 7,
		// 007 App.Updater's names: Cancel and OK before an update, one button after it.
		AppUpdater = CancelOK,
		Close = BackOK,
		// 020's names (the setup screens): back only (a title, a home or close button that goes
		// back), cancel, back and OK, or back and a right button the screen sets up itself.
		AddOnlyCloseBtn = Back, BackClose = Back, BackHomeBoard = Back,
		BackNullBoard = Back, BackTitle = Back, CaptionOnly = Back, Centered = Back, DIALOG = Back,
		DoubleArrow = Back, Exit = Back, Full = Back, Function = Back, H1 = Back, HomeButton = Back,
		Line2 = Back, MainWithReturn = Back, NormalClose = Back, Normal_With_BackButton = Back,
		OK = Back, PAGE = Back, SingleArrow = Back, Small = Back, SpecialButton = Back,
		TabPage = Back, TextWithLine = Back, TitleBar = Back, TitleOnly = Back, WithoutOK = Back,
		LeftButton = Back,
		Cancel_DefaultText = Cancel,
		CaptionAndOKButton = BackOK,
		BothButtons = BackRightCustom, RightButtonClose = BackRightCustom,
		CalibrationAdvanced = BackRightCustom, DeleteAll_Exit = BackRightCustom,
		TitleIconLeftRightBar = BackRightCustom, TitleLeftRightBar = BackRightCustom,
		BackTitle1Button = BackRightCustom, SaveBack = BackRightCustom,
		// 005's names: the expiry prompt has no button on its title bar, not even home (only its
		// own buttons leave it); its setting screen goes back.
		NoButton = 8,
		Detailed = Back,
		// 006's names (the fieldbus screens): back only (a screen titled only has no other way
		// back), back and a right button the screen sets up, both buttons its own, or cancel and
		// a right button of its own.
		OnlyTitle = Back,
		StyleB = Back,
		Style1 = Back,
		Default = Back,
		Left = Back,
		WithBack = Back,
		LeftButtonAndTitle = Back,
		Connect = Back,
		StyleF = BackRightCustom,
		BackDisconnect = BackRightCustom,
		Apply = BackRightCustom,
		TitleAndHomeButton = LeftCustomRightCustom,
		OkClose = CancelRightCustom,
		// 004's name: the calibrator's left button, a home image, goes back.
		Titlebar2 = Back,
		// 009's names (the HART screens): back only, cancel and OK, back and a right button the
		// screen sets up, or both buttons the screen's own.
		Secondary = Back,
		Localizable = Back,
		LocalizableKeyword = Back,
		White = Back,
		Normal = Back,
		longTitleStyle = Back,
		TitleCenter = Back,
		ForwardArrow = Back,
		Caption = Back,
		OKCancel = CancelOK,
		OnlyRightButton = BackRightCustom,
		RightAndLeftButtons = LeftCustomRightCustom,
		LeftAndRightButtons = LeftCustomRightCustom,
		Home_Left_Right = LeftCustomRightCustom,
		// 012's names: the log view goes back; the diagnosis screen has the log view at its right.
		BackOnly = Back,
		ViewFlow = BackRightCustom,
		// 027's name: the wiring diagrams go back.
		NoHome = Back,
		// 030's name: the snapshot list has only its back button.
		OnlyLeftButton = Back,
		// 041's and 033's names (the HART communicator's screens): back only, back and a right
		// button the screen sets up itself, back and OK (the message form, whose callers read OK:
		// the loop warning, unsent changes), cancel and OK, or both buttons the screen's own (the
		// session's root, whose Back asks about unsent changes before it closes).
		AboutBackButton = Back,
		BackButtonOnly = Back,
		Title_text_with_back_button = Back,
		OnlyClose = Back,
		WithHelpButton = Back,
		Dialogue = Back,
		Form = BackOK,
		PageSubPage = Back,
		LftLabelRgtNone = Back,
		OnOnlyTitle = Back,
		TITLE = Back,
		Titled = Back,
		Velledex = Back,
		Style2 = Back,
		OneButtonLeftOneButtonRightAndText = BackRightCustom,
		LftNothingRgtImg = BackRightCustom,
		Dash = BackRightCustom,
		LeftMore = BackRightCustom,
		LeftRight = BackRightCustom,
		StdStyle = BackRightCustom,
		EditStyle = BackRightCustom,
		EditorMode = BackRightCustom,
		RadioButton = BackRightCustom,
		OkCancel = CancelOK,
		Save = CancelOK,
		OnlyMethodEdit = CancelOK,
		Style7 = LeftCustomRightCustom,
		All = LeftCustomRightCustom,
		// 022's names: back only (the data manager's home button, the module information and
		// configuration screens, the clamp calibration that runs its own left button); back and OK
		// where the caller reads OK (the setting forms, the step points, the help form's OK closes);
		// back and a right button the screen handles itself (OK only once a unit is typed, the
		// history's delete-all); cancel and OK.
		Home = Back, SubForm = Back, Input = Back, MediumRefresh = Back,
		Title = BackOK, Setup = BackOK, ReturnTitle = BackOK, Descripitive = BackOK, BackOk = BackOK,
		OnlyOK = BackRightCustom, RightText = BackRightCustom, RightImage = BackRightCustom,
		OkEsc = CancelOK, SaveEsc = CancelOK,
		// 022's auto-step settings run on OK (their caller starts the steps only then); 020's sound
		// settings, also BackButton, take their back button as OK too.
		BackButton = BackOK
	}

	/// <summary>
	/// 密码验证失败后，触发的事件
	/// </summary>
	/// <param name="inputText">用户的输入</param>
	/// <param name="passwordInMD5">实际的密码</param>
	/// <param name="passwords">所以符合要求的密码列表</param>
	/// <returns>true认证成功,false认证失败</returns>
	public delegate bool PasswordCompareHandle(string inputText, string passwordInMD5, string[] passwords);

	/// <summary>
	/// MenuPopup菜单弹出方向
	/// </summary>
	public enum MenuPopupDirection : int
	{
		BottomLeft = 0,
		BottomRight = 1,
		TopLeft = 2,
		TopRight = 3,
		LeftMiddle = 4,
		LeftBottom = 5,
		LeftTop = 6,
		RightMiddle = 7,
		RightBottom = 8,
		RightTop = 9,
		// The other parts' names of the same places.
		Default = BottomLeft,
		Bottom = BottomLeft,
		ToDown = BottomLeft,
		Left = LeftMiddle,
		LeftUp = LeftTop,
		Right = RightMiddle,
		RightUp = RightTop,
		RightDown = RightBottom
	}

	public enum RuningInfoButtonStyle : int
	{
		Small = 0,
		Big = 1,
	}
}
