/*
 * Holds a native Android media player handle with its ID and playback flags. The constructor
 * stores the given handle, ID and background flag, and it clears both pause-tracking flags.
 */
using UnityEngine;

namespace PelviNia.AndroidNativeAudio
{
	public class AndroidMediaPlayer
	{
		public AndroidJavaObject AndroidJavaObject;               // a handle to the Android object
		public int ID;
		public bool PlayInBackground;
		public bool IsAllPaused;
		public bool WasPlaying;


		// constructor
		public AndroidMediaPlayer(AndroidJavaObject androidJavaObject, int id, bool playInBackground)
		{
			AndroidJavaObject = androidJavaObject;
			ID = id;
			PlayInBackground = playInBackground;
			IsAllPaused = false;
			WasPlaying = false;
		}
	}
}
