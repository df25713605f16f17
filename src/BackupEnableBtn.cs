using UnityEngine;
using UnityEngine.UI;
using VentBackend;


/// <summary>
/// This script resolves backup parameters and enforces new values.
/// </summary>
public class BackupEnableBtn : MonoBehaviour
{
  [SerializeField]
  bool b_isDisableBtn;
  [SerializeField]
  bool b_isVirtual;
  Button btn_myButton;
  Image img_myImage;
  ModeManager ref_modeManager;


  /// <summary>
  /// Adds callbacks and updates backup values.
  /// </summary>
  void Start()
  {
    if (!btn_myButton)
    {
      btn_myButton = GetComponent<Button>();
    }
    if (!img_myImage)
    {
      img_myImage = GetComponent<Image>();
    }

    if (ApplicationManager.Instance.isC6)
    {
      ref_modeManager = FindObjectOfType<ModeManager>();
    }
    else
    {
      ref_modeManager = ApplicationManager.Instance.mainModeManager;
    }

    if (!b_isVirtual)
    {
      EventSystemExtension.ModeChange.AddListener(OnModeChange);
      OnModeChange();
    }
    else
    {
      EventSystemExtension.VirtualModeChange.AddListener(OnVirtualModeChange);
      OnVirtualModeChange();
    }
  }


  /// <summary>
  /// Removes callbacks when the button is destroyed.
  /// </summary>
  void OnDestroy()
  {
    if (!b_isVirtual)
    {
      EventSystemExtension.ModeChange.RemoveListener(OnModeChange);
    }
    else
    {
      EventSystemExtension.VirtualModeChange.RemoveListener(OnVirtualModeChange);
    }
  }


  /// <summary>
  /// Callback for the active mode change
  /// Decides whether or not the backup button should be turned on or off.
  /// </summary>
  void OnModeChange()
  {
    string curModeName = VentilatorLogic.Instance.activeModeName;
    bool isEnabled = ref_modeManager.IsBackupEnabledForMode(curModeName);

    if (isEnabled)
    {
      ref_modeManager.EnableBackupForMode(b_isVirtual);
    }
    else
    {
      ref_modeManager.DisableBackupForMode(b_isVirtual);
    }

    if (b_isDisableBtn)
    {
      btn_myButton.interactable = isEnabled;
      img_myImage.raycastTarget = isEnabled;
    }
    else
    {
      img_myImage.raycastTarget = !isEnabled;
      btn_myButton.interactable = !isEnabled;
    }
  }


  /// <summary>
  /// Callback for the virtual mode change
  /// Decides whether or not the backup button should be turned on or off.
  /// </summary>
  void OnVirtualModeChange()
  {
    string curModeName = VentilatorLogic.Instance.virtualModeName;
    bool isEnabled = ref_modeManager.IsBackupEnabledForMode(curModeName);

    if (isEnabled)
    {
      ref_modeManager.EnableBackupForMode(b_isVirtual);
    }
    else
    {
      ref_modeManager.DisableBackupForMode(b_isVirtual);
    }

    if (b_isDisableBtn)
    {
      img_myImage.raycastTarget = isEnabled;
      btn_myButton.interactable = isEnabled;
    }
    else
    {
      img_myImage.raycastTarget = !isEnabled;
      btn_myButton.interactable = !isEnabled;
    }
  }
}
