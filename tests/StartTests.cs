using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void SplashLoadsTheMenuAfterFiveSeconds()
	{
		var app = Game.Start("splash");
		Assert.NotNull(app.view.ui.splash);
		Game.Run("wait 4");
		Assert.NotNull(app.controller.GetComponentInChildren<SplashController>());
		Game.Run("wait 3");
		Assert.False(app);
		Assert.NotNull(Boot.Scenes.app.controller.GetComponentInChildren<MenuController>());
	}
}
