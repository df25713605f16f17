/*
 * The scenario player of the scene, over the patient model's scenarios: lists the scenarios and the
 * chapters of the current one, selects a scenario or a chapter, and runs, pauses or stops the
 * chapter progression, scripted (chapters follow each other on time) or manual (a chapter holds
 * until the user moves on). A scenario change raises EventSystemExtension.ChangeScenario, which
 * the patient views listen to; a chapter change reaches them through the model's autoset
 * (ParamRefresh) and ChapterChangeMessage.
 */
using System.Collections.Generic;
using UnityEngine;
using VentBackend;

public class DummyScenarioImplementor : MonoBehaviour, IScenario
{
    private const int PLAYER_STOPPED = 0;
    private const int PLAYER_RUNNING = 1;
    private const int PLAYER_PAUSED = 2;

    public List<Chapter> Chapters = new List<Chapter>();

    [SerializeField]
    private BugReport ref_bugReport;

    // The model starts its first scenario with scripted progression, so the player runs.
    private int i_playerState = PLAYER_RUNNING;
    private bool b_manualProgression = false;

    private IPatientModel Model
    {
        get { return VentilatorLogic.Instance.patientModel; }
    }

    void Awake()
    {
        RefreshChapters();
    }

    public string[] GetScenarioNames()
    {
        return Model.printScenarioNames().ToArray();
    }

    /// <summary>
    /// The keys the scenario buttons use: the scenarios' names as the model holds them.
    /// </summary>
    public List<string> GetScenarioKeys()
    {
        return Model.printScenarioNames();
    }

    public int GetActiveScenarioIndex()
    {
        return Model.getCurrentScenario();
    }

    public void SetScenario(int index)
    {
        if (index < 0 || index >= Model.getNumberOfScenarios())
        {
            Debug.LogError("Scenario index out of range: " + index);
            return;
        }

        Model.selectScenario(index);
        RefreshChapters();

        // A chosen scenario starts playing from its first chapter.
        i_playerState = PLAYER_RUNNING;
        Model.setManualChapterProgression(b_manualProgression);

        if (!ref_bugReport)
        {
            ref_bugReport = FindObjectOfType<BugReport>();
        }
        if (ref_bugReport)
        {
            ref_bugReport.LogPatientScenarioEvent(Model.printScenarioNames()[index]);
        }

        EventSystemExtension.TriggerChangeScenario();
    }

    public string[] GetChapterNames()
    {
        RefreshChapters();
        string[] names = new string[Chapters.Count];
        for (int i = 0; i < Chapters.Count; i++)
        {
            names[i] = Chapters[i].sChapter;
        }
        return names;
    }

    public int GetActiveChapterIndex()
    {
        return Model.getCurrentChapter();
    }

    public void SetChapter(int index)
    {
        if (index < 0 || index >= Model.getChapterCount())
        {
            return;
        }
        Model.selectChapter(index);
    }

    public string GetStatus()
    {
        switch (i_playerState)
        {
            case PLAYER_RUNNING:
                return b_manualProgression ? "Running (manual)" : "Running";
            case PLAYER_PAUSED:
                return "Paused";
            default:
                return "Stopped";
        }
    }

    public float GetScenarioRuntime()
    {
        return Model.getCurrentScenarioDuration();
    }

    public float GetModelSpeed()
    {
        return Time.timeScale;
    }

    public float GetModelTime()
    {
        return Model.getScenarioTime();
    }

    /// <summary>
    /// Seconds left of the scenario's scripted run (the model gives no duration per chapter).
    /// </summary>
    public float GetChapterCountdown()
    {
        return Mathf.Max(0f, Model.getCurrentScenarioDuration() - Model.getScenarioTime());
    }

    public void PlayerRun()
    {
        if (i_playerState == PLAYER_STOPPED)
        {
            Model.selectChapter(0);
        }
        i_playerState = PLAYER_RUNNING;
        Model.setManualChapterProgression(b_manualProgression);
    }

    public void PlayerPause()
    {
        if (i_playerState != PLAYER_RUNNING)
        {
            return;
        }
        i_playerState = PLAYER_PAUSED;
        Model.setManualChapterProgression(true);
    }

    public void PlayerStop()
    {
        i_playerState = PLAYER_STOPPED;
        Model.setManualChapterProgression(true);
        Model.selectChapter(0);
    }

    public int GetPlayerState()
    {
        return i_playerState;
    }

    public void ProgressionScripted()
    {
        b_manualProgression = false;
        if (i_playerState == PLAYER_RUNNING)
        {
            Model.setManualChapterProgression(false);
        }
    }

    public void ProgressionManual()
    {
        b_manualProgression = true;
        Model.setManualChapterProgression(true);
    }

    /// <summary>
    /// 0 scripted, 1 manual.
    /// </summary>
    public int GetProgressionState()
    {
        return b_manualProgression ? 1 : 0;
    }

    private void RefreshChapters()
    {
        Chapters.Clear();
        int count = Model.getChapterCount();
        for (int i = 0; i < count; i++)
        {
            Chapter chapter = new Chapter();
            chapter.iChapter = i;
            chapter.sChapter = "Chapter " + i;
            Chapters.Add(chapter);
        }
    }
}
