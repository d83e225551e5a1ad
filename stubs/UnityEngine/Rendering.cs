// Stand-in for the Unity engine (UnityEngine): rendering, cameras, physics, animation and particles.
// Nothing is drawn or simulated here: these keep the values they are given and do nothing else.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		public Material sharedMaterial;
		public Bounds bounds;
		public int sortingOrder;
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public Bounds bounds;
	}

	public class Rigidbody : Component { }

	public class Animation : Behaviour
	{
		public bool isPlaying { get { return false; } }
		public bool Play() { return false; }
		public bool Play(string animation) { return false; }
		public void Stop() { }
	}

	public class ParticleEmitter : Component
	{
		public bool emit;
		public void Emit() { }
		public void ClearParticles() { }
	}

	public class Camera : Behaviour
	{
		public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
		public float orthographicSize = 1f;
		public bool orthographic = true;
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(new Vector3(position.x, position.y, -10f), Vector3.forward); }
	}
}
