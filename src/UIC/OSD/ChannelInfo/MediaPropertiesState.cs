using BaseEngine;

namespace UIC.OSD.ChannelInfo
{
	/// <summary>
	/// Media properties (codecs, sizes, streams) of the current graph as the engine reports them;
	/// tells its subscribers when they change. Dispose with OnDestroy.
	/// </summary>
	public class MediaPropertiesState
	{
		public delegate void MediaPropertiesChangedHandler(MediaProperties mp);
		public event MediaPropertiesChangedHandler MediaPropertiesChanged;

		MediaProperties _Last;

		public MediaPropertiesState()
		{
			TALSALIA.Engines.StaticEngineEvents.MediaPropertiesChanged += OnEngineMediaProperties;
		}

		public void OnDestroy()
		{
			TALSALIA.Engines.StaticEngineEvents.MediaPropertiesChanged -= OnEngineMediaProperties;
		}

		void OnEngineMediaProperties(GraphID graphID, MediaProperties mp)
		{
			if (!TALSALIA.Engines.Main.IsCurrentGraphID(graphID))
				return;
			_Last = mp;
			MediaPropertiesChanged?.Invoke(mp);
		}

		/// <summary>A new channel starts without properties until the engine reports them.</summary>
		public void Reset()
		{
			_Last = null;
		}

		public MediaProperties GetMediaInfo()
		{
			return _Last ?? TALSALIA.Engines.Main.CurrentGraph_GetMediaInfo();
		}
	}
}
