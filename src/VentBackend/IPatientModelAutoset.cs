/*
 * Sink for startup data and ID-keyed ventilation parameters, with beginUpdate and endUpdate calls.
 */
namespace VentBackend
{
    public interface IPatientModelAutoset
    {
        void beginUpdate();
        void endUpdate();
        void setStartupParameters(int gender, float bodyHeight_cm, float ibw);
        void setVentilationParameter(string id, float value);
    }
}
