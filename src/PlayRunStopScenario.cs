/*
 * Forwards a UI button's integer choice to the scenario player held in myDummy; indexes outside
 * the three handled cases fall through the switch and do nothing.
 */
using UnityEngine;

public class PlayRunStopScenario : MonoBehaviour
{
    public DummyScenarioImplementor myDummy;

    /// <summary>
    /// Runs (0), pauses (1) or stops (2) the scenario.
    /// </summary>
    /// <param name="index"></param>
    public void ChangeToPlaySwapOrRun (int index)
    {
        switch (index)
        {
            case 0:
                {
                 myDummy.PlayerRun();
                }
                break;

            case 1:
                {
                 myDummy.PlayerPause();
                }
                break;

            case 2:
                {
                 myDummy.PlayerStop();
                }
                break;
        }
    }

}
