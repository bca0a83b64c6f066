/*
 * A TextBox that shows a hint in gray italic while it is empty, until it first gets focus.
 * OnCreateControl decides whether to show the hint and saves the real color and font. The first
 * OnGotFocus restores them and clears the text, and m_Entered keeps any later focus from clearing
 * typed text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QuateTia.RalreTro
{
    [System.ComponentModel.Designer("System.Windows.Forms.Design.TextBoxDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [System.ComponentModel.ToolboxItem(true)]
    [System.ComponentModel.DesignerCategory("QuateTia.RalreTro")]
    public class XTextBox : System.Windows.Forms.TextBox
    {
        private string m_TextEmpty;
        /// <summary>
        /// True once no hint is displayed, either because none was shown or because the first focus
        /// removed it.
        /// </summary>
        private bool m_Entered;

        private Color m_DefaultForeColor;
        private Font m_DefaultFont;

        [System.ComponentModel.Description("Text displayed when the control is empty and does not have the focus.")]
        [
            System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible),        
        System.ComponentModel.Category("Appearance")
        ]
        public string TextEmpty
        {
            get { return m_TextEmpty; }
            set { m_TextEmpty = value; }
        }

        protected override void OnCreateControl()
        {
            // The hint is decided only at creation. Existing text or an empty TextEmpty means no
            // hint is shown, and setting TextEmpty afterwards only stores the value.
            if (!string.IsNullOrEmpty(Text) || string.IsNullOrEmpty(m_TextEmpty))
            {
                m_Entered = true;
            }
            else
            {
                m_DefaultForeColor = ForeColor;
                m_DefaultFont = Font;

                ForeColor=Color.Gray;
                Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
                // The hint is written into Text itself, so reading Text before the first focus
                // returns the hint.
                this.Text = m_TextEmpty;
            }
            base.OnCreateControl();
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            try
            {
                if (m_Entered)
                {
                    base.OnGotFocus(e);
                    return;
                }

                this.ForeColor = m_DefaultForeColor;
                this.Font = m_DefaultFont;
                this.Text = string.Empty;
                m_Entered = true;
                // Without this reset, clearing the hint would count as a user edit in Modified.
                this.Modified = false;
                // base handler and its GotFocus event run here on first focus, after the hint is
                // cleared; later focus runs them above.
                base.OnGotFocus(e);
            }
            catch (System.Exception)
            { 
            }
            
        }
    }
}
