// Engine stand-in: cameras, input, GUI, GUI elements, assets, audio, animation and meshes, as the Unity 3
// engine has them. Nothing is rendered or heard: each keeps the state the scripts set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public int cullingMask = -1;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.objects)
				{
					if (go.activeSelf && go.tag == "MainCamera" && Engine.InScene(go))
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled) return c;
					}
				}
				return null;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }
		float HalfHeight(float depth) { return orthographic ? orthographicSize : depth * Mathf.Tan(0.5f * fieldOfView * Mathf.Deg2Rad); }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(local.z);
			if (h == 0) h = 1e-6f;
			return new Vector3((local.x / (h * aspect) + 1f) * 0.5f * Screen.width, (local.y / h + 1f) * 0.5f * Screen.height, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * h * aspect, (position.y / Screen.height * 2f - 1f) * h, position.z);
			return transform.position + transform.rotation * local;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic) return new Ray(near, transform.forward);
			return new Ray(near, near - transform.position);
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	/// <summary>
	/// The keys are numbered from 0 in the order listed, so their int values differ from Unity's,
	/// where for instance Backspace is 8 and A is 97, and most of the keys in Unity's enum are
	/// absent here.
	/// </summary>
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow, Mouse0, Mouse1, Mouse2
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	// What the player feeds in for the current frame.
	public static class Input
	{
		internal static Vector3 mouse;
		internal static bool held, down, up;
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static Touch[] touchList = new Touch[0];

		public static Vector3 mousePosition { get { return mouse; } }
		public static Touch[] touches { get { return touchList; } }
		// The project's one virtual button, Mouse0, is mouse button 0.
		public static bool GetButtonDown(string buttonName) { return buttonName == "Mouse0" && down; }
		public static bool GetButton(string buttonName) { return buttonName == "Mouse0" && held; }
		public static bool GetButtonUp(string buttonName) { return buttonName == "Mouse0" && up; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
	}

	public class GUISkin : Object { }
	public class Texture : Object
	{
		public int width = 1, height = 1;
	}
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Material() { }
		public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
	}
	public class Font : Object
	{
		public Material material = new Material();
	}
	public class TextAsset : Object
	{
		public string text;
		public TextAsset(string text) { this.text = text; }
	}
	public class AnimationClip : Object { }

	internal struct GuiControl
	{
		public string kind, text;
		public Rect rect;
		public Color color;
	}

	// Immediate mode: controls drawn in OnGUI are kept for the player's look and click.
	public static class GUI
	{
		internal static readonly List<GuiControl> drawn = new List<GuiControl>();
		public static GUISkin skin;
		public static Color color = Color.white;

		static void Draw(string kind, Rect r, string text)
		{
			drawn.Add(new GuiControl { kind = kind, rect = r, text = text, color = color });
		}
		public static bool Button(Rect position, string text)
		{
			Draw("Button", position, text);
			// Returns true on the frame the mouse goes down inside the rect, with the mouse y
			// flipped to GUI's top-down space; Unity's GUI.Button reports a click only when the
			// button is released.
			return Input.down && position.Contains(new Vector2(Input.mouse.x, Screen.height - Input.mouse.y));
		}
		public static void Label(Rect position, string text) { Draw("Label", position, text); }
		public static void Box(Rect position, string text) { Draw("Box", position, text); }
	}

	public static class Gizmos
	{
		public static Color color;
		/// <summary>
		/// Both methods do nothing here, whereas Unity draws the sphere and the ray in the Scene
		/// view.
		/// </summary>
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
	}

	public class GUIElement : Behaviour { }

	public class GUIText : GUIElement
	{
		public string text = "";
		public Font font;
		Material mat;
		public Material material
		{
			get { return mat ?? (mat = new Material(font != null ? font.material : new Material())); }
			set { mat = value; }
		}
	}

	public class GUITexture : GUIElement
	{
		public Texture texture;
	}

	public class AudioClip : Object
	{
		public float length;
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public int priority = 128;
		public bool loop;
		bool playing;
		float startedAt, playedBefore;

		public bool isPlaying
		{
			get
			{
				if (!playing || clip == null) return false;
				if (loop) return true;
				return playedBefore + Time.realtimeSinceStartup - startedAt < clip.length;
			}
		}
		public void Play()
		{
			if (!isPlaying) playedBefore = 0f;
			playing = true;
			startedAt = Time.realtimeSinceStartup;
		}
		public void Stop() { playing = false; playedBefore = 0f; }
		public void Pause()
		{
			if (!playing) return;
			playedBefore += Time.realtimeSinceStartup - startedAt;
			playing = false;
		}
		/// <summary>
		/// Does nothing here and leaves isPlaying as it was; Unity plays the clip once.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public WrapMode wrapMode;
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public string playing;

		public AnimationState this[string name] { get { states.TryGetValue(name, out AnimationState s); return s; } }
		public void AddClip(AnimationClip clip, string newName)
		{
			states[newName] = new AnimationState { name = newName, clip = clip };
		}
		public bool Play(string animation)
		{
			if (!states.ContainsKey(animation)) return false;
			// Only records the name: no clip is sampled and wrapMode is never read, unlike Unity,
			// which animates the object.
			playing = animation;
			return true;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Color[] colors = new Color[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public void Clear()
		{
			vertices = new Vector3[0];
			colors = new Color[0];
			uv = new Vector2[0];
			triangles = new int[0];
		}
	}

	public class MeshFilter : Component
	{
		Mesh m;
		public Mesh mesh { get { return m ?? (m = new Mesh()); } set { m = value; } }
	}
}
