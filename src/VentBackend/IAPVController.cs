/*
 * APV controller contract with a single float query, getControl_Pinsp.
 */
namespace VentBackend
{
    public interface IAPVController
    {
        float getControl_Pinsp();
    }
}
