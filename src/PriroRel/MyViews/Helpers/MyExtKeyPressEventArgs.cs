namespace PriroRel.MyViews.Helpers
{
	/// <summary>
	/// A key that reached a text entry; a handler sets Handled to stop the entry from using it.
	/// </summary>
	public class MyExtKeyPressEventArgs : System.EventArgs
	{
		public UIC.Helpers.UICKeyEventArgs UicArgs;
		public bool Handled;
	}
}
