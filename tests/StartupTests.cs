using UnityEngine;
using Xunit;

public class StartupTests : GameTest
{
	[Fact]
	public void FirstStartBeginsNewGameThenTitle()
	{
		new GameObject("Startup").AddComponent<Startup>();
		for (int i = 0; i < 100 && Application.loadedLevel == 0; i++)
			Engine.Step();
		Assert.NotEqual(0, Application.loadedLevel);
	}
}
