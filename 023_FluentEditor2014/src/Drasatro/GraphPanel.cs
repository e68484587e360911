/*
 * Renders R plots in a WinForms control by acting as an R.NET graphics device. Drawing callbacks
 * record lines, shapes and text into an EMF+ metafile, flipping y against the height captured at
 * activation. OnNewPageRequested has to run before any drawing, because it creates the metafile
 * that the lazily opened Graphics writes into. Painting closes that recorder, rasterizes the
 * metafile once into a bitmap scaled by viewZoom, and stretches the part chosen by viewOffset and
 * magnified by previewZoom over the control. Wheel, ZoomStep and resizing change only previewZoom
 * for fast feedback; a one-second timer later folds it into viewZoom and re-rasterizes, and
 * left-button drags pan the offset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using RDotNet.Graphics;
using Rectangle = System.Drawing.Rectangle;
using Point = RDotNet.Graphics.Point;
using Color = System.Drawing.Color;
using Monitor = System.Threading.Monitor;

namespace Drasatro
{
    /// <summary>
    /// A control for easily displaying a figure inside a panel.
    /// </summary>
    public partial class GraphPanel : UserControl, IGraphicsDevice
    {

        /// <summary>
        /// Upper bound for the combined zoom viewZoom * previewZoom; the lower bound, 1, is written
        /// inline in the zoom handlers.
        /// </summary>
        private const double maxZoomValue = 10;

        #region Variables

        private int InitialHeight;

        /// <summary>
        /// The size of the largest element in the plot that needs to be shifted
        /// </summary>
        private float LeftShift;

        public bool TextEnabled;

        #endregion

        /// <summary>
        /// Shared by paint, resize, timer and wheel handlers so buffers and zoom factors are not
        /// changed while another of them reads them.
        /// </summary>
        private readonly Object _lock = new Object();
        /// <summary>
        /// Temporary magnification applied only when painting; the refresh timer multiplies it into
        /// viewZoom and resets it to 1.
        /// </summary>
        double previewZoom = 1;
        /// <summary>
        /// Top-left corner, in viewBuffer pixels, of the region copied to the screen.
        /// </summary>
        System.Drawing.Point viewOffset = new System.Drawing.Point(0, 0);

        /// <summary>
        /// Control bounds captured in OnActivated; its Height is the base of every y flip, and a
        /// zero size disables window scaling.
        /// </summary>
        Rectangle _activationRectangle;
        /// <summary>
        /// Scale at which the metafile is rasterized into viewBuffer.
        /// </summary>
        double viewZoom = 1;
        /// <summary>
        /// Vector recording of the current page, replaced on each new page.
        /// </summary>
        Metafile vectorBuffer;
        Graphics _bufferGraphics;
        /// <summary>
        /// Raster copy of vectorBuffer at viewZoom; a null value makes the next paint rebuild it.
        /// </summary>
        Bitmap viewBuffer;
        /// <summary>
        /// Delays the costly re-rasterization until zooming or resizing has paused.
        /// </summary>
        Timer refreshTimer = new Timer();
        bool moving;
        System.Drawing.Point movingStartPoint;
        System.Drawing.Point startOffset;
        private readonly object lockPlot = new object();
        /// <summary>
        /// Backing field of plotReady, read and written only under lockPlot.
        /// </summary>
        private bool _plotReady;

        public GraphPanel()
        {
            InitializeComponent();
            DoubleBuffered = true;
            using (var graphics = this.CreateGraphics())
            {
            }

            LeftShift = 0;

            // Left-button drag pans the view and the wheel zooms it; both only update offsets or
            // previewZoom and invalidate.
            MouseDown += GraphicControl_MouseDown;
            MouseUp += GraphicControl_MouseUp;
            MouseMove += GraphicControl_MouseMove;
            MouseWheel += GraphicControl_MouseWheel;
            refreshTimer.Tick += refreshTimer_Tick;
            refreshTimer.Interval = 1000; // 1s;
        }

        public Image GetBuffer()
        {
            // Returns the recorded metafile itself, or null before the first page.
            return vectorBuffer;
        }

        string IGraphicsDevice.Name
        {
            get 
            { 
                return "WinGraph";
            }
        }

        RDotNet.Graphics.Rectangle IGraphicsDevice.GetSize(GraphicsContext context, DeviceDescription description)
        {
            // The device size is the rectangle stored by OnActivated.
            return description.ClipBounds;
        }

        bool IGraphicsDevice.ConfirmNewFrame(DeviceDescription description)
        {
            return true;
        }

        /// <summary>
        /// Strokes only the outline; the ellipse box is twice the radius on each side and centred
        /// on the flipped centre point.
        /// </summary>
        void IGraphicsDevice.DrawCircle(Point center, double radius, GraphicsContext context, DeviceDescription description)
        {
            var fRadius = (float)(2 * radius);
            var fTopLeft = ConvertPointF(center);
            var brushColor = ConvertColor(context.Foreground);
            Graphics g = getBufferGraphics();
            using (var brush = new Pen(brushColor))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.DrawEllipse(brush, (float)fTopLeft.X - (float)radius, (float)fTopLeft.Y - (float)radius, fRadius, fRadius);
            }

        }

        /// <summary>
        /// Clipping requests are ignored, so output is never clipped to the given rectangle.
        /// </summary>
        void IGraphicsDevice.Clip(RDotNet.Graphics.Rectangle rectangle, DeviceDescription description)
        {
        }

        Point? IGraphicsDevice.GetLocation(DeviceDescription description)
        {
            return null;
        }

        void IGraphicsDevice.DrawLine(Point source, Point destination, GraphicsContext context, DeviceDescription description)
        {
            var brushColor = ConvertColor(context.Foreground);
            Graphics g = getBufferGraphics();
            using (var pen = new Pen(brushColor))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.DrawLine(pen, ConvertPointF(source), ConvertPointF(destination));
            }

        }

        /// <summary>
        /// Sizes text with the control's font family in the requested style. Cell ascent and
        /// descent come in font design units and charFactor turns them into points: at 12 pt,
        /// expansion 1, an em height of 2048 and a cell ascent of 1843 give 1843 * 12 / 2048 ≈
        /// 10.8.
        /// </summary>
        MetricsInfo GetTextMetrics(string s, GraphicsContext context, DeviceDescription description)
        {
            FontStyle fs = GetStyle(context.FontFace);
            FontFamily ff = Font.FontFamily;
            double charFactor = context.FontSizeInPoints * context.CharacterExpansion / ff.GetEmHeight(fs);
            Font f = new Font(ff, (float)(context.FontSizeInPoints * context.CharacterExpansion), fs);
            Graphics g = getBufferGraphics();
            
            double width = g.MeasureString(s, f).Width;

            var metric = new MetricsInfo()
            {
                Ascent = ff.GetCellAscent(fs) * charFactor,
                Descent = ff.GetCellDescent(fs) * charFactor,
                Width = width
            };
            return metric;
        }

        public MetricsInfo GetMetricInfo(int character, GraphicsContext context, DeviceDescription description)
        {
            // The absolute value makes a negative code measure the same character as its positive
            // one, so -65 and 65 both measure "A".
            return GetTextMetrics(((char)Math.Abs(character)).ToString(), context, description);
        }

        void IGraphicsDevice.DrawPolygon(IEnumerable<Point> points, GraphicsContext context, DeviceDescription description)
        {
            var brushColor = ConvertColor(context.Foreground);
            Graphics g = getBufferGraphics();
            using (var pen = new Pen(brushColor))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.DrawPolygon(pen, points.Select(ConvertPointF).ToArray());
            }
        }

        void IGraphicsDevice.DrawPolyline(IEnumerable<Point> points, GraphicsContext context, DeviceDescription description)
        {
            var brushColor = ConvertColor(context.Foreground);
            Graphics g = getBufferGraphics();
            using (var pen = new Pen(brushColor))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.DrawLines(pen, points.Select(ConvertPointF).ToArray());
            }
        }

        void IGraphicsDevice.DrawRectangle(RDotNet.Graphics.Rectangle rectangle, GraphicsContext context, DeviceDescription description)
        {
            var brushColor = ConvertColor(context.Foreground);
            var rect = ConvertRectangle(rectangle);
            Graphics g = getBufferGraphics();
            using (var pen = new Pen(brushColor))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.DrawRectangle(pen, rect);
            }

        }

        /// <summary>
        /// Each inner sequence starts its own figure, so one area's last point is not joined to the
        /// next area's first; the whole path is stroked in the foreground colour.
        /// </summary>
        void IGraphicsDevice.DrawPath(IEnumerable<IEnumerable<Point>> points, bool winding, GraphicsContext context, DeviceDescription description)
        {
            var p = new System.Drawing.Drawing2D.GraphicsPath();
            foreach (var area in points)
            {
                p.StartFigure();
                p.AddLines(area.Select(ConvertPointF).ToArray());
            }
            var brushColor = ConvertColor(context.Foreground);
            Graphics g = getBufferGraphics();
            using (var pen = new Pen(brushColor))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.DrawPath(pen, p);
            }

        }

        /// <summary>
        /// Raster images are not drawn and Capture returns nothing, so this device cannot return or
        /// reproduce bitmaps.
        /// </summary>
        void IGraphicsDevice.DrawRaster(Raster raster, RDotNet.Graphics.Rectangle destination, double rotation, bool interpolated, GraphicsContext context, DeviceDescription description)
        {
        }

        Raster IGraphicsDevice.Capture(DeviceDescription description)
        {
            return null;
        }

        double IGraphicsDevice.MeasureWidth(string s, GraphicsContext context, DeviceDescription description)
        {
            var metrics = GetTextMetrics(s, context, description);
            return metrics.Width;
        }

        /// <summary>
        /// Text rotated by more than 20 degrees, such as a 90-degree axis label, is drawn through a
        /// translate-rotate transform; anything else is placed unrotated by ConvertPointFText.
        /// </summary>
        void IGraphicsDevice.DrawText(string s, Point location, double rotation, double adjustment, GraphicsContext context, DeviceDescription description)
        {
            var brushColor = ConvertColor(context.Foreground);
            Graphics g = getBufferGraphics();
            using (var brush = new SolidBrush(brushColor))
            {
                Font f = new Font(Font.FontFamily, (float)(context.FontSizeInPoints * context.CharacterExpansion), Font.Style);
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality; // necessary!
                if (rotation > 20)
                {
                    SizeF sizeString = g.MeasureString(s, f);
                    // LeftShift keeps the widest rotated string seen so far and only grows, so
                    // every later rotated label moves left by half of that width.
                    if ((float)sizeString.Width > LeftShift)
                        LeftShift = g.MeasureString(s, f).Width;

                    var metric = GetTextMetrics(s, context, description);
                    // Vertical offset in the rotated frame: minus half the string width plus the
                    // ascent and descent from GetTextMetrics.
                    float YString = -g.MeasureString(s, f).Width / 2 + (float)metric.Ascent + (float)metric.Descent;

                    g.TranslateTransform((float)location.X - LeftShift / 2, (float)(_activationRectangle.Height - location.Y));
                    g.RotateTransform(-(float)rotation);
                    g.DrawString(s, f, brush, new PointF(0, YString));
                    // The transform must be reset, or later drawing on the shared buffer Graphics
                    // would stay rotated.
                    g.ResetTransform();
                }
                else
                {
                    g.DrawString(s, f, brush, ConvertPointFText(location, f, s));
                }
            }

        }

        public void OnActivated(DeviceDescription description)
        {
            // Device bounds are taken from the control's current Bounds, and this height is what
            // the y conversions flip against from now on.
            Rectangle r = Bounds;
            _activationRectangle = r;
            RDotNet.Graphics.Rectangle rectangle = new RDotNet.Graphics.Rectangle(r.X, r.Y, r.Width, r.Height);
            description.Bounds = rectangle;
            description.ClipBounds = rectangle;
        }

        public void OnDeactivated(DeviceDescription description)
        {
        }

        public void Init(DeviceDescription description)
        {

        }

        public void OnNewPageRequested(GraphicsContext context, DeviceDescription description)
        {
            // Each new page discards the previous recording and starts a fresh metafile.
            initiazeBuffer();
        }

        public RDotNet.Graphics.Rectangle OnResized(DeviceDescription description)
        {
            // Reports the current bounds, but _activationRectangle keeps the size from activation.
            RDotNet.Graphics.Rectangle r = new RDotNet.Graphics.Rectangle(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
            return r;
        }

        public void OnClosed(DeviceDescription description)
        {
        }

        public void OnDrawStarted(DeviceDescription description)
        {
        }

        public void OnDrawStopped(DeviceDescription description)
        {
        }

        #region Aux methods

        /// <summary>
        /// Opens the recorder on first use after a new page or after a paint closed it;
        /// vectorBuffer must already exist, so OnNewPageRequested has to come first.
        /// </summary>
        Graphics getBufferGraphics()
        {
            if (_bufferGraphics == null)
            {
                _bufferGraphics = Graphics.FromImage(vectorBuffer);
            }

            return _bufferGraphics;
        }

        /// <summary>
        /// Disposing the Graphics ends recording so the metafile can be played back; OnPaint and
        /// initiazeBuffer call this before using or replacing the buffer.
        /// </summary>
        void closeBuffereGrapgics()
        {
            if (_bufferGraphics != null)
                _bufferGraphics.Dispose();
            _bufferGraphics = null;
        }

        /// <summary>
        /// Rasterizes the whole metafile at viewZoom: a 400x300 metafile at viewZoom 1.5 becomes a
        /// 600x450 bitmap, white background first.
        /// </summary>
        void updateViewBuffer()
        {
            if (viewBuffer != null)
            {
                viewBuffer.Dispose();
            }

            if (vectorBuffer == null)
            {
                return;
            }


            // If either scaled side truncates to 0, a 5x5 bitmap is used instead, since a bitmap
            // cannot have a zero size.
            if ((int)(vectorBuffer.Width * viewZoom) != 0 && (int)(vectorBuffer.Height * viewZoom) != 0)
            {
                viewBuffer = new Bitmap(
                                        (int)(vectorBuffer.Width * viewZoom),
                                        (int)(vectorBuffer.Height * viewZoom)
                                        );
            }
            else
            {
                viewBuffer = new Bitmap(5, 5);
            }
            using (var g = Graphics.FromImage(viewBuffer)) //the screen
            {
                g.Clear(Color.White);
                g.DrawImage(vectorBuffer, new Rectangle(0, 0, viewBuffer.Width, viewBuffer.Height),
                            new Rectangle(0, 0, vectorBuffer.Width, vectorBuffer.Height),
                            GraphicsUnit.Pixel);
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Until plotReady is set only a placeholder text is shown, starting at the control's
            // centre.
            if (!plotReady)
            {
                e.Graphics.DrawString("Plotting...",
                                          new Font("Arial", 12),
                                          Brushes.Gray,
                                          Width / 2, Height / 2);
            }
            else
            {
                if (vectorBuffer != null)
                {
                    lock (_lock)
                    {
                        // Recording is closed before the metafile is drawn, so the first paint
                        // after drawing sees all recorded commands.
                        closeBuffereGrapgics();
                        if (viewBuffer == null)
                        {
                            updateViewBuffer();
                        }
                        // The source rectangle is the control size divided by previewZoom and
                        // stretched over the control: with a 400-pixel-wide control and
                        // previewZoom 2, 200 bitmap pixels fill 400 screen pixels.
                        e.Graphics.DrawImage(viewBuffer,
                                             new Rectangle(0, 0, Bounds.Width, Bounds.Height),
                                             new Rectangle(viewOffset.X,
                                                           viewOffset.Y,
                                                           (int)(Bounds.Width / previewZoom),
                                                           (int)(Bounds.Height / previewZoom)
                                                          ),
                                             GraphicsUnit.Pixel
                        );
                    }
                }
            }
        }

        //draw background
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            lock (_lock)
            {
                // After a plot exists, a resize only rescales the preview and schedules
                // re-rasterization; the base handler runs only in the else branch.
                if (plotReady && _activationRectangle.Width > 0 && _activationRectangle.Height > 0)
                {
                    previewZoom = getWindowScaling();
                    Invalidate();
                    tickViewRefresh();
                }
                else
                {
                    base.OnSizeChanged(e);
                }
            }
        }

        /// <summary>
        /// Returns the factor that takes the current zoom to fit the control. Activation 400x300
        /// and bounds 800x450 give scales 2 and 1.5; the smaller, 1.5, divided by viewZoom 1 gives
        /// 1.5. A zero activation size yields 1.
        /// </summary>
        double getWindowScaling()
        {
            if (_activationRectangle.Width > 0 && _activationRectangle.Height > 0)
            {
                Rectangle r = Bounds;
                double xScale = (double)r.Width / _activationRectangle.Width;
                double yScale = (double)r.Height / _activationRectangle.Height;
                return Math.Min(xScale, yScale) / viewZoom;
            }
            else
            {
                return 1;
            }
        }


        void initiazeBuffer()
        {
            lock (_lock)
            {
                closeBuffereGrapgics();
                viewBuffer = null;
                // Because getWindowScaling divides by viewZoom, the product is just the current
                // fit ratio, so the new page starts rasterized at the size that fits the control.
                viewZoom = getWindowScaling() * viewZoom;
                viewOffset = new System.Drawing.Point(0, 0);
                previewZoom = 1;
                using (var graphics = this.CreateGraphics())
                {
                    // The metafile takes its reference resolution from the control's screen device
                    // context, which must be released right after.
                    vectorBuffer = new Metafile(graphics.GetHdc(), EmfType.EmfPlusDual);
                    graphics.ReleaseHdc();
                }
            }
        }

        internal void CopyToClipboard()
        {
            if (vectorBuffer != null)
            {
                // Puts the current raster view on the clipboard as a bitmap, then adds a metafile
                // copy of the vector recording through ClipboardMetafileHelper using the control's
                // window handle.
                var bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(viewBuffer.GetHbitmap(), IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                System.Windows.Clipboard.SetImage(bitmapSource);
                using (var graphics = this.CreateGraphics())
                {
                    var buf = new Metafile(graphics.GetHdc(), EmfType.EmfPlusDual);
                    graphics.ReleaseHdc();
                    using (var g = Graphics.FromImage(buf)) //the screen
                    {
                        g.DrawImage(vectorBuffer, new Rectangle(0, 0, vectorBuffer.Width, vectorBuffer.Height),
                                    new Rectangle(0, 0, vectorBuffer.Width, vectorBuffer.Height),
                                    GraphicsUnit.Pixel);
                    }
                    FluentEditor2015.ClipboardMetafileHelper.PutEnhMetafileOnClipboard(this.Handle, buf);
                }
            }
        }

        /// <summary>
        /// Fires one interval after zooming or resizing starts; it stops itself, folds previewZoom
        /// into viewZoom and redraws the bitmap at the new scale.
        /// </summary>
        void refreshTimer_Tick(object sender, EventArgs e)
        {
            if (!plotReady)
            {
                return;
            }
            lock (_lock)
            {
                refreshTimer.Stop();
                viewZoom *= previewZoom;
                previewZoom = 1;
                updateViewBuffer();
            }
        }

        void tickViewRefresh()
        {
            refreshTimer.Start();
        }

        void GraphicControl_MouseWheel(object sender, MouseEventArgs e)
        {
            lock (_lock)
            {
                // A wheel delta of 120 gives a factor of 1.2 and -120 gives 1/1.2 ≈ 0.83, so
                // opposite notches cancel.
                double scrollstep = ((double)e.Delta / 100);
                if (scrollstep < 0)
                    scrollstep = ((double)1) / -scrollstep;
                if (scrollstep != 0)
                {
                    previewZoom *= scrollstep;
                }

                // Keeps viewZoom * previewZoom between 1 and maxZoomValue: with viewZoom 9 and a
                // factor of 1.2 the product 10.8 is capped by setting previewZoom to 10/9.
                if (viewZoom * previewZoom < 1)
                {
                    previewZoom = 1 / viewZoom;
                }
                else if (viewZoom * previewZoom > maxZoomValue)
                {
                    previewZoom = maxZoomValue / viewZoom;
                }
                Invalidate();
                tickViewRefresh();
            }
        }

        void GraphicControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (moving && viewBuffer != null)
            {
                // The offset moves against the mouse, so dragging right by 10 pixels lowers
                // viewOffset.X by 10 and the picture follows the cursor.
                System.Drawing.Point r = new System.Drawing.Point(movingStartPoint.X - e.Location.X,
                                    movingStartPoint.Y - e.Location.Y);
                viewOffset.Offset(r);
                movingStartPoint = e.Location;
                // Keeps the offset between 0 and the part of viewBuffer that is wider or taller
                // than the control; Math.Max gives 0 when the bitmap is smaller than the control.
                if (viewOffset.X <= 0)
                {
                    viewOffset.X = 0;
                }
                else if (viewOffset.X > viewBuffer.Width - Bounds.Width)
                {
                    viewOffset.X = Math.Max(0, viewBuffer.Width - Bounds.Width);
                }
                if (viewOffset.Y <= 0)
                {
                    viewOffset.Y = 0;
                }
                else if (viewOffset.Y > viewBuffer.Height - Bounds.Height)
                {
                    viewOffset.Y = Math.Max(0, viewBuffer.Height - Bounds.Height);
                }
                Invalidate();
            }

        }

        void GraphicControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (moving && e.Button == MouseButtons.Left)
            {
                this.Cursor = Cursors.Default;
                moving = false;
                this.Capture = false;
            }
        }

        void GraphicControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (!moving)
            {
                if (e.Button == MouseButtons.Left)
                {
                    this.Cursor = Cursors.Hand;
                    moving = true;
                    // Capturing the mouse keeps move and up events coming while the drag leaves
                    // the control.
                    this.Capture = true;
                    movingStartPoint = e.Location;
                    startOffset = viewOffset;
                }
            }
        }

        PointF ConvertPointF(Point point)
        {
            // Device y counts up from the bottom, so with an activation height of 300 a point at y
            // = 50 lands at screen y = 250.
            return new PointF((float)point.X, (float)_activationRectangle.Height - (float)point.Y);
        }

        /// <summary>
        /// DrawString places the top-left corner of the text, so the measured text height is
        /// subtracted and 5 added: height 300, y 50 and an 18-pixel-high string give 300 - 50 - 18
        /// + 5 = 237.
        /// </summary>
        PointF ConvertPointFText(Point point, Font font, String s)
        {
            Graphics g = getBufferGraphics();
            float offsetH = g.MeasureString(s, font).Height;
            return new PointF((float)point.X, (float)_activationRectangle.Height - (float)point.Y - offsetH + 5);
        }

        /// <summary>
        /// Faces other than bold, italic and bold-italic fall back to regular.
        /// </summary>
        static FontStyle GetStyle(FontFace face)
        {
            switch (face)
            {
                case FontFace.Bold:
                    return FontStyle.Bold;
                case FontFace.Italic:
                    return FontStyle.Italic;
                case FontFace.BoldItalic:
                    return FontStyle.Bold | FontStyle.Italic;
                default:
                    return FontStyle.Regular;
            }
        }

        /// <summary>
        /// Gates painting, resize scaling and the refresh timer. Reads and writes go through
        /// lockPlot with the Enter(ref locked) form, so the lock is released only if it was
        /// actually taken.
        /// </summary>
        public bool plotReady
        {
            get
            {
                var locked = false;

                var value = false;
                try
                {
                    Monitor.Enter(lockPlot, ref locked);
                    value = _plotReady;
                }
                finally
                {
                    if (locked) Monitor.Exit(lockPlot);
                }
                return value;
            }
            set
            {
                var locked = false;
                try
                {
                    Monitor.Enter(lockPlot, ref locked);
                    _plotReady = value;
                }
                finally
                {
                    if (locked) Monitor.Exit(lockPlot);
                }
            }
        }

        Color ConvertColor(RDotNet.Graphics.Color color)
        {
            // Channels are copied one to one, including alpha, so transparent R colours stay
            // transparent.
            return Color.FromArgb((int)color.Alpha, (int)color.Red, (int)color.Green, (int)color.Blue);
        }

        Rectangle ConvertRectangle(RDotNet.Graphics.Rectangle rectangle)
        {
            // Top and bottom are flipped against the height captured at activation, so a device
            // rectangle from y=10 to y=50 with a 300-high activation size spans 250..290.
            return Rectangle.FromLTRB((int)rectangle.Left, (int)(_activationRectangle.Height - rectangle.Top), (int)rectangle.Right, (int)(_activationRectangle.Height - rectangle.Bottom));
        }

        #endregion

        /// <summary>
        /// Multiplies the preview zoom by d, so 2 doubles and 0.5 halves it; a d of 0 leaves it
        /// unchanged. The same 1 to maxZoomValue clamp as the wheel handler follows.
        /// </summary>
        internal void ZoomStep(double d)
        {
            
            {
                if (d != 0)
                {
                    previewZoom *= d;
                }

                if (viewZoom * previewZoom < 1)
                {
                    previewZoom = 1 / viewZoom;
                }
                else if (viewZoom * previewZoom > maxZoomValue)
                {
                    previewZoom = maxZoomValue / viewZoom;
                }
                Invalidate();
                tickViewRefresh();
            }
        }
    }
}
