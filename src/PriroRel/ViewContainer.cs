using Microsoft.Maui.Controls;

namespace PriroRel
{
	/// <summary>
	/// A view while it is animated. OnDestroy stops the animation and, unless bNeedBackParams is
	/// cleared, puts the view's opacity and position back, so a panel that is replaced mid-way is
	/// not left half faded or half moved.
	/// </summary>
	public class ViewContainer
	{
		public readonly View View;
		public bool bNeedBackParams = true;
		public bool IsDestroyed { get; private set; }

		public ViewContainer(View v)
		{
			View = v;
		}

		public void OnDestroy()
		{
			if (IsDestroyed)
				return;
			IsDestroyed = true;
			if (View == null)
				return;
			try
			{
				if (View.Handler != null)
					View.AbortAnimation(AnimationManagerForms.ANIMATION_NAME);
			}
			catch { }
			if (bNeedBackParams)
				AnimationManagerForms.RestoreParentViewAfterHide2(View);
		}
	}
}
