/*
 * Contract for an adjustable value that is stepped up or down in an edit session, ended by
 * EndEditing whose flag says whether to keep changes.
 */
using UnityEngine;

public interface IControllable
{
    void IncreaseEditValue();
    void DecreaseEditValue();
    void StartEditing();
    void EndEditing(bool keepChanges);
    void SetValue(float newValue);
    void RevertToDefaultValue();
    float GetCurrentEditValueFloat();
    int GetCurrentEditValueInt();
    string GetCurrentEditValueString();
    float GetMinValue();
    float GetMaxValue();
}
