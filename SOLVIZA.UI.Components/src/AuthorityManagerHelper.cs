/*
 * Shows a modal password prompt and reports whether the user passed it. CheckPassword builds a
 * NewNumericBox from AuthorityManager.ComparePassword, a hashed password and a list of extra
 * passwords, then shows it modally. CheckDataSecurityPassword is a shortcut that passes
 * AuthorityManager.DataPassword with FacturerAdminPassword as the only extra entry.
 */
using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Resources;

namespace SOLVIZA.UI.Components
{
    public static class AuthorityManagerHelper
    {
        public static bool CheckPassword(string passwordInMD5, string[] passwords, string title)
        {
            // The using block disposes the dialog as soon as it has closed and its result has been
            // read.
            using (NewNumericBox numeric = new NewNumericBox(new PasswordCompareHandle(AuthorityManager.ComparePassword), passwordInMD5, passwords))
            {
                // A null or empty title falls back to the localized data-safety message from
                // StringsManager.
                if (string.IsNullOrEmpty(title))
                {
                    numeric.Title = StringsManager.GetString("SOLVIZA_Setup_DataSafetyMsg");
                }
                else
                {
                    numeric.Title = title;
                }
                // Only DialogResult.OK counts as success; a cancel or any other result returns
                // false.
                return numeric.ShowDialog() == DialogResult.OK;
            }
        }


        public static bool CheckDataSecurityPassword(string title)
        {
            return AuthorityManagerHelper.CheckPassword(AuthorityManager.DataPassword, new string[] { AuthorityManager.FacturerAdminPassword }, title);
        }
    }
}
