/*
 * Keeps a set of distinct items and toggles a shared on/off phase on a Windows Forms timer, so
 * callers can draw those items in alternating states. Adding an item starts the timer and removing
 * the last one stops it, unless flashing was switched off through Enabled. Each tick flips the
 * phase and raises ColorsChanged, and a handler then asks IsFlashed for each item to pick its
 * look. Dispose stops and releases the timer, and a null timer is the disposed state that the
 * properties and Add check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuateTia.RalreTro {
    public class XFlasher<T> : IEnumerable<T>, IDisposable {
        /// <summary>
        /// Used as a set: each key maps to itself, so ContainsKey gives constant-time lookups and
        /// duplicates are dropped.
        /// </summary>
        readonly Dictionary<T, T> items;
        Timer timer;
        /// <summary>
        /// Current phase, flipped on every tick; true means items are drawn in their flashed state.
        /// </summary>
        bool on;
        /// <summary>
        /// The caller's choice from Enabled, kept apart from timer.Enabled so that Add and Remove
        /// restart the timer only when flashing was not switched off.
        /// </summary>
        bool enabled = true;
        EventHandler ColorsChangedEvent;
        public XFlasher() {
            items = new Dictionary<T, T>();
            timer = new Timer();
            timer.Interval = 800;
            timer.Tick += new EventHandler(Timer_Tick);
        }
        ~XFlasher() {
            Dispose(false);
        }
        public event EventHandler ColorsChanged {
            add { 
                EventHandler eh, eh1, eh2;
            	eh = ColorsChangedEvent;
                do {
                    eh1 = eh;
                    eh2 = (EventHandler)Delegate.Combine(eh1, value);
                    // Lock-free update: if another thread swapped the delegate between the read
                    // and this exchange, the loop retries with the newer value.
                    eh = System.Threading.Interlocked.CompareExchange(ref ColorsChangedEvent, 
                        eh2, eh1);
                } 
                while (eh != eh1);
            }
            remove {
                EventHandler eh, eh1, eh2;
            	eh = ColorsChangedEvent;
                do {
                    eh1 = eh;
                    eh2 = (EventHandler)Delegate.Remove(eh1, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref ColorsChangedEvent, 
                        eh2, eh1);
                } 
                while (eh != eh1);
            }
        }
        [DefaultValue(true)]
        [Description("Indicates whether flashing occurs or not.")]
        public bool Enabled {
            // Reads the running timer, so this is false while the set is empty, even after Enabled
            // was set to true.
            get { return timer == null ? false : timer.Enabled; }
            set {
                if (timer == null) {
                    return;
                }

                enabled = value;

                if (value) {
                    if (items.Count > 0) {
                        timer.Enabled = true;
                    }
                }
                else {
                    timer.Enabled = false;
                    // Clearing the phase makes IsFlashed return false until the timer runs again.
                    on = false;
                }
            }
        }
        [DefaultValue(800)]
        [Description("Timer interval in milliseconds.")]
        public int Frequency {
            get { return timer == null ? -1 : timer.Interval; }
            set {
                if (timer == null) {
                    return;
                }

                timer.Interval = value;
            }
        }
        [Browsable(false)]
        public int Count {
            get { return items.Count; }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsDisposed {
            get { return timer == null; }
        }
    	public bool IsFlashed(T item) {
            return on
                && items.ContainsKey(item);
        }
        public void Add(T item) {
            if (IsDisposed) {
                throw new ObjectDisposedException("XFlasher");
            }

            if (item == null) {
                throw new ArgumentNullException();
            }

            if (items.ContainsKey(item)) {
                return;
            }

        	items.Add(item, item);
            // Adding an item starts the timer, unless Enabled was set to false before.
            timer.Enabled = enabled && items.Count > 0;
        }
        public void Clear() {
            if (timer != null) {
                timer.Stop();
            }            

            items.Clear();

            on = false;
        }
        public bool Contains(T item) {
            return items.ContainsKey(item);
        }
        public bool Remove(T item) {
            if (!items.Remove(item)) {
                return false;
            }

            timer.Enabled = enabled && items.Count > 0;
            return true;
        }
        public IEnumerator<T> GetEnumerator() {
            return items.Keys.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return items.Keys.GetEnumerator();
        }
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            if (!disposing) {
                return;
            }

            Clear();
            if (timer == null) {
                return;
            }

            // Unhooking before disposal and nulling the field afterwards marks the instance as
            // disposed for IsDisposed and the property guards.
            timer.Tick -= new EventHandler(Timer_Tick);
            timer.Dispose();
            timer = null;
        }

        private void Timer_Tick(object sender, EventArgs e) {
        	// With the default 800 ms interval, an item is flashed for 800 ms and plain for 800
        	// ms, which is a 1600 ms cycle.
        	on = !on;
            if (ColorsChangedEvent != null) {
                ColorsChangedEvent(this, EventArgs.Empty);
            }
        }
    }
}
