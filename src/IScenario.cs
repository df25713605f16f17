/// <summary>
/// Control of the scenario player
/// </summary>
internal interface IScenario
{
    /// <summary>
    /// Names come back as arrays, and the Set methods take an index into them.
    /// </summary>
    string[] GetScenarioNames();
    int GetActiveScenarioIndex();
    void SetScenario(int index);
    string[] GetChapterNames();
    int GetActiveChapterIndex();
    void SetChapter(int index);
    string GetStatus();
    float GetScenarioRuntime();
    float GetModelSpeed();
    float GetModelTime();
    float GetChapterCountdown();
    /// <summary>
    /// Run, pause and stop drive the player; GetPlayerState reports the result as an int.
    /// </summary>
    void PlayerRun();
    void PlayerPause();
    void PlayerStop();
    int GetPlayerState();
    /// <summary>
    /// Switches chapter progression between scripted and manual; GetProgressionState reads it back
    /// as an int.
    /// </summary>
    void ProgressionScripted();
    void ProgressionManual();
    int GetProgressionState();
}
