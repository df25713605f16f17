/*
 * Observer side of IDependable, notified through Refresh with no arguments.
 */
using UnityEngine;

public interface IDependent
{
    void Refresh();
}
