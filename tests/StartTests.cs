/*
 * One fire-key press by the offline local player spends one of the 30 loaded rounds and spawns
 * exactly one projectile without engine exceptions.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void LocalPlayerFiresOnceFromTheFireKey()
	{
		Player player = World.Offline();
		Gun gun = World.GiveGun(player, 60);
		EngineHost.RunFor(1f);
		Assert.Equal(30, gun.bullets);

		World.Press(KeyCode.Mouse0);

		Assert.Equal(29, gun.bullets);
		Assert.Single(Object.FindObjectsOfType<ProjectileHit>());
		Assert.Empty(EngineHost.Exceptions);
	}
}
