using UnityEngine;
using Xunit;

[Collection("GameData")]
public class FrontendScreenTests
{
    [Fact]
    public void MainMenuGoesToTheGarageAndBackThroughTheHistory()
    {
        FrontendWorld.Build(new ShopItem[0], typeof(MainMenuUI), typeof(Garage));
        Assert.Equal("MainMenu", FrontendWorld.Frontend.CurrentScreen.name);

        FrontendWorld.Click(FrontendWorld.Screen<MainMenuUI>(), "OnNextClicked");
        PlayerLoop.Run(10);
        Assert.Equal("Garage", FrontendWorld.Frontend.CurrentScreen.name);
        Assert.False(FrontendWorld.Screen<MainMenuUI>().gameObject.activeSelf);

        FrontendWorld.Frontend.GoBack();
        PlayerLoop.Run(10);
        Assert.Equal("MainMenu", FrontendWorld.Frontend.CurrentScreen.name);
        Assert.False(FrontendWorld.Screen<Garage>().gameObject.activeSelf);
        Assert.False(FrontendWorld.Frontend.HasHistory);
        FrontendWorld.NoErrors();
    }
}
