using UnityEngine;
using Xunit;

// Scoped announcements run through frames: a sender's local-and-children message reaches a
// reader on a child once, and old messages are purged.
[Collection("Engine")]
public class AnnouncementTests {
	[Fact]
	public void ChildReadsParentsAnnouncementOnceAndOldOnesArePurged() {
		TestGame.Start();
		var parent = new GameObject("Sender");
		var sender = parent.AddComponent<AnnounceOnTrigger>();
		sender.messageKey = "Hello";
		sender.trigger = new ActionTrigger(ActionTriggerType.Once);
		var child = new GameObject("Reader");
		child.transform.SetParent(parent.transform);
		var outsider = new GameObject("Outsider");

		Engine.Step();
		Assert.Single(child.Announcements("Hello"));
		Assert.Empty(child.Announcements("Hello"));
		Assert.Empty(outsider.Announcements("Hello"));

		var lateReader = new GameObject("Late reader");
		lateReader.transform.SetParent(parent.transform);
		for (int i = 0; i < 10; i++) Engine.Step();
		Assert.Empty(lateReader.Announcements("Hello"));
	}
}
