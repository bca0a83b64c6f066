/*
 * Keeps a set of items and flips one shared on/off flash phase on a Windows Forms timer, raising
 * ColorsChanged on every tick so listeners can repaint. IsFlashed is true for a member only while
 * the phase is on. Add and Remove start or stop the timer: it runs only when flashing is requested
 * and the set is non-empty. Turning Enabled off stops the timer and resets the phase. After
 * Dispose the timer is gone, IsDisposed turns true and Add throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obrovio
{
	public class XFlasher<T> : IEnumerable<T>, IDisposable
	{
		/// <summary>
		/// Each item maps to itself, so the dictionary works as a set keyed by T's equality.
		/// </summary>
		private readonly Dictionary<T, T> items;
		private Timer timer;
		/// <summary>
		/// The phase flipped by each tick. Clear and Enabled = false reset it, so no item reads as
		/// flashed until ticks resume.
		/// </summary>
		private bool flashIsActivated;
		/// <summary>
		/// The requested state, kept apart from timer.Enabled so Add and Remove restart the timer
		/// only when flashing was asked for.
		/// </summary>
		private bool enabled = true;

		public XFlasher()
		{
			items = new Dictionary<T, T>();
			timer = new Timer();
			timer.Interval = 800;
			timer.Tick += Timer_Tick;
		}

		~XFlasher()
		{
			Dispose(false);
		}

		public event EventHandler ColorsChanged;

		[DefaultValue(true)]
		[Description("Indicates whether flashing occurs or not.")]
		public bool Enabled
		{
			// Reads the timer rather than the requested flag. It therefore reports false while the
			// set is empty, even after being set to true, and false once disposed.
			get
			{
				if (timer == null)
				{
					return false;
				}

				return timer.Enabled;
			}
			set
			{
				if (timer == null)
				{
					return;
				}

				enabled = value;

				if (value)
				{
					// With no items the timer stays off; the next Add starts it.
					if (items.Count > 0)
					{
						timer.Enabled = true;
					}
				}
				else
				{
					timer.Enabled = false;
					flashIsActivated = false;
				}
			}
		}

		[DefaultValue(800)]
		[Description("Timer interval in milliseconds.")]
		public int Frequency
		{
			get
			{
				if (timer == null)
				{
					// -1 marks a disposed flasher.
					return -1;
				}

				return timer.Interval;
			}
			set
			{
				if (timer == null)
				{
					return;
				}

				timer.Interval = value;
			}
		}

		[Browsable(false)]
		public int Count
		{
			get
			{
				return items.Count;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsDisposed
		{
			get
			{
				return timer == null;
			}
		}

		public bool IsFlashed(T item)
		{
			return flashIsActivated && items.ContainsKey(item);
		}

		public void Add(T item)
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException("XFlasher");
			}

			if (item == null)
			{
				throw new ArgumentNullException();
			}

			if (items.ContainsKey(item)) return;
			items.Add(item, item);
			// If Enabled was set to false, adding keeps the timer stopped.
			timer.Enabled = enabled && items.Count > 0;
		}

		public void Clear()
		{
			if (timer != null)
			{
				timer.Stop();
			}

			items.Clear();
			flashIsActivated = false;
		}

		public bool Contains(T item)
		{
			return items.ContainsKey(item);
		}

		public bool Remove(T item)
		{
			if (items.Remove(item))
			{
				// Removing the last item stops the timer.
				timer.Enabled = enabled && items.Count > 0;
				return true;
			}

			return false;
		}

		public IEnumerator<T> GetEnumerator()
		{
			return items.Keys.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.Keys.GetEnumerator();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The finalizer passes false, so only an explicit Dispose releases the timer.
			if (disposing)
			{
				Clear();

				if (timer != null)
				{
					timer.Tick -= Timer_Tick;
					timer.Dispose();
					timer = null;
				}
			}
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			// At the default 800 ms, items read flashed for 800 ms, then unflashed for 800 ms, and
			// so on.
			flashIsActivated = !flashIsActivated;

			if (ColorsChanged != null)
			{
				ColorsChanged(this, EventArgs.Empty);
			}
		}
	}
}
