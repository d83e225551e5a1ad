// Stand-in for the Unity engine (UnityEngine): the screen, the machine's figures and the cursor of
// a desktop that is not there. They keep the values they are given.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 96f;
		public static bool fullScreen = true;
		public static bool showCursor = true;
		public static Resolution currentResolution { get { return new Resolution { width = width }; } }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// These are fixed figures, while Unity reports the figures of the device the game runs on.
		/// </summary>
		public static int systemMemorySize { get { return 4096; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static int graphicsPixelFillrate { get { return 2000; } }
	}

	public enum CursorMode { Auto, ForceSoftware }

	public static class Cursor
	{
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { }
	}

	public static class AudioListener
	{
		public static bool pause;
		public static float volume = 1f;
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class Physics
	{
		/// <summary>The nearest enabled collider whose box the ray passes through, by its x and y.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, float.MaxValue, -1); }
		/// <summary>
		/// Only BoxColliders are tested, and the hit records just the collider, while Unity tests
		/// every kind of collider and also fills in the hit's point and distance.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit();
			float best = float.MaxValue;
			foreach (BoxCollider c in Object.FindObjectsOfType<BoxCollider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 center = c.transform.TransformPoint(c.center);
				Vector3 half = Vector3.Scale(c.transform.lossyScale, c.size) * 0.5f;
				if (System.Math.Abs(ray.origin.x - center.x) > System.Math.Abs(half.x) || System.Math.Abs(ray.origin.y - center.y) > System.Math.Abs(half.y)) continue;
				float distance = center.z - ray.origin.z;
				if (distance < 0 || distance >= best || distance > maxDistance) continue;
				best = distance;
				hit = new RaycastHit { collider = c };
			}
			return hit.collider != null;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}
