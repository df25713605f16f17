/*
 * Holds one user's profile as a list of named string properties, along with their role and group
 * lists, and turns those groups into an access tier for a device model. A user is built either
 * empty, with every profile key set to an empty string, or from a JSON node that supplies
 * properties, roles and groups. InitializeUserGroups must run before the tier means anything: it
 * fills the expert and advanced rule tables and then stores the tier that GetAccessLevel works
 * out. The string helpers convert tiers to and from display and storage text, and
 * IsAllowedToTestScenario checks the user's groups against a scenario's test groups.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

[Serializable]
public class Object_User : BaseObject
{
    /// <summary>
    /// Backing store for every string accessor below, looked up by exact, case-sensitive key; if a
    /// key appears twice, the first entry wins.
    /// </summary>
    [SerializeField] protected List<Object_Property> list_properties;

    #region PROPERTY GETTERS & SETTERS

    /// <summary>
    /// Each accessor finds its entry by key and reads or writes its Value; if no entry has that
    /// key, Find returns null and both get and set throw a NullReferenceException, so a user built
    /// from JSON without that key cannot use it.
    /// </summary>
    public string Name
    {
        get => list_properties.Find(entry => entry.Name.Equals("name")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("name")).Value = value;
    }

    public string FirstName
    {
        get => list_properties.Find(entry => entry.Name.Equals("firstName")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("firstName")).Value = value;
    }

    public string LastName
    {
        get => list_properties.Find(entry => entry.Name.Equals("lastName")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("lastName")).Value = value;
    }
    
    public string UserName
    {
        get => list_properties.Find(entry => entry.Name.Equals("username")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("username")).Value = value;
    }
    
    public string Gender
    {
        get => list_properties.Find(entry => entry.Name.Equals("gender")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("gender")).Value = value;
    }
    
    /// <summary>
    /// Stored under the key "academicTitle", not "title".
    /// </summary>
    public string Title
    {
        get => list_properties.Find(entry => entry.Name.Equals("academicTitle")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("academicTitle")).Value = value;
    }
    
    public string Country
    {
        get => list_properties.Find(entry => entry.Name.Equals("country")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("country")).Value = value;
    }

    public string State
    {
        get => list_properties.Find(entry => entry.Name.Equals("state")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("state")).Value = value;
    }

    public string City
    {
        get => list_properties.Find(entry => entry.Name.Equals("city")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("city")).Value = value;
    }

    public string ZipCode
    {
        get => list_properties.Find(entry => entry.Name.Equals("zipCode")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("zipCode")).Value = value;
    }

    public string Language
    {
        get => list_properties.Find(entry => entry.Name.Equals("language")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("language")).Value = value;
    }

    public string Company
    {
        get => list_properties.Find(entry => entry.Name.Equals("company")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("company")).Value = value;
    }

    public string Department
    {
        get => list_properties.Find(entry => entry.Name.Equals("department")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("department")).Value = value;
    }

    public string Position
    {
        get => list_properties.Find(entry => entry.Name.Equals("position")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("position")).Value = value;
    }

    public string Email
    {
        get => list_properties.Find(entry => entry.Name.Equals("email")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("email")).Value = value;
    }

    public string Profession
    {
        get => list_properties.Find(entry => entry.Name.Equals("profession")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("profession")).Value = value;
    }

    public string Address
    {
        get => list_properties.Find(entry => entry.Name.Equals("address")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("address")).Value = value;
    }

    public string Phone
    {
        get => list_properties.Find(entry => entry.Name.Equals("phone")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("phone")).Value = value;
    }

    public string Mobile
    {
        get => list_properties.Find(entry => entry.Name.Equals("mobile")).Value;
        set => list_properties.Find(entry => entry.Name.Equals("mobile")).Value = value;
    }
    
    /// <summary>
    /// The getter hands out the live list, while the setter keeps a copy, so later changes to the
    /// caller's list do not reach this user.
    /// </summary>
    public List<Object_Property> Properties
    {
        get => list_properties;
        set => list_properties = new List<Object_Property>(value);
    }

    public List<string> Roles
    {
        get => list_roles;
        set => list_roles = new List<string>(value);
    }

    public List<string> Groups
    {
        get => list_groups;
        set => list_groups = new List<string>(value);
    }

    /// <summary>
    /// Stays NONE until InitializeUserGroups or SetAsTrial assigns it.
    /// </summary>
    public UserAccessLevel AccessLevel => accessLevel;

    #endregion
    /// <summary>
    /// Rule tables: each entry pairs a device flag with the groups that grant this tier on that
    /// device, and GetAccessLevel uses the first entry whose flag matches; while empty, every
    /// lookup falls through to Basic.
    /// </summary>
    public List<UserAccessLevelClass> list_accessLevelExpert = new List<UserAccessLevelClass>();
    public List<UserAccessLevelClass> list_accessLevelAdvanced = new List<UserAccessLevelClass>();

    
    [SerializeField] protected UserAccessLevel accessLevel = UserAccessLevel.NONE;
    [SerializeField] protected List<string> list_roles = new List<string>();
    [SerializeField] protected List<string> list_groups = new List<string>();

    #region CONSTRUCTORS

    /// <summary>
    /// Seeds every known key with an empty string so that each accessor reads "" instead of
    /// throwing.
    /// </summary>
    public Object_User()
    {
        list_properties = new List<Object_Property>();
        list_properties.Add(new Object_Property("name", ""));
        list_properties.Add(new Object_Property("firstName", ""));
        list_properties.Add(new Object_Property("lastName", ""));
        
        list_properties.Add(new Object_Property("username", ""));
        list_properties.Add(new Object_Property("gender", ""));
        list_properties.Add(new Object_Property("academicTitle", ""));
        list_properties.Add(new Object_Property("country", ""));
        list_properties.Add(new Object_Property("state", ""));
        list_properties.Add(new Object_Property("city", ""));
        list_properties.Add(new Object_Property("zipCode", ""));
        list_properties.Add(new Object_Property("language", ""));
        list_properties.Add(new Object_Property("company", ""));
        list_properties.Add(new Object_Property("department", ""));
        list_properties.Add(new Object_Property("position", ""));
        list_properties.Add(new Object_Property("email", ""));
        list_properties.Add(new Object_Property("profession", ""));
        list_properties.Add(new Object_Property("address", ""));
        list_properties.Add(new Object_Property("phone", ""));
        list_properties.Add(new Object_Property("mobile", ""));
    }
    
    //Constructor for user creation through JSON
    public Object_User(JSONNode input) : base(input)
    {
        // Replaces the list completely, so only keys present in the JSON exist afterwards.
        Properties = new List<Object_Property>();

        // ADD PROPERTIES FIELDS
        if (input["properties"] != null && input.Tag == JSONNodeType.Object)
        {
            foreach (var value in input["properties"].AsObject)
            {
                Object_Property nProp = new Object_Property(value.Key, value.Value);
                Properties.Add(nProp);
            }
        }

        //SETUP ROLES
        if (input["rolelist"] != null)
        {
            if (input["rolelist"]["list"] != null)
            {
                // The string loop variable turns each array element into text through SimpleJSON's
                // implicit string conversion.
                foreach (string role in input["rolelist"]["list"].AsArray)
                {
                    Roles.Add(role);
                }
            }
        }

        //SETUP GROUPS
        if (input["groupList"] != null)
        {
            if (input["groupList"]["list"] != null)
            {
                JSONArray array = input["groupList"]["list"].AsArray;
                for (int i = 0; i < array.Count; ++i)
                {
                    // ToString gives the element's JSON text, so a string comes back wrapped in
                    // quotes, for example "partner-net" with its quotes, and Replace strips them
                    // to partner-net; any double quote inside the value is removed as well.
                    string group = array[i].ToString();
                    group = group.Replace("\"", "");
                    Groups.Add(group);
               }
            }
        }
    }

    #endregion

    /// <summary>
    /// Builds fixed tables in which Simulator_expert grants Expert and Simulator_advanced or
    /// partner-net grant Advanced, with one entry for each device flag, and then computes the
    /// stored tier for the given flag.
    /// </summary>
    public void InitializeUserGroups(bool isC6)
    {
        bool _isC6 = true;

        List<string> _groups = new List<string>();
        _groups.Add("Simulator_expert");
        UserAccessLevelClass u4 = new UserAccessLevelClass(_isC6,_groups);

        bool _isC3 = false;
        List<string> g2 = new List<string>();
        g2.Add("Simulator_expert");
        UserAccessLevelClass u3 = new UserAccessLevelClass(_isC3, g2);

        bool c6 = true;
        List<string> g3 = new List<string>();
        g3.Add("Simulator_advanced");
        g3.Add("partner-net");
        UserAccessLevelClass u2 = new UserAccessLevelClass(c6, g3);

        bool isc3 = false;
        List<string> g4 = new List<string>();
        g4.Add("Simulator_advanced");
        g4.Add("partner-net");
        UserAccessLevelClass u1 = new UserAccessLevelClass(isc3, g4);

        // Order within each list does not matter, because lookups select the entry by flag.
        list_accessLevelExpert = new List<UserAccessLevelClass>() { u4, u3 };

        list_accessLevelAdvanced = new List<UserAccessLevelClass>() { u2, u1 };

        accessLevel = GetAccessLevel(isC6);
    }

    /// <summary>
    /// Keeps its own copy of the group list, so the caller's list can be reused.
    /// </summary>
    [Serializable]
    public class UserAccessLevelClass
    {
        public bool isC6;
        public List<string> groups = new List<string>();

        public UserAccessLevelClass(bool isC6, List<string> groups)
        {
            this.isC6 = isC6;
            this.groups = new List<string>(groups);
        }

    }

    /// <summary>
    /// NONE marks a tier that has not been computed yet, and GetAccessLevelString shows it as
    /// "Guest".
    /// </summary>
    public enum UserAccessLevel { Basic, Advanced, Expert, NONE }
    // Grabs the user access level based on the isC6 flag and the user's groups
    public UserAccessLevel GetAccessLevel(bool isC6)
    {
        if (isC6)
        {
            // Grab the set of access levels for the specified device (C6)
            var expertLevelForSpecifiedDevice = list_accessLevelExpert.Find(entry => entry.isC6 == true);
            if (expertLevelForSpecifiedDevice != null)
            {
                foreach (var userGroup in Groups)
                {
                    if (expertLevelForSpecifiedDevice.groups.Contains(userGroup))
                        return UserAccessLevel.Expert;
                }
            }

            //Compare with advanced only if user is not expert.
            var advancedLevelForSpecifiedDevice = list_accessLevelAdvanced.Find(entry => entry.isC6 == true);
            if (advancedLevelForSpecifiedDevice != null)
            {
                foreach (var userGroup in Groups)
                {
                    if (advancedLevelForSpecifiedDevice.groups.Contains(userGroup))
                        return UserAccessLevel.Advanced;
                }
            }

            return UserAccessLevel.Basic;
        }
        else
        {
            // Grab the set of access levels for the specified device (C3)
            var expertLevelForSpecifiedDevice = list_accessLevelExpert.Find(entry => entry.isC6 == false);
            if (expertLevelForSpecifiedDevice != null)
            {
                foreach (var userGroup in Groups)
                {
                    if (expertLevelForSpecifiedDevice.groups.Contains(userGroup))
                        return UserAccessLevel.Expert;
                }
            }
          
            //Compare with advanced only if user is not expert.
            var advancedLevelForSpecifiedDevice = list_accessLevelAdvanced.Find(entry => entry.isC6 == false);
            if (advancedLevelForSpecifiedDevice != null)
            {
                foreach (var userGroup in Groups)
                {
                    if (advancedLevelForSpecifiedDevice.groups.Contains(userGroup))
                        return UserAccessLevel.Advanced;
                }
            }

            return UserAccessLevel.Basic;
        }
    }

    /// <summary>
    /// Drops every existing group and sets Basic directly; TRIAL is in no rule table, so a later
    /// GetAccessLevel also yields Basic.
    /// </summary>
    public void SetAsTrial()
    {
        list_groups.Clear();
        list_groups.Add("TRIAL");
        accessLevel = UserAccessLevel.Basic;
    }

    // Format display of access level based on UserAccessLevel
    public string GetAccessLevelString(UserAccessLevel level = UserAccessLevel.NONE)
    {
        //If level argument was not assigned or is NONE, Retrieve AccessLevel from user.
        UserAccessLevel accessLevel = level.Equals(UserAccessLevel.NONE) ? GetAccessLevel(ApplicationManager.Instance.isC6) : level;
        switch (accessLevel)
        {
            case UserAccessLevel.Basic:
                return "Regular";
            case UserAccessLevel.Advanced:
                return "Advanced";
            case UserAccessLevel.Expert:
                return "Expert";
            case UserAccessLevel.NONE:  
                return "Guest";
            default:
                return "";
        }
    }
    
    /// <summary>
    /// ToUpper makes the match case-insensitive, so "regular" and "Basic" both give Basic and
    /// unknown text gives NONE; a null argument throws.
    /// </summary>
    public static UserAccessLevel GetAccessLevelFromString(string accessLevel)
    {
        switch (accessLevel.ToUpper())
        {
            case "BASIC":
            case "REGULAR":
                return UserAccessLevel.Basic;
            case "ADVANCED":
                return UserAccessLevel.Advanced;
            case "EXPERT":
                return UserAccessLevel.Expert;
            default:
                return UserAccessLevel.NONE;
        }
    }

    /// <summary>
    /// Output round-trips through GetAccessLevelFromString, including "NONE", which falls to that
    /// method's default case.
    /// </summary>
    public static string GetStringFromAccessLevel(UserAccessLevel accessLevel)
    {
        switch (accessLevel)
        {
            case UserAccessLevel.Basic:
                return "Basic";
            case UserAccessLevel.Advanced:
                return "Advanced";
            case UserAccessLevel.Expert:
                return "Expert";
            default:
                return "NONE";
        }
    }

    /// <summary>
    /// Membership in Simulator_tester-general allows every scenario. Otherwise testGroups is read
    /// as a comma-separated list matched exactly and without trimming: with "groupA,groupB", a user
    /// in groupB gets true, but "groupA, groupB" yields " groupB", which does not match.
    /// </summary>
    public bool IsAllowedToTestScenario(string testGroups)
    {
        bool result = false;
        if (list_groups.Contains("Simulator_tester-general"))
        {
            result = true;
        }
        else
        {
            if (testGroups.Contains(","))
            {
                string[] groups = testGroups.Split(',');
                for (int i = 0; i < groups.Length; i++)
                {
                    if (list_groups.Contains(groups[i]))
                    {
                        result = true;
                        break;
                    }
                }
            }
            else
            {
                if (list_groups.Contains(testGroups))
                {
                    result = true;
                }
            }
        }

        return result;
    }
}
