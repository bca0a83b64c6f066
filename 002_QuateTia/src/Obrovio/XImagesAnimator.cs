/*
 * Steps the frames of animated images in lockstep from one System.Threading.Timer. Its callback
 * posts through an AsyncOperation captured at construction, so UpdateFrames and FrameChanged run
 * on that context rather than on a pool thread. The image map and the timer are guarded by the
 * sync lock. The timer is created lazily when an image is added while enabled, and disposed when
 * disabled, cleared, or when the last image is removed. Each image is wrapped in an XAnimatedImage
 * that tracks its own frame index and reference count. Sync exposes the same lock object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;

namespace Obrovio
{
	/// <summary>
	/// Animates several images together with a single timer.
	/// It also allows for adding and removing images.
	/// Images may be stacked several times (reference counting).
	/// </summary>
	public class XImagesAnimator : IEnumerable<Image>, IDisposable
	{
		/// <summary>
		/// Created once with null user state; Post marshals to the synchronization context that was
		/// current when this animator was built.
		/// </summary>
		private readonly AsyncOperation ao;
		private readonly Dictionary<Image, XAnimatedImage> images;
		private readonly object sync;
		private int frequency;
		/// <summary>
		/// Null whenever nothing is animating; it is only created or disposed while holding sync.
		/// </summary>
		private Timer timer;
		private bool enabled;

        public XImagesAnimator()
		{
			frequency = 55;
			enabled = true;
			ao = AsyncOperationManager.CreateOperation(null);
			images = new Dictionary<Image, XAnimatedImage>();
			sync = new object();
		}

		public event EventHandler FrameChanged;

		public bool Enabled
		{
			get
			{
				return enabled;
			}

			set
			{
				// Checked before taking the lock; setting the current value does nothing.
				if (enabled == value)
				{
					return;
				}

				lock (sync)
				{
					enabled = value;

					// Enabling with no images leaves the timer null; the next Add creates it.
					if (enabled && timer == null && images.Count > 0)
					{
						timer = new Timer(Timer_Callback, null, frequency, frequency);
					}
					else if (!enabled && timer != null)
					{
						timer.Dispose();
						timer = null;
					}
				}
			}
		}

		[DefaultValue(55)]
		[Description("Timer interval in milliseconds.")]
		public int Frequency
		{
			get
			{
				return frequency;
			}

			set
			{
				if (frequency == value)
				{
					return;
				}

				// Stored before the lock. A running timer is recreated with the new period;
				// otherwise the value is used when the next timer is created.
				frequency = value;

				lock (sync)
				{
					if (timer != null)
					{
						timer.Dispose();
						timer = new Timer(Timer_Callback, null, frequency, frequency);
					}
				}
			}
		}

		public object Sync
		{
			get
			{
				return sync;
			}
		}

		public int Count
		{
			get
			{
				lock (sync)
				{
					return images.Count;
				}
			}
		}

		public static bool CanAnimate(Image image)
		{
			return XAnimatedImage.CanAnimate(image);
		}

		public void ResetFrequency()
		{
			Frequency = 55;
		}

		public void Add(Image image)
		{
			lock (sync)
			{
				// A wrapper is built only for an image not yet present. Its constructor throws for
				// images with fewer than two frames, so nothing is stored in that case.
				if (!images.TryGetValue(image, out XAnimatedImage animatedImage))
				{
					animatedImage = new XAnimatedImage(image);
				}
				// Adding the same image twice gives a count of 2, and it then takes two Remove
				// calls to drop it.
				animatedImage.RefCounter++;

				images[image] = animatedImage;

				if (timer == null && enabled)
				{
					timer = new Timer(Timer_Callback, null, frequency, frequency);
				}
			}
		}

		public void Clear()
		{
			lock (sync)
			{
				if (timer != null)
				{
					timer.Dispose();
					timer = null;
				}

				// Drops every entry at once, regardless of reference counts.
				images.Clear();
			}
		}

		public bool Contains(Image image)
		{
			lock (sync)
			{
				return images.ContainsKey(image);
			}
		}

		public void CopyTo(Image[] array, int arrayIndex)
		{
			lock (sync)
			{
				images.Keys.CopyTo(array, arrayIndex);
			}
		}

		public bool Remove(Image image)
		{
			lock (sync)
			{
				bool result = false;
				if (images.TryGetValue(image, out XAnimatedImage animatedImage))
				{
					animatedImage.RefCounter--;
					if (animatedImage.RefCounter <= 0)
					{
						// remove only when animatedImage.RefCounter is zero
						result = images.Remove(image);
					}
				}
				else
				{
					// An image that is not present counts as removed, so the timer can still stop
					// below if the set is empty.
					result = true;
				}

				// The timer stops only when this call dropped the entry (or found none) and the
				// set is now empty.
				if (timer != null & result && images.Count == 0)
				{
					timer.Dispose();
					timer = null;
				}

				return result;
			}
		}

		public IEnumerator<Image> GetEnumerator()
		{
			lock (sync)
			{
				// Returns a snapshot, so iterating outside the lock is unaffected by later Add or
				// Remove calls.
				return new List<Image>(images.Keys).GetEnumerator();
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public virtual void UpdateFrames()
		{
			lock (sync)
			{
				foreach (var animatedImage in images.Values)
				{
					animatedImage.UpdateFrame();
				}
			}

			// Raised after the lock is released, so handlers can take Sync themselves.
			if (FrameChanged != null)
			{
				FrameChanged.Invoke(this, EventArgs.Empty);
			}
		}

		public virtual void ResetFrames()
		{
			lock (sync)
			{
				foreach (var animatedImage in images.Values)
				{
					animatedImage.ResetFrame();
				}
			}

			if (FrameChanged != null)
			{
				FrameChanged.Invoke(this, EventArgs.Empty);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				Clear();
			}
		}

		private void Timer_Callback(object state)
		{
			// Runs on a pool thread and only posts; the frame update happens in Ao_Event on the
			// captured context.
			ao.Post(Ao_Event, state);
		}

		private void Ao_Event(object state)
		{
			UpdateFrames();
		}

		/// <summary>
		/// Holds one image, the first frame dimension it reports, that dimension's frame count, the
		/// current frame index and a reference count.
		/// </summary>
		private sealed class XAnimatedImage
		{
			private readonly Image image;
			private readonly FrameDimension dimension;
			private readonly int frameCount;
			private int currentFrame;
			private int refCounter;

			public XAnimatedImage(Image image)
			{
				if (image == null)
				{
					throw new ArgumentNullException("image");
				}

				// The constructor validates the image: it needs at least one frame dimension, and
				// the first dimension must have two or more frames, or it throws.
				if (image.FrameDimensionsList == null || image.FrameDimensionsList.Length == 0)
				{
					throw new ArgumentException("FrameDimensionsList is null or empty. Is it really an animated gif image?", "image");
				}

				this.image = image;
				var dimension = new FrameDimension(this.image.FrameDimensionsList[0]);
				this.frameCount = this.image.GetFrameCount(dimension);

				if (frameCount < 2)
				{
					throw new ArgumentException("FrameCount is less than 2. Is it really an animated gif image?", "image");
				}

				this.dimension = dimension;
			}

			internal int RefCounter
			{
				get
				{
					return refCounter;
				}

				set
				{
					refCounter = value;
				}
			}

			public static bool CanAnimate(Image image)
			{
				// Runs the same checks as the constructor but returns false instead of throwing;
				// the result is true only for more than one frame.
				if (image == null || image.FrameDimensionsList == null || image.FrameDimensionsList.Length == 0)
				{
					return false;
				}

				var dimension = new FrameDimension(image.FrameDimensionsList[0]);
				if (dimension == null)
				{
					return false;
				}

				int frameCount = image.GetFrameCount(dimension);

				return frameCount > 1;
			}

			public void UpdateFrame()
			{
				this.currentFrame++;

				// Wraps around: with 3 frames the index goes 0, 1, 2, 0.
				if (currentFrame >= this.frameCount)
				{
					this.currentFrame = 0;
				}

				image.SelectActiveFrame(this.dimension, this.currentFrame);
			}

			public void ResetFrame()
			{
				image.SelectActiveFrame(this.dimension, 0);
			}
		}
	}
}
