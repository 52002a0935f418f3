/*
 * Makes two SDCListItemData objects equal when their HeadText strings match, so items with the
 * same caption compare equal even if their tag, style or checked state differ. Two items whose
 * HeadText is null also compare equal.
 */
using System;
using SOLVIZA.Windows.Forms;
using System.Windows;

namespace SOLVIZA.SDCControls.Forms
{
    public partial class SDCListItemData
    {
        public override Boolean Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj) == true)
            {
                return true;
            }

            if (obj is SDCListItemData)
            {
                SDCListItemData SDCData = obj as SDCListItemData;

                if (this.HeadText == SDCData.HeadText)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
