/*
 * Loads bundled assets at start through four coroutines: it logs a config list and every scenario
 * file, builds a map from line index to text key out of a C enum header, and reads the English
 * language file. Language lines are matched by index to those keys into finalLangDict, and
 * FillText then writes them into every ButtonRefHolder in the scene. The two language coroutines
 * run side by side, and MatchKeysMakeNewDict maps only keys already in iToSLangKeys, so the result
 * depends on the header having been parsed first.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

using System.Text;
using TMPro;

public class DebugStringForFiles : MonoBehaviour
{
  public List<TranslateRefHolder> _AllTranslationRefs = new List<TranslateRefHolder>();

  ButtonRefHolder[] _AllButtonRefs;

  public Dictionary<string, string> finalLangDict = new Dictionary<string, string>();
  Dictionary<int, string> iToSLangKeys = new Dictionary<int, string>();
  bool langKeysReady = false;
  #region variables
  string basepath
  {
    get { return Path.Combine("jar:file://" + Application.dataPath + "!/assets/", scenarioFolderName); }
  }
  const string configFileName = @"id_list.csv";
  const string scenarioFolderName = "scenarios";
  List<string> m_scenarioNames = new List<string>();
  #endregion

  public void FindButtonRefs()
  {
    _AllButtonRefs = FindObjectsOfType(typeof(ButtonRefHolder)) as ButtonRefHolder[];
  }
  void Start()
  {
   StartCoroutine(_initModel());
    StartCoroutine(loadScenarios());
    StartCoroutine(MakeIntToLangKeysDict());
    StartCoroutine(MakeLangStringsFromFile("enGB"));

  }

  //for testing purposes 
  IEnumerable Thread()
  {
    yield return null;
    yield return new TimeSpan(2000);
  }


  /// <summary>
  /// Searches the scene again on each call; for each id found in finalLangDict the text goes into T
  /// when it is set, otherwise into altT, and ids without a translation keep their current text.
  /// </summary>
  public void FillText()
  {

    _AllButtonRefs = FindObjectsOfType(typeof(ButtonRefHolder)) as ButtonRefHolder[];
    foreach (var bRef in _AllButtonRefs)
    {
      foreach (var item in bRef.idTexts)
      {
        if (finalLangDict.ContainsKey(item.id))
        {
          if (item.T)
              item.T.text = finalLangDict[item.id];
          else
            item.altT.text = finalLangDict[item.id];
        }
      }

    }
  }

  private IEnumerator MakeIntToLangKeysDict()
  {  

    string file = "file:///" + Application.streamingAssetsPath + "/Languages/Software Language Packet/LanguageMapping.txt";
    string newPath = "jar:file://" + Application.dataPath + "!/assets/Languages/Software Language Packet/LanguageMapping.h";

    WWW textLoad = new WWW(newPath);
    string textFile = "";
    yield return textLoad;
    if (textLoad.isDone)
    {
      textFile = textLoad.text;
    }

    // Keeps only the text between "enum TLanguageID {" and the closing "\n};", then takes one
    // entry per line.
    string[] split = Regex.Split(Regex.Split(Regex.Split(textFile, "enum TLanguageID {\\r")[1], "\n};")[0], @"\n");
    for (int i = 0; i < split.Length; i++)
    {
      if (split[i] != null && split[i] != "")
      {
        // Each "NAME = number" line maps its first run of digits to the trimmed name: " LM_X =
        // 12," splits into "LM_X" and " 12,", whose digit runs give 12, so iToSLangKeys[12] =
        // "LM_X".
        string[] split2 = split[i].Split('=');
        if (split2[0] != null && split2[0] != "")
        {
          split2[0] = split2[0].Trim();
          if (split2.Length > 1 && split2[1] != null && split2[1] != "")
          {
            bool hasUsedNum = false;
            int res = -1;
            // hasUsedNum makes only the first number on a line count, and a later line with the
            // same number replaces the name.
            foreach (string s in Regex.Split(split2[1], @"\D+"))
            {
              if (Int32.TryParse(s, out res) && !hasUsedNum)
              {
                iToSLangKeys[res] = split2[0];
                hasUsedNum = true;
              }

            }
          }
        }
      }
    }

    List<string> keys = new List<string>();
    keys.AddRange(iToSLangKeys.Values);
    langKeysReady = true;

  }

  private IEnumerator MakeLangStringsFromFile(string langFileCode)
  {
    string file = "file:///" + Application.streamingAssetsPath + "/Languages/Software Language Packet/languages/" + langFileCode + ".txt";

    string newPath = newPath = "jar:file://" + Application.dataPath + "!/assets/Languages/Software Language Packet/languages/" + langFileCode + ".lang";

    WWW textLoad = new WWW(newPath);
    Debug.Log(newPath);
    string textFile = "";
    yield return textLoad;
    if (textLoad.isDone)
    {
      textFile = textLoad.text;
    }
    // Brackets are stripped, lines are split on CR and LF with empty ones dropped, and each
    // literal backslash-n becomes a real newline, so index k means the k-th non-empty line.
    textFile = textFile.Replace("[", "");
    textFile = textFile.Replace("]", "");


    string[] split = textFile.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

    for (int i = 0; i < split.Length; i++)
    {
      split[i] = split[i].Replace("\\n", "\n");

    }
    while (!langKeysReady)
    {
      yield return null;
    }
   MatchKeysMakeNewDict(split);
  }

  void MatchKeysMakeNewDict(string[] lines)
    {


        //for OEM special case
        List<string> tempLines = new List<string>();
        tempLines.AddRange(lines);
        // When the mapping holds this label, a blank entry is inserted at index 1436, shifting
        // every later line down by one before matching.
        if (iToSLangKeys.ContainsValue("LM_LanguageID_Label_SymbolBlank") && tempLines.Count >= 1436)
        {
            tempLines.Insert(1436, " ");
        }
        lines = tempLines.ToArray();

        
        // Each key index takes the line at that position; indices past the end are skipped, and a
        // name mapped twice keeps the last line.
        foreach (int key in iToSLangKeys.Keys)
        {
            if (key < lines.Length)
            {
                finalLangDict[iToSLangKeys[key]] = lines[key];
            }


        }
        Debug.Log("Lang file dict length " + iToSLangKeys.Keys.Count + " Final lang dict count " + finalLangDict.Keys.Count);


        // The scene is filled only once here; objects created afterwards need another FillText
        // call.
        FindButtonRefs();
        FillText();
    }
  /// <summary>
  /// Fetches id_list.csv from the scenarios folder of the APK assets and only logs its text.
  /// </summary>
  private IEnumerator _initModel()
  {
    Environment.GetFolderPath(Environment.SpecialFolder.Personal);
    WWW configFile = new WWW(Path.Combine(basepath, configFileName));
    string config = "";
    yield return configFile;
    if (configFile.isDone)
    {
      config = configFile.text;
    }
    Debug.Log(new StringBuilder(config).ToString());
  }

  /// <summary>
  /// Lists the scenarios folder, sorts the paths, keeps names ending in .sce in any letter case,
  /// then loads each one in turn and logs every text; at the end it yields 1,
  /// whatever was loaded.
  /// </summary>
  private IEnumerator loadScenarios()
  {
    string newPath = Path.Combine(Application.dataPath + @"/StreamingAssets", scenarioFolderName);
    Debug.Log("Directory.GetFiles(path: " + newPath);

    if (new System.IO.DirectoryInfo(newPath).GetFiles() == null)
    {
      Debug.Log("DirectoryInfo info didn't not work.");
    }

    var f = Directory.GetFiles(newPath);

    if (f == null)
    {
      Debug.Log("Directory.GetFiles didn't not work.");
    }
    foreach (var fn in f)
    {
      Debug.Log("file names for directory " + fn);
    }
    Array.Sort(f);

    List<string> scenarioFileNames = new List<string>();
    for (int i = 0; i < f.Length; ++i)
    {
      if (f[i].ToUpper().EndsWith(".SCE"))
      {
        string tempPath = f[i];
        Debug.Log("N file names " + tempPath);
        scenarioFileNames.Add(tempPath);
      }
    }

    int ret = 0;
    List<string> scenList = new List<string>();

    for (int i = 0; i < scenarioFileNames.Count; ++i)
    {
      WWW fileName = new WWW(scenarioFileNames[i]);
      yield return fileName;
      if (fileName.isDone)
      {
        StringBuilder file = new StringBuilder(fileName.text);
        scenList.Add(file.ToString());

      }
      fileName.Dispose();

    }


    foreach (string s in scenList)
    {
      Debug.Log(s);
    }

    ret++;

    yield return ret;
  }
}
