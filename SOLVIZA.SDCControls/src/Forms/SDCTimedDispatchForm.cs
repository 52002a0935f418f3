using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.SDCControls.Resources;

using SDCModule;

namespace SOLVIZA.SDCControls.Forms
{
    /// <summary>
    /// Timed dispatch form. 
    /// 1)start timer and register for SDC run time values updates
    /// 2)stop timer and unregister for updates
    /// </summary>
  public partial class SDCTimedDispatchForm : SDCShellForm
    {
    }
}
