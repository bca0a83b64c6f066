/*
 * Wraps the WinForms browser control. Outside design mode, the constructor passes three values to
 * 硫.bai: a feature-control registry path, a value built from a chain of invoked static fields, and
 * 10000. Zoom sends the optical zoom command through the native IWebBrowser2 interface. That
 * interface is captured in AttachInterfaces and cleared in DetachInterfaces, so Zoom has an effect
 * only while the native control is attached. At any other time the null field throws inside Zoom's
 * try block, and the exception is swallowed.
 */
namespace QuateTia.RalreTro {
   using System;
   using System.ComponentModel;
   using System.Runtime.InteropServices;
   using System.Windows.Forms;
   public class XWebBrowser : WebBrowser {
      /// <summary>
      /// Holds the native browser interface. It is null before AttachInterfaces runs and again
      /// after DetachInterfaces runs, and Zoom relies on it being set.
      /// </summary>
      IWebBrowser2 browserInterface;
      public XWebBrowser() {
         // This is the DesignMode property declared below, not Component.DesignMode. During a
         // constructor the base check is false because no site has been assigned yet, which is why
         // that property also consults the license usage mode and XTabControl. The argument chain
         // runs innermost first: 睷.ajj, then 睾.ajv, then 睿.ajw.
         if (!DesignMode) 硫.bai.Invoke("HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION", 睿.ajw.Invoke(睾.ajv.Invoke(睷.ajj.Invoke())), 10000);
      }
      /// <summary>
      /// This property hides the inherited DesignMode. It returns true if any of three checks
      /// passes: the base flag, 瞺.arj.Invoke() returning LicenseUsageMode.Designtime, or
      /// XTabControl.IsRunningOnVisualStudio. It returns false if evaluating any of them throws.
      /// </summary>
      protected internal bool DesignMode
      {
         get {
            try {
               return base.DesignMode || 瞺.arj.Invoke() == LicenseUsageMode.Designtime || XTabControl.IsRunningOnVisualStudio;
            } catch (Exception) {
               return false;
            }
         }
      }
      /// <summary>
      /// The factor is boxed into an object because ExecWB takes its input as ref object. For
      /// example, Zoom(150) sends the boxed 150 as the command input. Passing IntPtr.Zero for the
      /// output means no result is requested. Any COM error is swallowed, and so is the
      /// NullReferenceException raised before attach, so the caller gets no signal when zoom does
      /// not apply.
      /// </summary>
      public void Zoom (int factor) {
         try {
            object o = factor;
            browserInterface.ExecWB(OLECMDID.OLECMDID_OPTICAL_ZOOM, OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER, ref o, IntPtr.Zero);
         } catch (Exception) {
         }
      }
      /// <summary>
      /// The base call comes first, so the WinForms wrapper is attached before the same native
      /// object is cast to IWebBrowser2. The cast throws if the object does not expose that
      /// interface.
      /// </summary>
      protected override void AttachInterfaces (object nativeActiveXObject) {
         base.AttachInterfaces(nativeActiveXObject);
         browserInterface = (IWebBrowser2)nativeActiveXObject;
      }
      /// <summary>
      /// The field is cleared after the base detach so that later Zoom calls hit the null path
      /// instead of a released COM object.
      /// </summary>
      protected override void DetachInterfaces () {
         base.DetachInterfaces();
         browserInterface = null;
      }
      /// <summary>
      /// These values are marshaled as plain integers to ExecWB, so they must equal the native
      /// command constants.
      /// </summary>
      public enum OLECMDEXECOPT {OLECMDEXECOPT_DONTPROMPTUSER = 0}
      public enum OLECMDF {OLECMDF_SUPPORTED = 1}
      public enum OLECMDID {OLECMDID_OPTICAL_ZOOM = 63, OLECMDID_OPTICAL_GETZOOMRANGE = 64}
      /// <summary>
      /// A ComImport interface defaults to a dual interface that is called through its vtable. The
      /// members must therefore stay in this exact order and none may be removed, or calls will
      /// land on the wrong native slot.
      /// </summary>
      [ComImport, Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FOleAutomation)]
      interface IWebBrowser2 {
         [DispId(100)]
         void GoBack();
         [DispId(101)]
         void GoForward();
         [DispId(102)]
         void GoHome();
         [DispId(103)]
         void GoSearch();
         [DispId(104)]
         void Navigate([In] string url, [In] ref object flags, [In] ref object targetFrameName, [In] ref object postData, [In] ref object headers);
         [DispId(-550)]
         void Refresh();
         [DispId(105)]
         void Refresh2([In] ref object level);
         [DispId(106)]
         void Stop();
         [DispId(200)]
         object Application { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

         [DispId(201)]
         object Parent { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

         [DispId(202)]
         object Container { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

         [DispId(203)]
         object Document { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

         [DispId(204)]
         bool TopLevelContainer { get; }

         [DispId(205)]
         string Type { get; }

         [DispId(206)]
         int Left { get; set; }

         [DispId(207)]
         int Top { get; set; }

         [DispId(208)]
         int Width { get; set; }

         [DispId(209)]
         int Height { get; set; }

         [DispId(210)]
         string LocationName { get; }

         [DispId(211)]
         string LocationURL { get; }

         [DispId(212)]
         bool Busy { get; }

         [DispId(300)]
         void Quit();
         [DispId(301)]
         void ClientToWindow(out int pcx, out int pcy);
         [DispId(302)]
         void PutProperty([In] string property, [In] object value);
         [DispId(303)]
         object GetProperty([In] string property);
         [DispId(0)]
         string Name { get; }

         [DispId(-515)]
         int HWND { get; }

         [DispId(400)]
         string FullName { get; }

         [DispId(401)]
         string Path { get; }

         [DispId(402)]
         bool Visible { get; set; }

         [DispId(403)]
         bool StatusBar { get; set; }

         [DispId(404)]
         string StatusText { get; set; }

         [DispId(405)]
         int ToolBar { get; set; }

         [DispId(406)]
         bool MenuBar { get; set; }

         [DispId(407)]
         bool FullScreen { get; set; }

         [DispId(500)]
         void Navigate2([In] ref object url, [In] ref object flags, [In] ref object targetFrameName, [In] ref object postData, [In] ref object headers);
         [DispId(501)]
         OLECMDF QueryStatusWB([In] OLECMDID cmdID);
         /// <summary>
         /// Declaring pvaOut as IntPtr instead of ref object lets callers pass IntPtr.Zero when no
         /// output is wanted.
         /// </summary>
         [DispId(502)]
         void ExecWB([In] OLECMDID cmdID, [In] OLECMDEXECOPT cmdexecopt, ref object pvaIn, IntPtr pvaOut);
         [DispId(503)]
         void ShowBrowserBar([In] ref object pvaClsid, [In] ref object pvarShow, [In] ref object pvarSize);
         [DispId(-525)]
         WebBrowserReadyState ReadyState { get; }

         [DispId(550)]
         bool Offline { get; set; }

         [DispId(551)]
         bool Silent { get; set; }

         [DispId(552)]
         bool RegisterAsBrowser { get; set; }

         [DispId(553)]
         bool RegisterAsDropTarget { get; set; }

         [DispId(554)]
         bool TheaterMode { get; set; }

         [DispId(555)]
         bool AddressBar { get; set; }

         [DispId(556)]
         bool Resizable { get; set; }

      }
   }
}
