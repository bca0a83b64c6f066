/*
 * Cancelable event data carrying the XScrollButton given at construction; handlers can set the
 * inherited Cancel flag.
 */
using System;
using System.ComponentModel;

namespace Obrovio
{
	[Serializable]
	public class XScrollButtonCancelEventArgs : CancelEventArgs
	{
		private readonly XScrollButton button;

		public XScrollButtonCancelEventArgs( XScrollButton button)
		{
			this.button = button;
		}

		public XScrollButton Button
		{
			get
			{
				return button;
			}
		}
	}
}
