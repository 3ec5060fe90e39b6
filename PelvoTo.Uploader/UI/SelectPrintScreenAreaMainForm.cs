/*
 * Captures the primary screen into a bitmap before the form exists, then shows that bitmap as the
 * background of a borderless, top-most form sized to the screen, so the user drags over a frozen
 * image. Mouse down anchors a new selection, moving with the left button held rebuilds it clipped
 * to the capture, and painting outlines it in red. ScreenShot cuts the selection out of the
 * capture each time it is read.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelvoTo.Uploader.Properties;

namespace PelvoTo.Uploader.UI
{
    /// <summary>
    /// Full-screen, top-most form over a capture of the screen. The user drags a rectangle; the
    /// accept button closes with DialogResult.OK and ScreenShot holds that region, the close
    /// button or Esc cancels.
    /// </summary>
    internal class SelectPrintScreenAreaMainForm : Form
    {
        #region Fields

        /// <summary>
        /// Serves both as the form's background and as the source for ScreenShot, which hands out
        /// clones that the caller owns.
        /// </summary>
        private Bitmap _capture;
        private Point _start;
        private Rectangle _selection = Rectangle.Empty;
        private Button _makeScreenshotButton;
        private Button _makeScreenshotCloseButton;

        #endregion

        public SelectPrintScreenAreaMainForm()
        {
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            _capture = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics graphics = Graphics.FromImage(_capture))
            {
                // Taken before InitializeComponent and before the form is shown, so the form
                // itself is not in the capture.
                graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
            InitializeComponent();
            // The form covers exactly the captured area, so mouse coordinates on the form are
            // pixel coordinates in the capture.
            this.Bounds = bounds;
        }

        private void InitializeComponent()
        {
            this._makeScreenshotButton = new Button();
            this._makeScreenshotCloseButton = new Button();
            this.SuspendLayout();

            this._makeScreenshotButton.Image = Resources.makeScreenshotButton;
            this._makeScreenshotButton.Size = this._makeScreenshotButton.Image.Size + new Size(8, 8);
            this._makeScreenshotButton.Location = new Point(10, 10);
            this._makeScreenshotButton.Click += new EventHandler(_makeScreenshotButton_Click);

            this._makeScreenshotCloseButton.Image = Resources.makeScreenshotCloseButton;
            this._makeScreenshotCloseButton.Size = this._makeScreenshotCloseButton.Image.Size + new Size(8, 8);
            this._makeScreenshotCloseButton.Location = new Point(20 + this._makeScreenshotButton.Width, 10);
            this._makeScreenshotCloseButton.DialogResult = DialogResult.Cancel;

            this.Controls.AddRange(new Control[] { this._makeScreenshotButton, this._makeScreenshotCloseButton });
            this.AcceptButton = this._makeScreenshotButton;
            this.CancelButton = this._makeScreenshotCloseButton;
            this.BackgroundImage = _capture;
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            this.TopMost = true;
            this.ShowInTaskbar = false;
            this.Cursor = Cursors.Cross;
            this.DoubleBuffered = true;
            this.ResumeLayout(false);
        }

        #region public properties

        /// <summary>
        /// The selected region of the capture; the whole screen when nothing was selected.
        /// </summary>
        public Image ScreenShot
        {
            get
            {
                // A click without a drag leaves zero width or height, which gives the whole
                // capture.
                if (_selection.Width == 0 || _selection.Height == 0)
                {
                    return (Image)_capture.Clone();
                }
                return _capture.Clone(_selection, _capture.PixelFormat);
            }
        }

        #endregion

        #region protected methods

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _start = e.Location;
            _selection = Rectangle.Empty;
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left)
            {
                // The rectangle is normalized from either drag direction: pressing at (200,150)
                // and moving to (50,300) gives x 50, y 150, width 150, height 150. Intersecting
                // with the capture keeps it inside the bitmap for Clone.
                _selection = Rectangle.Intersect(new Rectangle(
                    Math.Min(_start.X, e.X), Math.Min(_start.Y, e.Y),
                    Math.Abs(e.X - _start.X), Math.Abs(e.Y - _start.Y)),
                    new Rectangle(Point.Empty, _capture.Size));
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_selection.Width > 0 && _selection.Height > 0)
            {
                using (Pen pen = new Pen(Color.Red, 2))
                {
                    e.Graphics.DrawRectangle(pen, _selection);
                }
            }
        }

        #endregion

        #region private methods

        private void _makeScreenshotButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        #endregion
    }
}
