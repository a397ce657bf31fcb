// Stand-in for the Unity engine, used to run the game outside Unity.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine {
	public class GUIStyleState {
		public Texture2D background;
		public Color textColor;
	}

	public class GUIStyle {
		public GUIStyleState normal = new();
		public int fontSize;

		public GUIStyle(GUIStyle other) {
			if (other == null) return;
			fontSize = other.fontSize;
			normal = new() { background = other.normal.background, textColor = other.normal.textColor };
		}
	}

	public class GUISkin {
		public GUIStyle box = new(null);
	}

	public static class GUI {
		public static GUISkin skin = new();
		/// <summary>
		/// Draws nothing and ignores position and style. It only records the text for the screen
		/// dump, unlike Unity, which draws a box.
		/// </summary>
		public static void Box(Rect position, string text, GUIStyle style) => Host.guiLabels.Add(text);
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		List<UnityAction> calls = new();
		public void AddListener(UnityAction call) => calls.Add(call);
		public void RemoveListener(UnityAction call) => calls.Remove(call);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke() { foreach (var c in calls.ToArray()) c(); }
	}
}

namespace UnityEngine.UI {
	public class Graphic : Behaviour {
		public Color color = Color.white;
		public RectTransform rectTransform => (RectTransform)transform;
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class Image : Graphic {
		public Sprite sprite;
	}

	public class Button : Behaviour {
		public UnityEvent onClick = new();
		public bool interactable = true;
	}

	public class Slider : Behaviour {
		public float value, maxValue;
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static void LoadScene(int sceneBuildIndex) {
			if (Host.inFrame) Host.pending = sceneBuildIndex;
			else Host.Load(sceneBuildIndex);
		}
	}
}
