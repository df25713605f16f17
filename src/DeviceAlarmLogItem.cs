/*
 * One coloured row of the alarm log. Set takes three strings (time, label, help), colours the row,
 * and rebinds its button. A click copies the label and help into the shared popup and activates
 * its blocking object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeviceAlarmLogItem : MonoBehaviour
{
    [SerializeField]
    private Text txt_timeStamp;

    [SerializeField]
    private Text txt_msg;

    [SerializeField]
    private Button btn_bufferEntryBtn;
    [SerializeField]
    private Image img_bufferEntryBG;


    private AlarmPopUp ref_APU;
    public void Set(string[] stringArray, AlarmPopUp APU, Color colorBG, Color colorText)
    {
        txt_timeStamp.text = stringArray[0];
        txt_msg.text = stringArray[1];
        str_APUTitle = stringArray[1];
        str_APUContent = stringArray[2];

        txt_timeStamp.color = colorText;
        txt_msg.color = colorText;
        img_bufferEntryBG.color = colorBG;

        ref_APU = APU;
        // Old listeners are cleared first, so a reused row opens only the alarm it was last given.
        btn_bufferEntryBtn.onClick.RemoveAllListeners();
        btn_bufferEntryBtn.onClick.AddListener(() => DisplayAPU());
    }

    private string str_APUTitle = "";
    private string str_APUContent = "";

    private void DisplayAPU()
    {
        ref_APU.popUpTitle.text = str_APUTitle;
        ref_APU.popUpText.text = str_APUContent;
        ref_APU.BlockObject.SetActive(true);
    }
}
