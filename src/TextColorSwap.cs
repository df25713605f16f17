/*
 * Colours a Text, or a TextMeshPro text when there is no Text, with one of two colours. With
 * bHasParentButtonUseInteractable set, it follows the parent's Button each frame, or its Toggle if
 * there is no Button, so a non-interactable control shows FalseColor.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TextColorSwap : MonoBehaviour {
    public Color TrueColor;
    public Color FalseColor;
    public bool bHasParentButtonUseInteractable;
    Text myText;
    TextMeshProUGUI myAltText;
    Button myB;
    Toggle myT;
    void Start() {
        myText = gameObject.GetComponent<Text>();
        if (!myText) myAltText = GetComponent<TextMeshProUGUI>();
        if(bHasParentButtonUseInteractable && gameObject.transform.parent != null) {
            myB = gameObject.transform.parent.gameObject.GetComponent<Button>();
            if (!myB) myT = gameObject.transform.parent.gameObject.GetComponent<Toggle>();
        }
    }

    void Update() {
        if(bHasParentButtonUseInteractable) {
            if(myB != null)  SwapColor(myB.interactable);
            if (myT) SwapColor(myT.interactable);
        }
    }


    /// <summary>
    /// True gives TrueColor and false gives FalseColor; with neither text component present,
    /// nothing changes.
    /// </summary>
    public void SwapColor(bool color) {
        if(myText != null) {
            if(color) {
                myText.color = TrueColor;
            } else {
                myText.color = FalseColor;
            }
        } else if(myAltText)
        {
            if (color)
            {
                myAltText.color = TrueColor;
            }
            else
            {
                myAltText.color = FalseColor;
            }
        }
    }




}
