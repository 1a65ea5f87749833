namespace BaseEngine;

/// <summary>3D layout parameter of the renderer; stored as an int in the ini and sent to the engine.</summary>
public enum E3DParam
{
	Unknow = 0
}
