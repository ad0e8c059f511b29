/*
 * A short example of the TALRONIX controls, used as another program would use them: a MainForm
 * window holding a ProgressBarEx and a button that carries a rounded ToolTipEx. Each click on the
 * button moves the bar on by ten.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TALRONIX.Example
{
    public class ExampleForm : MainForm
    {
        private ProgressBarEx progressBarEx1;
        private Button button1;
        private ToolTipEx toolTipEx1;

        public ExampleForm()
        {
            this.BorderWidth = 400;
            this.BorderHeight = 200;
            this.XLocation = (Screen.PrimaryScreen.WorkingArea.Width - this.BorderWidth) / 2;
            this.YLocation = (Screen.PrimaryScreen.WorkingArea.Height - this.BorderHeight) / 2;
            this.FormTitle = "TALRONIX";

            this.progressBarEx1 = new ProgressBarEx();
            this.progressBarEx1.Animate = true;
            this.progressBarEx1.BackgroundColor = Color.FromArgb(201, 201, 201);
            this.progressBarEx1.StartColor = Color.FromArgb(0, 211, 40);
            this.progressBarEx1.EndColor = Color.FromArgb(0, 160, 30);
            this.progressBarEx1.Radius = 5;
            this.progressBarEx1.ShowString = true;
            this.progressBarEx1.Location = new Point(12, 30);
            this.progressBarEx1.Size = new Size(370, 23);
            this.progressBarEx1.Value = 40;

            this.button1 = new Button();
            this.button1.Location = new Point(150, 80);
            this.button1.Size = new Size(97, 30);
            this.button1.Text = "+10";
            this.button1.Click += new EventHandler(this.button1_Click);

            this.toolTipEx1 = new ToolTipEx();
            this.toolTipEx1.BackColor = Color.LightYellow;
            this.toolTipEx1.BorderColor = Color.Red;
            this.toolTipEx1.Radius = 5;
            // Without a window manager (as under Xvfb) no form is ever active, so show the tip anyway.
            this.toolTipEx1.ShowAlways = true;
            this.toolTipEx1.SetToolTip(this.button1, "Hello tooltip text");

            this.panelm.Controls.Add(this.progressBarEx1);
            this.panelm.Controls.Add(this.button1);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.progressBarEx1.Value = this.progressBarEx1.Value >= 100 ? 0 : this.progressBarEx1.Value + 10;
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }
}
