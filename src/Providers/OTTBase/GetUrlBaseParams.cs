using System;
using BaseEngine;
using BaseTypes;

namespace Providers.OTTBase
{
	/// <summary>
	/// What a source needs to give the stream URL of a channel: the channel as stored, a copy to
	/// fill in, the archive start time (MinValue for live) and the playback way.
	/// </summary>
	public class GetUrlBaseParams
	{
		public GraphID GraphID;
		public Channel OriginalChannel;
		public Channel CopyOfChannel;
		public DateTime UtcStartTime;
		public EPlayerWay PlayerWay;
		public TALSALIA.Engines.SetChannelParams.ECondition Condition;
		public TimeSpan FilePosition;

		public GetUrlBaseParams(GraphID graphID, Channel original, Channel copy, DateTime utcStartTime, EPlayerWay way)
		{
			GraphID = graphID;
			OriginalChannel = original;
			CopyOfChannel = copy;
			UtcStartTime = utcStartTime;
			PlayerWay = way;
		}
	}
}
