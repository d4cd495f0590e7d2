/*
 * Checks that, five seconds after a first start on a fresh install, the main menu shows zero
 * points, both +100 rewards, notifications off, the plugin manager ready and the white plane
 * collider off.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartShowsTheReadyMainMenuWithTheRemoteRewards()
    {
        string output = Session.Start("wait 5\nscreen");

        Assert.Contains("pointsCounter: 0", output);
        Assert.Contains("rateBirbTxt: +100", output);
        Assert.Contains("mpBirbTxt1: +100", output);
        Assert.Contains("PushNotificationButton: Notifications Off", output);
        Assert.Contains("PluginsBindings.PMISReady", output);
        Assert.True(PluginManager.IsPluginManagerReady);
        Assert.False(GameScript.Instance.whitePlaneCollider.enabled);
        Session.NoErrors(output);
    }
}
