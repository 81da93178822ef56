/*
 * Holds one request's error details, plus OnRetry and OnClose actions the caller invokes to resume
 * or end the wait.
 */
using System;
using UnityEngine;
using SolteDor.Core;

namespace SolteDor.Core {
/// <summary>
/// APIエラー情報
/// </summary>
[Serializable]
public class ApiErrorInfo
{
	public VCHttpWebRequest.ErrorStatus errorStatus;
	public int retryCount;
	public int code;
	public string message;
	public Exception exception;
	public Action OnRetry;
  public Action OnClose;
}
}
