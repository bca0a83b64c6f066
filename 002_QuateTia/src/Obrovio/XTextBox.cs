/*
 * Shows gray italic placeholder text in a text box that has no text when its control is created,
 * and clears it the first time the box gets focus. Until that first focus, the placeholder sits in
 * Text itself, so reading Text returns it. Once cleared, the placeholder is not shown again.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obrovio
{
    
    [ToolboxItem(true)]
    [DesignerCategory("QuateTia.RalreTro")]
    [Designer("System.Windows.Forms.Design.TextBoxDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public class XTextBox : TextBox
    {
        private string textEmpty;
        
        /// <summary>
        /// Set once the placeholder has been cleared or was never needed; OnGotFocus checks it so
        /// it restores the box only once.
        /// </summary>
        private bool emptyTextRemoved;
        private Color oldForeColor;
        private Font oldFont;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Appearance")]
        [Description("Text displayed when the control is empty and does not have the focus.")]
        public string TextEmpty
        {
            get
            {
                return textEmpty;
            }
            set
            {
                textEmpty = value;
            }
        }

        protected override void OnCreateControl()
        {
            // The placeholder is shown only when the box starts empty and TextEmpty is set.
            if (!string.IsNullOrEmpty(Text) || string.IsNullOrEmpty(textEmpty))
            {
                emptyTextRemoved = true;
            }
            else
            {
                // The current look is saved before the placeholder style replaces it, so
                // OnGotFocus can restore it.
                oldForeColor = ForeColor;
                oldFont = Font;
                ForeColor = Color.Gray;
                Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
                Text = textEmpty;
            }
            base.OnCreateControl();
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
           try
            {
                if (emptyTextRemoved)
                {
                    base.OnGotFocus(e);
                    return;
                }
                ForeColor = oldForeColor;
                Font = oldFont;
                Text = string.Empty;
                emptyTextRemoved = true;
                // Clearing Modified means swapping out the placeholder does not count as a user
                // edit.
                Modified = false;
                base.OnGotFocus(e);
            }
             catch (System.Exception)
            {
            }
        }
    }
}
