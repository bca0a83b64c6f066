/*
 * Advances the frames of multi-frame images on a shared clock and reports each step through
 * FrameChanged. Images are reference-counted: each Add raises an entry's count and each Remove
 * lowers it, and an image leaves the set once its count reaches zero. A thread-pool timer is
 * created when an image is added or the animator is enabled. It is disposed when the set empties,
 * the animator is disabled or Clear runs. Its callbacks are posted through an AsyncOperation, so
 * UpdateFrames runs on the synchronization context captured at construction, and one lock object,
 * also exposed as Sync, guards the set, the timer and the frame selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;

namespace QuateTia.RalreTro {
    public class XImagesAnimator : IEnumerable<Image>, IDisposable {
        /// <summary>
        /// Created on the constructing thread; AsyncOperationManager captures that thread's
        /// SynchronizationContext, so an animator built on a UI thread gets its ticks delivered to
        /// that UI thread.
        /// </summary>
        private readonly AsyncOperation operation;
        private readonly Dictionary<Image, Entry> images;
        private readonly object sync;
        /// <summary>
        /// Tick period in milliseconds, used as both the first delay and the repeat interval of
        /// every timer built here.
        /// </summary>
        private int frequency;
        private Timer timer;
        private bool enabled;
        EventHandler FrameChangedEvent;
        public XImagesAnimator() {
            frequency = 55;
            enabled = true;
            operation = AsyncOperationManager.CreateOperation(null);
            images = new Dictionary<Image, Entry>();
            sync = new object();
        }
        public event EventHandler FrameChanged {
            add { 
                EventHandler eh, eh1, eh2;
            	eh = FrameChangedEvent;
                do {
                    eh1 = eh;
                    eh2 = (EventHandler)Delegate.Combine(eh1, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref FrameChangedEvent, 
                        eh2, eh1);
                } 
                while (eh != eh1);
            }
            remove {
                EventHandler eh, eh1, eh2;
            	eh = FrameChangedEvent;
                do {
                    eh1 = eh;
                    eh2 = (EventHandler)Delegate.Remove(eh1, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref FrameChangedEvent, 
                        eh2, eh1);
                } 
                while (eh != eh1);
            }
        }
        public bool Enabled {
            get { return enabled; }
            set {
                if (enabled == value) {
                    return;
                }

                lock (sync) {
                    enabled = value;
                    if (enabled) {
                        // Enabling with an empty set creates no timer; the next Add creates it.
                        if (timer == null && images.Count > 0) {
                            timer = new Timer(OnTimerTick, null,
                                              frequency, frequency);
                        }
                    }
                    else {
                        if (timer != null) {
                            timer.Dispose();
                            timer = null;
                        }
                    }
                }
            }
        }
        [DefaultValue(55)]
        [Description("Timer interval in milliseconds.")]
        public int Frequency {
            get { return frequency; }
            set {
                if (frequency == value) {
                    return;
                }

                frequency = value;

                lock (sync) {
                    if (timer != null) {
                        // A System.Threading.Timer is rebuilt here rather than changed, so a new
                        // period restarts the count: the next tick comes one full new period after
                        // the set.
                        timer.Dispose();
                        timer = new Timer(OnTimerTick, null,
                                          frequency, frequency);
                    }
                }
            }
        }
        /// <summary>
        /// Exposes the internal lock so callers can hold it while using the images, which keeps
        /// frame changes from running at the same time.
        /// </summary>
        public object Sync {
            get { return sync; }
        }
        public int Count {
            get {
                lock (sync) {
                    return images.Count;
                }
            }
        }
        public static bool CanAnimate(Image image) {
            return Entry.CanAnimate(image);
        }
        public void ResetFrequency() {
            Frequency = 55;
        }
        public void Add(Image image) {
            Entry entry;
            lock (sync) {
                // A null image makes the dictionary lookup throw, and an image with fewer than two
                // frames makes the Entry constructor throw, before anything is stored or a timer
                // is started.
                if (!images.TryGetValue(image, out entry)) {
                    entry = new Entry(image);
                }

                // Example: adding the same image twice leaves one entry with RefCount 2, so it
                // stays in the set until Remove has been called twice.
                ++entry.RefCount;
                images[image] = entry;
                if (timer == null && enabled) {
                    timer = new Timer(OnTimerTick, null,
                                      frequency, frequency);
                }
            }
        }
        public void Clear() {
            lock (sync) {
                if (timer != null) {
                    timer.Dispose();
                    timer = null;
                }
                images.Clear();
            }
        }
        public bool Contains(Image image) {
            lock (sync) {
                return images.ContainsKey(image);
            }
        }
        public void CopyTo(Image[] array, int arrayIndex) {
            lock (sync) {
                images.Keys.CopyTo(array, arrayIndex);
            }
        }
        public bool Remove(Image image) {
            lock (sync) {
                var removed = false;
                Entry entry;
                if (images.TryGetValue(image, out entry)) {
                    --entry.RefCount;
                    // Returns false while other references remain, so a caller can tell whether
                    // the image actually left the set.
                    if (entry.RefCount <= 0) {
                        removed = images.Remove(image);
                    }
                }
                else {
                    removed = true;
                }

                // The timer is released only when the set becomes empty, so one remaining image
                // keeps it ticking.
                if (timer != null && removed && images.Count == 0) {
                    timer.Dispose();
                    timer = null;
                }

                return removed;
            }
        }
        public IEnumerator<Image> GetEnumerator() {
            lock (sync) {
                // Returns an enumerator over a copy taken under the lock, so later Add or Remove
                // calls don't disturb a loop in progress.
                var res = new List<Image>(images.Keys);
                return res.GetEnumerator();
            }
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
        public virtual void UpdateFrames() {
            lock (sync) {
                foreach (var entry in images.Values) {
                    entry.UpdateFrame();
                }
            }

            // The event is raised outside the lock, so handlers run without holding Sync.
            if (FrameChangedEvent != null) {
                FrameChangedEvent(this, EventArgs.Empty);
            }
        }
        public virtual void ResetFrames() {
            lock (sync) {
                foreach (var entry in images.Values) {
                    entry.ResetFrame();
                }
            }

            if (FrameChangedEvent != null) {
                FrameChangedEvent(this, EventArgs.Empty);
            }
        }
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                Clear();
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread; posting hands the work to the captured context instead of
        /// touching the images here.
        /// </summary>
        private void OnTimerTick(object state) {
            operation.Post(OnTimerProc, state);
        }
        private void OnTimerProc(object state) {
            UpdateFrames();
        }
        /// <summary>
        /// Per-image animation state: the image's first frame dimension, its frame count, the index
        /// currently shown, and the number of Add calls still holding it.
        /// </summary>
        private sealed class Entry {
            private readonly Image image;
            private readonly FrameDimension frameDimension;
            private readonly int frameCount;
            private int currentFrame;
            private int refCount;
            public Entry(Image image) {
                if (image == null) {
                    throw new ArgumentNullException("image");
                }

                // Together with the frame-count check below, this rejects images with no frame
                // dimensions or a single frame, so UpdateFrame always wraps within a range of at
                // least two.
                if (image.FrameDimensionsList == null ||
                    image.FrameDimensionsList.Length == 0) {
                    throw new ArgumentException(
                        "FrameDimensionsList is null or empty. Is it really an animated gif image?",
                        "image");
                }

                this.image = image;
                var dimension = new FrameDimension(
                    this.image.FrameDimensionsList[0]);
                this.frameCount = this.image.GetFrameCount(dimension);
                if (this.frameCount < 2) {
                    throw new ArgumentException(
                        "FrameCount is less than 2. Is it really an animated gif image?",
                        "image");
                }

                this.frameDimension = dimension;
            }
            internal int RefCount {
                get { return refCount; }
                set { refCount = value; }
            }
            /// <summary>
            /// Applies the same test as the constructor but returns false instead of throwing, so
            /// callers can check an image before passing it to Add.
            /// </summary>
            public static bool CanAnimate(Image image) {
                if (image == null ||
                    image.FrameDimensionsList == null ||
                    image.FrameDimensionsList.Length == 0) {
                    return false;
                }

                var dimension = new FrameDimension(
                    image.FrameDimensionsList[0]);
                return image.GetFrameCount(dimension) > 1;
            }
            public void UpdateFrame() {
                ++currentFrame;
                // Wraps to the start: with frameCount 3 and the index at 0, successive ticks show
                // 1, 2, 0, 1.
                if (currentFrame >= frameCount) {
                    currentFrame = 0;
                }

                // SelectActiveFrame changes the Image object itself, so every place that draws
                // that instance sees the new frame.
                image.SelectActiveFrame(this.frameDimension, currentFrame);
            }
            public void ResetFrame() {
                image.SelectActiveFrame(this.frameDimension, 0);
            }
        }
    }
}
