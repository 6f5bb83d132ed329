/*
 * Runs the host twice on the same seeded GameScene script, once with --collisions and once
 * without, and compares the output. The collision run must exit with 0 after a few heavy energy
 * drops and a death, and the plain run must exit with 1 and print no collision lines.
 */
using System.Globalization;
using System.Linq;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The host's --collisions: riders meet the placeholder barriers, a head-on hit hurts and
	/// repeated hits kill the rider.
	/// </summary>
	public class CollisionHostTests
	{
		[Fact]
		public void HeadOnBarrierHitsDrainTheEnergyUntilTheRiderDiesAndTheRunEndsEarlierThanWithoutCollisions()
		{
			const string Script = "watch GameManager GameManager.m_energyValue\nuntil-scene NewScoreSummary 40\n";
			var hit = HostTests.RunHost(HostTests.NewDataFolder(), Script, "--scene", "GameScene", "--seed", "1", "--collisions");
			var plain = HostTests.RunHost(HostTests.NewDataFolder(), Script, "--scene", "GameScene", "--seed", "1");
			Assert.True(hit.Code == 0, hit.Output);
			Assert.True(plain.Code == 1, plain.Output);
			float[] energy = RunTests.Watched(hit.Output, "GameManager.m_energyValue").Where(v => v != "null").Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
			// A hit is counted where energy falls by more than 24 between two consecutive watched
			// samples and stays above zero, so the fatal drop is left out. For example 100 then 70
			// counts, but 20 then 0 does not; one to three such hits must come before the death.
			Assert.InRange(Enumerable.Range(1, energy.Length - 1).Count(i => energy[i - 1] - energy[i] > 24f && energy[i] > 0f), 1, 3);
			Assert.Contains("Dead:Stage", hit.Output);
			Assert.DoesNotContain("Collide:", plain.Output);
		}
	}
}
