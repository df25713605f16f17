/*
 * Drives the scenario and chapter lists of a scenario player UI. Start fills the scenario scroll
 * list with names from myDummyScenarioImplementor, leaving out those matching the translated
 * CustomScenarioKeysToTranslate entries, and fills the chapter list. Selecting a scenario by index
 * or key tells the implementor, then clears the chapter radio group and rebuilds the chapter list
 * for the new scenario. Chapter navigation steps the implementor's active chapter index within its
 * Chapters count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class ScenarioGUIManager : MonoBehaviour
{
    public DummyScenarioImplementor myDummyScenarioImplementor;

    public CreateScrollList ScenarioScrollView;
    public RadioManagerActivables ScenarioRMA;

    public CreateScrollList ChapterScrollView;
    public RadioManagerActivables ChapterRMA;

    [SerializeField]
    public List<string> CustomScenarioKeysToTranslate;

    bool progressionAuto = true;

    public Text currentChapterText;
    public Text currentChapterTimeText;

    bool updatingLists;

    // Use this for initialization
    void Start()
    {
        if (myDummyScenarioImplementor != null)
        {

            if (ScenarioScrollView != null)
            {
                if (CustomScenarioKeysToTranslate != null) {

                    for (int i = 0; i < CustomScenarioKeysToTranslate.Count; i++) {
                        // Replaces each entry in place with what ReturnTranslationWithKey returns
                        // for it, so membership below is tested against those returned strings.
                        CustomScenarioKeysToTranslate[i] = ApplicationManager.Instance.ReturnTranslationWithKey(CustomScenarioKeysToTranslate[i]);
                    }

                    List<string> allScenarios = new List<string>();

                    allScenarios.AddRange(myDummyScenarioImplementor.GetScenarioNames());

                    List<string> translatedScenarios = new List<string>();
                    List<string> NotTranslatedScenarios = new List<string>();

                    // Names found in that list are set aside; only the rest reach the scroll list,
                    // e.g. names A, B, C with B listed show A and C.
                    for (int i = 0; i < allScenarios.Count; i++) {

                        if (CustomScenarioKeysToTranslate.Contains(allScenarios[i])) {
                            translatedScenarios.Add(allScenarios[i]);
                        }
                        else NotTranslatedScenarios.Add(allScenarios[i]);
                    }
                    UpdateScrollList(ScenarioScrollView, NotTranslatedScenarios.ToArray());

                }
                else UpdateScrollList(ScenarioScrollView, myDummyScenarioImplementor.GetScenarioNames());
                
            }

            if (ChapterScrollView != null)
            {
                UpdateScrollList(ChapterScrollView, myDummyScenarioImplementor.GetChapterNames());
            }
        }
    }

    /// <summary>
    /// Flips between scripted and manual progression; progressionAuto starts true, so the first
    /// call switches to manual.
    /// </summary>
    public void ToggleScenarioProgression () {
        progressionAuto = !progressionAuto;

        if (progressionAuto) { 
            myDummyScenarioImplementor.ProgressionScripted();
        }
        else {
            myDummyScenarioImplementor.ProgressionManual();
        }
    }

    /// <summary>
    /// Builds one Item per name with a key from MakeKeyFromString, then clears and repopulates the
    /// list; an empty array leaves it empty.
    /// </summary>
    private void UpdateScrollList (CreateScrollList cs, string[] Names)
    {
        List<Item> ChapterTexts = new List<Item>();

        foreach (string i in Names)
        {
            Item chapter = new Item();
            chapter.readableName = i;
            chapter.keyName = chapter.MakeKeyFromString(chapter.readableName);

            ChapterTexts.Add(chapter);
        }

        cs.ClearElementList();
        cs.itemList = ChapterTexts;
        cs.PopulateElementList();
    }

    /// <summary>
    /// Moves forward only from an active index of 0 or more and only when a next chapter exists; at
    /// the last chapter nothing happens.
    /// </summary>
    public void NextChapter ()
    {
        int chapterIndex = myDummyScenarioImplementor.GetActiveChapterIndex();
        if (chapterIndex > -1)
        {
            int newIndex = chapterIndex + 1;

            if (newIndex < myDummyScenarioImplementor.Chapters.Count)
            {
                if (myDummyScenarioImplementor != null)
                {
                    SetChapterIndex(newIndex);
                }
            }
        }
    }

    /// <summary>
    /// Moves back only from an index above 0; from the first chapter nothing happens.
    /// </summary>
    public void LastChapter ()
    {
        int chapterIndex = myDummyScenarioImplementor.GetActiveChapterIndex();
        if (chapterIndex > -1)
        {
            int newIndex = chapterIndex - 1;

            if (newIndex >= 0)
            {
                if (myDummyScenarioImplementor != null)
                {
                    SetChapterIndex(newIndex);
                }
            }
        }
    }

    public void SetChapterIndex (int index)
    {
        if (myDummyScenarioImplementor != null)
        {
            myDummyScenarioImplementor.SetChapter(index);
        }
    }

    public void SetScenarioIndex (int index)
    {
        if (myDummyScenarioImplementor != null)
        {
            myDummyScenarioImplementor.SetScenario(index);

            if (ChapterScrollView != null)
            {
                if (ChapterRMA != null)
                {
                    // Clears the chapter radio group before repopulating, so it holds no options
                    // from the previous scenario's chapters.
                    updatingLists = true;
                    ChapterRMA.ClearRadioActivables();
                    UpdateScrollList(ChapterScrollView, myDummyScenarioImplementor.GetChapterNames());
                    updatingLists = false;
                }
            }
        }
    }

    /// <summary>
    /// Tries the key as given among the implementor's scenario keys, then with one trailing space
    /// removed, e.g. "Key " is also tried as "Key".
    /// </summary>
    public void SetScenarioIndexByKey (string key)
    {
        //Fix for keys that end with a space
        string keyButResistance = "";
        if (key.EndsWith(" ")) {
            keyButResistance = key.Remove(key.Length - 1);
        }

        if (myDummyScenarioImplementor != null)
        {
            List<string> scenarioNames = myDummyScenarioImplementor.GetScenarioKeys();
            if (scenarioNames.Contains(key))
            {
                int index = scenarioNames.IndexOf(key);
                SetScenarioIndex(index);
            }
            else if (scenarioNames.Contains (keyButResistance)) {
                int index = scenarioNames.IndexOf(keyButResistance);
                SetScenarioIndex(index);
            }
            else Debug.LogError("Key was not found for scenario " + key + ", " + keyButResistance);
        }

        // Runs after every lookup, even a failed one: the rc_mod custom setting is set to 1
        // whenever it is 1 or below.
        if (VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat("rc_mod") <= 1f) {
            VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat("rc_mod", 1f);
        }
    }

    /// <summary>
    /// Same two-step lookup as SetScenarioIndexByKey without selecting anything; returns -1 when no
    /// key matches or no implementor is set.
    /// </summary>
    public int GetIndexOfKey (string key) {
        //Fix for keys that end with a space
        string keyButResistance = "";
        if (key.EndsWith(" ")) {
            keyButResistance = key.Remove(key.Length - 1);
        }

        if (myDummyScenarioImplementor != null)
        {
            List<string> scenarioNames = myDummyScenarioImplementor.GetScenarioKeys();
            if (scenarioNames.Contains(key))
            {
                return scenarioNames.IndexOf(key);
            }
            else if (scenarioNames.Contains (keyButResistance)) {
                return scenarioNames.IndexOf(keyButResistance);
            }
            else {
                Debug.LogError("Key was not found for scenario " + key);
                return -1;
            }
        }
        return -1;
    }
}
