/*
 * One chapter of a scenario: its name as listed and its index in the scenario.
 */
[System.Serializable]
public class Chapter
{
    public string sChapter;
    public int iChapter;
}
