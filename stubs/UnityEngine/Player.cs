// Engine stand-in: the player, the engine's own loop that a device runs. It takes the level builders,
// loads level 0 and runs frames as the commands typed on standard input ask (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
	public static class Player
	{
		const float frameTime = 1f / 60f;
		static Action[] levels;
		static float fixedAccum;
		static List<GuiControl> lastDrawn = new List<GuiControl>();
		static bool touching;
		static Vector2 lastTouch;

		// Registers an asset that Resources.Load finds under the path; a GameObject leaves the scene as a prefab.
		public static void AddResource(string path, Object asset)
		{
			if (asset is GameObject go) MakeAsset(go);
			Resources.assets[path] = asset;
		}

		static void MakeAsset(GameObject go)
		{
			go.isAsset = true;
			Engine.objects.Remove(go);
			foreach (Component c in go.components) if (c is MonoBehaviour b) Engine.behaviours.Remove(b);
			foreach (Transform child in go.transform.children) MakeAsset(child.gameObject);
		}

		public static int Run(string[] args, params Action[] levelBuilders)
		{
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			levels = levelBuilders;
			if (Array.IndexOf(args, "--iphone") >= 0) Application.platform = RuntimePlatform.IPhonePlayer;
			Engine.BuildLevel(levels[0], 0);
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				if (line == "quit") break;
				Execute(line);
			}
			Console.Out.Flush();
			return Engine.exceptionPrinted ? 1 : 0;
		}

		static void Execute(string line)
		{
			int sp = line.IndexOf(' ');
			string cmd = sp < 0 ? line : line.Substring(0, sp);
			string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
			string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			switch (cmd)
			{
				case "wait":
					int frames = (int)Math.Round(float.Parse(rest, CultureInfo.InvariantCulture) / frameTime);
					for (int i = 0; i < frames; i++) Frame();
					break;
				case "click":
					if (Resolve(rest, out Vector2 p)) Drag(() => p, () => p, 0);
					break;
				case "slice":
					GameObject target = FindObject(rest);
					if (!Resolve(rest, out Vector2 fixedPoint)) break;
					Func<Vector2> centre = () => target != null && target.activeSelf && !target.destroyed ? ScreenPoint(target) : fixedPoint;
					Drag(() => centre() - new Vector2(90f, 0f), () => centre() + new Vector2(90f, 0f), 9);
					break;
				case "drag":
					Vector2 a = new Vector2(F(parts[0]), F(parts[1])), b = new Vector2(F(parts[2]), F(parts[3]));
					Drag(() => a, () => b, Math.Max(1, (int)Math.Round(F(parts[4]) / frameTime)));
					break;
				case "key":
					Input.keysDown.Add((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
					Frame();
					Input.keysDown.Clear();
					break;
				case "send":
					GameObject go = GameObject.Find(parts[0]);
					if (go == null) { Console.WriteLine("no object " + parts[0]); break; }
					// the native side always sends a string, empty when there is none
					string arg = parts.Length > 2 ? string.Join(" ", parts, 2, parts.Length - 2) : "";
					Engine.SendMessage(go, parts[1], arg, SendMessageOptions.RequireReceiver, true);
					break;
				case "look":
					Look();
					break;
				default:
					Console.WriteLine("unknown command " + cmd);
					break;
			}
		}

		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		// Presses at from(), moves to to() over the given frames, releases there.
		static void Drag(Func<Vector2> from, Func<Vector2> to, int moveFrames)
		{
			Press(from(), TouchPhase.Began, true, false);
			Frame();
			for (int i = 1; i <= moveFrames; i++)
			{
				Press(Vector2.Lerp(from(), to(), (float)i / moveFrames), TouchPhase.Moved, false, false);
				Frame();
			}
			Press(to(), TouchPhase.Ended, false, true);
			Frame();
			Input.down = Input.up = Input.held = false;
			Input.touchList = new Touch[0];
			touching = false;
		}

		static void Press(Vector2 p, TouchPhase phase, bool down, bool up)
		{
			Vector2 delta = touching ? p - lastTouch : Vector2.zero;
			if (phase == TouchPhase.Moved && delta.sqrMagnitude == 0f) phase = TouchPhase.Stationary;
			Input.mouse = new Vector3(p.x, p.y, 0f);
			Input.down = down;
			Input.up = up;
			Input.held = !up;
			if (Application.platform == RuntimePlatform.IPhonePlayer)
				Input.touchList = new Touch[] { new Touch { fingerId = 0, position = p, deltaPosition = delta, deltaTime = frameTime, tapCount = 1, phase = phase } };
			touching = true;
			lastTouch = p;
		}

		static void Frame()
		{
			Time.frameCount++;
			// Real time advances by exactly a sixtieth of a second each frame, however long the
			// frame took to run. Unity reads the real clock for realtimeSinceStartup and measures
			// deltaTime from it.
			Time.realtimeSinceStartup += frameTime;
			Time.deltaTime = frameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Engine.RunStarts();
			fixedAccum += Time.deltaTime;
			// Nothing limits how many fixed steps run in one frame here. Unity caps the time fed
			// to them at Time.maximumDeltaTime.
			while (fixedAccum >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedAccum -= Time.fixedDeltaTime;
				Engine.Each("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			Engine.RunStarts();
			Engine.Each("Update");
			Engine.RunCoroutines();
			Engine.RunInvokes();
			Engine.Each("LateUpdate");
			GUI.drawn.Clear();
			GUI.color = Color.white;
			Engine.Each("OnGUI");
			lastDrawn = new List<GuiControl>(GUI.drawn);
			Engine.DestroyPending();
			if (Application.levelToLoad >= 0)
			{
				int level = Application.levelToLoad;
				Application.levelToLoad = -1;
				Application.loadedLevel = level;
				Engine.BuildLevel(levels[level], level);
			}
			Input.down = Input.up = false;
		}

		static GameObject FindObject(string name)
		{
			GameObject any = null;
			foreach (GameObject go in Engine.objects)
			{
				if (!go.activeSelf || go.name != name || !Engine.InScene(go)) continue;
				if (go.GetComponent<Collider>() != null) return go;
				if (any == null) any = go;
			}
			return any;
		}

		static Camera CameraFor(int layer)
		{
			foreach (GameObject go in Engine.objects)
			{
				Camera c = go.activeSelf ? go.GetComponent<Camera>() : null;
				if (c != null && c.enabled && (c.cullingMask & (1 << layer)) != 0) return c;
			}
			return Camera.main;
		}

		static Vector2 ScreenPoint(GameObject go)
		{
			Vector3 s = CameraFor(go.layer).WorldToScreenPoint(go.transform.position);
			return new Vector2(s.x, s.y);
		}

		static bool Resolve(string target, out Vector2 p)
		{
			string[] xy = target.Split(' ');
			if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
				&& float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
			{
				p = new Vector2(x, y);
				return true;
			}
			GameObject go = FindObject(target);
			if (go != null)
			{
				p = ScreenPoint(go);
				return true;
			}
			foreach (GuiControl c in lastDrawn)
			{
				if (c.text != target) continue;
				p = new Vector2(c.rect.x + 0.5f * c.rect.width, Screen.height - (c.rect.y + 0.5f * c.rect.height));
				return true;
			}
			Console.WriteLine("no target " + target);
			p = Vector2.zero;
			return false;
		}

		static string Quote(string s) { return "\"" + (s ?? "").Replace("\n", "\\n") + "\""; }

		static void Look()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GuiControl c in lastDrawn)
			{
				sb.AppendFormat("gui {0} {1} at {2:0},{3:0} {4:0},{5:0}", c.kind, Quote(c.text), c.rect.x, c.rect.y, c.rect.width, c.rect.height);
				if (c.color != Color.white) sb.Append(" color " + c.color);
				sb.AppendLine();
			}
			foreach (GameObject go in Engine.objects)
			{
				if (!go.activeSelf || !Engine.InScene(go)) continue;
				GUIText t = go.GetComponent<GUIText>();
				if (t != null && t.enabled)
				{
					Vector3 pos = go.transform.position;
					sb.AppendFormat("text {0} at {1:0.00},{2:0.00}", Quote(t.text), pos.x, pos.y);
					if (t.material.color != Color.white) sb.Append(" color " + t.material.color);
					sb.AppendLine();
				}
			}
			foreach (GameObject go in Engine.objects)
			{
				if (!go.activeSelf || !Engine.InScene(go)) continue;
				Collider col = go.GetComponent<Collider>();
				if (col == null || !col.enabled) continue;
				Vector2 p = ScreenPoint(go);
				sb.AppendFormat("object {0} layer {1} at {2:0},{3:0}", go.name, go.layer, p.x, p.y).AppendLine();
			}
			Console.Write(sb.ToString());
		}
	}
}
