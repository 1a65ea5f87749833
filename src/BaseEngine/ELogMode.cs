namespace BaseEngine;

/// <summary>Log level; stored as an int in the ini (Debug/Logs) and in the option combo box order.</summary>
public enum ELogMode
{
	Disabled = 0,
	No = Disabled,
	Enabled = 1,
	Brief = Enabled,
	Verbose = 2
}
