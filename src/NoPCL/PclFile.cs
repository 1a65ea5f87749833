/*
 * File abstraction covering name lookup, whole-file text, line and byte reads and writes, appends,
 * stream opening, copy, move, delete, size, timestamp and attributes.
 */
using System;
using System.IO;
using System.Text;

namespace NoPCL;

public interface PclFile
{
	string GetLongFileName();
    string onlyWin32GetFileName();
    string GetShortFileName2();
    /// <summary>
    /// Encoding parameters default to null, leaving the choice to the implementation when none is
    /// passed.
    /// </summary>
    string[] ReadAllLines(Encoding encoding = null);
	string ReadAllText(Encoding encoding = null);
	void WriteAllTextUtf8(string text);
	void WriteAllLinesDefUtf8(string[] lines);
	void WriteAllLinesEnc(string[] lines, Encoding encoding = null);
	void WriteAllTextEnc(string lines, Encoding encoding = null);
	void WriteAllBytes(byte[] data);
	byte[] ReadAllBytes();
	void AppendUtfText(string text);
	bool IsExists();
	void DeleteFile();
	/// <summary>
	/// Three stream openers differ in whether the file must already exist, may be created, or is
	/// created.
	/// </summary>
	Stream OpenExistsStreamForRead();
	Stream OpenOrCreateStreamForWrite();
	Stream CreateStreamForWrite();
	void AfterCloseLastStream();
	void CopyTo(PclFile dest);
	void MoveTo(PclFile dest);
	long GetFileSize();
	DateTime GetWriteDateTime();
	/// <summary>
	/// Opens a sibling file by name in this file's folder.
	/// </summary>
	PclFile OpenOtherFileInSameFodler(string name);
	void ClearReadOnlyAttributes();
}
