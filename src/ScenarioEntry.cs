/*
 * Shows one scenario as a selectable list row. Initialize copies the title and subtitle from a
 * ScenarioEntryData, rewires the four buttons so that each click passes the entry's ID to
 * ScenarioModeManager.Instance, and shows or hides the play, download and update buttons by the
 * entry's status. OnSelect and OnDeselect swap the highlight colour. OnLoadingStart and
 * OnLoadingEnd toggle the loading object and are handed to the manager as callbacks for downloads
 * and updates. Initialize must run before any button is used, because every listener reads
 * ref_data.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ScenarioEntry : MonoBehaviour {
    [SerializeField]
    private Text txt_title;
    [SerializeField]
    private Text txt_subtitle;

    [SerializeField]
    private Button btn_description;
    [SerializeField]
    private Button btn_play;
    [SerializeField]
    private Button btn_download;
    [SerializeField]
    private Button btn_update;

    [SerializeField]
    private GameObject go_loading;

    [SerializeField]
    private Color col_normal = Color.white;
    [SerializeField]
    private Color col_selected = Color.white;
    [SerializeField]
    private Image img_selected;

    [SerializeField]
    private Image img_test;

    private ScenarioEntryData ref_data;

    public ScenarioEntryData ScenarioData {
        set { ref_data = value; }
        get { return ref_data; }
    }

    public void Initialize(ScenarioEntryData data) {
        img_selected.color = col_normal;

        ref_data = data;

        txt_title.text = ref_data.Title;
        txt_subtitle.text = ref_data.Subtitle;

        // Clearing first means a second Initialize on the same row replaces the handlers; without
        // it, one click would call the manager once per earlier Initialize.
        btn_description.onClick.RemoveAllListeners();
        // The lambdas read ref_data when clicked, not when added, so assigning ScenarioData later
        // changes which ID every button sends.
        btn_description.onClick.AddListener(() => {
            OnSelect();
            ScenarioModeManager.Instance.OnDescription(ref_data.ID);
        });
        btn_play.onClick.RemoveAllListeners();
        // Unlike the other buttons, play does not call OnSelect, so the highlight stays as it was.
        btn_play.onClick.AddListener(() => { 
            ScenarioModeManager.Instance.OnPlay(ref_data.ID);
        });
        btn_download.onClick.RemoveAllListeners();
        btn_download.onClick.AddListener(() => {
            OnSelect();
            ScenarioModeManager.Instance.OnDescription(ref_data.ID);
            ScenarioModeManager.Instance.OnDownload(ref_data.ID, OnLoadingStart, OnLoadingEnd);
        });
        btn_update.onClick.RemoveAllListeners();
        btn_update.onClick.AddListener(() => {
            OnSelect();
            ScenarioModeManager.Instance.OnDescription(ref_data.ID);
            ScenarioModeManager.Instance.OnUpdate(ref_data.ID, OnLoadingStart, OnLoadingEnd);
        });

        // An Update status shows both play and update. NONE or any other value falls to default,
        // which logs an error and leaves the buttons' visibility unchanged.
        switch (ref_data.Status) {
            case ScenarioModeManager.ScenarioStatus.Available:
                btn_play.gameObject.SetActive(true);
                btn_download.gameObject.SetActive(false);
                btn_update.gameObject.SetActive(false);
                break;
            case ScenarioModeManager.ScenarioStatus.Download:
                btn_play.gameObject.SetActive(false);
                btn_download.gameObject.SetActive(true);
                btn_update.gameObject.SetActive(false);
                break;
            case ScenarioModeManager.ScenarioStatus.Update:
                btn_play.gameObject.SetActive(true);
                btn_download.gameObject.SetActive(false);
                btn_update.gameObject.SetActive(true);
                break;
            default:
                Debug.LogError("ERROR: Scenario " + ref_data.Title + " has an invalid status!");
                break;
        }

        // A null or empty Test leaves the test marker as it was. Any other value shows it only
        // when it equals "true" exactly, so "True" hides it.
        if (!string.IsNullOrEmpty(ref_data.Test))
            img_test.gameObject.SetActive(ref_data.Test.Equals("true"));
    }

    public void OnSelect() {
        img_selected.color = col_selected;
    }

    public void OnDeselect() {
        img_selected.color = col_normal;
    }

    public void OnLoadingStart() {
        // The null check lets a row with no loading object assigned ignore the download and update
        // callbacks.
        if (go_loading)
            go_loading.SetActive(true);
    }

    public void OnLoadingEnd() {
        if (go_loading)
            go_loading.SetActive(false);
    }
}
