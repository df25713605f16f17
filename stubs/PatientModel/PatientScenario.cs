/*
 * Stand-in replacement of the maker's patient model, which is not in the source:
 * one named patient scenario of StreamingAssets/Scenarios.json, read by PatientModel.
 */
using System.Collections.Generic;

namespace VentBackend
{
    public class PatientScenario
    {
        public string name = "";
        public List<PatientScenarioChapter> chapters = new List<PatientScenarioChapter>();
    }
}
