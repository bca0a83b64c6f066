using System;

namespace Obrovio;

/// <summary>
/// Handles one received message; responseData is written back unless null, and a false result
/// stops the server from reading further requests.
/// </summary>
public delegate bool DataReceivedDel(byte[] requestData, out byte[] responseData);

/// <summary>
/// Reports a pipe error; critical is true when the pipe stopped serving.
/// </summary>
public delegate void ExceptionDel(string pipeName, string location, Exception ex, bool critical);
