/*
 * Event data for tab pages: a plain class for clicks and a cancelable one for close-button clicks.
 * Each carries the XTabPage and the MouseEventArgs exactly as passed to its constructor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obrovio
{
	public class XTabClickEventArgs : EventArgs
	{
		private readonly XTabPage tabPage;
		private readonly MouseEventArgs eventArgs;

		public XTabClickEventArgs(XTabPage tabPage, MouseEventArgs eventArgs)
		{
			this.tabPage = tabPage;
			this.eventArgs = eventArgs;
		}

		public XTabPage TabPage
		{
			get
			{
				return tabPage;
			}
		}

		public MouseEventArgs EventArgs
		{
			get
			{
				return eventArgs;
			}
		}
	}

	/// <summary>
	/// Handlers can set the inherited Cancel flag.
	/// </summary>
	public class XTabCloseButtonClickCancelEventArgs : CancelEventArgs
	{
		private readonly XTabPage tabPage;
		private readonly MouseEventArgs eventArgs;

		public XTabCloseButtonClickCancelEventArgs(XTabPage tabPage, MouseEventArgs eventArgs)
		{
			this.tabPage = tabPage;
			this.eventArgs = eventArgs;
		}

		public XTabPage TabPage
		{
			get
			{
				return tabPage;
			}
		}

		public MouseEventArgs EventArgs
		{
			get
			{
				return eventArgs;
			}
		}
	}
}
