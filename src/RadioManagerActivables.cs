/*
 * Keeps an ordered list of IActivatable options and tracks the selected index. Options register
 * themselves, appended or at a preset slot; a click looks up the option's index, sets ActiveIndex,
 * which redraws every option, and then sends that index to Listener by SendMessage using the
 * method name in Message. Activate receives false for the selected option and true for the rest.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class RadioManagerActivables : MonoBehaviour {
    private List<IActivatable> myRadioActivables = new List<IActivatable>();
    private int _activeIndex = 0;

    public int GetRadioActivablesCount () {
        if (myRadioActivables != null) {
            return myRadioActivables.Count;
        }
        else return 0;
    }

	public int ActiveIndex
	{
		get { return _activeIndex; }
		// In-range values select and store; out-of-range values are ignored, logging an error only
		// when the list is non-empty and the value is not 0, so setting 0 on an empty list is
		// silent.
		set
		{
            if (value > -1 && value < myRadioActivables.Count)
            {
                SetRadioByIndex(value);
                _activeIndex = value;
            }
            else if (myRadioActivables.Count != 0 && value != 0)
            {
                Debug.LogError("Trying to set an index out of range for the radio button", this.gameObject);
            }
		}
	}

    public string Message;
    public GameObject Listener;

    public void RegisterRadioButton (IActivatable radioActivatable)
    {
        if (!myRadioActivables.Contains(radioActivatable))
        {
            myRadioActivables.Add(radioActivatable);
        }
    }

    /// <summary>
    /// An existing slot is overwritten; past the end the list is padded up to index with this same
    /// option, e.g. count 1 and index 3 adds it at 1, 2 and 3, so later registrations can overwrite
    /// those slots.
    /// </summary>
    public void RegisterRadioButton (IActivatable radioActivatable, int index)
    {
        if (!myRadioActivables.Contains(radioActivatable))
        {
            if (index < myRadioActivables.Count)
            {
                myRadioActivables[index] = radioActivatable;
            }
            else if (index == 0 && myRadioActivables.Count == 0)
            {
                myRadioActivables.Add(radioActivatable);
            }
            else
            {
                for (int i = myRadioActivables.Count; i <= index; i++)
                {
                    myRadioActivables.Add(radioActivatable);
                }
            }
        }
    }

    private void RemoveNulls ()
    {
        myRadioActivables.RemoveAll (item => item == null);
    }

    public void ClearRadioActivables ()
    {
        myRadioActivables.Clear();
    }

    /// <summary>
    /// Unknown options are ignored; the listener is notified only after the new index has been
    /// applied.
    /// </summary>
    public void ActivatableClicked (IActivatable clicked)
    {
        if (myRadioActivables.Contains (clicked))
        {
            ActiveIndex = myRadioActivables.IndexOf(clicked);
            SendListenerIndex();
        }
    }

    /// <summary>
    /// Sets the radio options active based on the index.
    /// </summary>
    /// <param name="index"></param>
    private void SetRadioByIndex (int index)
    {
        if (index > -1 && index < myRadioActivables.Count)
        {
            for (int i = 0; i < myRadioActivables.Count; i++)
            {
                // The selected index gets false and all others true, matching receivers such as
                // ScenarioActiveButton that show their activated look on false.
                if (i == index)
                {
                    myRadioActivables[i].Activate(false);
                }
                else myRadioActivables[i].Activate(true);
            }
        }
    }

    private void SendListenerIndex () {
        if (Listener != null) {
            Listener.SendMessage(Message, ActiveIndex);
        }
    }
    
    // Use this for initialization
    void Start()
    {
	
    }

    // Update is called once per frame
    void Update()
    {
	
    }
}
