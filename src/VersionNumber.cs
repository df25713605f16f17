/*
 * Reads version.json from inside the Android package at start and shows either the simulator or
 * the machine version on a Text. Only a component flagged as a sim number also records the
 * "major.minor.patch" string in CurSimNumber, which stays empty until a read succeeds and which
 * UpdateMenu waits on. VersionNumberClass is the JSON shape that JsonUtility fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VersionNumber : MonoBehaviour
{
	[SerializeField]
	private Text txt_versionNumber;

	[SerializeField]
	private bool b_isSimNumber = false;

	/// <summary>
	/// Empty until ReadVersionNumber succeeds on a sim-number component; callers poll until it is
	/// non-empty.
	/// </summary>
	private string str_curSimNumber = "";


	public string CurSimNumber
	{
		get
		{
			return str_curSimNumber;
		}
	}

	void Start()
	{
		StartCoroutine(ReadVersionNumber());
	}

	/// <summary>
	/// Loads version.json by blocking until the request completes, and logs an error if loading
	/// fails.
	/// </summary>
	public void WriteVersionNumber()
	{
		VersionNumberClass ver = new VersionNumberClass(0, 9, 0, 1, 1, 1);
		WWW localFile = new WWW("jar:file://" + Application.dataPath + "!/assets/version.json");
		do {}
		while (!localFile.isDone);
		if (localFile.isDone)
		{
			if (localFile.error != null)
			{
				Debug.LogError("ERROR - Couldn't read Version Json file: " + localFile.error);
			}
		}
	}

	public IEnumerator ReadVersionNumber() {
		string filePath = "";
		// On a failed read, the Text is left unchanged and CurSimNumber stays empty.
		VersionNumberClass versionFile = new VersionNumberClass(0,0,0,0,0,0);

		filePath = "jar:file://" + Application.dataPath + "!/assets/version.json";
		WWW www = new WWW(filePath);
		while (!www.isDone) {
			yield return null;
		}
		if (www.isDone) {
			if (!String.IsNullOrEmpty(www.error)) {
				Debug.LogError("<<ERROR - Couldn't read Version Json file: " + www.error + ">>");
			} else {
				// The byte-order mark U+FEFF is stripped so that JsonUtility can parse the text.
				versionFile = (JsonUtility.FromJson<VersionNumberClass>((Utils.ToUTF8(www.text)
				.Replace("\uFEFF", ""))));
				// For example, sim fields 1, 4 and 2 show "Version 1.4.2" and set CurSimNumber to
				// "1.4.2", the three-part form that NeedsUpdate parses.
				if (b_isSimNumber) {
					txt_versionNumber.text = "Version " + versionFile.major_sim + "."
					+ versionFile.minor_sim + "." + versionFile.patch_sim;
					str_curSimNumber = versionFile.major_sim.ToString() + "." + versionFile.minor_sim.ToString() + "." + versionFile.patch_sim.ToString();
				} else {
					txt_versionNumber.text = versionFile.major_machine + "."
					+ versionFile.minor_machine + "." + versionFile.patch_machine;
				}
			}
		}
		www.Dispose();
		yield return null;
	}

	/// <summary>
	/// JsonUtility maps JSON keys to these public fields by name, so the field names must match the
	/// keys in version.json.
	/// </summary>
	[Serializable]
	public class VersionNumberClass
    {
		public int major_sim;
		public int minor_sim;
		public int patch_sim;
		public int major_machine;
		public int minor_machine;
		public int patch_machine;

        public VersionNumberClass()
        {
        }

        public VersionNumberClass(int major_sim, int minor_sim, int patch_sim, int major_machine, int minor_machine, int patch_machine)
        {
            this.major_sim = major_sim;
            this.minor_sim = minor_sim;
            this.patch_sim = patch_sim;
            this.major_machine = major_machine;
            this.minor_machine = minor_machine;
            this.patch_machine = patch_machine;
        }
    }
}
