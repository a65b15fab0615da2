/*
 * Lets Android report a finished SoundPool sample load to C#, passing only the sample ID to the
 * callback and ignoring the load status.
 */
using UnityEngine;

namespace PelviNia.AndroidNativeAudio
{
	public class OnLoadCompleteListener : AndroidJavaProxy
	{
		public System.Action<int> Callback;



		// constructor
		public OnLoadCompleteListener(System.Action<int> callback) : base("android.media.SoundPool$OnLoadCompleteListener")
		{
			Callback = callback;
		}



		// callback
		void onLoadComplete(AndroidJavaObject soundPool, int sampleId, int status)
		{
			Callback(sampleId);
		}
	}
}
