using UnityEngine;

/*
 * One named string property of a user's profile. The name is fixed, the value can be written.
 */
[System.Serializable]
public class Object_Property
{
    [SerializeField] private string m_name;
    [SerializeField] private string m_value;

    public Object_Property(string name, string value)
    {
        m_name = name;
        m_value = value;
    }

    public string Name
    {
        get => m_name;
    }

    public string Value
    {
        get => m_value;
        set => m_value = value;
    }
}
