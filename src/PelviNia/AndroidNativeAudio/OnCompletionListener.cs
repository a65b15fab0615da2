/*
 * Lets Android call back into C# when a media player finishes, passing that player's audio session
 * ID to the supplied callback.
 */
using UnityEngine;

namespace PelviNia.AndroidNativeAudio
{
	public class OnCompletionListener : AndroidJavaProxy
	{
		public System.Action<int> Callback;



		// constructor
		public OnCompletionListener(System.Action<int> callback) : base("android.media.MediaPlayer$OnCompletionListener")
		{
			Callback = callback;
		}



		// callback
		void onCompletion(AndroidJavaObject mediaPlayer)
		{
			Callback(mediaPlayer.Call<int>("getAudioSessionId"));
		}
	}
}
