/*
 * Defines a tab strip control, built on the WinForms Control class, that holds its page
 * collection, selection, hover and press state, colours, close-button images, scrolling and
 * animation settings in private fields, and raises events when the selection or tab appearance
 * changes. The Deselecting and Selecting events carry cancel arguments, so their handlers can stop
 * a selection change; the other events only report that something has changed. The constructor
 * enables custom double-buffered painting, creates the page collection bound to this control, and
 * sets up text formatting and animation timing. It then calls SetAppearance and
 * ResetAllPropertiesToDefault, in that order, as its final steps.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QuateTia.RalreTro
{
    [DefaultEvent("SelectedIndexChanged")]
    [ToolboxBitmapAttribute(typeof(XTabControl), "Resources.QuateTia.RalreTro.TabControlImg.bmp")]
    [Designer(typeof(XTabControlDesigner))]
    [DefaultProperty("TabPages")]
    [ToolboxItem(true)]
    [DesignerCategory("QuateTia.RalreTro")]
    public partial class XTabControl : Control
    {
        /// <summary>
        /// These flags are static readonly, so the language only lets a static initializer or
        /// static constructor assign them, and they are shared by every instance.
        /// </summary>
        private static readonly bool runningOnWindows;
        private static readonly bool runningOnMono;
        private static readonly bool runningOnVisualStudio;

        /// <summary>
        /// Readonly and created once in the constructor, so every instance keeps the same state
        /// object for its whole life.
        /// </summary>
        private readonly ControlState controlState;

        #region Запуск анимационного цикла и установка выбранной вкладки.
        /// <summary>
        /// Starts as null; the constructor does not create it.
        /// </summary>
        private XImagesAnimator imagesAnimator = null;
        /// <summary>
        /// The constructor sets this to 55.
        /// </summary>
        private int animationInterval;
        /// <summary>
        /// The flasher is generic over XTabPage, so it works on whole tab page objects rather than
        /// on indices.
        /// </summary>
        private XFlasher<XTabPage> tabFlasher;
        /// <summary>
        /// The constructor sets this to 800.
        /// </summary>
        private int animationDuration;
        #endregion

        #region Управление.
        /// <summary>
        /// Created in the constructor with this control passed in, so the collection is tied to the
        /// control that owns it.
        /// </summary>
        private XTabPageCollection tabPages = null;
        private int selectedIndex;
        #endregion

        #region Для расчётов.
        private System.Drawing.Color tabForeColor;
        private System.Drawing.Color backColor;
        private System.Drawing.Color hotTabForeColor;
        private System.Drawing.Color hotTabBackColor;
        /// <summary>
        /// The constructor copies the control's Font into this field at creation.
        /// </summary>
        private System.Drawing.Font tabFont;
        private XTabPage hotTabPage;
        private bool isMouseOverTab;
        private bool isMouseDown;
        private bool showImages;
        #endregion

        #region Основное.
        private Padding tabPadding;
        private Point mouseLocation;
        private int scrollOffset;
        private string ellipsisText;
        private ImageList imageList;
        private ImageList closeButtonImageList;
        private float tabAngle;
        private System.Drawing.Size minimumTabSize;
        private System.Drawing.Size itemSize;
        private TabSizeMode sizeMode;
        private bool multiline;
        private XTabPage previousTabPage;
        #endregion

        #region Работа с вкладками.
        private int spaceBetweenTabs;
        private bool selectOnMouseWheel;
        private System.Drawing.Color selectedTabForeColor;
        private System.Drawing.Color selectedTabBackColor;
        private Font selectedTabFont;
        private System.Drawing.Size hotTabInflate;
        private System.Drawing.Size selectedTabInflate;
        private XTabPage draggedTabPage;
        #endregion

        #region Внешний вид.
        private System.Drawing.Color borderColor;
        private System.Drawing.Color tabBorderColor;
        private Pen borderPen;
        private int firstVisibleIndex;
        private int lastVisibleIndex;
        private System.Drawing.Color backgroundColor;
        private System.Drawing.Color headerBackColor;
        #endregion

        #region Работа с вкладками.
        private bool showTabPagesListButton;
        private bool showCloseTabPagesButton;
        private XTabCloseButtonVisibleType closeButtonVisibleType;
        private XTabCloseButtonPositions closeButtonPositions;
        private System.Drawing.Image closeButtonImage;
        private System.Drawing.Image closeButtonHotImage;
        private System.Drawing.Image closeButtonPressedImage;
        private System.Drawing.Image closeButtonDisabledImage;
        private bool isCloseButtonHot;
        private bool isCloseButtonPressed;
        private int closeButtonSize;
        private System.Drawing.Image tabPagesListImage;
        private System.Drawing.Image closeTabPagesImage;

        private XTabPage renamingTabPage;
        /// <summary>
        /// A single StringFormat is built once in the constructor and kept for text drawing, so it
        /// is not recreated on every paint.
        /// </summary>
        private System.Drawing.StringFormat stringFormat;

        private ContextMenuStrip contextMenuStrip;

        private XTabScrollButtonsBase scrollButtons;
        #endregion

        private System.Drawing.Color scrollButtonsColor;

        #region Внешний вид.

        private XTabAppearance appearance;
        private XTabThemeBase tabTheme;
        private XTabPage closingTabPage;
        #endregion

        private bool isRenaming;
        private bool isMoving;

        #region Делегаты и события.
        /// <summary>
        /// Возникает после отмены выбранной вкладки.
        /// </summary>
        public event System.EventHandler<XTabControlEventArgs> Deselected;

        /// <summary>
        /// Возникает перед изменением выбранной вкладки.
        /// </summary>
        public event System.EventHandler<XTabControlCancelEventArgs> Deselecting;

        /// <summary>
        /// Возникает перед показом вкладки.
        /// </summary>
        public event System.EventHandler<XTabControlCancelEventArgs> Selecting;

        /// <summary>
        /// Возникает после выбора вкладки.
        /// </summary>
        public event System.EventHandler<XTabControlEventArgs> Selected;

        /// <summary>
        /// Возникает после изменения выбранного индекса.
        /// </summary>
        public event System.EventHandler SelectedIndexChanged;

        /// <summary>
        /// Возникает после изменения свойства XTabControl.HotTabInflate.
        /// </summary>
        public event System.EventHandler HotTabInflateChanged;

        /// <summary>
        /// Возникает после изменения свойства XTabControl.SelectedTabInflate.
        /// </summary>
        public event System.EventHandler SelectedTabInflateChanged;

        /// <summary>
        /// Возникает после изменения свойства XTabControl.SpaceBetweenTab.
        /// </summary>
        public event System.EventHandler SpaceBeetweenTabsChanged;

        /// <summary>
        /// Возникает после изменения свойства XTabControl.BackColor.
        /// </summary>
        public event System.EventHandler TabBackColorChanged;

        /// <summary>
        /// Возникает после изменения свойства XTabControl.ForeColor.
        /// </summary>
        public event System.EventHandler TabForeColorChanged;

        /// <summary>
        /// Возникает после изменения свойства XTabControl.HotTabForeColor.
        /// </summary>
        public event System.EventHandler HotTabForeColorChanged;

        /// <summary>
        /// Возникает после изменения свойства XTabControl.HotTabBackColor.
        /// </summary>
        public event System.EventHandler HotTabBackColorChanged;
        #endregion


        #region Методы контрола отрисовки для рабочего стола.
        public XTabControl()
        {
            // UserPaint, AllPaintingInWmPaint and DoubleBuffer together make the control draw
            // itself in the paint message only, rendering off-screen first to reduce flicker.
            // SupportsTransparentBackColor allows a BackColor with alpha below 255,
            // ContainerControl marks the control as a container, and Selectable lets it receive
            // focus.
            SetStyle(ControlStyles.ContainerControl | ControlStyles.UserPaint | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            controlState = new ControlState();

            // Images, mouse-wheel selection and the page-list button all start enabled, and "..."
            // is the ellipsis text.
            showImages = true;
            selectOnMouseWheel = true;
            showTabPagesListButton = true;
            ellipsisText = "...";

            tabPages = new XTabPageCollection(this);

            stringFormat = new StringFormat();
            // Centres text vertically in its layout rectangle.
            stringFormat.LineAlignment = StringAlignment.Center;
            // NoWrap keeps each string on one line, and MeasureTrailingSpaces counts trailing
            // spaces when text is measured, so a title such as "Tab " measures wider than "Tab".
            stringFormat.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.MeasureTrailingSpaces;
            // Hide still treats an ampersand as a hotkey prefix but draws no underline, so "&File"
            // is shown as "File".
            stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;

            tabFont = Font;
            animationInterval = 55;
            animationDuration = 800;
            // The default appearance is applied with the second argument set to true before the
            // final reset runs.
            SetAppearance(XTabAppearance.Default, true);

            // This runs last, after the page collection, string format, fonts and appearance have
            // all been set.
            ResetAllPropertiesToDefault();
        }
        #endregion
    }
}
