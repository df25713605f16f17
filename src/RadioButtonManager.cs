/*
 * Makes a set of UI buttons act as a radio group by making the clicked one non-interactable and
 * re-enabling the rest. Start wires click listeners and reorders the array for specific GameObject
 * names, then, when bDefaultSet is on, selects the first button of the possibly reordered array.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RadioButtonManager : MonoBehaviour
{
    public bool bDefaultSet = true;

    public enum Gender {
        None,
        Male,
        Female
    }

    public Button[] MyRadioButtons;

    /// <summary>
    /// Reorder the radio button index according to string list naming.
    /// </summary>
    /// <param name="names"></param>
    public void SetIndexOrder(string [] names)
    {
        List<Button> newButtons = new List<Button>();
        List<string> nameList = new List<string>();
        nameList.AddRange(names);

        // Scans all buttons for each name suffix in order; a button matching several suffixes is
        // added once per match, and buttons matching none drop out of MyRadioButtons.
        for (int i = 0; i < nameList.Count; i++)
        {
            bool found = false;
            foreach (Button f in MyRadioButtons)
            {
                if (f.name.EndsWith(nameList[i]))
                {
                    newButtons.Add(f);
                    found = true;
                }
            }
            if (found == false)
            {
                Debug.LogError("No matched for string: " + nameList[i]);
            }
            
        }

        MyRadioButtons = newButtons.ToArray();
    }

    public void ButtonClicked(Button bWasClicked)
    {
        List<Button> Buttons = new List<Button>();
        Buttons.AddRange(MyRadioButtons);

        // A button outside the group is ignored; otherwise the clicked one becomes
        // non-interactable as its selected state.
        if (Buttons.Contains (bWasClicked)) {

            foreach (Button f in Buttons) {

                if (f == bWasClicked) {
                    f.interactable = false;
                }
                else {
                    f.interactable = true;
                }
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        //GAME OBJECT THAT IS PART OF CONFIRM POPUP
        if (gameObject.name == "Confirm ") {

            foreach (Button f in MyRadioButtons) {
                // Copies the loop variable so each lambda holds its own button.
                Button tempButton = f;
                f.onClick.AddListener( () => { ButtonClicked(tempButton); });
            }
        }

        if (gameObject.name == "Popup Standby Adult") {

            string [] buttonIndexOrder = new string[2] {" Male", " Female" };

            SetIndexOrder(buttonIndexOrder);
        }
        if (gameObject.name == "Tab AdultPed") {
            string[] buttonIndexOrder = new string[1] {"1" };

            SetIndexOrder(buttonIndexOrder);
        }


        // Runs after any reordering, so the default is the first button of the new order; an empty
        // array skips it.
        if (bDefaultSet && MyRadioButtons.Length != 0) {

            ButtonClicked(MyRadioButtons[0]);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
