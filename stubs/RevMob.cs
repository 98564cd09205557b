// Stand-in for the RevMob ads SDK; it is not rebuilt. It shows no ads: a link only prints that it opens.
using System;
using System.Collections.Generic;

public interface IRevMobListener { }

public class RevMobFullscreen { }

public class RevMobLink {
	public void Open() {
		Console.WriteLine("RevMob link opened");
	}
}

public class RevMob {
	public static RevMob Start(Dictionary<string, string> appIds, string gameObjectName) {
		return new RevMob();
	}
	
	public RevMobLink CreateLink() {
		return new RevMobLink();
	}
}
