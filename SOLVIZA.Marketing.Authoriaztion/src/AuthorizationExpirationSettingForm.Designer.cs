namespace SOLVIZA.Marketing.Authoriaztion
{
    partial class AuthorizationExpirationSettingForm
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code


        #endregion
    }
}
