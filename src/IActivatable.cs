using UnityEngine;
using UnityEngine.UI;

/**
 * Declares that the implementing class can be switched using a bool.
 *
 * The state should be persisted across disables.
 */
public interface IActivatable {
    void Activate(bool active);
}
