/*
 * Shows a list of basic wiring-help entries and hides those whose HART, fieldbus or current-output
 * feature the host has turned off. It then moves the remaining items onto pages of a flip-tab
 * control, with at most eight 70-pixel rows per page. Tapping an entry sends its Tag number to the
 * wire helper under "CHANNEL".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components;
using SOLVIZA.Resources;
using SOLVIZA.Core.Settings;

using XmasCE.IO.Log;

namespace SOLVIZA.App.WireHelp
{
	public partial class BasicWireForm : ucForm
	{
		public BasicWireForm()
			: base()
		{
			InitializeComponent();

			titleBar.Title = StringsManager.GetString("BasicWireHelp");

			// HART entries appear only when the host enables HART; the fieldbus and current-output
			// entries below follow their own host flags.
			liIRIP.Visible = SOLVIZAHost.HARTEnable;
			liEREP.Visible = SOLVIZAHost.HARTEnable;
			liValve.Visible = SOLVIZAHost.HARTEnable;
			liEREPLoop.Visible = SOLVIZAHost.HARTEnable;

			liFieldbus.Visible = SOLVIZAHost.FieldbusEnable;
			liFieldbusExt.Visible = SOLVIZAHost.FieldbusEnable;

			liExtCurrentOutput24V.Visible = liExtCurrentOutputSink.Visible = liExtCurrentOutputSRC.Visible = SOLVIZAHost.CurrentOutputEnable;


			// Must run after the visibility settings, because Relayout reads them to decide which
			// items get placed.
			Relayout();
		}

		private void Relayout()
		{
			try
			{
				// Count the visible child controls
				List<ucListItem> visibleItems = new List<ucListItem>();
				// Items are gathered before any is reparented, since setting Parent removes a
				// control from this.Controls and would disturb this loop.
				foreach (System.Windows.Forms.Control control in this.Controls)
				{
					if (control is ucTitleBar) continue;

					if ((control as ucListItem).Visible || (control as ucListItem).VisibleReal)
					{
						visibleItems.Add(control as ucListItem);
					}
				}

				// Create ucFlipTabControl
				ucFlipTabControl flipTabControl = new ucFlipTabControl();
				flipTabControl.Size = new Size(480, 680);
				flipTabControl.Location = new Point(0, 120);

				// Create pages
				List<ucFlipTabPage> flipTabPages = new List<ucFlipTabPage>();
				ucFlipTabPage page = new ucFlipTabPage();
				page.Size = new Size(480, 680);
				page.Location = new Point(0, 0);
				flipTabPages.Add(page);
				// The page filled first takes the remainder: with 10 items j is 2, so items 9 and
				// 8 land at y 70 and 0, and a new page then holds items 7 down to 0.
				int j = (visibleItems.Count % 8) == 0 ? 8 : (visibleItems.Count % 8);
				for (int i = visibleItems.Count - 1; i >= 0; i--)
				{
					if (j == 0)
					{
						page = new ucFlipTabPage();
						page.Size = new Size(480, 680);
						page.Location = new Point(0, 0);
						flipTabPages.Add(page);

						j = 8;
					}
					visibleItems[i].Location = new Point(0, 70 * (j - 1));
					visibleItems[i].Parent = page;
					j--;
				}

				// Add page to flipTabControl
				for (int i = flipTabPages.Count - 1; i >= 0; i--)
				{
					// Pages are attached in reverse, so the page with the first eight items is
					// attached first.
					flipTabPages[i].Parent = flipTabControl;
				}

				flipTabControl.Parent = this;
			}
			catch (Exception error)
			{
				// Failures are logged rather than thrown, so the constructor still completes.
				LogHelper.WriteInfo(typeof(int), "Relayout" + error.Message + error.StackTrace);
			}
		}

		private void OnListItemTapped(object sender, EventArgs e)
		{
			// Tags 0 to 18 are set in the designer and select the channel wiring to show.
			UI.WireHelper.Helper.show("CHANNEL", Convert.ToInt32((sender as ucListItem).Tag));
		}
	}
}
