// Stand-in for the Unity engine (UnityEngine): what a coroutine may yield; the stand-in's frame loop
// (Engine) resumes it when the wait is over.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal float waitUntil = -1f;
		internal Coroutine waitFor;
		internal AsyncOperation waitOperation;
		internal WWW waitWww;
		internal int frame;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
