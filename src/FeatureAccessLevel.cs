/*
 * The user level each lockable feature needs (the scenario catalogue, the compliance editor), as
 * the scene sets it. AccessLevelLock asks it for the level of its feature. NONE is the feature of a
 * lock that guards nothing: it needs no level (UserAccessLevel.NONE), which AccessLevelLock lets
 * through when no user management is present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FeatureAccessLevel : MonoBehaviour
{
    public enum FeatureID { NONE, ScenarioCatalogue, ComplianceEditor }

    [Serializable]
    public class FeatureLevel
    {
        public FeatureID feature;
        public Object_User.UserAccessLevel accessLevel = Object_User.UserAccessLevel.Expert;
    }

    [SerializeField] private List<FeatureLevel> list_featureLevels = new List<FeatureLevel>();

    /*
     * The level the feature needs. A feature the list does not name needs the highest user level
     * (Expert), so a lock set up without its entry stays closed to lower levels.
     */
    public Object_User.UserAccessLevel GetAccessLevel(FeatureID featureID)
    {
        if (featureID == FeatureID.NONE)
        {
            return Object_User.UserAccessLevel.NONE;
        }

        FeatureLevel entry = list_featureLevels.Find(cur => cur.feature == featureID);
        if (entry != null)
        {
            return entry.accessLevel;
        }
        return Object_User.UserAccessLevel.Expert;
    }
}
