/*
 * The skinned, borderless base window of the updater's forms. panelt is the title bar with the
 * FormTitle text, the close button and, when NeedMax, the maximise button; dragging it moves the
 * window. panelm holds the derived form's own controls and panelb lies at the bottom; when
 * SizeAble, dragging the bottom right corner of panelb resizes the window. The panels are
 * anchored, so a derived form that sets BorderWidth and BorderHeight gets them laid out for its
 * size. XLocation and YLocation are applied when the form loads, after the derived
 * InitializeComponent has set Location.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TALRONIX
{
    /// <summary>
    /// Borderless base form with a title bar, a middle panel and a bottom panel.
    /// </summary>
    public class MainForm : Form
    {
        #region Protected data
        /// <summary>
        /// The title bar.
        /// </summary>
        protected System.Windows.Forms.Panel panelt;

        /// <summary>
        /// The middle panel, holding the form's own controls.
        /// </summary>
        protected System.Windows.Forms.Panel panelm;

        /// <summary>
        /// The bottom panel.
        /// </summary>
        protected System.Windows.Forms.Panel panelb;
        #endregion

        #region Private data
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Button btnMax;
        private System.Windows.Forms.Button btnClose;
        private static readonly Color skinColor = Color.FromArgb(21, 66, 139);
        private int xLocation;
        private int yLocation;
        private bool needMax = true;
        private bool sizeAble = true;
        private bool resizing;
        private Point dragStart;
        private Point locationStart;
        private Size sizeStart;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance
        /// </summary>
        public MainForm()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
            InitializeComponent();
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets the width of the window.
        /// </summary>
        public int BorderWidth
        {
            get { return this.Width; }
            set { this.Width = value; }
        }

        /// <summary>
        /// Gets or sets the height of the window.
        /// </summary>
        public int BorderHeight
        {
            get { return this.Height; }
            set { this.Height = value; }
        }

        /// <summary>
        /// Gets or sets the left edge of the window on the screen when it is shown.
        /// </summary>
        public int XLocation
        {
            get { return this.xLocation; }
            set { this.xLocation = value; }
        }

        /// <summary>
        /// Gets or sets the top edge of the window on the screen when it is shown.
        /// </summary>
        public int YLocation
        {
            get { return this.yLocation; }
            set { this.yLocation = value; }
        }

        /// <summary>
        /// Gets or sets the text of the title bar.
        /// </summary>
        public string FormTitle
        {
            get { return this.lblTitle.Text; }
            set { this.lblTitle.Text = value; }
        }

        /// <summary>
        /// Gets or sets whether the title bar has a maximise button.
        /// </summary>
        public bool NeedMax
        {
            get { return this.needMax; }
            set { this.needMax = value; this.btnMax.Visible = value; }
        }

        /// <summary>
        /// Gets or sets whether the user may resize the window.
        /// </summary>
        public bool SizeAble
        {
            get { return this.sizeAble; }
            set { this.sizeAble = value; }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Places the window at XLocation, YLocation.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            this.Location = new Point(this.xLocation, this.yLocation);
            base.OnLoad(e);
        }

        /// <summary>
        /// Paints the skin: the title band and the border. Done here so that the transparent
        /// panels show it too.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            Rectangle band = new Rectangle(0, 0, this.Width, 31);
            using (LinearGradientBrush brush = new LinearGradientBrush(band, Color.FromArgb(190, 214, 246), this.BackColor, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(brush, band);
            }
            using (Pen pen = new Pen(skinColor))
            {
                e.Graphics.DrawRectangle(pen, 0, 0, this.Width - 1, this.Height - 1);
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Starts moving the window from the title bar, or resizing it from the corner of panelb.
        /// </summary>
        private void panel_MouseDown(object sender, MouseEventArgs e)
        {
            this.dragStart = Control.MousePosition;
            this.locationStart = this.Location;
            this.sizeStart = this.Size;
            this.resizing = sender == this.panelb && this.sizeAble
                && e.X >= this.panelb.Width - 10 && e.Y >= this.panelb.Height - 10;
        }

        /// <summary>
        /// Moves or resizes the window while the left button is held.
        /// </summary>
        private void panel_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            Size offset = new Size(Control.MousePosition.X - this.dragStart.X, Control.MousePosition.Y - this.dragStart.Y);
            if (this.resizing)
            {
                this.Size = this.sizeStart + offset;
            }
            else if (sender != this.panelb && this.WindowState == FormWindowState.Normal)
            {
                this.Location = this.locationStart + offset;
            }
        }

        private void btnMax_Click(object sender, EventArgs e)
        {
            this.WindowState = this.WindowState == FormWindowState.Maximized ? FormWindowState.Normal : FormWindowState.Maximized;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelt = new System.Windows.Forms.Panel();
            this.btnMax = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.lblTitle = new System.Windows.Forms.Label();
            this.panelm = new System.Windows.Forms.Panel();
            this.panelb = new System.Windows.Forms.Panel();
            this.panelt.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelt
            // 
            this.panelt.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.panelt.BackColor = System.Drawing.Color.Transparent;
            this.panelt.Controls.Add(this.btnMax);
            this.panelt.Controls.Add(this.btnClose);
            this.panelt.Controls.Add(this.lblTitle);
            this.panelt.Location = new System.Drawing.Point(10, 0);
            this.panelt.Name = "panelt";
            this.panelt.Size = new System.Drawing.Size(280, 30);
            this.panelt.TabIndex = 0;
            this.panelt.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel_MouseDown);
            this.panelt.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel_MouseMove);
            // 
            // btnMax
            // 
            this.btnMax.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnMax.FlatAppearance.BorderSize = 0;
            this.btnMax.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnMax.ForeColor = skinColor;
            this.btnMax.Location = new System.Drawing.Point(222, 3);
            this.btnMax.Name = "btnMax";
            this.btnMax.Size = new System.Drawing.Size(28, 24);
            this.btnMax.TabIndex = 1;
            this.btnMax.Text = "□";
            this.btnMax.Click += new System.EventHandler(this.btnMax_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.FlatAppearance.BorderSize = 0;
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose.ForeColor = skinColor;
            this.btnClose.Location = new System.Drawing.Point(252, 3);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(28, 24);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "×";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
            this.lblTitle.ForeColor = skinColor;
            this.lblTitle.Location = new System.Drawing.Point(0, 9);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.TabIndex = 0;
            this.lblTitle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel_MouseDown);
            this.lblTitle.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel_MouseMove);
            // 
            // panelm
            // 
            this.panelm.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.panelm.BackColor = System.Drawing.Color.Transparent;
            this.panelm.Location = new System.Drawing.Point(3, 31);
            this.panelm.Name = "panelm";
            this.panelm.Size = new System.Drawing.Size(293, 232);
            this.panelm.TabIndex = 1;
            // 
            // panelb
            // 
            this.panelb.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.panelb.BackColor = System.Drawing.Color.Transparent;
            this.panelb.Location = new System.Drawing.Point(10, 263);
            this.panelb.Name = "panelb";
            this.panelb.Size = new System.Drawing.Size(280, 35);
            this.panelb.TabIndex = 2;
            this.panelb.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel_MouseDown);
            this.panelb.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel_MouseMove);
            // 
            // MainForm
            // 
            this.BackColor = System.Drawing.Color.FromArgb(227, 239, 255);
            this.ClientSize = new System.Drawing.Size(300, 300);
            this.Controls.Add(this.panelb);
            this.Controls.Add(this.panelm);
            this.Controls.Add(this.panelt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.panelt.ResumeLayout(false);
            this.panelt.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
