using System.Collections.Generic;

using SOLVIZA.Windows.Forms;
using SDCModule;

namespace SOLVIZA.SDCControls.Forms
{
    /// <summary>
    /// A value type, so assignment copies it and changing a copy leaves the original untouched.
    /// </summary>
    public struct MessageInfo
    {
        public uint MessageID;
        public uint DDID;
    }
    public delegate void SwitchToControlEventHandler();
    public delegate void StaleVariableMethodInvoker(List<SDCVariableAbstract> toOperateVariableList);
    public delegate void OnUpdateListItemEventHandler(int listItemIndex);
    public delegate void MethodInvoker();

}
