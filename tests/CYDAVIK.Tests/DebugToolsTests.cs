using Xunit;

namespace CYDAVIK.Tests
{
    /// <summary>
    /// The debug tools (078, 079, 083) from the app's start by host/inputs/debug-options.txt: the debug panel starts an
    /// activity by its CID (its state loads with the activity's data, as from the hub), then validates three template
    /// activities against the server stand-in (Assets/Server/activities/mc-template-00*.json): those whose keys all exist
    /// pass, one with a missing widget key fails naming the key.
    /// </summary>
    [Collection("EngineLoop")]
    public class DebugToolsTests : HostJobTests
    {
        [Fact]
        public void TheDebugPanelStartsAnActivityByCidAndValidatesTemplateActivities()
        {
            Run("debug-options", out string log);

            AssertInOrder(log, "scene MultipleChoice loaded", "[SRDebugger] bug report sheet:", "mc-template-001: VALIDATION PASSED",
                "mc-template-002: VALIDATION PASSED", "mc-template-003: VALIDATION FAILED", "MultipleChoice_TextSelectWidget");
        }
    }
}
