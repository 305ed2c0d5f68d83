/*
 * Starts the whole game through TestGame.Start and checks it two ways: through the player's
 * Screen() text dump and through the UI module's panel stack. The tests check that launch lands on
 * the home panel, that a newly opened panel covers the one below, and that home buttons follow
 * their show rules.
 */
using Dalmevia;
using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void LaunchReachesTheHomeScreenThroughMEntry()
    {
        string screen = TestGame.Start().Screen();
        Assert.IsType<MEntry>(VEntry.instance);
        Assert.IsType<MArchiveModule>(V.ArchiveModule());
        Assert.True(V.UIModule().IsPanelOnTop(V.Panel<MHomePanel>()));
        Assert.Contains("[home_panel_canvas]", screen);
        Assert.Contains("Level 1", screen);
        Assert.DoesNotContain("first_loading_panel", screen);
    }

    [Fact]
    public void PanelStackPutsTheLastOpenedOnTopAndClosingUncoversTheOneBelow()
    {
        BouncePlayer.GamePlayer player = TestGame.Start();
        // An empty reply from Command means the click was accepted, and Idle then lets the panel
        // finish opening.
        Assert.Equal("", player.Command("click home_panel(Clone)/setting_button"));
        player.Idle();
        Assert.True(V.UIModule().IsPanelOnTop(V.Panel<MSettingPanel>()));
        Assert.False(V.UIModule().IsPanelOnTop(V.Panel<MHomePanel>()));
        V.UIModule().ClosePanel<MSettingPanel>();
        player.Idle();
        Assert.True(V.UIModule().IsPanelOnTop(V.Panel<MHomePanel>()));
        Assert.DoesNotContain("[setting", player.Screen());
    }
}

public class HomeTests
{
    [Fact]
    public void HomeShowsButtonsByTheirRules()
    {
        string home = TestGame.Start().Screen();
        Assert.Contains("home_panel(Clone)/video_button", home);
        Assert.Contains("home_panel(Clone)/rate_market_button", home);
        // The market rating button shows and the plain rating button does not.
        Assert.DoesNotContain("home_panel(Clone)/rate_button", home);
        Assert.Contains("Play", home);
    }
}
