/*
 * Keeps a stack of open SDC dialogs and tells the SDC module which device variables the active
 * form needs refreshed. ShowDialog pushes the form onto _SDCFormList and makes it the foreground
 * form. When the dialog closes, ShowDialog pops it and restores the previous foreground form.
 * OnActivated hands the module this form's updateVariableList, and OnDeactivate hands it an empty
 * list, so the registered list follows whichever form is active. The static CloseAll flag is set
 * by the home button handler, and while it is set, activation does not register variables again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Linq;
using Microsoft.Win32;

using SOLVIZA.Core;
using SOLVIZA.Resources;
using SOLVIZA.Resources.Themes;

using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;
using XmasCE.IO.Log;

using SOLVIZA.SDCControls.BaseComponent;

using SDCModule;

namespace SOLVIZA.SDCControls.Forms
{
    public class SDCBaseForm : ucHFCSDCBaseForm
    {
        #region // Field

        /// <summary>
        /// Item handles this form registers with the module on activation; derived forms such as
        /// SDCDrawBaseUpdateDisplayForm add to it in their constructors.
        /// </summary>
        protected List<IntPtr> updateVariableList = new List<IntPtr>();

        public static readonly Guid CloseAllFormSplashingID = Guid.NewGuid();
        public static bool CloseAll = false;

        #endregion // Field

        #region // Property

        public int GetUpdateVariableListCount()
        {
            return updateVariableList.Count;
        }

        #endregion // Property

        #region Event Handlers

        ///  Button Events

        void HomeButton_Tapped(object sender, EventArgs e)
        {
            this.Enabled = false;
            this.ToMainHome();
            CloseAll = true;
        }

        #endregion // Event Handler.

        #region // Show Form

        public override DialogResult ShowDialog()
        {
            // Parents the dialog to the topmost stacked form. Example: with A and B stacked, C
            // gets Owner B and the stack becomes A, B, C while C is open; once C closes, B is the
            // foreground form again.
            if (_SDCFormList.Count > 0)
                Owner = _SDCFormList.Last();

            // If the permission check refuses, the error sound plays and Cancel is returned
            // without pushing or showing the form.
            if (PermitShowDialog != null)
            {
                if (!PermitShowDialog())
                {
                    Sound.Error();
                    return DialogResult.Cancel;
                }
            }

            _SDCFormList.Add(this);
            _ForegroundForm = this;

            // Blocks until the dialog closes, so the stack is popped only afterwards.
            DialogResult result = base.ShowDialog();

            _SDCFormList.Remove(this);
            if (_SDCFormList.Count > 0)
                _ForegroundForm = _SDCFormList.Last();
            else
            {
                // With no SDC dialog left, the foreground falls back to the last form in
                // _ucFormList, read under FormListLocker, or to null.
                lock (FormListLocker)
                {
                    if (_ucFormList.Count > 0)
                        _ForegroundForm = _ucFormList.Last();
                    else
                        _ForegroundForm = null;
                }
            }

            return result;
        }

        #endregion // Show Form
        
        #region // Override

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (!CloseAll)
            {
                RefreshActiveVariableList(updateVariableList);
            }
        }

        protected override void OnDeactivate(EventArgs e)
        {
            // Passes an empty list in place of this form's list while the form is inactive.
            RefreshActiveVariableList(new List<IntPtr>());
            base.OnDeactivate(e);
        }

        #endregion // Override

        # region // Common Methods

        /// <summary>
        /// Refresh Active Variable List
        /// </summary>
        /// <param name="list"></param>
        protected virtual void RefreshActiveVariableList(List<IntPtr> list)
        {
            SDCModule.SDCModule sdcModule = SDCModule.SDCModule.SDCInstance;
            // Does nothing when no module instance exists.
            if (sdcModule != null)
            {
                sdcModule.RefreshActiveVariableList(list);
            }
        }

        /// <summary>
        /// Get the last form from the SDC form list, if more than one form is listed
        /// </summary>
        public ucForm GetLastForm()
        {
            // Returns null when zero or one form is stacked.
            if (_SDCFormList.Count > 1)
            {
                return _SDCFormList[_SDCFormList.Count - 1];
            }
            return null;
        }
        #endregion //Common Methods
    }
}
