using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LightboxDesktopClicker
{
    // Click-through overlay marker drawn as a numbered crosshair centred on a
    // screen point; it never takes focus and lets mouse input pass through.
    internal sealed class MarkerForm : Form
    {
        private readonly int number;
        private readonly Point anchor;
        private readonly Color markerColor;
        private readonly Color numberColor;
        private readonly float scale;

        internal MarkerForm(int markerNumber, Point screenPoint, int markerSize, Color iconColor, Color labelColor)
        {
            number = markerNumber;
            anchor = screenPoint;
            markerColor = iconColor;
            numberColor = labelColor;
            // Drawing coordinates assume a 50-unit square, so the scale maps it onto the real
            // size; for example, markerSize 100 gives a scale of 2.0 and doubles every stroke.
            scale = markerSize / 50.0f;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            AutoScaleMode = AutoScaleMode.None;
            Size = new Size(markerSize, markerSize);
            // Magenta is the transparency key, so any pixel left in the background colour is
            // see-through and only the drawn marker shows.
            BackColor = Color.Magenta;
            TransparencyKey = Color.Magenta;
            TopMost = true;
            CenterOnAnchor();
            DoubleBuffered = true;
        }

        private void CenterOnAnchor()
        {
            Location = new Point(
                anchor.X - (Width / 2),
                anchor.Y - (Height / 2));
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Re-centre once the window is shown and after a DPI change, because the window size
            // may differ from the one used in the constructor.
            CenterOnAnchor();
        }

#if !MONO
        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);
            CenterOnAnchor();
        }
#endif

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams create = base.CreateParams;
                // WS_EX_NOACTIVATE | WS_EX_LAYERED | WS_EX_TOOLWINDOW | WS_EX_TRANSPARENT | WS_EX_TOPMOST
                create.ExStyle |= 0x080800A8;
                return create;
            }
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        protected override void WndProc(ref Message m)
        {
            const int WM_NCHITTEST = 0x0084;
            if (m.Msg == WM_NCHITTEST)
            {
                // Reporting every point as transparent to hit-testing sends mouse input to the
                // window beneath, even over the drawn parts of the marker.
                m.Result = new IntPtr(-1); // HTTRANSPARENT
                return;
            }
            base.WndProc(ref m);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.ScaleTransform(scale, scale);

            using (Pen outer = new Pen(markerColor, 3.4f))
            using (SolidBrush white = new SolidBrush(Color.White))
            using (Pen inner = new Pen(markerColor, 2.8f))
            using (SolidBrush labelBrush = new SolidBrush(numberColor))
            using (StringFormat format = new StringFormat())
            {
                outer.StartCap = LineCap.Round;
                outer.EndCap = LineCap.Round;
                inner.StartCap = LineCap.Round;
                inner.EndCap = LineCap.Round;

                // Geometry in 50-unit space is centred on (25,25): two rings, then four ticks
                // running out to the edges at 1 and 49.
                graphics.DrawEllipse(outer, 8, 8, 34, 34);
                graphics.DrawEllipse(inner, 14, 14, 22, 22);
                graphics.DrawLine(outer, 25, 1, 25, 7);
                graphics.DrawLine(outer, 25, 43, 25, 49);
                graphics.DrawLine(outer, 1, 25, 7, 25);
                graphics.DrawLine(outer, 43, 25, 49, 25);
                // The white disc is filled after the inner ring so it covers the ring's inner edge
                // and gives the number a plain backdrop.
                graphics.FillEllipse(white, 15, 15, 20, 20);

                string text = number.ToString();
                // Smaller fonts for longer numbers keep up to three digits inside the 20-unit
                // label box; four or more digits still use 7.
                float fontSize = text.Length == 1 ? 12.0f : (text.Length == 2 ? 9.0f : 7.0f);
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                using (Font font = new Font("Segoe UI", fontSize,
                    FontStyle.Bold, GraphicsUnit.Pixel))
                {
                    graphics.DrawString(text, font, labelBrush,
                        new RectangleF(15, 15, 20, 20), format);
                }
            }
        }
    }
}
