// Stand-in for the Unity engine's UnityEngine.SocialPlatforms (the engine is not available here): the namespace, which Geometry.cs imports without using any of it.
namespace UnityEngine.SocialPlatforms {
	// An achievement on a social platform (the game keeps its own achievements instead).
	public interface IAchievement { }
}
