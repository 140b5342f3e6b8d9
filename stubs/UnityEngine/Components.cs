// Stand-in for Unity's built-in components (UnityEngine): audio, animation, renderers, camera, canvas and 2D physics; they hold what is set on them, nothing is rendered, played or simulated.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void UnPause() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public sealed class Animator : Behaviour
	{
		// Stand-in only: the last state played and the last trigger set.
		public string LastPlayed { get; private set; }
		public string LastTrigger { get; private set; }
		public void Play(string stateName) { LastPlayed = stateName; }
		public void Play(string stateName, int layer, float normalizedTime) { LastPlayed = stateName; }
		public void SetTrigger(string name) { LastTrigger = name; }
	}

	public sealed class Animation : Behaviour
	{
		// Stand-in only: how many times Play was called.
		public int PlayCount { get; private set; }
		public bool Play() { PlayCount++; return true; }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
	}
	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}
	public sealed class MeshRenderer : Renderer { }

	public sealed class Canvas : Behaviour { }

	public sealed class Camera : Behaviour
	{
		// The scene's camera: the first active one, else one on a placeholder "Main Camera" object.
		public static Camera main
		{
			get
			{
				Camera cam = (Camera)Object.FindObjectOfType(typeof(Camera));
				return cam != null ? cam : GameObject.Find("Main Camera").GetComponent<Camera>();
			}
		}
		public float aspect { get; set; } = (float)Screen.width / Screen.height;
		public float orthographicSize { get; set; } = 5f;
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}

	public sealed class Rigidbody2D : Component
	{
		public float gravityScale { get; set; } = 1f;
		public Vector2 velocity { get; set; }
		public void AddForce(Vector2 force) { velocity += force; }
	}

	public class Collider2D : Behaviour { }

	public class Collision2D
	{
		public Collision2D(GameObject gameObject) { this.gameObject = gameObject; }
		public GameObject gameObject { get; private set; }
	}
}
