using BaseEngine;

namespace TALSALIA.Engines
{
	/// <summary>
	/// The playback engine that Main created last (Main.Engines) and its type.
	/// </summary>
	public class CpcEngines
	{
		/// <summary>
		/// Log levels from which the LibVLC engine logs too (compared with CpcEnginesOptions.LogEnabled).
		/// </summary>
		public static class ELogLevel
		{
			public const ELogMode LibVlcNormal = ELogMode.Enabled;
			public const ELogMode LibVlcVerbose = ELogMode.Verbose;
		}

		IBaseEngine _Current;
		EPlaybackEngineType _Type = EPlaybackEngineType.None;

		public IBaseEngine Current => _Current;
		public EPlaybackEngineType CurrentType => _Type;

		internal void Set(IBaseEngine e, EPlaybackEngineType type)
		{
			_Current = e;
			_Type = e == null ? EPlaybackEngineType.None : type;
		}

		/// <summary>
		/// One engine serves every graph, so the engine holding the graph is the current one.
		/// </summary>
		public IBaseEngine GetEngineByIDOrCurrent(GraphID id)
		{
			return _Current;
		}

		public void OnSelectGraph(GraphID id)
		{
			if (_Current != null)
				_Current.OnSelectGraph(id);
		}

		public void OnCloseGraph(GraphID id)
		{
			if (_Current != null)
				_Current.OnCloseGraph(id);
		}
	}
}
