/*
 * Platform abstraction that hands out timers, threads, web clients, file streams, string encoding
 * and MD5 helpers, and folder and file objects, so shared code can reach platform services through
 * a single interface.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;

namespace NoPCL;

public interface INoPCL
{
	/// <summary>
	/// delayAfterMS defaults to 0; the returned Timer is what the other Timer_ methods take.
	/// </summary>
	Timer Timer_Create(int intervalMS, SimpleEventHandler proc, int delayAfterMS = 0);
	void Timer_Destroy(Timer timer);
	void Timer_ChangeInterval(Timer timer, int intervalMS);
	void Timer_Start(Timer timer);
	void Timer_Stop(Timer timer);

	/// <summary>
	/// Creates a thread that will run proc; starting it is a separate Thread_Start call.
	/// </summary>
	Thread Thread_Create(SimpleEventHandler proc, string name, bool lowPriority);
	void Thread_WaitForFinish(Thread thread, TimeSpan delay);
	void Thread_Start(Thread thread);
	bool Thread_IsAlive(Thread thread);
	void Thread_Destroy(Thread thread);

	MyWebClient WebClient_Create();
	void WebClient_Destroy(MyWebClient client);

	MyFileStream FileStream_Create(string filename, bool openForRead);

	/// <summary>
	/// Returns the digest as a byte array; MD5 digests are 16 bytes.
	/// </summary>
	byte[] Crypt_ComputeMD5(string s);
	byte[] Crypt_EncodeString2Bytes(string s);
	string Crypt_EncodeString(string s);
	string Crypt_DecodeStringFromBytes(byte[] buffer);
	string Crypt_DecodeString(string s);

	PclFolder Folder_Empty();
	PclFolder Folder_FromPath(string path);
	PclFolder Folder_FromPath4Imp(string path);

	PclFile File_GetTempFile();
	PclFile File_FromUri(string fname);
	/// <summary>
	/// Returns a non-generic IComparer for case-insensitive comparison.
	/// </summary>
	IComparer GetCaseInsensitiveComparer();
}
