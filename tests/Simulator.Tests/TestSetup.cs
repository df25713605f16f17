using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup
{
    /// <summary>Each run keeps its player prefs in a fresh folder, as on a first start.</summary>
    [ModuleInitializer]
    internal static void FreshPlayerData()
    {
        UnityEngine.Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "simulator-tests-" + Path.GetRandomFileName());
        UnityEngine.PlayerPrefs.Reload();
    }
}
