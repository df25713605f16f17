/*
 * Contract for the simulated patient: body data (height in cm or inch, gender, IBW), scenario and
 * chapter selection and timing, and per-breath control. beginInspiration takes a trigger and the
 * full set of ventilation settings for one breath and returns an int, as pollSpontaneousRate does.
 */
using System.Collections.Generic;

namespace VentBackend
{
    public interface IPatientModel
    {
        float GetCustomModeSettingFloat(string value);
        float CustomModeSettingsFloat(string value, float fVal);
        float modifyInitialParameter(string id, float fval);
        void setHeight_cm(float height_cm, bool inStandby);
        void setHeight_inch(float height_inch, bool inStandby);
        void setGender(int gender, bool inStandby);
        float calculateIBW(int gender, float height_cm);
        float getIBW();
        int getNumberOfScenarios();
        int getCurrentScenario();
        int getCurrentChapter();
        int getChapterCount();
        void selectScenario(int scenarioNum);
        void selectChapter(int chapterNum);
        float getScenarioTime();
        float getCurrentScenarioDuration();
        List<string> printScenarioNames();
        void setManualChapterProgression(bool manualProgression);
        /// <summary>
        /// Hands over the IPatientModelAutoset sink that takes startup and ventilation parameters.
        /// </summary>
        void initAutoset(IPatientModelAutoset autoSet);
        int beginInspiration(TriggerType trigger, bool VolumeControlled, float Rate, float Peep, float Pinsp_or_Vt, float FiO2, float I2E);
        int pollSpontaneousRate();
    }
}
