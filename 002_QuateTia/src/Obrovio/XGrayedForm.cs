using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Obrovio
{
/// <summary>
/// Overlay control that covers a form with a captured image of its client area and fades in a gray
/// hatch, dimming the form behind a modal dialog.
/// </summary>
[DesignTimeVisible(false)]
public class XGrayedForm : Control
{
    private static readonly bool RunningOnMono = Type.GetType("Mono.Runtime") != null;
    private static bool disabled;
    private readonly Form form;
    private Bitmap bmp;
    private Rectangle rect;
    private Timer timer;
    private int alpha;

    public XGrayedForm(Form form)
    {
        try
        {
            // On Mono, when disabled, or for a form without a live handle, the overlay stays
            // empty: form, bmp and timer remain null and Dispose only calls the base.
            if (form == null || RunningOnMono || disabled)
            {
                return;
            }
            if (form.IsDisposed || !form.Created)
            {
                return;
            }

            // Double buffering stops the periodic repaints during the fade from flickering.
            SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            // The fade starts at 20 and each tick adds 15 until it reaches at least 100, so 20,
            // 35, ..., 110; the hatch's second color is always 10 higher.
            alpha = 20;
            timer = new Timer();
            timer.Interval = 10;
            timer.Tick += Timer_Tick;
            this.form = form;
            CaptureForm();
            Bounds = rect;
            this.form.Controls.Add(this);
            // Index 0 puts the overlay above every other child control.
            this.form.Controls.SetChildIndex(this, 0);
            timer.Start();
        }
        catch (Exception)
        {
        }
    }

    public static bool Disabled
    {
        get => disabled;
        set => disabled = value;
    }

    public static bool IsRunningOnMono => RunningOnMono;

    public static void Manage(Form form)
    {
        if (RunningOnMono || disabled)
        {
            return;
        }
        if (form == null || form.Owner == null)
        {
            return;
        }
        if (form.IsDisposed || !form.Created)
        {
            return;
        }

        // The overlay goes on the owner, since the owner is the form left visible behind the
        // dialog.
        var gw = new XGrayedForm(form.Owner);
        // Both events can fire for one form; nulling gw makes the second call do nothing.
        form.FormClosed += (_, _) =>
        {
            if (gw != null)
            {
                gw.Dispose();
                gw = null;
            }
        };
        form.HandleDestroyed += (_, _) =>
        {
            if (gw != null)
            {
                gw.Dispose();
                gw = null;
            }
        };
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        try
        {
            e.Graphics.DrawImage(bmp, rect);
            if (alpha > 0)
            {
                using (Brush brush = new HatchBrush(HatchStyle.BackwardDiagonal, Color.FromArgb(alpha, Color.Gray),
                           Color.FromArgb(alpha + 10, Color.Gray)))
                {
                    e.Graphics.FillRectangle(brush, rect);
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
            if (form == null)
            {
                base.Dispose(disposing);
                return;
            }
            if (bmp != null)
            {
                // The timer is stopped first so that Tick cannot raise alpha again while it is
                // faded out here.
                timer.Tick -= Timer_Tick;
                timer.Dispose();
                timer = null;
                // Each synchronous repaint lowers alpha by 20, giving a visible fade-out before
                // the overlay is removed.
                while (alpha > 0)
                {
                    Refresh();
                    alpha -= 20;
                }
                try
                {
                    form.Controls.Remove(this);
                    form.Refresh();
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
                // The owner is refreshed again after the current message finishes, so that
                // leftover overlay pixels get cleared.
                var syncContext = AsyncOperationManager.CreateOperation(null);
                syncContext.Post(_ =>
                {
                    try
                    {
                        if (form.Created && !form.IsDisposed)
                        {
                            form.Refresh();
                        }
                    }
                    catch
                    {
                    }
                }, null);
            }
            catch
            {
            }
        }
        catch (Exception)
        {
        }
    }

    private void CaptureForm()
    {
        if (form == null || IsRunningOnMono || form.IsDisposed)
        {
            return;
        }

        using var shot = new Bitmap(form.Width, form.Height);
        var rectBmp = new Rectangle(Point.Empty, shot.Size);
        if (form is not IXGrayedForm xGrayedForm)
        {
            form.DrawToBitmap(shot, rectBmp);
        }
        else
        {
            xGrayedForm.DrawToBitmap(shot, rectBmp);
        }

        // The border width is split evenly between the left and right sides. With a 16 px
        // difference and a 39 px height difference, the crop starts at (8, 31).
        int width = form.Width - form.ClientSize.Width; // width left, right borders
        int height = form.Height - form.ClientSize.Height; // height top, bottom borders
        var aRect = new Rectangle(width / 2, height - width / 2, rectBmp.Width - width, rectBmp.Height - height);
        // A form with no client area gives a zero size, and bmp stays null in that case.
        if (aRect.Width == 0 || aRect.Height == 0)
        {
            return;
        }

        bmp = new Bitmap(aRect.Width, aRect.Height);
        rect = new Rectangle(Point.Empty, bmp.Size);
        using var gr = Graphics.FromImage(bmp);
        gr.DrawImage(shot, rect, aRect, GraphicsUnit.Pixel);
    }

    private void Timer_Tick(object sender, EventArgs e)
    {
        try
        {
            alpha += 15;
            Invalidate();
            if (alpha >= 100)
            {
                timer.Stop();
            }
        }
        catch (Exception)
        {
            try
            {
                alpha = 100;
                timer.Stop();
            }
            catch
            {
            }
        }
    }
}
}
