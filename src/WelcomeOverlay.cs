/*
 * Fades the welcome overlay and fills in a greeting: a guest text in trial mode, otherwise the
 * translated welcome text with the user's name inserted.
 */
using UnityEngine;
using UnityEngine.UI;

public class WelcomeOverlay : MonoBehaviour
{
	[SerializeField] private float f_fadeDuration = 5f;
	[SerializeField] private CanvasGroup cgr_overlay;
	[SerializeField] private Text txt_welcomeMsg;

	// Use this for initialization
	void Start ()
    {
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_overlay, f_fadeDuration, 0f, false, false, true);

		if (MANAGER_UserManagement.Instance)
		{
            if (MANAGER_UserManagement.Instance.b_isTrialVersion)
            {
                txt_welcomeMsg.text = GUITranslationTable.Instance.GetTextByID("startup_welcomeguest_h");
                return;
            }
            var user = MANAGER_UserManagement.Instance.CurrentUser;
            var title = GUITranslationTable.Instance.GetTextByID("startup_welcomeuser_h");
            // If a title is provided, use it
            var head =  string.IsNullOrEmpty(user.Title) ? $"{user.FirstName} {user.LastName}" : $"{user.Title} {user.LastName}";
            txt_welcomeMsg.text = Utils.ReplaceTagsWith(title, new string[] { head });
		}
		else {
			// The panel is scheduled to close after the fade duration only when no user manager
			// instance exists.
			Invoke("CloseWelcomePanel", f_fadeDuration);
		}
	}

	public void CloseWelcomePanel()
	{
		this.gameObject.SetActive(false);
	}
}
