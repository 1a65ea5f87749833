namespace BaseEngine;

/// <summary>How the video is shown over several displays; stored as an int in the ini and sent to the engine.</summary>
public enum EMultiDisplayMode
{
	None = 0
}
