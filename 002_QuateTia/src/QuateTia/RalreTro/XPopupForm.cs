using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace QuateTia.RalreTro
{
	/// <summary>
	/// A nice form that you can use for popups or notifications.
	/// </summary>
	[InitializationEvent("Load"), DesignTimeVisible(false), ToolboxItem(false), ComVisible(true)]
	public class XPopupForm : Form
	{
		#region Member

		/// <summary>
		/// Drives the fade-in; a separate local timer in OnDeactivate handles delayed hiding.
		/// </summary>
		private Timer timer = null;

		private bool closeInsteadOfHide = false;

		private Pen borderPen;

		private bool locked;

		private bool showBorders = true;

		/// <summary>
		/// Copied into each instance at construction, so changing it affects only popups created
		/// afterwards.
		/// </summary>
		private static bool lockedByDefault;
		#endregion

		#region Properties
		/// <summary>
		/// Indicates whether the entire form should be locked by default or not, i.e.,
		/// whether it focusable or not.
		/// </summary>
		public static bool LockedByDefault
		{
			get { return lockedByDefault; }
			set { lockedByDefault = value; }
		}

		/// <summary>
		/// The color of the border being drawn around this popup window.
		/// </summary>
		[Category("Appearance"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color BorderColor
		{
			get
			{
				// Throws if read after Dispose, which sets borderPen to null.
				return borderPen.Color;
			}
			set
			{
				// The first assignment uses width 3; later colour changes keep whatever width the
				// current pen has.
				float borderWidth = 3.0f;
				if (borderPen != null)
				{
					borderWidth = borderPen.Width;
					borderPen.Dispose();
				}
				this.borderPen = new Pen(value, borderWidth);
				if (!this.IsDisposed && this.Created) this.Invalidate();
			}
		}

		/// <summary>
		/// Indicates whether the window automatically closes itself instead of beeing just hidden.
		/// </summary>
		[Category("Behavior"), DefaultValue(false), Description("Indicates whether the window automatically closes itself instead of beeing just hidden.")]
		public bool CloseInsteadOfHide
		{
			get { return closeInsteadOfHide; }
			set { closeInsteadOfHide = value; }
		}

		/// <summary>
		/// Indicates whether the another window can get the focus by a single click
		/// when the popup is showing.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool Locked
		{
			get { return locked; }
			set { locked = value; }
		}

		/// <summary>
		/// Indicates whether this class paints a nice border or not.
		/// </summary>
		[Category("Appearance"), DefaultValue(true), Description("Indicates whether this class paints a nice border or not.")]
		public bool ShowBorders
		{
			get { return showBorders; }
			set
			{
				showBorders = value;
				if (IsDisposed) return;
				if (this.Created) Invalidate();
			}
		}

		/// <summary>
		/// Returns the hosted control or null.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public Control Content
		{
			// The first child control is treated as the content; Content setter keeps at most one
			// child.
			get { return (this.Controls.Count > 0) ? (this.Controls[0]) : (null); }
			set
			{
				// Clear removes the old content from the form without disposing it.
				this.Controls.Clear();
				if (value != null)
				{
					// Host hosts the new content...
					value.Location = Point.Empty;
					// Copy size to this UserControl to make the control 'fit' exactly into the Canvas
					Size m = value.Size;
					// The form grows by the padding so the content keeps its own size inside it.
					m.Width += this.Padding.Horizontal; // adding padding to control size
					m.Height += this.Padding.Vertical;
					this.Size = m;
					this.Controls.Add(value);
				}
			}
		}

		/// <summary>
		/// The pen being used to draw a nice border around this popup.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		protected Pen BorderPen
		{
			get
			{
				return borderPen;
			}
			set
			{
				if (borderPen != null) borderPen.Dispose();
				borderPen = value;
				if (!this.IsDisposed && this.Created) this.Invalidate();
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Automatically does whatever needs to be done when a popup window should be closed.
		/// </summary>
		public void AutoHideOrClose()
		{
			if (this.IsDisposed) return;
			// Posting defers the hide or close until the current event finishes, so it never runs
			// inside OnDeactivate or OnFormClosing.
			AsyncOperationManager.CreateOperation(null).Post(delegate
			{
				try
				{
					if (this.Disposing || this.IsDisposed) return;
					try
					{
						// Forms owned by this popup are handed to its owner first, so they survive
						// when this popup is hidden or closed.
						foreach (Form window in Application.OpenForms)
						{
							if (window != this)
							{
								if (window.Owner == this)
									window.Owner = this.Owner;
								window.Invalidate();
							}
						}
					}
					catch (Exception) { }  // Ignore whatever can go wrong with that...
					// Hide the form...
					this.Hide();
					// Hide runs before Close, so when closing the window already disappears before
					// the closing events.
					if (closeInsteadOfHide)
						this.Close();
					else this.Hide();
				}
				catch (Exception) { }  // Ignore whatever can go wrong with that...
			}, null);
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Overridden in order to hide or close the window when another window gets the focus.
		/// </summary>
		/// <param name="e">Event data.</param>
		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);

			if (!locked)
			{
				bool t;
				// With active window tracking on, focus can move when the mouse merely passes
				// over, so hiding waits 2 seconds instead of acting at once.
				NativeMethods.SystemParametersInfo(NativeMethods.SPI.GETACTIVEWINDOWTRACKING, 0, out t, 0);

				if (!t)
				{
					this.AutoHideOrClose();
					return;
				}

				Timer timer = new Timer();
				timer.Interval = 2000;
				timer.Tick += delegate (object sender, EventArgs e2)
				{
					// The one-shot timer disposes itself on its first tick, so it fires only once.
					timer.Dispose();
					this.AutoHideOrClose();
				};

				timer.Start();
			}
		}

		/// <summary>
		/// Clostes the popup window when the user presses Escape on the keyboard.
		/// </summary>
		/// <param name="e">Event data.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// Close window if escape is pressed...
			if (e.KeyCode == Keys.Escape && !locked)
				this.AutoHideOrClose();
		}

		/// <summary>
		/// Cancels the form closing event and hides the popup instead.
		/// </summary>
		/// <param name="e">Event data.</param>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// A locked popup ignores every close request, including programmatic ones.
			if (locked)
			{
				e.Cancel = true;
				return;
			}

			// In hide mode a close request becomes a deferred hide and the form stays alive for
			// reuse.
			if (!closeInsteadOfHide)
			{
				this.AutoHideOrClose();
				e.Cancel = true;
				return;
			}
			base.OnFormClosing(e);
		}

		/// <summary>
		/// Overridden in order to paint the nice border.
		/// </summary>
		/// <param name="e">Event data.</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (showBorders)
			{
				var g = e.Graphics;
				int cw = this.ClientSize.Width;
				int ch = this.ClientSize.Height;
				// Each side stops one pixel short of the corner, leaving the four corner pixels
				// unpainted for a slightly rounded look.
				g.DrawLine(borderPen, 1, 0, cw - 2, 0);
				g.DrawLine(borderPen, cw - 1, 1, cw - 1, ch - 2);
				g.DrawLine(borderPen, cw - 2, ch - 1, 1, ch - 1);
				g.DrawLine(borderPen, 0, ch - 2, 0, 1);
			}
		}

		/// <summary>
		/// Overridden in order to dispose the objects within the popup window.
		/// </summary>
		/// <param name="disposing">Indicates whether we should dispose or finalize.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (timer != null)
				{
					this.timer.Tick -= this.Timer_Tick;
					timer.Dispose();
					timer = null;
				}

				if (borderPen != null)
				{
					borderPen.Dispose();
					borderPen = null;
				}
			}
			this.Tag = null;
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			if (this.IsDisposed) return;
			if (!this.Created) return;

			// Starting from opacity 0, seven ticks of 0.15 at 20 ms reach full opacity in about
			// 140 ms.
			this.Opacity = this.Opacity + 0.15;
			if (this.Opacity >= 1.0)
			{
				this.Opacity = 1.0;
				timer.Stop();
			}
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Constructs a default instance of this class.
		/// </summary>
		public XPopupForm()
		{
			locked = XPopupForm.LockedByDefault;
			// LockedByDefault is read before InitializeComponent, so any handler triggered during
			// setup already sees the lock state.
			this.InitializeComponent();
			this.showBorders = true;
			this.BorderColor = NativeMethods.GetSysColor(NativeMethods.COLOR.DESKTOP);
			this.Padding = Padding.Empty;
			// Initialize timer to fade in...
			timer = new Timer();

			// Set the timer interval to 20 milliseconds.
			timer.Interval = 20;
			timer.Tick += this.Timer_Tick;
			timer.Start();
		}

		#region Designer code

		IContainer components;

		private void InitializeComponent()
		{
			this.SuspendLayout();

			// Form...
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.FromArgb(55, 55, 55);
			this.ClientSize = new Size(338, 199);
			this.FormBorderStyle = FormBorderStyle.None;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "XPopupForm";
			this.Opacity = 0;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "XRibbonMenuForm";

			this.ResumeLayout(false);
		}

		#endregion

		#endregion
	}
}
