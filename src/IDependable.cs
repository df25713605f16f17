/*
 * Observer source that registers dependents and exposes its current float value.
 */
using UnityEngine;

public interface IDependable
{
    void Register(IDependent subscriber);
    void Unregister(IDependent unsubscriber);
    float GetValue();
}
