/*
 * The scenario catalogue: one ScenarioEntry row for each scenario the program holds, under a
 * ScenarioHeader section per status, with the description panel of the selected row. The rows
 * come from the patient model's scenarios; their catalogue texts (title, subtitle, version,
 * description, patch notes, author, access level, test flag and groups) from the same entries of
 * StreamingAssets/Scenarios.json, a missing text left empty (a missing access level needs no level).
 * Every scenario the program holds is Available: the code names no place to download or update
 * scenarios from, so Download and Update only report that.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class ScenarioModeManager : MonoBehaviour
{
    /// <summary>
    /// BuildCatalogue makes its sections in this declaration order. NONE never gets a section, so
    /// the order runs Available, Download, Update.
    /// </summary>
    public enum ScenarioStatus { NONE, Available, Download, Update }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points here, so destroying an
    /// older instance does not wipe a newer one's registration.
    /// </summary>
    public static ScenarioModeManager Instance;

    private const string STR_SCENARIO_FILE = "Scenarios.json";

    [SerializeField]
    private Transform tra_content;
    [SerializeField]
    private ScenarioHeader ref_headerPrefab;
    [SerializeField]
    private ScenarioEntry ref_entryPrefab;
    [SerializeField]
    private ScenarioGUIManager ref_scenarioGUIManager;

    [Header("Description")]
    [SerializeField]
    private GameObject go_description;
    [SerializeField]
    private SetScenarioText ref_scenarioText;
    [SerializeField]
    private Text txt_descSubtitle;
    [SerializeField]
    private Text txt_descVersion;
    [SerializeField]
    private Text txt_descAuthor;
    [SerializeField]
    private Text txt_descAccessLevel;
    [SerializeField]
    private Text txt_descPatchNotes;

    /// <summary>
    /// One entry per scenario key of the patient model, in the model's order; GetData searches it
    /// and finds the first entry with a given id.
    /// </summary>
    private List<ScenarioEntryData> list_scenarioData = new List<ScenarioEntryData>();
    /// <summary>
    /// Maps a catalogue id to the patient-model key that OnPlay passes to the scenario GUI manager.
    /// </summary>
    private Dictionary<string, string> dict_idToScenarioKey = new Dictionary<string, string>();
    /// <summary>
    /// The rows and headers spawned by BuildCatalogue, kept so a rebuild can destroy them first and
    /// the fold handlers can reach the rows.
    /// </summary>
    private List<ScenarioEntry> list_entries = new List<ScenarioEntry>();
    private List<ScenarioHeader> list_headers = new List<ScenarioHeader>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Data has to be loaded before the catalogue is built, since BuildCatalogue groups
    /// list_scenarioData by status.
    /// </summary>
    void Start()
    {
        LoadScenarioData();
        BuildCatalogue();
    }

    /*
     * Reads the catalogue texts of the scenarios the patient model holds.
     */
    private void LoadScenarioData()
    {
        list_scenarioData.Clear();
        dict_idToScenarioKey.Clear();

        JSONNode root = null;
        // Without the file, root stays null and every text takes its fallback.
        string path = Path.Combine(Application.streamingAssetsPath, STR_SCENARIO_FILE);
        if (File.Exists(path))
        {
            root = JSON.Parse(File.ReadAllText(path));
        }

        List<string> scenarioKeys = VentilatorLogic.Instance.patientModel.printScenarioNames();
        for (int i = 0; i < scenarioKeys.Count; i++)
        {
            JSONNode node = FindScenarioNode(root, scenarioKeys[i]);
            // A key with no JSON entry gets its position as id and its key as title, so the third
            // key with no entry becomes id "Scenario2".
            string id = ReadText(node, "id", "Scenario" + i);
            ScenarioEntryData data = new ScenarioEntryData(id,
                ReadText(node, "accessLevel", ""),
                ReadText(node, "title", scenarioKeys[i]),
                ReadText(node, "subtitle", ""),
                ReadText(node, "version", ""),
                ReadText(node, "description", ""),
                ReadText(node, "patchNotes", ""),
                ReadText(node, "author", ""),
                ReadText(node, "test", "false"),
                ReadText(node, "testGroups", ""));
            data.Status = ScenarioStatus.Available;
            list_scenarioData.Add(data);
            // With two entries of the same id, the later key overwrites the map, so both rows play
            // the later scenario, while GetData returns the first entry.
            dict_idToScenarioKey[id] = scenarioKeys[i];
        }
    }

    private static JSONNode FindScenarioNode(JSONNode root, string name)
    {
        // A root that is not an array yields no node, which sends all texts to their fallbacks.
        if (root == null || root.AsArray == null)
        {
            return null;
        }
        foreach (JSONNode node in root.AsArray)
        {
            // The JSON "name" field must equal the patient-model key exactly, and the first
            // matching entry wins.
            if ((string)node["name"] == name)
            {
                return node;
            }
        }
        return null;
    }

    private static string ReadText(JSONNode node, string key, string fallback)
    {
        // A missing node or key gives the fallback rather than an empty value.
        if (node == null || node[key] == null)
        {
            return fallback;
        }
        return node[key].Value;
    }

    /*
     * One header per status that has scenarios, each followed by its rows.
     */
    private void BuildCatalogue()
    {
        // Old rows and headers are destroyed first, so building again does not duplicate the
        // catalogue.
        foreach (ScenarioEntry entry in list_entries)
        {
            Destroy(entry.gameObject);
        }
        foreach (ScenarioHeader header in list_headers)
        {
            Destroy(header.gameObject);
        }
        list_entries.Clear();
        list_headers.Clear();

        foreach (ScenarioStatus status in Enum.GetValues(typeof(ScenarioStatus)))
        {
            // FindAll keeps the load order, so rows within a section follow the patient model's
            // scenario order.
            List<ScenarioEntryData> sectionData = list_scenarioData.FindAll(cur => cur.Status == status);
            if (status == ScenarioStatus.NONE || sectionData.Count == 0)
            {
                continue;
            }

            // Headers and their rows go under the same content transform, one after another, so
            // each section's rows follow its header.
            ScenarioHeader header = Instantiate(ref_headerPrefab, tra_content, false);
            header.gameObject.name = "Header_" + status;
            header.gameObject.SetActive(true);
            header.Initialize(status.ToString(), status);
            list_headers.Add(header);

            foreach (ScenarioEntryData data in sectionData)
            {
                ScenarioEntry entry = Instantiate(ref_entryPrefab, tra_content, false);
                entry.gameObject.name = data.ID;
                entry.gameObject.SetActive(true);
                entry.Initialize(data);
                list_entries.Add(entry);
            }

            // Sections start folded out, which also wires the header's button.
            header.OnFoldOut();
        }
    }

    private ScenarioEntryData GetData(string id)
    {
        return list_scenarioData.Find(cur => cur.ID == id);
    }

    public void OnDescription(string id)
    {
        // An unknown id leaves the selection and description panel unchanged.
        ScenarioEntryData data = GetData(id);
        if (data == null)
        {
            return;
        }

        foreach (ScenarioEntry entry in list_entries)
        {
            // Only the other rows are deselected; the chosen row's own state is left to it.
            if (entry.ScenarioData != data)
            {
                entry.OnDeselect();
            }
        }

        if (go_description)
        {
            go_description.SetActive(true);
        }
        if (ref_scenarioText)
        {
            ref_scenarioText.SetScenarioTitle(data.Title);
            ref_scenarioText.SetScenarioDescription(data.Description);
        }
        SetText(txt_descSubtitle, data.Subtitle);
        SetText(txt_descVersion, data.Version);
        SetText(txt_descAuthor, data.Author);
        // A scenario that needs no level shows an empty access-level text.
        SetText(txt_descAccessLevel, data.AccessLevel == Object_User.UserAccessLevel.NONE ? "" : Object_User.GetStringFromAccessLevel(data.AccessLevel));
        SetText(txt_descPatchNotes, data.PatchNotes);
    }

    /*
     * Plays the scenario if the user's level reaches the scenario's and, for a test scenario, the
     * user belongs to one of its test groups; otherwise the user is told the function is not
     * available.
     */
    public void OnPlay(string id)
    {
        ScenarioEntryData data = GetData(id);
        if (data == null)
        {
            return;
        }

        if (!IsAllowed(data))
        {
            UserMessage message = FindObjectOfType<UserMessage>();
            if (message)
            {
                message.SetActiveAndSetText("ERROR_function_not_available");
            }
            return;
        }

        // The scenario GUI manager is looked up in the scene only when it was not assigned.
        if (ref_scenarioGUIManager == null)
        {
            ref_scenarioGUIManager = FindObjectOfType<ScenarioGUIManager>();
        }
        // Every id that GetData finds was also entered into the map by LoadScenarioData, so this
        // lookup has a key.
        ref_scenarioGUIManager.SetScenarioIndexByKey(dict_idToScenarioKey[id]);
    }

    private bool IsAllowed(ScenarioEntryData data)
    {
        // Without a user manager, the user counts as absent.
        Object_User user = (MANAGER_UserManagement.Instance) ? MANAGER_UserManagement.Instance.CurrentUser : null;

        if (data.AccessLevel != Object_User.UserAccessLevel.NONE)
        {
            if (user == null)
            {
                return false;
            }
            Object_User.UserAccessLevel userLevel = user.GetAccessLevel(ApplicationManager.Instance.isC6);
            // Levels are compared by enum order. A user whose level is NONE, or lower than the
            // scenario's, is refused.
            if (userLevel == Object_User.UserAccessLevel.NONE || userLevel < data.AccessLevel)
            {
                return false;
            }
        }

        // Only the exact string "true" marks a test scenario. "True" or "1" are played as ordinary
        // scenarios.
        if (data.Test.Equals("true"))
        {
            // A test scenario needs a logged-in user in one of its groups, even when it needs no
            // access level.
            return user != null && user.IsAllowedToTestScenario(data.TestGroups);
        }
        return true;
    }

    public void OnDownload(string id, Action onStart, Action onEnd)
    {
        LoadFromNoSource(id, onStart, onEnd);
    }

    public void OnUpdate(string id, Action onStart, Action onEnd)
    {
        LoadFromNoSource(id, onStart, onEnd);
    }

    /// <summary>
    /// onStart and onEnd both run within this call, so a caller's busy state opens and closes in
    /// the same frame.
    /// </summary>
    private void LoadFromNoSource(string id, Action onStart, Action onEnd)
    {
        if (onStart != null)
        {
            onStart();
        }
        Debug.LogWarning("Scenario " + id + ": there is no place to load scenarios from.");
        UserMessage message = FindObjectOfType<UserMessage>();
        if (message)
        {
            message.SetActiveAndSetText("ERROR_function_not_available");
        }
        if (onEnd != null)
        {
            onEnd();
        }
    }

    public void OnFoldIn(ScenarioStatus status)
    {
        SetSectionVisible(status, false);
    }

    public void OnFoldOut(ScenarioStatus status)
    {
        SetSectionVisible(status, true);
    }

    /// <summary>
    /// Only rows are shown or hidden. Headers stay visible, so a folded section can be opened
    /// again, and rows without data are left alone.
    /// </summary>
    private void SetSectionVisible(ScenarioStatus status, bool visible)
    {
        foreach (ScenarioEntry entry in list_entries)
        {
            if (entry.ScenarioData != null && entry.ScenarioData.Status == status)
            {
                entry.gameObject.SetActive(visible);
            }
        }
    }

    /// <summary>
    /// A description Text left unassigned is skipped.
    /// </summary>
    private static void SetText(Text text, string value)
    {
        if (text != null)
        {
            text.text = value;
        }
    }
}
