/*
 * Holds the descriptive data of one scenario, filled in from strings by the constructor. The
 * access level is parsed from its string by Object_User.GetAccessLevelFromString, while the other
 * strings are kept exactly as given. Status is not a constructor argument: it starts at NONE and
 * has to be set afterwards, because ScenarioEntry.Initialize only handles Available, Download and
 * Update and logs an error for anything else.
 */
using UnityEngine;

[System.Serializable]
public class ScenarioEntryData {
    #region Private Attributes
    private string str_id = "";

    /// <summary>
    /// Stays NONE only until the constructor overwrites it with the parsed value.
    /// </summary>
    private Object_User.UserAccessLevel accessLevel = Object_User.UserAccessLevel.NONE;

    private string str_title = "";
    private string str_subtitle = "";
    private string str_version = "";
    private string str_description = "";
    private string str_patchNotes = "";
    private string str_author = "";
    private string str_test = "";
    private string str_testGroups = "";
    #endregion

    /// <summary>
    /// Set through Status by the caller after construction; the constructor leaves it at NONE.
    /// </summary>
    private ScenarioModeManager.ScenarioStatus status = ScenarioModeManager.ScenarioStatus.NONE;

    #region Public Attributes
    public string ID {
        set { str_id = value; }
        get { return str_id; }
    }

    public Object_User.UserAccessLevel AccessLevel {
        set { accessLevel = value; }
        get { return accessLevel; }
    }

    public string Title {
        set { str_title = value; }
        get { return str_title; }
    }

    public string Subtitle {
        set { str_subtitle = value; }
        get { return str_subtitle; }
    }

    public string Version {
        set { str_version = value; }
        get { return str_version; }
    }

    public string Description {
        set { str_description = value; }
        get { return str_description; }
    }

    public string PatchNotes {
        set { str_patchNotes = value; }
        get { return str_patchNotes; }
    }

    public string Author {
        set { str_author = value; }
        get { return str_author; }
    }

    public string Test {
        set { str_test = value; }
        get { return str_test; }
    }

    public string TestGroups {
        set { str_testGroups = value; }
        get { return str_testGroups; }
    }

    public ScenarioModeManager.ScenarioStatus Status {
        set { status = value; }
        get { return status; }
    }
    #endregion

    /// <summary>
    /// Arguments are positional strings in the order shown. A null passed here replaces the empty
    /// default, and ScenarioEntry.Initialize only checks Test for null.
    /// </summary>
    public ScenarioEntryData(string iD, string accessLevel, string title, string subtitle, string version, string description, string patchNotes, string author, string test, string testGroups) {
        ID = iD;
        AccessLevel = Object_User.GetAccessLevelFromString(accessLevel);
        Title = title;
        Subtitle = subtitle;
        Version = version;
        Description = description;
        PatchNotes = patchNotes;
        Author = author;
        Test = test;
        TestGroups = testGroups;
    }
}
