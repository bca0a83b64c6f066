/*
 * Mirrors a WinForms progress bar onto a window's taskbar button through ITaskbarList4, on Windows
 * 7 or later. Setting Value and calling PerformStep change the base bar first and then push the
 * result to the taskbar. The window is either a handle set by the caller or, fetched lazily, the
 * first open form's handle. Taskbar progress is cleared when the value returns to zero at the
 * minimum, and again on disposal.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obrovio;

public class XProgressBar: System.Windows.Forms.ProgressBar{

      private       IntPtr                 mainFormHandle;
      private       ITaskbarList4?         taskbarList4;

    public static bool                     RunningOnSeven {
          get {
              var os                       = Environment.OSVersion;
              // The platform values below Unix are the Windows ones, and version 6.1 is Windows 7.
              // So 6.0 gives false, while 6.1 or 10.0 gives true.
              return os.Platform < PlatformID.Unix && (os.Version.Major > 6 || (os.Version.Major == 6 && os.Version.Minor >= 1));
          }
      }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]  
    public IntPtr                          MainFormHandle {
          get {
              // The lookup succeeds only on the thread that owns the first form. Otherwise the
              // handle stays zero, and taskbar calls are skipped until a later access succeeds.
              if(mainFormHandle        == IntPtr.Zero && Application.OpenForms.Count > 0) {
                  try {
                      if(!Application.OpenForms[0]!.InvokeRequired) {
                          mainFormHandle= Application.OpenForms[0]!.Handle;
                      }
                  } catch(Exception) {
                  }
              }
              return                      mainFormHandle;
          }
          set {
              mainFormHandle           = value;
          }
      }
    [DefaultValue(0)]
    [Bindable(true)]
    public new int                         Value {
          get {
              return                      base.Value;
          }
          set {
              base.Value                  = value;
              UpdateTaskBar               ();
          }
      }
    public XProgressBar()
    {
        if(RunningOnSeven) {
            try {
                // If creation fails, taskbarList4 stays null, which turns off every taskbar call.
                taskbarList4              = new TaskbarList() as ITaskbarList4;
            } catch{
            }
        }
    }
    
    public new void                        PerformStep() {
        base.PerformStep                   ();
        UpdateTaskBar                      ();
    }
    
    public             void RemoveFromTaskbar() {
       if(taskbarList4 != null && MainFormHandle != IntPtr.Zero) {
           taskbarList4.SetProgressState     (MainFormHandle, TBPFLAG.TBPF_NOPROGRESS);
       }
    }
      
    protected override void                Dispose(bool disposing) {
        base.Dispose                       (disposing);
        //Ensure that the progress bar in the taskbar will be removed.
        if(taskbarList4 != null && mainFormHandle != IntPtr.Zero) {
           taskbarList4.SetProgressState     (mainFormHandle, TBPFLAG.TBPF_NOPROGRESS);
        }
    }
    
    private void                           UpdateTaskBar() {
        if(taskbarList4 != null && MainFormHandle != IntPtr.Zero) {
            // With Minimum 0 and Value 0, the progress is removed. With Minimum -5 and Value 0,
            // progress is still shown.
            if(Value == 0 && Value == Minimum) {
                RemoveFromTaskbar         ();
            } else {
                // Minimum is not subtracted. With Minimum 20, Maximum 100 and Value 60, the
                // taskbar shows 60 of 100.
                taskbarList4.SetProgressValue(MainFormHandle, (ulong)Value, (ulong)Maximum);
            }
        }
    }
}
