namespace SOLVIZA.UI.Fieldbus.FieldbusUI.MethodUI
{
    partial class TemperatureRefSelectionForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            liTempratureMeasure = new SOLVIZA.Windows.Forms.ucListItem();
            liTemperatureSource = new SOLVIZA.Windows.Forms.ucListItem();
            liExtReference = new SOLVIZA.Windows.Forms.ucListItem();
            SuspendLayout();
            titleBar.LocalizableTitleKeyword = "Reference_Selection";
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Left;
            titleBar.TabIndex = 0;
            titleBar.Title = "Reference_Selection";

            liTempratureMeasure.HeadText = "TemperatureM";
            liTempratureMeasure.LocalizableHeadTextKeyword = "TemperatureM";
            liTempratureMeasure.Location = new System.Drawing.Point(0, 120);
            liTempratureMeasure.Name = "liTempratureMeasure";
            liTempratureMeasure.Size = new System.Drawing.Size(480, 75);
            liTempratureMeasure.TabIndex = 1;
            liTempratureMeasure.Tag = 1;
            liTempratureMeasure.TouchEnabled = false;
            liTempratureMeasure.Tapped += new System.EventHandler(listItem_Tapped);

            liTemperatureSource.HeadText = "TemperatureS";
            liTemperatureSource.LocalizableHeadTextKeyword = "TemperatureS";
            liTemperatureSource.Location = new System.Drawing.Point(0, 195);
            liTemperatureSource.Name = "liTemperatureSource";
            liTemperatureSource.Size = new System.Drawing.Size(480, 75);
            liTemperatureSource.TabIndex = 2;
            liTemperatureSource.Tag = 2;
            liTemperatureSource.Text = "ucListItem1";
            liTemperatureSource.TouchEnabled = false;
            liTemperatureSource.Tapped += new System.EventHandler(listItem_Tapped);

            liExtReference.HeadText = "External_Reference";
            liExtReference.LocalizableHeadTextKeyword = "External_Reference";
            liExtReference.Location = new System.Drawing.Point(0, 270);
            liExtReference.Name = "liExtReference";
            liExtReference.Size = new System.Drawing.Size(480, 75);
            liExtReference.TabIndex = 3;
            liExtReference.Tag = 0;
            liExtReference.TouchEnabled = false;
            liExtReference.Tapped += new System.EventHandler(listItem_Tapped);

            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(480, 800);
            Controls.Add(liExtReference);
            Controls.Add(liTemperatureSource);
            Controls.Add(liTempratureMeasure);
            Controls.Add(titleBar);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            Name = "TemperatureRefSelectionForm";
            Text = "TemperatureRefSelectionForm";
            ResumeLayout(false);
        }

        #endregion

        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucListItem liTempratureMeasure;
        private SOLVIZA.Windows.Forms.ucListItem liTemperatureSource;
        private SOLVIZA.Windows.Forms.ucListItem liExtReference;
    }
}
