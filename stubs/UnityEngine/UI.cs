// Stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events): the widgets the Ahorcado scenes hold.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;

		/// <summary>
		/// Sets the alpha at once and ignores duration and ignoreTimeScale; Unity fades the
		/// renderer over the duration without changing color.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color.a = alpha; }
	}

	public struct ColorBlock { }

	public class Button : Behaviour
	{
		public class ButtonClickedEvent : UnityEvent { }

		public bool interactable = true;
		public ColorBlock colors;
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class InputField : Behaviour
	{
		public class SubmitEvent : UnityEvent<string> { }

		public string text = "";
		public SubmitEvent onEndEdit = new SubmitEvent();
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		readonly List<UnityAction> oyentes = new List<UnityAction>();

		public void AddListener(UnityAction call) { oyentes.Add(call); }

		public void Invoke() { foreach (UnityAction a in oyentes.ToArray()) a(); }
	}

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> oyentes = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { oyentes.Add(call); }

		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in oyentes.ToArray()) a(arg0); }
	}
}
