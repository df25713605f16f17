using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SubMenu : MonoBehaviour, IPointerClickHandler {
    public GameObject gSubMenu;
    public GameObject gContainer;
    public bool bCloseContainer = true;
    public Button bContainerControlButton;
    public ModeManager myModeManager;
    private bool bAddedToManager = false;

    public void OnPointerClick(PointerEventData eventData) {
        OpenSubMenu();
        if(myModeManager != null && bContainerControlButton != null) {
            if(!bAddedToManager) {
                myModeManager.AddSubMenu(bContainerControlButton, gSubMenu);
                bAddedToManager = true;
            } 
        }
        
    }

    private void OpenSubMenu() {
        //If the subMenu exists, and it's not already active.
        if(gSubMenu != null && !gSubMenu.activeSelf) {
            //Set it to active.
            gSubMenu.SetActive(true);
            //If the container is not null, and we have to close the container, set it to inactive
            if(bCloseContainer && gContainer != null) gContainer.SetActive(false);
        }
    }

    private void OnDisable() {

    }
}
