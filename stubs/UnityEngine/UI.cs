// Stand-in for Unity's UI (UnityEngine.UI) and its events: values and clicks, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke() { foreach(var l in listeners.ToArray()) l(); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
		public int fontSize = 14;
		public float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach(var line in (text ?? string.Empty).Split('\n')) longest = Math.Max(longest, line.Length);
				// This is an estimate of 0.6 font size per character of the longest line, whereas
				// Unity measures the font's actual glyphs.
				return longest * fontSize * 0.6f;
			}
		}
	}

	public class Button : Behaviour
	{
		public class ButtonClickedEvent : UnityEvent { }
		public bool interactable = true;
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		// listeners added at run time are not copied by Instantiate
		internal override Component Copy()
		{
			var b = (Button)base.Copy();
			b.onClick = new ButtonClickedEvent();
			return b;
		}
	}

	public class Slider : Behaviour
	{
		public float value;
	}

	public class GridLayoutGroup : Behaviour
	{
		public Vector2 cellSize;
	}
}
