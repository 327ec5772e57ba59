/*
 * Wraps UnityWebRequest so that one component sends a single GET or POST at a time and keeps the
 * last successful response for reading. Get and Post build the request, add optional Basic
 * authorization and a JSON content type, and start SendCoroutine. SendCoroutine stores a
 * successful request in lastRequest or turns a failure into the Error string, then calls
 * onComplete with this instance. Text and Bytes read lastRequest, so they only hold data after a
 * successful send, until the next send or Cancel.
 */
using System.Collections;
using System.Text;
using FullSerializer;
using UnityEngine;
using UnityEngine.Networking;

public class WebInterface : MonoBehaviour
{
	/// <summary>
	/// Keeps the last successful request so Text and Bytes can read it; it is disposed when the
	/// next send starts or on Cancel.
	/// </summary>
	private UnityWebRequest lastRequest;
	private UnityWebRequest pendingRequest;
	/// <summary>
	/// True for the whole send; while it is set, Get and Post log an error and return null.
	/// </summary>
	private bool inProgress;

	public enum Authentication
	{
		None = 0,
		Matchmaker = 1,
		/// <summary>
		/// Avatar and PlayerStats take the implicit values 2 and 3, following Matchmaker's explicit
		/// 1.
		/// </summary>
		Avatar,
		PlayerStats
	}

	public enum DataType
	{
		Unspecified = 0,
		Json
	}

	public string Text
	{
		get
		{
			// Returns an empty string rather than null when no successful response is held.
			return lastRequest != null ? lastRequest.downloadHandler.text : string.Empty;
		}
	}

	public byte[] Bytes
	{
		get
		{
			return lastRequest != null ? lastRequest.downloadHandler.data : null;
		}
	}

	public string Error { get; private set; }

	public bool IsError
	{
		get
		{
			return !string.IsNullOrEmpty(Error);
		}
	}

	public Coroutine Get(string url, Authentication auth, System.Action<WebInterface> onComplete)
	{
		if (!inProgress)
		{
			// UnityWebRequest.Get provides its own download handler, whereas Post sets a buffer
			// handler explicitly.
			UnityWebRequest request = UnityWebRequest.Get(url);
			SetAuthorizationForRequest(request, auth);

			return StartCoroutine(SendCoroutine(request, onComplete));
		}
		else
		{
			Debug.LogError("Cannot send Get request to " + url + " because the web interface is already in progress");
			return null;
		}
	}

	public Coroutine Post(string url, string postData, DataType dataType, Authentication auth, System.Action<WebInterface> onComplete)
	{
		if (!inProgress)
		{
			UnityWebRequest request = new UnityWebRequest(url, "POST");
			byte[] bytes = Encoding.UTF8.GetBytes(postData);

			UploadHandlerRaw uploadHandler = new UploadHandlerRaw(bytes);
			request.uploadHandler = uploadHandler;

			request.downloadHandler = new DownloadHandlerBuffer();

			SetAuthorizationForRequest(request, auth);
			SetDataTypeForRequest(request, dataType);

			return StartCoroutine(SendCoroutine(request, onComplete));
		}
		else
		{
			Debug.LogError("Cannot send Post request to " + url + " because the web interface is already in progress");
			return null;
		}
	}

	// The cloudant delete feature only supports POST requests
	// Send a delete document request using this JSON as data via a POST request
	// Required data is the documentId and the revision of the document to be deleted
	// Note that revision must be the most up-to-date revision, so be sure to perform
	// a get request first and check the revision
	public string GetCloudantPOSTDeleteJson(string documentId, string documentRevision)
	{
		// Only builds the JSON text and sends nothing; the caller passes the result to Post.
		fsData data = fsData.CreateDictionary();
		data.AsDictionary.Add("_id", new fsData(documentId));
		data.AsDictionary.Add("_rev", new fsData(documentRevision));
		data.AsDictionary.Add("_deleted", new fsData(true));

		return fsJsonPrinter.CompressedJson(data);
	}

	public void Cancel()
	{
		// Stopping coroutines first keeps SendCoroutine from resuming on a disposed request and
		// calling onComplete.
		StopAllCoroutines();

		if (pendingRequest != null)
		{
			pendingRequest.Dispose();
			pendingRequest = null;
		}

		if (lastRequest != null)
		{
			lastRequest.Dispose();
			lastRequest = null;
		}

		this.inProgress = false;
	}

	IEnumerator SendCoroutine(UnityWebRequest request, System.Action<WebInterface> onComplete)
	{
		if (lastRequest != null)
		{
			lastRequest.Dispose();
			lastRequest = null;
		}

		inProgress = true;
		pendingRequest = request;

		yield return request.Send();

		pendingRequest = null;

		// A transport error or any HTTP status of 400 or higher counts as a failure. Example: a
		// 409 with no error string and an empty body yields "conflict", while a 409 that has a
		// body yields the body text instead.
		if (!string.IsNullOrEmpty(request.error) || request.responseCode >= 400)
		{
			lastRequest = null;

			if (!string.IsNullOrEmpty(request.error))
			{
				Error = request.error;
			}
			else if (request.downloadHandler != null && !string.IsNullOrEmpty(request.downloadHandler.text))
			{
				Error = request.downloadHandler.text;
			}
			else if (request.responseCode == 409)
			{
				Error = "conflict";
			}
			else if (request.responseCode == 429)
			{
				Error = "too many requests";
			}
			else
			{
				Error = "error " + request.responseCode;
			}

			request.Dispose();
		}
		else
		{
			lastRequest = request;
			// Error is cleared only here and overwritten on failure, so IsError reflects the most
			// recent send that completed.
			Error = string.Empty;
		}

		inProgress = false;

		// Callback for when web interface is done
		if (onComplete != null)
		{
			onComplete(this);
		}
	}

	void SetAuthorizationForRequest(UnityWebRequest request, Authentication auth)
	{
		if (auth != Authentication.None)
		{
			// The key file is loaded for each request and unloaded afterwards; the first, second
			// or third text line is chosen by the auth value.
			TextAsset keysFile = Resources.Load<TextAsset>("Data/online_keys");
			string[] lines = keysFile.text.Split('\n');
			string key = string.Empty;

			switch (auth)
			{
				case Authentication.Matchmaker:
					key = lines[0];
					break;
				case Authentication.Avatar:
					key = lines[1];
					break;
				case Authentication.PlayerStats:
					key = lines[2];
					break;
				default:
					break;
			}

			if (!string.IsNullOrEmpty(key))
			{
				// The key is ASCII-encoded and then Base64-encoded, as HTTP Basic authorization
				// expects.
				string encodedAuth = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(key));
				request.SetRequestHeader("Authorization", encodedAuth);
			}

			Resources.UnloadAsset(keysFile);
		}
	}

	void SetDataTypeForRequest(UnityWebRequest request, DataType dataType)
	{
		if (dataType == DataType.Json)
		{
			// Only Json sets a content type; Unspecified leaves the upload handler's default in
			// place.
			request.uploadHandler.contentType = "application/json";
		}
	}
}
