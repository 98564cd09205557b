/// <summary>
/// Holds one horoscope's three texts; the constructor stores its arguments unchanged, in field
/// order.
/// </summary>
public class Horoscope {
	public string description;
	public string playIdeas;
	public string parentingTips;
	
	public Horoscope(string description, string playIdeas, string parentingTips) {
		this.description = description;
		this.playIdeas = playIdeas;
		this.parentingTips = parentingTips;
	}
}
