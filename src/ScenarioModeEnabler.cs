/*
 * Toggles a button when every key in list_secretKeys is held at once and the logged-in user has
 * Expert access. Each toggle starts a cooldown, which a coroutine counts down in unscaled time.
 * Until the cooldown reaches zero, Update ignores the keys.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ScenarioModeEnabler : MonoBehaviour
{
    [SerializeField] private List<KeyCode> list_secretKeys = new List<KeyCode>() { };
    [SerializeField] private Button btn_myButton;
    [SerializeField] private float f_cooldown;

    private float f_cooldownTimer;

    private void Start()
    {
        if (!btn_myButton)
        { btn_myButton = GetComponent<Button>(); }
        // An empty list defaults to Left Control, Left Shift and H.
        if(list_secretKeys.Count < 1)
        {
            list_secretKeys.Add(KeyCode.LeftControl);
            list_secretKeys.Add(KeyCode.LeftShift);
            list_secretKeys.Add(KeyCode.H);
        }
    }

    // Update is called once per frame
    void Update()
    {
        int iCount = 0;
        foreach (KeyCode keycode in list_secretKeys)
        { if (Input.GetKey(keycode)) { iCount++; } }

        if (iCount.Equals(list_secretKeys.Count) && f_cooldownTimer <= 0)
        {
            if (MANAGER_UserManagement.Instance) 
            {
                if (MANAGER_UserManagement.Instance.CurrentUser != null)
                {
                    if (MANAGER_UserManagement.Instance.CurrentUser.AccessLevel.Equals(Object_User.UserAccessLevel.Expert))
                    { ActivateScenarioButton(); }
                }
            }
        }
    }

    /// <summary>
    /// The cooldown stops the toggle from repeating on every frame the keys stay held. With
    /// f_cooldown at 0, the timer never rises, so the coroutine ends at once.
    /// </summary>
    private void ActivateScenarioButton()
    {
        //Set the cooldown timer
        f_cooldownTimer += (f_cooldown);
        StartCoroutine(TimerCoroutine());

        //Activate the button
        if (btn_myButton.gameObject != gameObject)
        { btn_myButton.gameObject.SetActive(!btn_myButton.gameObject.activeInHierarchy); }
        // interactable flips in every case. The object's active state flips only when the button
        // sits on another object, so this component keeps running.
        btn_myButton.interactable = !btn_myButton.interactable;
    }

    IEnumerator TimerCoroutine()
    {
        while(f_cooldownTimer > 0 )
        {
            f_cooldownTimer -= Time.unscaledDeltaTime;
            yield return null;
        }
        yield return null;
    }
}
