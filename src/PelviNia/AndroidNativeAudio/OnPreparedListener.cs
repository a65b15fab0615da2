/*
 * Lets Android report that a media player is prepared, passing that player's audio session ID to
 * the supplied callback.
 */
using UnityEngine;

namespace PelviNia.AndroidNativeAudio
{
	public class OnPreparedListener : AndroidJavaProxy
	{
		public System.Action<int> Callback;



		// OnPreparedListener
		public OnPreparedListener(System.Action<int> callback) : base("android.media.MediaPlayer$OnPreparedListener")
		{
			Callback = callback;
		}



		// callback
		void onPrepared(AndroidJavaObject mediaPlayer)
		{
			Callback(mediaPlayer.Call<int>("getAudioSessionId"));
		}
	}
}
