// Stand-in for the Unity engine (UnityEngine): audio. Nothing is heard: a source keeps its clip,
// volume and play state.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		float sourceVolume = 1f;
		public AudioClip clip;
		/// <summary>From 0 to 1; the engine clamps what it is given.</summary>
		public float volume { get { return sourceVolume; } set { sourceVolume = Mathf.Clamp01(value); } }
		public float time;
		public bool loop;
		public bool mute;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
	}
}
