/*
 * Forwards Unity's application pause and resume state to ANAMusic.
 */
using UnityEngine;

namespace PelviNia.AndroidNativeAudio
{
	public class ANAMusicBackgroundPause : MonoBehaviour
	{
		private void OnApplicationPause (bool isPaused)
		{
			ANAMusic.OnApplicationPause(isPaused);
		}
	}
}
