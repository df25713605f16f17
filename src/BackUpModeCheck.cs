/*
 * Shows the apnea button only when the linked GetBackUpMode reports that its mode has a backup
 * mode, checking again each time the object is enabled.
 */
using UnityEngine;

public class BackUpModeCheck : MonoBehaviour {

    public GetBackUpMode myGetBackUpMode;
    public GameObject ApneaButton;

    private void OnEnable()
    {
        CheckApneaButton();
    }

    public void CheckApneaButton()
    {
        if(myGetBackUpMode != null && ApneaButton != null)
        {
            ApneaButton.SetActive(true);
            bool backupActive = myGetBackUpMode.ModeHasBackUpMode();
            ApneaButton.SetActive(backupActive);
        }
    }


}
