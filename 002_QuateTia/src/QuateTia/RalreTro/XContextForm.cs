/*
 * Shows a borderless popup that lays out a set of controls in rows inside a panel and places
 * itself beside a screen rectangle, which is either a parent control's bounds or a single point,
 * on one of four sides. Its window is clipped to a rounded or rectangular outline with an arrow
 * pointing back at that rectangle. The constructors store the side, a copy of the controls and the
 * anchor rectangle. RecalculateSize runs on load and after every SetControls or RemoveControl: it
 * arranges the controls, sizes and positions the form, pushes it into the screen's working area,
 * and rebuilds the window region and the painted border from CreatePath. Optional remove buttons
 * raise RemoveButtonClicked and then remove their control unless the handler cancels.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

#endregion

namespace QuateTia.RalreTro
{
    [ToolboxItem(false)]
    [DesignTimeVisible(false)]
    [ComVisible(true)]
    [InitializationEvent("Load")]
    public class XContextForm : XPopupForm
    {
        #region Fields

        /// <summary>
        /// Border size in pixels before scaling.
        /// </summary>
        private const int BorderSize = 10;

        /// <summary>
        /// 10 times the current scale factor
        /// </summary>
        private int borderSizeScaled = XContextForm.BorderSize;

        /// <summary>
        /// The control was added at this specific <see cref="Point"/> with NO padding or border.
        /// </summary>
        private readonly Rectangle controlRectangle;
        /// <summary>
        /// When true, CreatePath builds a plain polygon with square corners. Its arrow sits on the
        /// top edge for Under and on the bottom edge for every other style.
        /// </summary>
        private readonly bool rectangleShape;
        /// <summary>
        /// Form that holds the anchor control, or null for the point constructor. It chooses the
        /// screen whose working area bounds the popup, and it gets focus back after a
        /// RemoveButtonClicked handler runs.
        /// </summary>
        private readonly Form parentForm;
        /// <summary>
        /// The form's own copy of the caller's array. RemoveControl edits this list, and
        /// RecalculateSize lays out exactly its contents.
        /// </summary>
        private List<Control> controls;
#pragma warning disable IDE0052 // Remove unread private members
        private bool showRemoveButtons;
        /// <summary>
        /// Null keeps all controls in a single row. Otherwise a new row starts after this many
        /// controls.
        /// </summary>
        private int? maxControlsPerLine;
        /// <summary>
        /// RecalculateSize may switch this from Under to Above when the popup does not fit below
        /// the anchor.
        /// </summary>
        private XLocationStyle locationStyle;
        /// <summary>
        /// Border outline built with forPaint true and drawn by OnPaint. It is replaced on every
        /// layout and disposed in Dispose.
        /// </summary>
        private GraphicsPath path;
#pragma warning restore IDE0052 // Remove unread private members
        private IContainer components;
        /// <summary>
        /// Auto-sizing panel that holds the arranged controls and their remove buttons. Its width
        /// and height set the form's size.
        /// </summary>
        private Panel pnlControls;
        private ToolTip toolTip;

        #endregion Fields
        #region Enums

        /// <summary>
        /// Describes where the <see cref="XContextForm"/> is located compared to
        /// the desired control/dropdown button.
        /// </summary>
        public enum XLocationStyle
        {
            /// <summary>
            /// Default. The <see cref="XContextForm"/> is under the control.
            /// </summary>
            Under,
            /// <summary>
            /// The <see cref="XContextForm"/> is above the control.
            /// </summary>
            Above,
            /// <summary>
            /// Popup to the left of the anchor, with its arrow on the right edge; Right is the
            /// mirror case, with the arrow on the left edge.
            /// </summary>
            Left,
            Right
        }

        #endregion Enums
        #region Constructors

        /// <summary>
        /// Uses Under with an empty list. controlRectangle keeps its default empty value, so the
        /// placement is then decided only by the working-area clamping in RecalculateSize.
        /// </summary>
        public XContextForm()
        {
            SetParameter(XLocationStyle.Under, null, false);
        }

        /// <summary>
        /// parent must not be null, because FindForm is called on it.
        /// </summary>
        public XContextForm(Control parent, XLocationStyle locationStyle, Control[] controls, bool showRemoveButtons, bool rectangleShape = false)
        {
            // Runs first because SetParameter calls InitializeComponent, which creates pnlControls
            // and toolTip.
            SetParameter(locationStyle, controls, showRemoveButtons);
            this.rectangleShape = rectangleShape;

            parentForm = parent.FindForm();
            Control topLevel = parent.TopLevelControl;
            if (topLevel != null)
            {
                // The parent's bounds are converted to screen coordinates through its top-level
                // control, so the popup can be placed as a top-level window.
                controlRectangle = topLevel.RectangleToScreen(parent.Bounds);
            }
            else
            {
                controlRectangle = parent.Bounds;
            }
        }

        /// <summary>
        /// The anchor has zero size, so the popup is centred on the point along the axis across its
        /// arrow. parentForm stays null, so the screen is chosen from the point.
        /// </summary>
        public XContextForm(Point location, XLocationStyle locationStyle, Control[] controls, bool showRemoveButtons, bool rectangleShape = false)
        {
            SetParameter(locationStyle, controls, showRemoveButtons);

            controlRectangle = new Rectangle(location, Size.Empty);
            this.rectangleShape = rectangleShape;
        }

        #endregion Constructors
        #region Events

        /// <summary>
        /// Occurs when the user selects a control and clicks the remove button.
        /// Before occuring <see cref="RemoveButtonClicked"/> sets the <see cref="XPopupForm.Locked"/>
        /// property to <see langword="true"/>.
        /// If the remove operation has been succeeded (without errors or
        /// user cancellation) <see cref="RemoveButtonClicked"/> should set the <see cref="XPopupForm.Locked"/>
        /// property explicitly to <see langword="false"/>, otherwise this is done by the form.
        /// </summary>
        public event CancelEventHandler RemoveButtonClicked;

        #endregion Events
        #region Properties

        /// <summary>
        /// Gets the ToolTip sure instance to customize the tooltip behavior.
        /// </summary>
        public ToolTip ToolTip => toolTip;

        #endregion Properties
        #region Methods

        #region Public methods

        /// <summary>
        /// Sets a new controls collection and an optional maximum of controls per line.
        /// </summary>
        /// <param name="controls">A new controls collection.</param>
        /// <param name="maxControlsPerLine">A new optional maximum of controls per line.</param>
        public void SetControls(Control[] controls, int? maxControlsPerLine = null)
        {
            // A null array yields an empty list, and RecalculateSize then calls AutoHideOrClose.
            if (controls != null)
            {
                this.controls = new List<Control>(controls);
            }
            else
            {
                this.controls = new List<Control>();
            }
            this.maxControlsPerLine = maxControlsPerLine;

            RecalculateSize();
        }

        /// <summary>
        /// Removes the specified control from the <see cref="XPopupForm"/> (if contained in).
        /// </summary>
        /// <param name="control">Control to remove.</param>
        public void RemoveControl(Control control)
        {
            // ControlRemoved is raised and the layout is rebuilt even when the control was not in
            // the list.
            controls.Remove(control);
            OnControlRemoved(new ControlEventArgs(control));

            RecalculateSize();
        }

        #endregion Public methods
        #region Protected methods

        protected override void OnLoad(EventArgs e)
        {
            // Layout is skipped in the designer. It runs before base.OnLoad, so Load handlers
            // already see the final size and position.
            if (!DesignMode)
            {
                RecalculateSize();
            }
            base.OnLoad(e);
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            try
            {
                // Keeps the border thickness in step with form scaling. Factors below 1 are raised
                // to 1, so the border is never thinner than 10 px; for example, a factor of 1.5
                // gives 15. Exceptions thrown while scaling are swallowed.
                if (!DesignMode && specified.HasFlag(BoundsSpecified.Height))
                {
                    // 08.10.2020
                    // https://docs.microsoft.com/en-us/dotnet/api/system.drawing.sizef?view=netcore-3.1#systemdrawingsizef_height
                    // "A value of 1.0F indicates that the Height property does not need scaling."
                    borderSizeScaled = (int)(BorderSize * Math.Max(factor.Height, 1));
                }
                base.ScaleControl(factor, specified);
            }
            catch (Exception)
            {
            }
        }

        protected override void OnDpiChanged(DpiChangedEventArgs e)
        {
            base.OnDpiChanged(e);

            // Scales the current border by the ratio of the new DPI to the old one, so a change
            // from 96 to 144 turns 10 into 15. The cast truncates any fraction.
            float scale = (float)e.DeviceDpiNew / e.DeviceDpiOld;
            borderSizeScaled = (int)(borderSizeScaled * scale);
        }

        /// <inheritdoc />
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // Draws the outline stored by RecalculateSize with anti-aliasing. Any exception
                // while painting is swallowed.
                if (!DesignMode)
                {
                    Graphics g = e.Graphics;
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.DrawPath(BorderPen, path);
                }

                base.OnPaint(e);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates the <see cref="GraphicsPath"/> for the XContextForm.
        /// </summary>
        /// <param name="forPaint"><see langword="true"/>: Shrink the window dimensions by 1 px.</param>
        /// <param name="cursorOffset">Positive values: go to right, negative values: Go to left</param>
        /// <returns>Path</returns>
        protected virtual GraphicsPath CreatePath(bool forPaint, int cursorOffset)
        {
            var path = new GraphicsPath();
            // Half the width of the arrow's base. It uses the unscaled BorderSize times the global
            // scale factor rather than borderSizeScaled.
            var arrowWidth = (int)(BorderSize * XForm.ScaleFactor.Width);
            int pX = 0, pY = 0;
            // pX and pY move the body away from the side that carries the arrow: the top strip for
            // Under, the left strip for Right. For Above and Left the origin stays at zero, and
            // the far edge is shortened below instead.
            if (locationStyle == XLocationStyle.Under)
            {
                pY = borderSizeScaled;
            }
            else if (locationStyle == XLocationStyle.Right)
            {
                pX = borderSizeScaled;
            }
            int width = Width;
            int height = Height;

            // The single-pass loop lets the rectangle branch leave with break, skipping the
            // rounded outline.
            do
            {
                // Shrink window if creating for PaintEvent to border appears correctly
                if (forPaint)
                {
                    // For painting, the far edges move in by 1 px, so the drawn border lies inside
                    // the window region built from the unshrunk path.
                    width--;
                    height--;
                }

                // Shrink window by BorderSize
                if (locationStyle == XLocationStyle.Above)
                {
                    height -= borderSizeScaled;
                }
                else if (locationStyle == XLocationStyle.Left)
                {
                    width -= borderSizeScaled;
                }

                if (rectangleShape)
                {
                    if (locationStyle == XLocationStyle.Under)
                    {
                        // The triangle's tip is borderSizeScaled above pY, at y 0. For example,
                        // with width 100, arrowWidth 10 and cursorOffset 0, the base runs from x
                        // 40 to x 60 and the tip is at (50, 0).
                        Point[] points =
                            {
                                new Point(pX, pY), new Point((width/2) + arrowWidth + cursorOffset, pY), new Point((width/2) + cursorOffset, pY - borderSizeScaled),
                                new Point((width/2) - arrowWidth + cursorOffset, pY), new Point(width, pY), new Point(width, height), new Point(pX, height), new Point(pX, pY)
                            };
                        path.AddPolygon(points);
                    }
                    else
                    {
                        // Used for Above and also for Left and Right: the arrow hangs below the
                        // bottom edge, with its tip at height plus borderSizeScaled.
                        Point[] points =
                            {
                                new Point(pX, pY), new Point(width, pY), new Point(width, height),
                                new Point((width/2) + arrowWidth + cursorOffset, height), new Point((width/2) + cursorOffset, height + borderSizeScaled), new Point((width/2) - arrowWidth + cursorOffset, height), new Point(pX, height), new Point(pX, pY)
                            };
                        path.AddPolygon(points);
                    }
                    break;
                }

                // Four 90° corner arcs of 16 px diameter go clockwise from the top-left. The arrow
                // lines for the side facing the anchor are inserted between them, and GraphicsPath
                // joins consecutive segments with straight edges.
                path.StartFigure();
                path.AddArc(pX, pY, 16, 16, 180, 90);

                if (locationStyle == XLocationStyle.Under)
                {
                    // The tip lands at y 0, and the base is centred on width/2 plus cursorOffset.
                    path.AddLine(width/2 - arrowWidth + cursorOffset, pY, width/2 + cursorOffset, pY - borderSizeScaled);
                    path.AddLine(width/2 + cursorOffset, pY - borderSizeScaled, width/2 + arrowWidth + cursorOffset, pY);
                }

                path.AddArc(width - 16, pY, 16, 16, 270, 90);

                if (locationStyle == XLocationStyle.Left)
                {
                    // Because width was reduced by borderSizeScaled, the tip at width +
                    // borderSizeScaled reaches the form's full width, or 1 px less when painting.
                    path.AddLine(width, height/2 - arrowWidth + cursorOffset, width + borderSizeScaled, height/2 + cursorOffset);
                    path.AddLine(width + borderSizeScaled, height/2 + cursorOffset, width, height/2 + arrowWidth + cursorOffset);
                }

                path.AddArc(width - 16, height - 16, 16, 16, 0, 90);

                if (locationStyle == XLocationStyle.Above)
                {
                    // The tip at height + borderSizeScaled reaches the bottom of the form,
                    // mirroring the Left case.
                    path.AddLine(width/2 + arrowWidth + cursorOffset, height, width/2 + cursorOffset, height + borderSizeScaled);
                    path.AddLine(width/2 + cursorOffset, height + borderSizeScaled, width/2 - arrowWidth + cursorOffset, height);
                }

                path.AddArc(pX, height - 16, 16, 16, 90, 90);

                if (locationStyle == XLocationStyle.Right)
                {
                    // The tip is at pX - borderSizeScaled, which is x 0.
                    path.AddLine(pX, height/2 + arrowWidth + cursorOffset, pX - borderSizeScaled, height/2 + cursorOffset);
                    path.AddLine(pX - borderSizeScaled, height/2 + cursorOffset, pX, height/2 - arrowWidth + cursorOffset);
                }

                // Adds the left edge from the last arc back to the first arc.
                path.CloseFigure();
            } while (false);

            return path;
        }

        /// <summary>
        /// Releases all resources used by this <see cref="XContextForm"/>.
        /// </summary>
        /// <param name="disposing"><see langword="true"/> to release both managed and unmanaged resources;
        /// <see langword="false"/> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The painted path belongs to this form and is released only on an explicit
                // dispose.
                if (path != null)
                {
                    path.Dispose();
                    path = null;
                }
            }
            foreach (Control c in Controls)
            {
                c.Click -= ControlClick;
            }
            controls?.Clear();

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Protected methods
        #region Private methods

        /// <summary>
        /// Shared setup for every constructor. It builds the components, copies the control list,
        /// and creates a 2 px border pen in the theme's context-form border color.
        /// </summary>
        private void SetParameter(XLocationStyle locationStyle, Control[] controls, bool showRemoveButtons)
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

            BorderPen = new Pen(ThemeManager.GetContextFormBorderColor(), 2f);
        }

        private void XContextFormCloseButton_Click(object sender, EventArgs e)
        {
            // Mouse clicks other than left clicks are ignored. Clicks that arrive without
            // MouseEventArgs pass through.
            if (e is MouseEventArgs mouse && (mouse.Button & MouseButtons.Left) != MouseButtons.Left)
            {
                return;
            }
            bool cancel = false;
            // The button's Tag holds the control it was created for in RecalculateSize.
            var control = (Control)((XContextFormCloseButton)sender).Tag;
            var args = new CancelEventArgs();
            if (RemoveButtonClicked != null)
            {
                // The form stays locked while the handler runs, and is unlocked afterwards
                // whatever the handler did. The handler receives the control as its sender and can
                // set Cancel to keep the control.
                Locked = true;
                RemoveButtonClicked(control, args);
                cancel = args.Cancel;

                if (parentForm != null)
                {
                    parentForm.Focus();
                }

                Locked = false;
            }
            if (!cancel)
            {
                // With no subscribers the control is removed straight away.
                RemoveControl(control);
            }
        }

        private void RecalculateSize()
        {
            // An empty list hides or closes the popup, then the layout below still runs.
            if (controls.Count == 0)
            {
                AutoHideOrClose();
            }
            // Clearing the panel drops removed controls and old remove buttons, so each pass
            // rebuilds the panel from the list.
            pnlControls.Controls.Clear();
            var numControlsInLine = 0;
            // Placement starts at the panel's padding, which InitializeComponent sets to 3 px on
            // the left and top.
            var currentLocationInControl = new Point(pnlControls.Padding.Left, pnlControls.Padding.Top);
            foreach (var control in controls)
            {
                control.Click += ControlClick;

                control.Location = currentLocationInControl;

                if (showRemoveButtons)
                {
                    var closeButton = new XContextFormCloseButton();
                    closeButton.Click += XContextFormCloseButton_Click;
                    // Each remove button is 11×11 scaled pixels and overlaps the top-right corner
                    // of its control: 7 px inside the right edge and 4 px above the top.
                    closeButton.Location = new Point(control.Bounds.Right - (int)(7 * XForm.ScaleFactor.Width), control.Bounds.Top - (int)(4 * XForm.ScaleFactor.Height));
                    closeButton.Size = new Size((int)(11 * XForm.ScaleFactor.Width), (int)(11 * XForm.ScaleFactor.Height));
                    closeButton.Tag = control;
                    pnlControls.Controls.Add(closeButton);
                }

                pnlControls.Controls.Add(control);
                numControlsInLine++;

                // Example: with a maximum of 3, the third control ends the row. X returns to the
                // left padding, and Y moves down by that control's height plus the panel's top and
                // bottom margins.
                if (maxControlsPerLine != null && numControlsInLine >= maxControlsPerLine)
                {
                    currentLocationInControl = new Point(pnlControls.Padding.Left, currentLocationInControl.Y + control.Height + pnlControls.Margin.Bottom + pnlControls.Margin.Top);
                    numControlsInLine = 0;
                }
                else
                {
                    currentLocationInControl = new Point(currentLocationInControl.X + control.Width + pnlControls.Margin.Right + pnlControls.Margin.Left, currentLocationInControl.Y);
                }
            }

            var maxHeightInControl = 0;
            foreach (var control in controls)
            {
                maxHeightInControl = Math.Max(maxHeightInControl, control.Height);
            }
            // The panel height is the tallest control's height.
            pnlControls.Height = maxHeightInControl;

            // borderSizeScaled is added to the form's size along the axis that carries the arrow.
            // Along the other axis the form is centred on the anchor. Example for Under: with an
            // anchor at x 200, 40 wide, and a form 120 wide, the form's X is 200 − (120 − 40)/2 =
            // 160, and its top sits at the anchor's bottom.
            switch (locationStyle)
            {
                case XLocationStyle.Under:
                    Size = new Size(pnlControls.Width + Padding.Left + Padding.Right, borderSizeScaled + Padding.Top + pnlControls.Height + Padding.Bottom);
                    pnlControls.Location = new Point(pnlControls.Location.X, borderSizeScaled + Padding.Top);
                    Location = new Point(controlRectangle.X - ((Width - controlRectangle.Width)/2), controlRectangle.Bottom);
                    break;
                case XLocationStyle.Above:
                    Size = new Size(pnlControls.Width + Padding.Left + Padding.Right, borderSizeScaled + Padding.Top + pnlControls.Height + Padding.Bottom);
                    pnlControls.Location = new Point(Padding.Left, Padding.Top);
                    Location = new Point(controlRectangle.X - ((Width - controlRectangle.Width)/2), controlRectangle.Top - Height);
                    break;
                case XLocationStyle.Left:
                    Size = new Size(borderSizeScaled + pnlControls.Width + Padding.Left + Padding.Right, Padding.Top + pnlControls.Height + Padding.Bottom);
                    pnlControls.Location = new Point(Padding.Left, pnlControls.Location.Y);
                    Location = new Point(controlRectangle.Left - Width, controlRectangle.Y - ((Height - controlRectangle.Height)/2));
                    break;
                case XLocationStyle.Right:
                    Size = new Size(borderSizeScaled + pnlControls.Width + Padding.Left + Padding.Right, Padding.Top + pnlControls.Height + Padding.Bottom);
                    pnlControls.Location = new Point(borderSizeScaled + Padding.Left, pnlControls.Location.Y);
                    Location = new Point(controlRectangle.Right, controlRectangle.Y - ((Height - controlRectangle.Height)/2));
                    break;
            }

            // Keep the form inside the working area
            var cursorOffset = 0;
            // The working area belongs to the parent form's screen, or to the screen holding the
            // anchor point.
            var workingArea = (parentForm != null ? Screen.FromControl(parentForm) : Screen.FromPoint(controlRectangle.Location)).WorkingArea;
            if (Left < workingArea.Left)
            {
                // cursorOffset records how far the form moved, so the arrow still points at the
                // anchor. For example, with Left at −30 and a working area starting at 0, the
                // offset is −30: the form moves right by 30 and the arrow is drawn 30 px left of
                // centre.
                cursorOffset = Left - workingArea.Left;
                Left = workingArea.Left;
            }
            if (Right > workingArea.Right)
            {
                cursorOffset = Right - workingArea.Right;
                Left = workingArea.Right - Width;
            }
            if (Top < workingArea.Top)
            {
                // Vertical moves change the arrow only for Left and Right, whose arrows sit on a
                // vertical edge.
                cursorOffset = (locationStyle == XLocationStyle.Left || locationStyle == XLocationStyle.Right) ? Top - workingArea.Top : cursorOffset;
                Top = workingArea.Top;
            }
            var exceedsBottom = Bottom > workingArea.Bottom;
            if (exceedsBottom)
            {
                cursorOffset = (locationStyle == XLocationStyle.Left || locationStyle == XLocationStyle.Right) ? Bottom - workingArea.Bottom : cursorOffset;
                Top = workingArea.Bottom - Height;
            }

            using (GraphicsPath gp = CreatePath(false, cursorOffset))
            {
                // The window is clipped to the unshrunk outline. The temporary path is disposed
                // once the Region has been built from it.
                Region = new Region(gp);
            }

            path = CreatePath(true, cursorOffset);

            // Automatic change the style if menu goes beyond the bottom working area, and that way it's going to fit
            if (exceedsBottom && controlRectangle.Top - Height > workingArea.Top && locationStyle == XLocationStyle.Under)
            {
                locationStyle = XLocationStyle.Above;
                RecalculateSize();
            }
            else
            {
                Invalidate();
            }
        }

        private void ControlClick(object sender, EventArgs e)
        {
            // A click on any hosted control dismisses the popup.
            AutoHideOrClose();
        }

        /// <summary>
        /// Builds the panel with a placeholder button, which RecalculateSize removes when it clears
        /// the panel. Also sets the form's 3 px padding, dark background and hidden borders.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            pnlControls = new System.Windows.Forms.Panel();
            toolTip = new System.Windows.Forms.ToolTip(components);
            var button1 = new System.Windows.Forms.Button();
            pnlControls.SuspendLayout();
            SuspendLayout();
            // 
            // button1
            // 
            button1.Location = new System.Drawing.Point(6, 3);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(75, 23);
            button1.TabIndex = 0;
            button1.Text = "dummy";
            button1.Visible = true;
            // 
            // pnlControls
            // 
            pnlControls.AutoSize = true;
            pnlControls.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            pnlControls.Controls.Add(button1);
            pnlControls.Location = new System.Drawing.Point(3, 3);
            pnlControls.Name = "pnlControls";
            pnlControls.Padding = new System.Windows.Forms.Padding(3, 3, 0, 0);
            pnlControls.Size = new System.Drawing.Size(84, 29);
            pnlControls.TabIndex = 5;
            // 
            // XContextForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.FromArgb(55, 55, 55);
            ClientSize = new System.Drawing.Size(142, 36);
            ControlBox = false;
            Controls.Add(pnlControls);
            MaximumSize = new System.Drawing.Size(1772, 1080);
            Name = "XContextForm";
            Opacity = 1D;
            Padding = new System.Windows.Forms.Padding(3);
            ShowBorders = false;
            pnlControls.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion Private methods

        #endregion Methods
        #region Nested classes

        /// <summary>
        /// Small round button that draws a cross inside a circle. RecalculateSize places one on
        /// each hosted control when remove buttons are enabled.
        /// </summary>
        public class XContextFormCloseButton : XButtonBase
        {
            private Pen crossPen;

            public XContextFormCloseButton()
            {
                crossPen = new Pen(ThemeManager.GetContextFormMenuItemColor().Foreground);
                ShowBorders = XBorderVisibility.Never;
                ShowBordersShadow = false;
                SetStyle(ControlStyles.Selectable, false); // Avoid focus changes when button is clicked.
                Size = new Size(18, 18);
            }

            protected override void OnSizeChanged(EventArgs e)
            {
                using (var path = new GraphicsPath())
                {
                    // The region is rebuilt as an ellipse on every resize, so only the circle
                    // takes clicks. The previous region is disposed first.
                    path.AddEllipse(ClientRectangle);
                    Region?.Dispose();
                    Region = new Region(path);
                }
                base.OnSizeChanged(e);
            }

            protected override void PaintContent(Graphics g)
            {
                // w and h are the last pixel coordinates. The cross is inset 4 px, so an 11×11
                // button draws from (4,4) to (7,7).
                int w = ClientSize.Width - 1;
                int h = ClientSize.Height - 1;

                // Cross.
                do
                {
                    g.DrawLine(crossPen, new Point(4, 4), new Point(w - 4 + 1, h - 4 + 1));
                    g.DrawLine(crossPen, new Point(w - 4 + 1, 4), new Point(4, h - 4 + 1));
                } while (false);

                // Circle.
                g.DrawEllipse(crossPen, 1, 1, w - 1, h - 1);

                base.PaintContent(g);
            }

            /// <summary>
            /// Releases all resources used by this <see cref="XContextFormCloseButton"/>.
            /// </summary>
            /// <param name="disposing"><see langword="true"/> to release both managed and unmanaged resources;
            /// <see langword="false"/> to release only unmanaged resources.</param>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                // The pen is released after the base dispose.
                if (disposing && (crossPen != null))
                {
                    crossPen.Dispose();
                    crossPen = null;
                }
            }
        }

        #endregion Nested classes
    }
}
