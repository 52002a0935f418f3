using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SDCModule.SDCDrawClass
{
    /// <summary>
    /// A write-as-one relation of the DD: variables that are edited and sent together.
    /// </summary>
    public class SDCWAO
    {
        [DllImport(SDCMacro.DDImport)]
        private static extern int SDCWAOGetMembers(uint waoID, IntPtr[] members, int size);

        private readonly uint waoID;

        public SDCWAO(uint waoID)
        {
            this.waoID = waoID;
        }

        /// <summary>
        /// The variables of the relation; FAILURE when the DD has no such relation.
        /// </summary>
        public RETURNCODE GetWAODisplayList(out List<IntPtr> displayList)
        {
            displayList = new List<IntPtr>();
            IntPtr[] members = new IntPtr[64];
            int count = SDCWAOGetMembers(waoID, members, members.Length);
            if (count < 0)
            {
                return RETURNCODE.FAILURE;
            }
            for (int i = 0; i < count && i < members.Length; i++)
            {
                displayList.Add(members[i]);
            }
            return RETURNCODE.SUCCESS;
        }
    }
}
