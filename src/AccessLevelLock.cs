/*
 * Fires ToExecuteIfAllowed or ToExecuteIfDenied after comparing the current user's access level
 * with the level the scene's FeatureAccessLevel requires for featureID. If there is no user
 * manager, only features that require NONE are allowed.
 */
using System;
using UnityEngine;
using UnityEngine.Events;



public class AccessLevelLock : MonoBehaviour
{
  [SerializeField]
  FeatureAccessLevel.FeatureID featureID = FeatureAccessLevel.FeatureID.NONE;
  [SerializeField]
  UnityEvent ToExecuteIfAllowed;
  [SerializeField]
  UnityEvent ToExecuteIfDenied;


  public void Process()
  {
    FeatureAccessLevel feature = FindObjectOfType<FeatureAccessLevel>();

    if (MANAGER_UserManagement.Instance)
    {
      Object_User.UserAccessLevel userLevel = MANAGER_UserManagement.Instance.CurrentUser.GetAccessLevel(ApplicationManager.Instance.isC6);

      // A user at level NONE is denied even when the feature itself requires NONE.
      if (userLevel.Equals(Object_User.UserAccessLevel.NONE))
      {
        Deny();
        return;
      }

      // Compares the enum values, so a higher user level meets any lower requirement.
      if (userLevel >= feature.GetAccessLevel(featureID))
      {
        Allow();
      }
      else
      {
        Deny();
      }
    }
    else
    {
      if (feature.GetAccessLevel(featureID).Equals(Object_User.UserAccessLevel.NONE))
        Allow();
      else
        Deny();
    }
  }

  void Allow()
  {
    ToExecuteIfAllowed.Invoke();
  }

  void Deny()
  {
    // Deny shows a message and fires ToExecuteIfDenied only when a user manager exists; otherwise
    // it does nothing.
    if (MANAGER_UserManagement.Instance)
    {
      FeatureAccessLevel feature = FindObjectOfType<FeatureAccessLevel>();
      string requiredLevel = MANAGER_UserManagement.Instance.CurrentUser.GetAccessLevelString(feature.GetAccessLevel(featureID));
      string currentLevel = MANAGER_UserManagement.Instance.CurrentUser.GetAccessLevelString(Object_User.UserAccessLevel.NONE);
      FindObjectOfType<AccessLevelMessage>().DisplayMessage(requiredLevel, currentLevel);

      ToExecuteIfDenied.Invoke();
    }

  }
}
