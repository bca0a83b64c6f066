using System.Drawing;

namespace Obrovio
{
    /// <summary>
    /// A form that draws its own picture for XGrayedForm, in place of Control.DrawToBitmap.
    /// </summary>
    public interface IXGrayedForm
    {
        void DrawToBitmap(Bitmap bitmap, Rectangle targetBounds);
    }
}
