/*
 * Completion callback that releases the MediaPlayer as soon as its playback ends, freeing the
 * player after one play.
 */
using System;
using Android.Media;
using Android.Runtime;
using Java.Lang;
using Object = Java.Lang.Object;

namespace EvneRex
{
	public class MediaPlayerCompletionListener : Object, MediaPlayer.IOnCompletionListener
	{
		public void Dispose()
		{
		}

		public void OnCompletion(MediaPlayer mp)
		{
			mp.Release();
		}
	}
}
