// Stand-in for Unity's UI components: plain data, and a Button whose onClick listeners the host's UI click invokes.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = string.Empty;
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
	}

	public class Slider : Behaviour
	{
		public float maxValue = 1;
		/// <summary>
		/// Unity's Slider clamps value to its range, but this field takes any value.
		/// </summary>
		public float value;
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent
		{
			private readonly List<Action> calls = new List<Action>();

			public void AddListener(Action call)
			{
				calls.Add(call);
			}

			public void Invoke()
			{
				foreach (Action call in calls.ToArray())
				{
					call();
				}
			}
		}
	}
}
