/*
 * Empty serializable base whose JSON constructor reads nothing from its node.
 */
using UnityEngine;
using SimpleJSON;

[System.Serializable]
public class BaseObject
{
    public BaseObject()
    {
    }

    public BaseObject(SimpleJSON.JSONNode input)
    {
    }
}
