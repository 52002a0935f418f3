/*
 * Shows a scope item's chart sources as read-only rows, one per source member, and fills in their
 * values from published data. InitialForm builds the rows. When the chart has subscriptions, it
 * also registers Pulish as the publish callback and subscribes. Each publish is marshalled onto
 * the UI thread and written into the rows in order. The back button runs the chart's exit actions,
 * unsubscribes and clears the callback, and Dispose clears the callback again.
 */
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using SDCModule;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.SDCControls.BaseComponent;
using SDCModule.SDCDrawClass;
using XmasCE.IO.Log;
using SOLVIZA.SDCControls.Resources;

namespace SOLVIZA.SDCControls.Forms {
    public class SDCDrawScopeForm : SDCBaseUpdateForm {
        protected ucSDCBasePageGrid<SDCListItemData> scopeBox = null;
        protected SDCDrawScope drawScope = null;
        protected Color originalColor;

        private void InitializeComponent() {
            this.scopeBox = new SOLVIZA.SDCControls.BaseComponent.ucSDCBasePageGrid<SDCListItemData>();
            this.SuspendLayout();
            // 
            // scopeBox
            // 
            this.scopeBox.Name = "scopeBox";
            // 
            // SDCDrawScopeForm
            // 
            this.titleBar.LeftButton.Tapped += new System.EventHandler(ButtonBack_Tapped);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.scopeBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SDCDrawScopeForm";
            this.ResumeLayout(false);

        }

        protected SDCDrawScopeForm() {
            InitializeComponent();
        }
        
        public SDCDrawScopeForm(SDCDrawScope mainDDItem) : this() {
            drawScope = mainDDItem;

            this.sdcToolBar.ButtonHelp.Enabled = false;
            this.sdcToolBar.ButtonHelp.Visible = false;
        }

        /// <summary>
        /// Layout is suspended while the rows are built. The draw handler is set even without a
        /// scope, in which case false is returned.
        /// </summary>
        public virtual bool InitialForm() {
            SuspendLayout();
            bool ok = false;

            if (drawScope != null) {
                titleBar.Title = drawScope.GetLabel();
                InitialToolBar();
                ok = GenerateScopeList();
            }

            this.scopeBox.OnDrawItem = PageList_OnDrawItem;

            ResumeLayout();
            return ok;
        }

        /// <summary>
        /// Queues the row update on the UI thread and returns SUCCESS without waiting for it to
        /// run.
        /// </summary>
        public RETURNCODE Pulish(List<double> dataList) {
            this.BeginInvoke(new MethodInvoker(() => { UpdateSourceMember(dataList); }));
            return RETURNCODE.SUCCESS;
        }

        protected bool GenerateScopeList() {
            bool itemAdded = false;

            // Rows are added only for a valid scope of type SCOPE_ITEM that has chart data, and
            // the subscription starts only after the rows have been added.
            if (drawScope.InitialScope() == RETURNCODE.SUCCESS) {
                if (drawScope.IsValid()) {
                    if (drawScope.ScopeType == itemType.SCOPE_ITEM) {
                        if (drawScope.ChartData != null) {
                            itemAdded = GenerateChartItems();
                            if (drawScope.ChartData.SubscribeListSize > 0) {
                                drawScope.SubAndPubHandler.PublishSyncEvent = Pulish;
                                drawScope.Subscribe();
                            }
                        }
                    }
                }
            }
            return itemAdded;
        }

        protected bool GenerateChartItems() {
            bool itemAdded = false;
            SDCListItemData item = null;
            // Returns true when at least one row was added; a source with no members adds none.
            foreach (SDCSource source in drawScope.ChartData.SourceList) {
                foreach (SDCSourceMember data in source.SourceMembersList) {
                    item = GenerateSourceDataItem(data);
                    if (item != null) {
                        this.scopeBox.AddItem(item);
                        itemAdded = true;
                        item = null;
                    }
                }
            }
            return itemAdded;
        }

        protected SDCListItemData GenerateSourceDataItem(SDCSourceMember itemData) {
            SDCListItemData data = new SDCListItemData();
            if (data != null) {
                // A member without a label is shown under the form's title.
                if (string.IsNullOrEmpty(itemData.Label)) {
                    data.HeadText = this.Title;
                } else {
                    data.HeadText = itemData.Label;
                }
                // The Tag holds the member so UpdateSourceMember can pick out these rows.
                data.Tag = itemData;
                data.Enabled = false;
                data.ItemStyle = ListItemStyle.Normal;
            }
            return data;
        }

        /// <summary>
        /// Values are assigned in list order to rows tagged with an SDCSourceMember, and only after
        /// the chart's refresh actions succeed. For example, with three such rows and a two-value
        /// list, the first two rows get the values and the third keeps its old text.
        /// </summary>
        protected void UpdateSourceMember(List<double> dataList) {
            int count = 0;
            if (this.drawScope != null && this.drawScope.ChartData != null) {
                if (this.drawScope.ChartData.ChartSourcesDoRefreshActions() == RETURNCODE.SUCCESS) {
                    foreach (SDCListItemData itemData in scopeBox.SDCItemList) {
                        if (itemData.Tag is SDCSourceMember && count < dataList.Count) {
                            itemData.TailText = dataList[count++].ToString();
                        }
                    }
                }
            }
        }

        protected virtual void InitialToolBar() {
            InitialHelpButton();
        }

        protected virtual void InitialHelpButton() {
            if (!string.IsNullOrEmpty(this.drawScope.GetHelp())) {
                this.sdcToolBar.ButtonHelp.Enabled = true;
                this.sdcToolBar.ButtonHelp.Visible = true;
                this.sdcToolBar.ButtonHelp.Tapped += new System.EventHandler(ButtonHelp_Tapped);
            }
        }

        protected virtual void ButtonHelp_Tapped(object sender, System.EventArgs e) {
            if (drawScope != null) {
                using (SDCHelpForm helpForm = new SDCHelpForm(drawScope.GetHelp(), drawScope.GetLabel()))
                    helpForm.ShowDialog();
            }
        }

        protected void ButtonBack_Tapped(object sender, System.EventArgs e) {
            if (this.drawScope != null && this.drawScope.ChartData != null) {
                this.drawScope.ChartData.ChartSourcesDoExitActions();
                this.drawScope.Unsubscribe();
                // Clearing the callback detaches Pulish from the publish handler.
                this.drawScope.SubAndPubHandler.PublishSyncEvent = null;
            }
        }

        private void PageList_OnDrawItem(Graphics g, SDCListItemData obj, Rectangle itemRect, Font textFont, Brush textBrush) {
            // The last argument says whether another full row fits below this one. With a form
            // height of 800 and rows 70 high, a row ending at 730 gives true and one ending at 800
            // gives false.
            SDCUIHelper.DrawNormalItem(g, itemRect, obj.HeadText, null, obj.UnitText, obj.TailText, obj.ItemStyle, false, obj.Checked, true, itemRect.Bottom <= this.Height - itemRect.Height);
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
            }

            if (this.drawScope != null && this.drawScope.ChartData != null) {
                this.drawScope.SubAndPubHandler.PublishSyncEvent = null;
            }

            drawScope = null;
            base.Dispose(disposing);
        }
    }
}
