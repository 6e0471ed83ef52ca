using Xunit;

namespace Renvizo.Audio.Design.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void LoadsAndRunsACommand()
        {
            using (Host host = new Host())
            {
                host.AddLine(0, 0, 100, 0);
                Assert.True(host.Viewer.ExecuteCommand("SelectAll"));
                Assert.Equal(1, host.View.Selection.Count);
                host.Viewer.Copy();
                Assert.Equal(1, host.Viewer.ClipboardContents.Count);
            }
        }
    }
}
