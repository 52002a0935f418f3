namespace SOLVIZA.UI.Setup { class Placeholder019 {} }
namespace SOLVIZA.UI.HART { class Placeholder019 {} }
namespace SOLVIZA.UI.HART.HartCommunicatorPreConnection { class Placeholder019 {} }
namespace SOLVIZA.UI.Fieldbus { class Placeholder019 {} }
namespace SOLVIZA.UI.Calibrator { class Placeholder019 {} public class CalibratorForm : SOLVIZA.Windows.Forms.ucForm { public SOLVIZA.UI.Components.ucTitleBar titleBar; } }
namespace SOLVIZA.UI.Base.CalDD { class Placeholder019 {} }
namespace SOLVIZA.UI.Setup.Personalization { class Placeholder019 {} }
