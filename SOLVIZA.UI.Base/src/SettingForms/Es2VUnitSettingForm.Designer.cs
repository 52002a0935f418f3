namespace SOLVIZA.UI.Base.SettingForms
{ 
    using SOLVIZA.Resources;
    using SOLVIZA.Windows.Forms;
    using System.ComponentModel;
    using SOLVIZA.UI.Components;

    partial class Es2VUnitSettingForm
    {
        #region '     Component Designer generated code      '
        /// <summary> 
        /// 設計工具所需的變數。
        /// </summary> 
        private System.ComponentModel.IContainer components = null;

        #region '          Windows Form 設計工具產生的程式碼            '
        //----------- Solution 18.start-------

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucListComboItem liUnit;

        #endregion
        #endregion
    }
}
