// Stand-in for the Unity engine (UnityEngine): rendering, cameras, physics, animation and particles.
// Nothing is drawn or simulated here: these keep the values they are given and do nothing else.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public void SetFloat(string name, float value) { }
	}

	public class Texture : Object { }

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class Animation : Behaviour
	{
		public bool isPlaying { get { return false; } }
		public bool IsPlaying(string name) { return false; }
		public void Rewind() { }
		/// <summary>
		/// Nothing is ever played, so both Play overloads give false and isPlaying stays false,
		/// while Unity starts the clip and gives true when it can.
		/// </summary>
		public bool Play() { return false; }
		public bool Play(string animation) { return false; }
		public void Stop() { }
	}

	public class ParticleEmitter : Component
	{
		public bool enabled = true;
		public bool emit;
		public void ClearParticles() { }
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// Any enabled Camera is returned, whether or not it is tagged as the main one, while Unity
		/// returns the first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
		public float orthographicSize = 1f;
		public int cullingMask = -1;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		/// <summary>Viewport (0..1) to world, for an orthographic camera at its own position.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			return transform.position + new Vector3((p.x - 0.5f) * 2f * orthographicSize * aspect, (p.y - 0.5f) * 2f * orthographicSize, p.z);
		}
		/// <summary>
		/// The screen position is not mapped through the camera as Unity does: its x and y become
		/// the ray's origin at z -10.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(new Vector3(position.x, position.y, -10f)); }
	}
}

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(System.Type type)
		{
			var o = (ScriptableObject)System.Activator.CreateInstance(type, true);
			Engine.Call(o, "Awake", null);
			Engine.Call(o, "OnEnable", null);
			return o;
		}
	}
	public class MeshRenderer : Renderer { }
	public class ParticleRenderer : Renderer { }
	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	/// <summary>A curve of straight pieces between its keys.</summary>
	public class AnimationCurve
	{
		readonly float[] times, values;
		AnimationCurve(float[] times, float[] values) { this.times = times; this.values = values; }
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new[] { timeStart, timeEnd }, new[] { valueStart, valueEnd });
		}
		public float Evaluate(float time)
		{
			if (time <= times[0]) return values[0];
			for (int i = 1; i < times.Length; i++)
				if (time <= times[i]) return Mathf.Lerp(values[i - 1], values[i], Mathf.InverseLerp(times[i - 1], times[i], time));
			return values[values.Length - 1];
		}
	}

	// Android's Java objects: nothing of Java runs here; calls do nothing and answer defaults.
	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return Answer<T>(); }
		public T GetStatic<T>(string fieldName) { return Answer<T>(); }
		static T Answer<T>()
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.lang.Object");
			return default(T);
		}
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
	public class AndroidJavaProxy
	{
		public AndroidJavaProxy(string javaInterface) { }
	}
	public delegate void AndroidJavaRunnable();
}
