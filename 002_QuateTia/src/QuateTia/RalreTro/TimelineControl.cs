using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace QuateTia.RalreTro;

[ToolboxBitmap(typeof(TimelineControl), "Resources.QuateTia.TimelineControl.TimelineControl.bmp"),]
[ToolboxItem(true)]
[DesignerCategory("QuateTia.RalreTro")]
public partial class TimelineControl : UserControl {
  //------private fields--------------------------------------------------
  private readonly TimelineControlRule rule;
  private readonly TimelineControlCursor cursor;
  private readonly TimelineControlResize resize;
  private TimelineControlMedia media;
  private SizeF scale_factor;
  private bool readonly_mode;
  private IContainer components;
  
  //------public events---------------------------------------------------
  #nullable enable
  public event CursorStartChangeDelegate? CursorStartChange {
    add { cursor.CursorStartChange += value; }
    remove { cursor.CursorStartChange -= value; }
    }
  public event CursorChangingDelegate? CursorChanging {
    add { cursor.CursorChanging += value; }
    remove { cursor.CursorChanging -= value; }
    }
  public event System.Windows.Forms.MethodInvoker? CursorEndChange {
    add { cursor.CursorEndChange += value; }
    remove { cursor.CursorEndChange -= value; }
    }
  public event MediaResizeDelegate? MediaResize;
  public event MediaClipDelegate? ClipChanging;
  #nullable disable
  
  //------public properties-----------------------------------------------
  [Browsable(false)]
  public double Duration {
    get {
      if(media == null) return 0;
      return media.Duration;
      }
    }
  
  [Browsable(false)]
  public double TotalDuration {
    get {
      if(media == null) return 0;
      return media.TotalDuration;
      }
    }
  
  public int TrackHeight => Height-EmptyTopBar-1;
  
  [DefaultValue(false)]
  public bool ReadOnly {
    get { return readonly_mode; }
    set { readonly_mode = value; }
    }
  
  [DefaultValue(typeof(Color),"LightGray")]
  public Color RuleColor {
    get { return rule.Color; }
    set { rule.Color = value; }
    }
  
  [DefaultValue(typeof(Color),"Red")]
  public Color ResizeColor {
    get { return resize.Color; }
    set { resize.Color = value; }
    }
  
  [DefaultValue(typeof(Color),"LightGreen")]
  public Color CursorColor {
    get { return cursor.Color; }
    set { cursor.Color = value; }
    }
  
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public double CursorPosition {
    get { return cursor.Position; }
    set { cursor.Position = value; }
    }
  
  [Browsable(false)]
  public TcClip MediaClip {
    get {
      if(media == null) return null;
      return new TcClip {
        ClipStart = media.ClipStart,
        ClipEnd = media.ClipEnd
        };
      }
    }
  
  [Browsable(false)]
  public TcResizeType ResizeType => resize.ResizeType;
  
  //------internal properties---------------------------------------------
  internal TimelineControlResize RESIZE => resize;
  internal bool IsDesignMode {
    get {
      #if NETFRAMEWORK
      return DesignMode || LicenseManager.UsageMode==LicenseUsageMode.Designtime;
      #else
      try{
        return DesignMode || LicenseManager.UsageMode==LicenseUsageMode.Designtime;
        }
      catch(Exception ex) {
        Debug.WriteLine($"{Reflection.CurrentMethod}; [CATCH] AutoScaleFactor is not working in .NET, 'DesignMode' means 'this.Site.DesignMode'; ex: '{ex.Message}' ...");
        return false;
        }
      #endif
      }
    }
  internal SizeF ScaleFactor => scale_factor;
  internal TimelineControlRule RULE=> rule;
  internal TimelineControlMedia MEDIA => media;
  internal int EmptyTopBar => rule.Height+1;
  
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	internal double CursorPositionInPixel {
	  set {
	    cursor.Position = value * TotalDuration / Width;
	    }
	  get {
	    return (int)(cursor.Position*Width/TotalDuration);
	    }
	  }
  
