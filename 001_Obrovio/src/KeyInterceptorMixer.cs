/*
 * Combines two hotkey backends behind one interface. A registration goes to the form-based
 * interceptor first and falls back to the hook-based one only if that fails, and unregistration
 * tries them in the same order. Both backends report presses through ProcessHotkey, which passes
 * them on to whatever HotKey callback is set.
 */
namespace Obrovio
{
    internal class KeyInterceptorMixer : IKeyInterceptor
    {
        private static readonly XLogger Logger = new XLogger(nameof(KeyInterceptorMixer), false);

        private readonly XKeyInterceptorViaForm viaForm;
        private readonly XKeyInterceptorViaHook viaHook;

        public KeyInterceptorMixer()
        {
            Logger.StartMethod("ctor");

            // Both backends share one forwarding callback, so HotKey can be set or replaced after
            // construction and still receive presses from either of them.
            this.viaForm = new XKeyInterceptorViaForm() { HotKey = this.ProcessHotkey };
            this.viaHook = new XKeyInterceptorViaHook() { HotKey = this.ProcessHotkey };
        }

        public Form? Form => this.viaForm.Form;

        public HotKeyDel? HotKey { get; set; }

        public bool RegisterHotKey(int id, Keys key, bool win)
        {
            if (viaForm.RegisterHotKey(id, key, win))
            {
                return true;
            }

            if (viaHook.RegisterHotKey(id, key, win))
            {
                return true;
            }

            return false;
        }

        public bool UnregisterHotKey(int id)
        {
            try
            {
                if (viaForm.UnregisterHotKey(id))
                {
                    return true;
                }
                
                if (viaHook.UnregisterHotKey(id))
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }

        public void Dispose()
        {
            this.viaForm.Dispose();
            this.viaHook.Dispose();
        }

        /// <summary>
        /// Returns false while no HotKey handler has been assigned; otherwise returns the handler's
        /// own answer.
        /// </summary>
        private bool ProcessHotkey(int id)
        {
            if (this.HotKey == null)
            {
                return false;
            }

            return this.HotKey(id);
        }
    }
}
