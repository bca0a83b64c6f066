/*
 * Grays a visible form while a dialog it owns is open, by covering it with a snapshot of its
 * client area and fading in a white hatched overlay. The constructor captures the image, adds
 * itself as the front child and starts a timer that raises the overlay alpha. Dispose fades the
 * overlay back out, removes it and posts a refresh of the owner. Manage ties one overlay to the
 * owner of a dialog. Nothing happens under Mono or when Disabled is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace QuateTia.RalreTro
{
	[DesignTimeVisible(false)]
	public class XGrayedForm : Control
	{
		private static readonly bool isRunningOnMono;
		private static bool disabled;
		private readonly Form ownerForm;
		private Bitmap bmp;
		private Rectangle rect;
		private System.Windows.Forms.Timer timer;
		private int overlayAlpha;

		public XGrayedForm(Form form)
		{
			try
			{
				// Any of these conditions leaves the control unattached with no owner, so Dispose
				// then only runs the base disposal.
				if (form == null || isRunningOnMono || disabled || form.IsDisposed || !form.Visible)
				{
					return;
				}

				SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
				overlayAlpha = 20;
				timer = new System.Windows.Forms.Timer();
				timer.Interval = 10;
				timer.Tick += new EventHandler(Timer_Tick);
				ownerForm = form;
				CaptureOwnerImage();
				Bounds = rect;
				ownerForm.Controls.Add(this);
				ownerForm.Controls.SetChildIndex(this, 0);
				timer.Start();
			}
			catch (Exception)
			{
			}
		}

		public static bool Disabled
		{
			get { return disabled; }
			set { disabled = value; }
		}

		public static bool IsRunningOnMono
		{
			get { return isRunningOnMono; }
		}

		public static void Manage(Form form)
		{
			if (isRunningOnMono || disabled)
			{
				return;
			}
			if (form == null)
			{
				return;
			}
			if (form.Owner == null)
			{
				return;
			}
			if (form.IsDisposed || !form.Visible)
			{
				return;
			}
			// The overlay covers the owner. Whichever of the two events fires first disposes it
			// and clears the captured variable, so the other event does nothing.
			XGrayedForm grayedForm = new XGrayedForm(form.Owner);
			form.FormClosed += delegate
			{
				if (grayedForm != null)
				{
					grayedForm.Dispose();
					grayedForm = null;
				}
			};
			form.VisibleChanged += delegate
			{
				if (grayedForm != null)
				{
					grayedForm.Dispose();
					grayedForm = null;
				}
			};
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				e.Graphics.DrawImageUnscaled(bmp, rect);

				if (overlayAlpha > 0)
				{
					Brush brush = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.BackwardDiagonal, Color.FromArgb(overlayAlpha, Color.White), Color.FromArgb(overlayAlpha + 10, Color.White));
					try
					{
						e.Graphics.FillRectangle(brush, rect);
					}
					finally
					{
						if (brush != null)
						{
							brush.Dispose();
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (ownerForm == null)
				{
					base.Dispose(disposing);
					return;
				}
				if (bmp != null)
				{
					timer.Tick -= new EventHandler(Timer_Tick);
					timer.Dispose();
					timer = null;
					// Fades out with one synchronous repaint per drop of 20. Starting from 110, it
					// repaints at 110, 90, 70, 50, 30 and 10.
					while (overlayAlpha > 0)
					{
						Refresh();
						overlayAlpha -= 20;
					}
					try
					{
						ownerForm.Controls.Remove(this);
						ownerForm.Refresh();
					}
					catch (Exception)
					{
					}
					bmp.Dispose();
					bmp = null;
				}
				base.Dispose(disposing);

				try
				{
					// The owner refresh is posted through the current synchronization context, so
					// it runs later rather than inside Dispose.
					AsyncOperationManager.CreateOperation(null).Post(RefreshOwner, null);
				}
				catch
				{
				}
			}
			catch (Exception)
			{
			}
		}

		private void CaptureOwnerImage()
		{
			if (ownerForm == null || IsRunningOnMono || ownerForm.IsDisposed)
			{
				return;
			}
			Bitmap bitmap = new Bitmap(ownerForm.Width, ownerForm.Height);
			try
			{
				Rectangle rectangle = new Rectangle(Point.Empty, bitmap.Size);
				IXGrayedForm xform = ownerForm as IXGrayedForm;
				if (xform == null)
				{
					ownerForm.DrawToBitmap(bitmap, rectangle);
				}
				else
				{
					xform.DrawToBitmap(bitmap, rectangle);
				}
				int width = ownerForm.Width - ownerForm.ClientSize.Width;
				int height = ownerForm.Height - ownerForm.ClientSize.Height;
				// Width is the left plus right border, and height also adds the title bar. The
				// client area is taken to start half a border in from the left and half a border
				// above the bottom. For example, a 300x200 form with a 284x161 client gives 16 and
				// 39, so the source rectangle is (8, 31, 284, 161).
				Rectangle rectangle2 = new Rectangle(width / 2, height - width / 2, rectangle.Width - width, rectangle.Height - height);
				if (rectangle2.Width == 0 || rectangle2.Height == 0)
				{
					return;
				}
				bmp = new Bitmap(rectangle2.Width, rectangle2.Height);
				rect = new Rectangle(Point.Empty, bmp.Size);
				Graphics graph = Graphics.FromImage(bmp);
				try
				{
					graph.DrawImage(bitmap, rect, rectangle2, GraphicsUnit.Pixel);
				}
				finally
				{
					if (graph != null)
					{
						graph.Dispose();
					}
				}
			}
			finally
			{
				if (bitmap != null)
				{
					bitmap.Dispose();
				}
			}
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			try
			{
				// Starting at 20 and adding 15 every 10 ms tick, alpha reaches 110 on the sixth
				// tick, and the timer stops.
				overlayAlpha += 15;
				Invalidate();
				if (overlayAlpha >= 100)
				{
					timer.Stop();
				}
			}
			catch (Exception)
			{
				try
				{
					overlayAlpha = 100;
					timer.Stop();
				}
				catch
				{
				}
			}
		}

		static XGrayedForm()
		{
			isRunningOnMono = Type.GetType("Mono.Runtime") != null;
		}

		private  void RefreshOwner(object a) {
			try
			{
				if (ownerForm.Created && !ownerForm.IsDisposed)
				{
					ownerForm.Refresh();
				}
			}
			catch {
			}
		}
	}
}
