using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Setup
{
    /// <summary>
    /// The controls of a calibration screen that the calibration forms use and their
    /// InitializeComponent lacks: the stored result, the points being taken, the date of the
    /// stored calibration, and the two foot buttons.
    /// </summary>
    static class CalibrationScreen
    {
        public static void AddControls(Control form, int resultWidth, EventHandler left, EventHandler right,
            out ucLabel lblTime, out ucTable tbResult, out ucTable tbProcess, out ucButton btnleft, out ucButton btnright)
        {
            btnleft = new ucButton();
            btnleft.Size = new Size(240, 80);
            btnleft.Location = new Point(0, 720);
            btnleft.Tapped += left;
            btnleft.Parent = form;
            btnright = new ucButton();
            btnright.Size = new Size(239, 80);
            btnright.Location = new Point(241, 720);
            btnright.Tapped += right;
            btnright.Parent = form;
            tbResult = NewTable(form, resultWidth, 520);
            tbProcess = NewTable(form, 480, 580);
            tbProcess.Visible = false;
            lblTime = new ucLabel();
            lblTime.Size = new Size(300, 40);
            lblTime.Location = new Point(180, 660);
            lblTime.Parent = form;
        }

        static ucTable NewTable(Control form, int width, int height)
        {
            ucTable table = new ucTable();
            table.Location = new Point(0, 130);
            table.Size = new Size(width, height);
            table.ColumnHeadAlwaysVisible = true;
            table.ColumnHeadHeight = 70;
            table.Parent = form;
            return table;
        }
    }
}
