using System;
using System.Drawing;

namespace QuateTia.RalreTro
{
    /// <summary>
    /// Displays the scroll buttons on the left and on the right.
    /// </summary>
    public class XTabScrollButtonsLeftAndRight : XTabScrollButtonsBase
    {
        /// <summary>
        /// Gets what what sort of tab scroll buttons this 
        /// object represents.
        /// </summary>
        /// <returns>
        /// <see cref="XTabScrollButtonType.LeftAndRight"/></returns>
        public override XTabScrollButtonType ButtonType
        {
            get { return XTabScrollButtonType.LeftAndRight; }
        }

        /// <summary>
        /// Reacts to the owner's client size change event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        public override void OnClientSizeChanged(EventArgs e)
        {
            // Requires an owner whose handle can be created and which has a first visible tab.
            Rectangle tabsRect = Owner.TabsBounds;

            int height = MaxHeight;

            // calculate scroll buttons's size
            Size buttonSize;
            using (Graphics g = Owner.CreateGraphics())
            {
                int fixHeight;
                if ((int)Environment.OSVersion.Version.Major < 4)
                    fixHeight = Owner.FirstVisibleTab.TabInfo.TextRectangle.Height + 1;
                else
                    fixHeight = Owner.FirstVisibleTab.TabInfo.TextRectangle.Height;

                SizeF sf = g.MeasureString("A", Owner.Font);
                // Width is the measured width of "A" plus 4, for example 8 + 4 = 12.
                buttonSize = new Size((int)sf.Width + 4, fixHeight);
            }

            // calculate the right button bounds
            Rectangle rightBounds = new Rectangle(
            tabsRect.Right - ScrollButtonPadding - buttonSize.Width - ShadowSize - 1,
            tabsRect.Top,
            buttonSize.Width + ShadowSize + ScrollButtonPadding + 1,
            height);
            ScrollRightButtonBounds = rightBounds;

            // calculate the right button client rectangle
            Rectangle rightClientRect = new Rectangle(
            rightBounds.Left + 2,
            rightBounds.Bottom - 4 - buttonSize.Height,
            buttonSize.Width,
            buttonSize.Height);
            ScrollRightButtonClientRectangle = rightClientRect;

            // calculate the left button bounds            
            Rectangle leftBounds = new Rectangle(
            tabsRect.X,
            tabsRect.Top,
            buttonSize.Width + ShadowSize + ScrollButtonPadding,
            height);
            ScrollLeftButtonBounds = leftBounds;

            // calculate the left button client rectangle
            Rectangle leftClientRect = new Rectangle(
            leftBounds.X + ShadowSize,
            rightClientRect.Y,
            rightClientRect.Width,
            rightClientRect.Height);
            ScrollLeftButtonClientRectangle = leftClientRect;
        }
    }
}
