namespace TALSALIA.Customization
{
	/// <summary>
	/// The "next" Turkmenistan IPTV build: the common Turkmenistan behaviour.
	/// </summary>
	class NextTurkmenistanIptvCustom : TurkmenistanBaseCustom
	{
	}
}
