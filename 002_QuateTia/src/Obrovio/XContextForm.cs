/*
 * Shows a popup that lays out a list of controls in a panel, sizes and places itself beside a
 * target rectangle in screen coordinates, and cuts its window region into a body with an arrow
 * pointing at that target. Every constructor calls Initialize, which builds the child components
 * and copies the control list. UpdateAll then does the layout on Load, on SetControls and on each
 * removal. It keeps the form inside the screen's working area and passes the resulting shift to
 * CreatePath so the arrow stays over the target. It also stores the painting path that OnPaint
 * outlines with BorderPen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Obrovio
{
    /// <summary>
    /// Form with a border and an arrow pointing to a control, using XPopupForm.
    /// </summary>
    [ToolboxItem(false)]
    [DesignTimeVisible(false)]
    [ComVisible(true)]
    [InitializationEvent(nameof(Load))]
    public class XContextForm : XPopupForm
    {
        /// <summary>
        /// The closebutton displayed on the top-right end of controls
        /// </summary>
        public class XContextFormCloseButton : XButtonBase
        {
            /// <summary>
            /// Light gray 1-pixel pen for the cross and ring drawn by PaintContent; it is released
            /// in Dispose.
            /// </summary>
            private Pen pen;

            /// <summary>Constructor</summary>
            public XContextFormCloseButton()
            {
                pen = new Pen(Color.LightGray, 1);
                ShowBorders = XBorderVisibility.Never;
                ShowBordersShadow = false;
                SetStyle(ControlStyles.Selectable, false);
                Size = new Size(18, 18);
            }

            /// <inheritdoc />
            protected override void OnSizeChanged(EventArgs e)
            {
                // Clips the button to an ellipse filling its client area, so it only shows and
                // takes clicks inside the circle; the old Region is disposed on each resize before
                // it is replaced.
                using (var path = new GraphicsPath())
                {
                    path.AddEllipse(ClientRectangle);
                    Region?.Dispose();
                    Region = new Region(path);
                }

                base.OnSizeChanged(e);
            }

            /// <inheritdoc />
            protected override void PaintContent(Graphics g)
            {
                // The cross runs between points inset 4 pixels from the edges, inside a ring inset
                // by 1. At 11 by 11, w and h are 10, so the lines join (4,4)-(7,7) and (7,4)-(4,7)
                // and the ring is 9 by 9 at (1,1).
                var w = ClientSize.Width - 1;
                var h = ClientSize.Height - 1;

                g.DrawLine(pen, new Point(4, 4), new Point(w - 3, h - 3));
                g.DrawLine(pen, new Point(w - 3, 4), new Point(4, h - 3));
                g.DrawEllipse(pen, 1, 1, w - 1, h - 1);

                base.PaintContent(g);
            }

            /// <inheritdoc />
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);

                if (disposing)
                {
                    pen?.Dispose();
                    pen = null;
                }
            }
        }

        /// <summary>
        /// Arrow depth in pixels at 96 DPI, meaning the strip between the body and the target that
        /// the arrow spans.
        /// </summary>
        private const int MargeWithParent96Dpi = 10;

        /// <summary>
        /// Screen rectangle that the arrow points at and that UpdateAll centers the form against.
        /// </summary>
        private readonly Rectangle targetBounds;
        private readonly bool rectangleShape;
        /// <summary>
        /// Form of the target control, or null for the other constructors. It picks the screen in
        /// UpdateAll and gets focus back after RemoveButtonClicked.
        /// </summary>
        private readonly Form parentForm;

        private List<Control> controls;
        private bool showRemoveButtons;
        private int? maxControlsPerLine;
        private XLocationStyle locationStyle;
        /// <summary>
        /// Outline built with forPaint true and stroked by OnPaint; the region path is built
        /// separately and disposed at once.
        /// </summary>
        private GraphicsPath path;
        private IContainer components;
        private Panel pnlControls;
        private ToolTip toolTip;
        /// <summary>
        /// Current arrow depth in device pixels. ScaleControl and OnDpiChanged rescale it, and
        /// CreatePath and UpdateAll reserve it on the arrow side.
        /// </summary>
        private int margeWithParent = MargeWithParent96Dpi;

        /// <summary>
        /// Position of the arrow
        /// </summary>
        public enum XLocationStyle
        {
            /// <summary>Under control</summary>
            Under = 0,

            /// <summary>Above control</summary>
            Above = 1,

            /// <summary>Left of control</summary>
            Left = 2,

            /// <summary>Right of control</summary>
            Right = 3
        }

        /// <summary>ctor</summary>
        public XContextForm()
        {
            // targetBounds stays an empty rectangle at (0,0) and parentForm stays null. The layout
            // therefore places the popup against the screen origin and then clamps it to that
            // screen's working area.
            Initialize(XLocationStyle.Under, null, false);
        }

        /// <summary>
        /// Constructor with different position of the arrow
        /// </summary>
        /// <param name="locationStyle">XLocationStyle</param>
        /// <param name="parent">Parent control</param>
        /// <param name="controls">Controls inside</param>
        /// <param name="showRemoveButtons">Shows an X on top-right of each control</param>
        /// <param name="rectangleShape">True to draw a rectangle instead of a rectangle with rounded corners</param>
        public XContextForm(Control parent, XLocationStyle locationStyle, Control[] controls, bool showRemoveButtons, bool rectangleShape = false)
        {
            Initialize(locationStyle, controls, showRemoveButtons);

            this.rectangleShape = rectangleShape;
            parentForm = parent.FindForm();
            // parent.Bounds is relative to its container, so it is converted through that
            // container; a control with no container keeps its Bounds unchanged.
            Control rootParent = parent.Parent;
            targetBounds = rootParent != null ? rootParent.RectangleToScreen(parent.Bounds) : parent.Bounds;
        }

        /// <summary>
        /// Constructor with different position of the arrow
        /// </summary>
        /// <param name="location">Location of the arrow</param>
        /// <param name="locationStyle">XLocationStyle</param>
        /// <param name="controls">Control inside</param>
        /// <param name="showRemoveButtons">Shows an X on top-right of each control</param>
        /// <param name="rectangleShape">True to draw a rectangle instead of a rectangle with rounded corners</param>
        public XContextForm(Point location, XLocationStyle locationStyle, Control[] controls, bool showRemoveButtons, bool rectangleShape = false)
        {
            Initialize(locationStyle, controls, showRemoveButtons);

            // A zero-sized target makes the centering in UpdateAll put the arrow tip on the point.
            // For Under, X becomes location.X minus half the form width.
            targetBounds = new Rectangle(location, Size.Empty);
            this.rectangleShape = rectangleShape;
        }

        /// <summary>
        /// When <c>ShowRemoveButtons</c> is true, occurs when X button is clicked on a control.\n
        /// Set <c>Cancel</c> true to not remove the control.
        /// </summary>
        public event CancelEventHandler RemoveButtonClicked;

        /// <summary>
        /// Access controls tooltip
        /// </summary>
        public ToolTip ToolTip => toolTip;

        /// <summary>
        /// Replaces all controls.
        /// </summary>
        /// <param name="controls">Controls</param>
        /// <param name="maxControlsPerLine">Wraps to a new line to avoid more than this number of controls per line.</param>
        public void SetControls(Control[] controls, int? maxControlsPerLine = null)
        {
            // The array is copied, so later changes to it do not reach the popup; null gives an
            // empty list, which makes UpdateAll hide or close the popup.
            if (controls != null)
            {
                this.controls = new List<Control>(controls);
            }
            else
            {
                this.controls = new List<Control>();
            }

            this.maxControlsPerLine = maxControlsPerLine;

            UpdateAll();
        }

        /// <summary>
        /// Removes the specified control.
        /// </summary>
        /// <param name="control">Control to remove</param>
        public void RemoveControl(Control control)
        {
            // Raises the form's ControlRemoved event before the relayout; an emptied list makes
            // UpdateAll hide or close the popup.
            controls.Remove(control);
            OnControlRemoved(new ControlEventArgs(control));
            UpdateAll();
        }

        /// <inheritdoc />
        protected override void OnLoad(EventArgs e)
        {
            if (!DesignMode)
            {
                UpdateAll();
            }

            base.OnLoad(e);
        }

        /// <inheritdoc />
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            try
            {
                if (!DesignMode)
                {
                    // Only a height scale updates the depth, and a factor below 1 is clamped to 1,
                    // so this step never sets it under 10. A factor of 1.5 gives 15.
                    if (specified.HasFlag(BoundsSpecified.Height))
                    {
                        margeWithParent = (int)(MargeWithParent96Dpi * Math.Max(factor.Height, 1));
                    }
                }

                base.ScaleControl(factor, specified);
            }
            catch (Exception)
            {
                // Avoids exception
            }
        }

        /// <inheritdoc />
        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);

            // Rescales the current depth by the DPI ratio: from 96 to 144 DPI the ratio is 1.5, so
            // 10 becomes 15.
            var scale = (float)e.DeviceDpiNew / e.DeviceDpiOld;
            margeWithParent = (int)(margeWithParent * scale);
        }

        /// <inheritdoc />
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                if (!DesignMode)
                {
                    // Strokes the forPaint outline, which is one pixel smaller than the region so
                    // its right and bottom edges stay visible.
                    var g = e.Graphics;
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.DrawPath(BorderPen, path);
                }

                base.OnPaint(e);
            }
            catch (Exception)
            {
                // Avoids exception
            }
        }

        /// <summary>
        /// Creates the path path of the form.
        /// </summary>
        /// <param name="forPaint">For paint have a different shape than for region</param>
        /// <param name="cursorOffset">Cursor offset to keep the drop down visible</param>
        /// <returns>Returns the path path to be used for Region or Paint</returns>
        protected virtual GraphicsPath CreatePath(bool forPaint, int cursorOffset)
        {
            // The body is inset by margeWithParent on the arrow side, and the tip reaches the
            // form's edge there. curve is half the arrow's base width, and cursorOffset slides the
            // whole arrow along its edge. For Under on a 142-wide form, with a scale factor of 1
            // and no offset, the region path puts the tip at (71,0) and the base from x 61 to 81
            // at y 10.
            var gp = new GraphicsPath();

            int curve = (int)(10 * XForm.ScaleFactor.Width);
            int left = 0;
            int top = 0;

            if (locationStyle == XLocationStyle.Under)
            {
                top = margeWithParent;
            }
            else if (locationStyle == XLocationStyle.Right)
            {
                left = margeWithParent;
            }

            int width = Width;
            int height = Height;

            // A region covers Width by Height pixels, the last at Width-1 and Height-1, so the
            // paint path stops one pixel short to keep its right and bottom strokes inside.
            if (forPaint)
            {
                width--;
                height--;
            }

            // Above and Left keep the body at the origin but shrink it, leaving margeWithParent at
            // the bottom or right so the tip lands on the full Height or Width.
            if (locationStyle == XLocationStyle.Above)
            {
                height -= margeWithParent;
            }
            else if (locationStyle == XLocationStyle.Left)
            {
                width -= margeWithParent;
            }

            if (rectangleShape)
            {
                // Under puts the tip above the body, Left and Right put it beside the body, and
                // Above draws it below the bottom edge.
                if (locationStyle == XLocationStyle.Under)
                {
                    Point[] points = new Point[]
                    {
                        new Point(left,     top),
                                            new Point(width / 2 + curve + cursorOffset, top),
                                                                                                    new Point(width / 2 + cursorOffset, top - margeWithParent),
                                                                                                                                                new Point(width / 2 - curve + cursorOffset, top),
                        new Point(width,    top),
                        new Point(width,    height),
                        new Point(left,     height),
                        new Point(left,     top)
                    };

                    gp.AddPolygon(points);
                }
                else if (locationStyle == XLocationStyle.Left)
                {
                    Point[] points = new Point[]
                    {
                        new Point(left,     top),
                        new Point(width,    top),
                        new Point(width,    height / 2 - curve + cursorOffset),
                        new Point(width + margeWithParent, height / 2 + cursorOffset),
                        new Point(width,    height / 2 + curve + cursorOffset),
                        new Point(width,    height),
                        new Point(left,     height),
                        new Point(left,     top)
                    };

                    gp.AddPolygon(points);
                }
                else if (locationStyle == XLocationStyle.Right)
                {
                    Point[] points = new Point[]
                    {
                        new Point(left,     top),
                        new Point(width,    top),
                        new Point(width,    height),
                        new Point(left,     height),
                        new Point(left,     height / 2 + curve + cursorOffset),
                        new Point(left - margeWithParent, height / 2 + cursorOffset),
                        new Point(left,     height / 2 - curve + cursorOffset),
                        new Point(left,     top)
                    };

                    gp.AddPolygon(points);
                }
                else // others
                {
                    // Only Above reaches this branch, since the other three styles are handled
                    // above.
                    Point[] points = new Point[]
                    {
                        new Point(left,     top),
                        new Point(width,    top),
                        new Point(width,    height),
                                            new Point(width / 2 + curve + cursorOffset, height),
                                                                                        new Point(width / 2 + cursorOffset, height + margeWithParent),
                                                                                                                            new Point(width / 2 - curve + cursorOffset, height),
                        new Point(left,     height),
                        new Point(left,     top)

                    };

                    gp.AddPolygon(points);
                }
            }
            else
            {
                // The 16-pixel corner arcs are not scaled. They are added clockwise from the
                // top-left, and the arrow lines for the current side go between the arcs of that
                // edge. GraphicsPath joins consecutive segments with straight lines, and these
                // form the plain edges.
                gp.StartFigure();
                gp.AddArc(left, top, 16, 16, 180, 90);

                if (locationStyle == XLocationStyle.Under)
                {
                    gp.AddLine(new Point(width / 2 - curve + cursorOffset, top), new Point(width / 2 + cursorOffset, top - margeWithParent));
                    gp.AddLine(new Point(width / 2 + cursorOffset, top - margeWithParent), new Point(width / 2 + curve + cursorOffset, top));
                }

                gp.AddArc(width - 16, top, 16, 16, 270, 90);
                if (locationStyle == XLocationStyle.Left)
                {
                    gp.AddLine(new Point(width, height / 2 - curve + cursorOffset), new Point(width + margeWithParent, height / 2 + cursorOffset));
                    gp.AddLine(new Point(width + margeWithParent, height / 2 + cursorOffset), new Point(width, height / 2 + curve + cursorOffset));
                }

                gp.AddArc(width - 16, height - 16, 16, 16, 0, 90);
                if (locationStyle == XLocationStyle.Above)
                {
                    gp.AddLine(new Point(width / 2 + curve + cursorOffset, height), new Point(width / 2 + cursorOffset, height + margeWithParent));
                    gp.AddLine(new Point(width / 2 + cursorOffset, height + margeWithParent), new Point(width / 2 - curve + cursorOffset, height));
                }

                gp.AddArc(left, height - 16, 16, 16, 90, 90);
                if (locationStyle == XLocationStyle.Right)
                {
                    gp.AddLine(new Point(left, height / 2 + curve + cursorOffset), new Point(left - margeWithParent, height / 2 + cursorOffset));
                    gp.AddLine(new Point(left - margeWithParent, height / 2 + cursorOffset), new Point(left, height / 2 - curve + cursorOffset));
                }

                gp.CloseFigure();
            }

            return gp;
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (path != null)
                {
                    path.Dispose();
                    path = null;
                }
            }

            // The controls come from the caller, so Control_Click is unhooked from each whether or
            // not disposing; that way clicking them later no longer reaches this form.
            if (controls != null)
            {
                foreach (Control control in controls)
                {
                    control.Click -= Control_Click;
                }

                controls.Clear();
            }

            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Shared by all constructors. It builds the panel and tooltip, copies the control list and
        /// sets the white 2-pixel BorderPen that OnPaint uses. It does no layout.
        /// </summary>
        private void Initialize(XLocationStyle locationStyle, Control[] controls, bool showRemoveButtons)
        {
            CloseInsteadOfHide = true;

            InitializeComponent();

            this.locationStyle = locationStyle;
            if (controls != null)
            {
                this.controls = new List<Control>(controls);
            }
            else
            {
                this.controls = new List<Control>();
            }

            this.showRemoveButtons = showRemoveButtons;

            BorderPen = new Pen(Color.White, 2);
        }

        private void BtnRemove_Click(object sender, EventArgs e)
        {
            // Skip other mouse cases than left
            if (e is MouseEventArgs mouse && (mouse.Button & MouseButtons.Left) != MouseButtons.Left)
            {
                return;
            }

            // UpdateAll set Tag to the control this button belongs to.
            var control = (Control)((XContextFormCloseButton)sender).Tag;

            var ce = new CancelEventArgs();
            if (RemoveButtonClicked != null)
            {
                // Locked to avoid hiding when openning the confirmation messageBox
                Locked = true;
                // The handler gets the control to be removed as sender; without a handler Cancel
                // stays false and the control is removed.
                RemoveButtonClicked(control, ce);
                parentForm?.Focus();
                Locked = false;
            }

            if (!ce.Cancel)
            {
                RemoveControl(control);
            }
        }

        private void UpdateAll()
        {
            // An empty list hides or closes the popup, but the layout below still runs.
            if (controls.Count == 0)
            {
                AutoHideOrClose();
            }

            // Clearing drops the previous remove buttons and the placeholder button from
            // InitializeComponent before the controls are re-added.
            pnlControls.Controls.Clear();
            int line = 0;
            var necLocation = new Point(pnlControls.Padding.Left, pnlControls.Padding.Top);
            foreach (var control in controls)
            {
                control.Click += Control_Click;

                control.Location = necLocation;
                if (showRemoveButtons)
                {
                    var btn = new XContextFormCloseButton();
                    btn.Click += BtnRemove_Click;
                    // With a scale factor of 1, the 11 by 11 button sits 7 pixels left of the
                    // control's right edge and 4 pixels above its top. It is added before its
                    // control, so it stays in front of it.
                    btn.Location = new Point(control.Bounds.Right - (int)(7 * XForm.ScaleFactor.Width), control.Bounds.Top - (int)(4 * XForm.ScaleFactor.Height));
                    btn.Size = new Size((int)(11 * XForm.ScaleFactor.Width), (int)(11 * XForm.ScaleFactor.Height));
                    btn.Tag = control;
                    pnlControls.Controls.Add(btn);
                }

                pnlControls.Controls.Add(control);
                line++;
                // After maxControlsPerLine controls, the next row starts at the left padding,
                // below the control that ended the row, by its height plus the top and bottom
                // margins. Otherwise the next control moves right by this width plus the side
                // margins. With margins of 3 and two 75 by 23 controls per row starting at (3,3),
                // the second goes to (84,3) and the third to (3,32).
                if (maxControlsPerLine.HasValue && line >= maxControlsPerLine.Value)
                {
                    necLocation = new Point(pnlControls.Padding.Left, necLocation.Y + control.Height + pnlControls.Margin.Bottom + pnlControls.Margin.Top);
                    line = 0;
                }
                else
                {
                    necLocation = new Point(necLocation.X + control.Width + pnlControls.Margin.Right + pnlControls.Margin.Left, necLocation.Y);
                }
            }

            int heights = 0;
            foreach (var control in controls)
            {
                heights = Math.Max(heights, control.Height);
            }

            pnlControls.Height = heights;

            // Each case adds margeWithParent to the size on the arrow side and centers the form on
            // the target along the other axis. For Under, with a target at X 100 that is 40 wide
            // and a form 142 wide, X = 100 - (142 - 40) / 2 = 49, and the top sits on the target's
            // bottom edge.
            switch (locationStyle)
            {
                case XLocationStyle.Under:
                    Size = new Size(pnlControls.Width + Padding.Left + Padding.Right, margeWithParent + Padding.Top + pnlControls.Height + Padding.Bottom);
                    pnlControls.Location = new Point(pnlControls.Location.X, margeWithParent + Padding.Top);
                    Location = new Point(targetBounds.X - (Width - targetBounds.Width) / 2, targetBounds.Bottom);
                    break;

                case XLocationStyle.Above:
                    Size = new Size(pnlControls.Width + Padding.Left + Padding.Right, margeWithParent + Padding.Top + pnlControls.Height + Padding.Bottom);
                    pnlControls.Location = new Point(Padding.Left, Padding.Top);
                    Location = new Point(targetBounds.X - (Width - targetBounds.Width) / 2, targetBounds.Top - Height);
                    break;

                case XLocationStyle.Left:
                    Size = new Size(margeWithParent + pnlControls.Width + Padding.Left + Padding.Right, Padding.Top + pnlControls.Height + Padding.Bottom);
                    pnlControls.Location = new Point(Padding.Left, pnlControls.Location.Y);
                    Location = new Point(targetBounds.Left - Width, targetBounds.Y - (Height - targetBounds.Height) / 2);
                    break;

                case XLocationStyle.Right:
                    Size = new Size(margeWithParent + pnlControls.Width + Padding.Left + Padding.Right, Padding.Top + pnlControls.Height + Padding.Bottom);
                    pnlControls.Location = new Point(margeWithParent + Padding.Left, pnlControls.Location.Y);
                    Location = new Point(targetBounds.Right, targetBounds.Y - (Height - targetBounds.Height) / 2);
                    break;
            }

            // cursorOffset records the signed distance the form was pushed back on screen, so the
            // arrow moves the other way inside the body and stays over the target. A form at Left
            // -30, with the working area starting at 0, moves to 0 with offset -30. That draws the
            // tip 30 pixels left of its middle.
            int cursorOffset = 0;
            var wa = (parentForm != null ? Screen.FromControl(parentForm) : Screen.FromPoint(targetBounds.Location)).WorkingArea;
            if (Left < wa.Left)
            {
                // The shift moves the arrow back over the target. When several edges overflow,
                // the last check wins.
                cursorOffset = Left - wa.Left;
                Left = wa.Left;
            }

            if (Right > wa.Right)
            {
                cursorOffset = Right - wa.Right;
                Left = wa.Right - Width;
            }

            bool verticalArrow = locationStyle == XLocationStyle.Left || locationStyle == XLocationStyle.Right;
            bool overflowsBottom = false;
            // Vertical overflow only moves the arrow for Left and Right, where it lies on a
            // vertical edge; Under and Above just move the form.
            if (Top < wa.Top)
            {
                if (verticalArrow)
                {
                    cursorOffset = Top - wa.Top;
                }

                Top = wa.Top;
            }

            if (Bottom > wa.Bottom)
            {
                overflowsBottom = true;
                if (verticalArrow)
                {
                    cursorOffset = Bottom - wa.Bottom;
                }

                Top = wa.Bottom - Height;
            }

            // The full-size path becomes the window region and is disposed once the Region is
            // built; the smaller path is kept for painting.
            using (var path = CreatePath(false, cursorOffset))
            {
                Region = new Region(path);
            }

            this.path = CreatePath(true, cursorOffset);

            // An Under popup that overflowed the bottom flips to Above when it fits between the
            // working area top and the target, and the layout runs again. It recurses only once,
            // because locationStyle is no longer Under, and the flip holds for later layouts.
            if (overflowsBottom && targetBounds.Top - Height > wa.Top && locationStyle == XLocationStyle.Under)
            {
                locationStyle = XLocationStyle.Above;
                UpdateAll();
            }
            else
            {
                Invalidate();
            }
        }

        private void Control_Click(object sender, EventArgs e)
        {
            AutoHideOrClose();
        }

        /// <summary>
        /// The dummy button is only a placeholder, since UpdateAll clears the panel before adding
        /// the real controls. The form padding of 3 on each side feeds the size formulas in
        /// UpdateAll.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            pnlControls = new Panel();
            toolTip = new ToolTip(components);
            var btnDummy = new Button();
            pnlControls.SuspendLayout();
            SuspendLayout();
            // 
            // button1
            // 
            btnDummy.Location = new Point(6, 3);
            btnDummy.Name = "button1";
            btnDummy.Size = new Size(75, 23);
            btnDummy.TabIndex = 0;
            btnDummy.Text = "dummy";
            btnDummy.UseVisualStyleBackColor = true;
            // 
            // pnlControls
            // 
            pnlControls.AutoSize = true;
            pnlControls.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            pnlControls.Controls.Add(btnDummy);
            pnlControls.Location = new Point(3, 3);
            pnlControls.Name = "pnlControls";
            pnlControls.Padding = new Padding(3, 3, 0, 0);
            pnlControls.Size = new Size(84, 29);
            pnlControls.TabIndex = 5;
            // 
            // XContextForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(55, 55, 55);
            ClientSize = new Size(142, 36);
            ControlBox = false;
            Controls.Add(pnlControls);
            MaximumSize = new Size(1772, 1080);
            Name = "XContextForm";
            Opacity = 1D;
            Padding = new Padding(3, 3, 3, 3);
            ShowBorders = false;
            pnlControls.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
