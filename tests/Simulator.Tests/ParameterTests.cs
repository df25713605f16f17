using VentBackend;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ParameterTests
{
    class Peep : ControlledNumberParameter
    {
        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode) { min = 0; max = 35; }
        public void Load() { GetRange().reloadDefaults(VentModeID.PCMV, 70); }
    }

    [Fact]
    public void EditConfirmAndCancelStayWithinLimitsAndSteps()
    {
        var p = new Peep();
        p.init("PEEP", 1, 0xFFFFFFFF, null, "PEEP", "PEEP", "mbar");
        p.Load();
        p.SetValue(5f);
        p.StartEditing();
        p.ChangeEditValue(3);
        Assert.Equal(8f, p.GetCurrentEditValueFloat());
        p.EndEditing(false);
        Assert.Equal(5f, p.GetCurrentValueFloat());
        p.StartEditing();
        p.ChangeEditValue(100);
        p.EndEditing(true);
        Assert.Equal(35f, p.GetCurrentValueFloat());
    }
}
