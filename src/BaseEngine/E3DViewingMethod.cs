namespace BaseEngine;

/// <summary>How 3D video is shown; stored as an int in the ini and sent to the engine.</summary>
public enum E3DViewingMethod
{
	E3DVVM_Source = 0
}
