/*
 * Handles the access-denied notice. DisplayMessage passes a fixed text key to the scene's
 * UserMessage, Close fades the box out and deactivates it, and RedirectToLearnMore opens an
 * external page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



public class AccessLevelMessage : MonoBehaviour {

  [SerializeField]
  CanvasGroup cgr_box;
  [SerializeField]
  Text txt_Message;
  [SerializeField]
  List<RefreshLayout> list_refreshLayouts = new List<RefreshLayout>();

  public void DisplayMessage(string requiredLevel, string currentLevel)
  {
    FindObjectOfType<UserMessage>().SetActiveAndSetText("ERROR_function_not_available");
  }


  public void Close()
  {
    Utils.FadeTargetCanvasGroup_SmootherStep(cgr_box, 0.35f, 0, callOnShowFinish: false, callOnHideFinish: false, SetObjectInactiveOnFadeFinish: true);
  }

  public void RedirectToLearnMore()
  {
    Application.OpenURL("https://www.ventilator-vendor.example/Landingpages/Access-levels");
  }

}
