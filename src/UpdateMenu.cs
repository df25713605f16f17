/*
 * Checks at startup, or on request, whether a newer app version is published and prompts the user.
 * The coroutine waits until VersionNumber has read the local sim number. It then fetches a
 * versioning JSON to get a file identifier, fetches the file at that identifier to get the server
 * version and download link, and compares the two. A PlayerPrefs timestamp set by "remind later"
 * decides between the full update menu and a small update-available indicator. GetUUIDFromFileAt
 * is a separate fetch that hands the identifier to a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using SimpleJSON;

public class UpdateMenu : MonoBehaviour
{
	[SerializeField]
	private GameObject go_menu;
	[SerializeField]
	private GameObject go_updateAvailable;
	[SerializeField]
	private GameObject go_loading;
	[SerializeField]
	private Text txt_content;
	[SerializeField]
	private Button btn_update;
	[SerializeField]
	private Button btn_remindLater;
	/// <summary>
	/// PlayerPrefs key holding, as a string, the epoch time of the last remind-later click.
	/// </summary>
	private string str_remindLaterKey = "RemindLater";
	private VersionNumber ref_versionNumber;
	private VersioningClass ref_versioning;
	/// <summary>
	/// Seconds of real time the coroutine waits on each request, counted in 0.1 s steps, before it
	/// stops waiting and reads the request's state.
	/// </summary>
	[SerializeField]
	private float f_timeOutOnCheck;
	// Start is called before the first frame update
	void Start()
	{
		// Takes the first VersionNumber found in the scene; its CurSimNumber is what the check
		// waits for.
		ref_versionNumber = FindObjectOfType<VersionNumber>();
		StartCoroutine(CompareVersionNumbersCoroutine());

	}

	public void ForceUpdateCheck()
	{
		// The loading indicator is hidden again at the end of the coroutine.
		go_loading.SetActive(true);
		StartCoroutine(CompareVersionNumbersCoroutine(true));
	}

	#region VersioningJson
	public IEnumerator CompareVersionNumbersCoroutine(bool forceUpdate = false)
    {
		// Polls once per real-time second and keeps waiting for as long as the local sim number is
		// still empty.
		while(string.IsNullOrEmpty(ref_versionNumber.CurSimNumber))
        {
			yield return new WaitForSecondsRealtime(1);
        }
		string uuid = "";
		float timer = 0f;
		string currentVersionNumber = ref_versionNumber.CurSimNumber;
		string str_serverVersionNumber = "";
		// The headers dictionary is cleared and refilled at the start of every check.
		headers.Clear();
		headers.Add("AUTHORIZATION", MANAGER_UserManagement.Instance.superAuthorization);
		// Any product name containing "C6" picks the C6 path; every other name uses C3.
		string productType = Application.productName.Contains("C6") ? "C6" : "C3";
		string versioningUrl = "";
		versioningUrl = "https://www.sim-vendor.example/.rest/nodes/v1/dam/Static/sim/" + productType + "/versioning-file-android.json";
		UnityWebRequest.ClearCookieCache();
		using (UnityWebRequest uwr = UnityWebRequest.Get(versioningUrl))
		{
			uwr.SetRequestHeader("AUTHORIZATION", MANAGER_UserManagement.Instance.superAuthorization);
			var asyncOp = uwr.SendWebRequest();
			// WaitForSecondsRealtime keeps the timeout advancing even when Time.timeScale is 0.
			while (!asyncOp.isDone && timer <= f_timeOutOnCheck)
			{
				timer += .1f;
				yield return new WaitForSecondsRealtime(.1f);
			}
			if (timer > f_timeOutOnCheck)
			{
				Debug.LogWarning("Fetching Version Number: TIME OUT");
			}

			if (asyncOp.webRequest.isNetworkError)
			{
				Debug.Log("HTTP ERROR: " + uwr.error);
			}
			else if (asyncOp.webRequest.isHttpError)
			{
				Debug.Log("NETWORK ERROR: " + uwr.error);
			}
			else if (!String.IsNullOrEmpty(asyncOp.webRequest.downloadHandler.text))
			{
				// Every "@" is removed before parsing, so a key written as "@identifier" is read
				// as "identifier".
				var uuidNode = JSON.Parse(asyncOp.webRequest.downloadHandler.text.Replace("@", ""));
				uuid = uuidNode["identifier"];
			}
			else
			{
				Debug.Log("EMPTY RESPONSE: " + uwr.error);
			}

			// Without an identifier (after an error, a timeout or an empty body), the second
			// request is skipped and only the loader is hidden.
			if (!string.IsNullOrEmpty(uuid))
			{
				string fileUrl = "https://www.sim-vendor.example/dam/jcr:" + uuid;
				UnityWebRequest.ClearCookieCache();
				using (UnityWebRequest uwrFile = UnityWebRequest.Get(fileUrl))
				{
					uwrFile.SetRequestHeader("AUTHORIZATION", MANAGER_UserManagement.Instance.superAuthorization);
					var asyncOpFile = uwrFile.SendWebRequest();
					timer = 0;
					while (!asyncOpFile.isDone && timer <= f_timeOutOnCheck)
					{
						timer += .1f;
						yield return new WaitForSecondsRealtime(.1f);
					}
					if (timer > f_timeOutOnCheck)
					{
						Debug.LogWarning("Fetching file at UUID: TIME OUT");
					}

					if (asyncOpFile.webRequest.isNetworkError)
					{
						Debug.Log("HTTP ERROR: " + uwrFile.error);
					}
					else if (asyncOpFile.webRequest.isHttpError)
					{
						Debug.Log("NETWORK ERROR: " + uwrFile.error);
					}
					else if (!String.IsNullOrEmpty(asyncOpFile.webRequest.downloadHandler.text))
					{
						var check = JSON.Parse(asyncOpFile.webRequest.downloadHandler.text.Replace("@", ""));
						ref_versioning = new VersioningClass(check["version-number"], check["download-link"]);

						str_serverVersionNumber = ref_versioning.versionNumber;
						Debug.LogWarning(str_serverVersionNumber + " /// " + currentVersionNumber);
						// With a remind-later stamp 7 or more days old, a newer version opens the
						// full menu. Within 7 days, it only shows the indicator unless forceUpdate
						// asks for the menu. With no stamp, a newer version opens the menu, and an
						// equal or older one leaves the indicator untouched.
						if (PlayerPrefs.HasKey(str_remindLaterKey))
						{
							// int.Parse throws if the stored stamp is not an integer string.
							int epochKey = int.Parse(PlayerPrefs.GetString(str_remindLaterKey));

							DateTime oldDate = Utils.GetDateFromEpochInt(epochKey);
							DateTime newDate = DateTime.Now;
							TimeSpan difference = newDate - oldDate;

							Debug.Log(difference);
							// TimeSpan.Days counts only whole days, so 6 days and 23 hours still
							// falls inside the reminder window.
							if (difference.Days >= 7)
							{
								if (NeedsUpdate(str_serverVersionNumber, currentVersionNumber))
								{
									DisplayUpdateMenu();
								}
								else
								{
									go_updateAvailable.SetActive(false);
								}
							}
							else
							{
								if (NeedsUpdate(str_serverVersionNumber, currentVersionNumber))
								{
									if (forceUpdate)
									{
										DisplayUpdateMenu();
									}
									else
									{
										go_updateAvailable.SetActive(true);
									}

								}
								else
								{
									go_updateAvailable.SetActive(false);
								}
							}
						}
						else
						{
							if (NeedsUpdate(str_serverVersionNumber, currentVersionNumber))
							{
								DisplayUpdateMenu();
							}
						}
					}
					else
					{
						Debug.Log("EMPTY RESPONSE: " + uwrFile.error);
					}
				}
			}
		}
		go_loading.SetActive(false);
		yield return null;
	}

	/// <summary>
	/// Compares dotted major.minor.patch strings numerically from left to right. For example,
	/// server "1.10.0" against local "1.9.3" has equal majors and 10 &gt; 9, so it returns true;
	/// equal versions return false. Each string needs at least three parts: fewer throws
	/// IndexOutOfRangeException, non-numeric parts throw FormatException, and any parts after the
	/// third are ignored.
	/// </summary>
	bool NeedsUpdate(string serverString, string localString)
	{
		string[] serverSplits = serverString.Split('.');
		string[] localSplits = localString.Split('.');

		int[] serverArray = { int.Parse(serverSplits[0]), int.Parse(serverSplits[1]), int.Parse(serverSplits[2]) };
		int[] localArray = { int.Parse(localSplits[0]), int.Parse(localSplits[1]), int.Parse(localSplits[2]) };

		if (serverArray[0] != localArray[0])
		{
			return serverArray[0] > localArray[0];
		}
		if (serverArray[1] != localArray[1])
		{
			return serverArray[1] > localArray[1];
		}
		if (serverArray[2] > localArray[2])
		{
			return true;
		}
		return false;
	}
	#endregion

	/// <summary>
	/// Sends one authorized GET and passes the parsed "identifier" to the callback. On a network
	/// error, an HTTP error or an empty body it passes an empty string. Unlike the version check,
	/// it waits with no timeout.
	/// </summary>
	public IEnumerator GetUUIDFromFileAt(Action<string> returnUUID, string url)
    {
		UnityWebRequest.ClearCookieCache();
		using (UnityWebRequest uwr = UnityWebRequest.Get(url))
		{
			uwr.SetRequestHeader("AUTHORIZATION", MANAGER_UserManagement.Instance.superAuthorization);
			var asyncOp = uwr.SendWebRequest();
			while (!asyncOp.isDone)
			{
				yield return null;
			}
			Debug.Log("GETUUID RESULT: " + asyncOp.webRequest.downloadHandler.text);
			if (asyncOp.webRequest.isNetworkError)
			{
				Debug.Log("HTTP ERROR: " + uwr.error);
				string strError = "ERROR: " + uwr.error + ", TEXT: " + asyncOp.webRequest.downloadHandler.text;
				if (uwr.error.Contains("Couldn't resolve") || uwr.error.Contains("Couldn't resolve") || asyncOp.webRequest.downloadHandler.text.Contains("Couldn't resolve"))
				{
					string exceptionText = GUITranslationTable.Instance.GetTextByID("startup_offlineloginerror_btn");
				}
				returnUUID("");

			}
			else if (asyncOp.webRequest.isHttpError)
			{
				Debug.Log("NETWORK ERROR: " + uwr.error);
				string strError = "ERROR: " + uwr.error + ", TEXT: " + asyncOp.webRequest.downloadHandler.text;
				if (uwr.error.Contains("401") || uwr.error.Contains("unauthorized") || asyncOp.webRequest.downloadHandler.text.Contains("401"))
				{
					string exceptionText = GUITranslationTable.Instance.GetTextByID("startup_loginerror_btn");
				}
				returnUUID("");
			}
			else if (!String.IsNullOrEmpty(asyncOp.webRequest.downloadHandler.text))
			{

				var test_node = JSON.Parse(asyncOp.webRequest.downloadHandler.text.Replace("@", ""));
				string test_uuid = test_node["identifier"];
				returnUUID(test_uuid);
			}
			else
			{
				Debug.Log("EMPTY RESPONSE: " + uwr.error);
				returnUUID("");
			}
		}
		yield return null;
	}



	/// <summary>
	/// Fills the out-of-date message by passing the local and then the server version to the tag
	/// replacement on the translated text.
	/// </summary>
	private void DisplayUpdateMenu()
	{
		go_menu.SetActive(true);
		txt_content.text = Utils.ReplaceTagsWith(GUITranslationTable.Instance.GetTextByID("startup_outofdate_h"), new[] { ref_versionNumber.CurSimNumber, ref_versioning.versionNumber });
		// Listeners are cleared before new ones are added, so repeated displays don't stack
		// handlers and a single click runs only once.
		btn_update.onClick.RemoveAllListeners();
		btn_update.onClick.AddListener(() =>
		{
			go_menu.SetActive(false);
			Application.OpenURL(ref_versioning.downloadLink);
		});
		btn_remindLater.onClick.RemoveAllListeners();
		btn_remindLater.onClick.AddListener(() =>
		{
			go_menu.SetActive(false);
			RemindMeLater();
		});
	}

	/// <summary>
	/// Stores the current epoch time, so any check within the next 7 days shows only the indicator.
	/// </summary>
	private void RemindMeLater()
	{
		PlayerPrefs.SetString(str_remindLaterKey, Utils.GetEpochAsString());
		go_updateAvailable.SetActive(true);
	}

	/// <summary>
	/// Server version record, built from the "version-number" and "download-link" fields of the
	/// fetched file.
	/// </summary>
	public class VersioningClass
	{
		public string versionNumber = "";
		public string downloadLink = "";

		public VersioningClass(string versionNumber, string downloadLink)
		{
			this.versionNumber = versionNumber;
			this.downloadLink = downloadLink;
		}
	}

	private Dictionary<string, string> headers = new Dictionary<string, string>();
}
