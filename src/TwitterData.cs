/// <summary>
/// Plain holder for one post's fields; ToString joins screen name, text, retweet count and profile
/// image URL into one readable sentence.
/// </summary>
public class TwitterData {
	public long retweetCount;
	public string tweetText = string.Empty;
	public string screenName = string.Empty;
	public string profileImageUrl = string.Empty;
	public string createdAt = string.Empty;

	public override string ToString() {
		return screenName + " posted: \"" + tweetText + "\" and retweeted " + retweetCount.ToString() + " times. Profile image URL: " + profileImageUrl;
	}
}
