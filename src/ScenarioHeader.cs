/*
 * Shows the header of a collapsible group of scenarios sharing one status. OnFoldIn and OnFoldOut
 * swap the two fold icons, rebind the main button to the opposite method so each click toggles,
 * and report the stored status to ScenarioModeManager. Initialize should run first, or NONE is
 * reported.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScenarioHeader : MonoBehaviour {
    [SerializeField]
    private Text txt_header;

    [SerializeField]
    private GameObject go_foldin;
    [SerializeField]
    private GameObject go_foldout;

    [SerializeField]
    private Button btn_mainButton;

    private ScenarioModeManager.ScenarioStatus status = ScenarioModeManager.ScenarioStatus.NONE;

    public void Initialize(string text, ScenarioModeManager.ScenarioStatus newStatus) {
        txt_header.text = text;
        status = newStatus;
    }

    public void OnFoldIn() {
        go_foldin.SetActive(false);
        go_foldout.SetActive(true);

        btn_mainButton.onClick.RemoveAllListeners();
        btn_mainButton.onClick.AddListener(() => {
            OnFoldOut();
        });

        ScenarioModeManager.Instance.OnFoldIn(status);
    }

    public void OnFoldOut() {
        go_foldin.SetActive(true);
        go_foldout.SetActive(false);

        btn_mainButton.onClick.RemoveAllListeners();
        btn_mainButton.onClick.AddListener(() => {
            OnFoldIn();
        });

        ScenarioModeManager.Instance.OnFoldOut(status);
    }
}