  //------constructor-----------------------------------------------------
  public TimelineControl() {
    scale_factor = new SizeF(1,1);
    InitializeComponent();
    
    rule = new(this,NewRuleImage());
    cursor = new(this,NewCursorImage());
    resize = new(this,NewResizeImage());
    }
  
  //------public methods--------------------------------------------------
  public void SetMedia(double duration, TcClip clip=null) {
    if(media != null) media.Dispose();
    media = new(this,duration,clip,NewMediaImage());
    rule.Refresh();
    if(clip != null) cursor.Position = clip.ClipStart;
    Invalidate();
    }
  
  public void SetCursorPositionNoEvent(double position) {
		cursor.SetPositionNoEvent(position);
		}
  
  //------internal methods-------------------------------------------------
  internal bool FireMediaResize(TcResizeType resizeType, double position) {
    if(MediaResize == null) return true;
    return MediaResize.Invoke(resizeType,position);
    }
  
  internal double FireClipChanging(TcResizeType resizeType, double position) {
    if(ClipChanging == null) return position;
    return ClipChanging.Invoke(resizeType,position);
    }
  
  //------protected methods------------------------------------------------
  protected override void ScaleControl(SizeF factor, BoundsSpecified specified) {
    try{
      if(specified.HasFlag(BoundsSpecified.Width)) scale_factor = factor;
      base.ScaleControl(factor,specified);
      }
    catch(Exception ex) {
      Debug.WriteLine($"{Reflection.CurrentMethod}; [CATCH]: '{ex.Message}' ...");
      }
    }
  
  protected override void OnClientSizeChanged(EventArgs e) {
    if(!Visible) { base.OnClientSizeChanged(e); return; }
    if(rule != null) rule.Refresh();
    if(cursor != null) cursor.Refresh();
    if(media != null) media.Refresh();
    base.OnClientSizeChanged(e);
    }
  
  protected override void OnVisibleChanged(EventArgs e) {
    base.OnVisibleChanged(e);
    if(!Visible) return;
    if(rule != null) rule.Refresh();
    if(cursor != null) cursor.Refresh();
    if(media != null) media.Refresh();
    }
  
  protected override void OnPaint(PaintEventArgs e) {
    base.OnPaint(e);
    rule.OnPaint(e);
    if(media != null) media.OnPaint(e);
    resize.OnPaint(e);
    cursor.OnPaint(e);
    }
  
  protected override void OnMouseDown(MouseEventArgs e) {
    try{
      base.OnMouseDown(e);
      if(readonly_mode) return;
      if(media != null) media.OnMouseDown(e);
      }
    catch(Exception ex) {
      Debug.WriteLine($"{Reflection.CurrentMethod}; [CATCH]: '{ex.Message}' ...");
      }
    }
  
  protected override void OnMouseMove(MouseEventArgs e) {
    try{
      base.OnMouseMove(e);
      if(readonly_mode) return;
      if(resize.OnMouseMove(e)) return;
      if(media != null) media.OnMouseMove(e);
      }
    catch(Exception ex) {
      Debug.WriteLine($"{Reflection.CurrentMethod}; [CATCH]: '{ex.Message}' ...");
      }
    }
  
  protected override void OnMouseUp(MouseEventArgs e) {
    try{
      base.OnMouseUp(e);
      if(readonly_mode) return;
      resize.OnMouseUp(e);
      }
    catch(Exception ex) {
      Debug.WriteLine($"{Reflection.CurrentMethod}; [CATCH]: '{ex.Message}' ...");
      }
    }
  
  protected override void Dispose(bool disposing) {
    if (disposing) {
      if (components != null) components.Dispose();
      cursor.Dispose();
      rule.Dispose();
      }
    base.Dispose(disposing);
    }
  
  ///---private methods-------------------------------------------------
  private void InitializeComponent() {
    SuspendLayout();
    AutoScaleDimensions = new SizeF(6F, 13F);
    AutoScaleMode = AutoScaleMode.Font;
    BorderStyle = BorderStyle.FixedSingle;
    BackColor = Color.FromArgb(75,77,89);
    DoubleBuffered = true;
    MinimumSize = new Size(200, 40);
    Name = "TimelineControl";
    Size = new Size(492, 113);
    ResumeLayout(false);
    }
  }
