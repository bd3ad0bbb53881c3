// The launch job: LaunchScene's flow against the server stand-in, as the player runs it.
using System.Linq;
using Xunit;

namespace Tests
{
    public class LaunchTests
    {
        [Fact]
        public void FreshInstallLoadsConfigurationAndOpensLoginScene()
        {
            var app = new AppSession();
            app.WaitForScene("LoginScene");
            app.Run(2);
            Assert.Contains("Sign in", app.Screen);
        }
    }
}
