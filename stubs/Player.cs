// Stand-in for the media player that Alarm drives, which on Windows plays through the system's
// media device. There is no such device here, so this Player outputs no sound: it reads the
// opened file's length with TagLibSharp and reports the play position as if the file played.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Kinjite
{
	public delegate void PositionEventHandler(object sender, PositionChangedEventArgs e);

	public class PositionChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Milliseconds since play began, from 0 to Duration().
		/// </summary>
		public int newPosition;

		public PositionChangedEventArgs(int position)
		{
			newPosition = position;
		}
	}

	public class Player
	{
		public event PositionEventHandler PositionChanged;

		private Timer timer;
		private int length = -1;
		private bool repeat;
		private DateTime started;

		public Player()
		{
			timer = new Timer();
			timer.Interval = 50;
			timer.Tick += new EventHandler(timer_Tick);
		}

		/// <summary>
		/// A file that is missing or can't be read raises Win32Exception.
		/// </summary>
		public void Open(string path)
		{
			Close();
			try
			{
				length = (int)TagLib.File.Create(path).Properties.Duration.TotalMilliseconds;
			}
			catch (Exception ex)
			{
				throw new Win32Exception(2, path + ": " + ex.Message);
			}
		}

		/// <summary>
		/// With loop true the sound starts over at its end until Close; false stops at the end.
		/// </summary>
		public void Play(bool loop)
		{
			if (length < 0)
				throw new Win32Exception(6, "No sound is open.");
			repeat = loop;
			started = DateTime.Now;
			timer.Start();
		}

		public void Close()
		{
			timer.Stop();
			length = -1;
		}

		/// <summary>
		/// The opened file's length in milliseconds.
		/// </summary>
		public int Duration()
		{
			return length;
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			int position = (int)(DateTime.Now - started).TotalMilliseconds;
			if (position >= length)
			{
				position = length;
				if (repeat)
					started = DateTime.Now;
				else
					timer.Stop();
			}
			if (PositionChanged != null)
				PositionChanged(this, new PositionChangedEventArgs(position));
		}
	}
}
