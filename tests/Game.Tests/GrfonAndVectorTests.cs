using UnityEngine;
using Xunit;

// The game's own checks of the data format and the vector helpers log no error.
[Collection("Engine")]
public class GrfonAndVectorTests {
	[Fact]
	public void GrfonTestsAndVectorChecksLogNoError() {
		TestGame.Start();
		new GameObject("Tests").AddComponent<GrfonTests>();
		TestGame.Frames(1);
		VectorExtensions.RunUnitTests();
		Assert.Contains(TestGame.log, l => l.Contains("GRFON Tests"));
		Assert.Empty(TestGame.Errors());
	}
}
