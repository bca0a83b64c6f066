using System;
using System.ComponentModel;
using System.Windows.Forms;
using QuateTia.RalreTro;

namespace QuateTia.RalreTro ;

/// <summary>
/// Progress bar that mirrors its value onto the taskbar button of the first open form; when the
/// taskbar object cannot be created, it behaves as a plain progress bar.
/// </summary>
public class XProgressBar : ProgressBar
{
    private IntPtr _hWnd = IntPtr.Zero;
    private ITaskbarList4 _taskbarList = null;

    public XProgressBar()
        : base()
    {
        // Taskbar progress exists only from Windows 7 on, so older systems never create the list
        // and every taskbar call is skipped.
        if (!RunningOnSeven) return;
        try
        {
            _taskbarList = new TaskbarList();
        }
        catch
        {
            // или недоступен, или сборка "Windows API Code Pack" не скопирована.
            // в обоих случаях никакие действия не требуются
        }
    }

    public static bool RunningOnSeven
    {
        get
        {
            OperatingSystem os = Environment.OSVersion;
            // Version 6.1 and above counts, so 6.0 is excluded while 6.2 and 10.0 pass.
            return os.Platform == PlatformID.Win32NT &&
                   (os.Version.Major > 6 ||
                    (os.Version.Major == 6 && os.Version.Minor >= 1));
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public IntPtr MainFormHandle
    {
        get
        {
            // Resolved lazily from the first open form and cached once found; it stays zero while
            // no form is open or that form is disposed.
            if (_hWnd == IntPtr.Zero && Application.OpenForms.Count > 0)
            {
                try
                {
                    if (!Application.OpenForms[0].IsDisposed)
                    {
                        _hWnd = Application.OpenForms[0].Handle;
                    }
                }
                catch
                {
                    ;
                }
            }
            return _hWnd;
        }
        set
        {
            _hWnd = value;
        }
    }

    [Bindable(true)]
    [DefaultValue(0)]
    public new int Value
    {
        get
        {
            return base.Value;
        }
        set
        {
            // Setting the base value alone would leave the taskbar button behind, so every set is
            // pushed to the taskbar.
            base.Value = value;
            SetProgressState();
        }
    }

    public void PerformStep()
    {
        base.PerformStep();
        SetProgressState();
    }

    public void RemoveFromTaskbar()
    {
        if (_taskbarList is not null && MainFormHandle != IntPtr.Zero)
        {
            _taskbarList.SetProgressState(MainFormHandle, TBPFLAG.TBPF_NOPROGRESS);
        }
    }

    protected override void Dispose(bool disposing)
    {
        // Uses the cached handle rather than the property so disposal never creates or looks up a
        // form handle.
        if (_taskbarList is not null && _hWnd != IntPtr.Zero)
            _taskbarList.SetProgressState(_hWnd, TBPFLAG.TBPF_NOPROGRESS);
        base.Dispose(disposing);
    }

    private void SetProgressState()
    {
        if (_taskbarList is not null && MainFormHandle != IntPtr.Zero)
        {
            // Display state matches the progress bar, unless we're at 0
            if (Value == 0 || Value == Minimum)
            {
                // Value already 0 (or min value), to get the progress bar in the taskbar to display correctly
                // the only way seems to be to call TBPFLAG.TBPF_NOPROGRESS, the other options (TBPF_INDETERMINATE, TBPF_ERROR or
                // TBPF_PAUSED) leave blocks of the "progress" displayed at the maximum value (100%), even when the value is set back to 0
                // Setting to TBPF_NOPROGRESS would be wrong if the actual value is not 0, as the task would appear to have stopped
                RemoveFromTaskbar();
            }
            else
            {
                // Passing Maximum as the total keeps the taskbar fraction equal to the bar's; for
                // example Value 30 with Maximum 120 shows 25%.
                _taskbarList.SetProgressValue(MainFormHandle, (ulong)Value, (ulong)Maximum);
            }
        }
    }
}
