using System.Collections.Generic;

namespace UIC.UIElementModels.TopButtons
{
	/// <summary>
	/// Several copies of one button (header, caption panel, OSD toolbar) share a dispatcher: the
	/// newest living copy is the active one and is told so; which copy shows stays with the layouts
	/// (bUsedOtherButton) and the button's own rules.
	/// </summary>
	public class TopButtonDispacher
	{
		readonly List<TopButtonBase> _Buttons = new List<TopButtonBase>();

		public TopButtonBase Active => _Buttons.Count == 0 ? null : _Buttons[_Buttons.Count - 1];

		public void Attach(TopButtonBase b)
		{
			_Buttons.Remove(b);
			_Buttons.Add(b);
			// The new copy is still being built: only the others are told.
			Update(b);
		}

		public void Detach(TopButtonBase b)
		{
			if (_Buttons.Remove(b))
				Update();
		}

		void Update(TopButtonBase building = null)
		{
			var active = Active;
			foreach (var b in _Buttons.ToArray())
			{
				if (b != building)
					b.OnDispacherActiveChanged(b == active);
			}
		}
	}
}
