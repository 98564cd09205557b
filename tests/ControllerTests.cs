using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Prime31;
using UnityEngine;
using Xunit;

//Each test starts the program as Unity does, in a folder of its own; the vendor's host is the stand-in server.
public class ControllerTests {
	const string allProduct = "com.fetalheartbeatmonitor.all";
	static readonly int serverPort = FreePort();
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own temporary folder.
	/// </summary>
	readonly string folder = Directory.CreateTempSubdirectory().FullName;
	readonly StringWriter log = new StringWriter();
	
	static ControllerTests() {
		AppVendorServer.Start(serverPort);
	}
	
	public ControllerTests() {
		// The PlayerPrefs stub reloads when this path changes, so preferences left in memory by an
		// earlier test don't carry over.
		Application.persistentDataPath = folder;
		// GetName cuts at the first "'s": IndexOf gives 4 here, so userName becomes "Jane".
		SystemInfo.deviceName = "Jane's Phone";
		AppVendorServer.receiptsValid = false;
		IAP.catalogue.Clear();
		IAP.androidPurchasedItems.Clear();
		UseServer(true);
		Console.SetOut(log);
	}
	
	static int FreePort() {
		// Port 0 lets the system pick an unused port; stopping the listener leaves nothing
		// listening on it.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}
	
	//The proxy setting points the vendor's host at the stand-in server, or at a port where nothing listens.
	static void UseServer(bool online) {
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + (online ? serverPort : FreePort()));
	}
	
	static Controller StartApp() {
		GameObject scene = new GameObject("Controller");
		GUIScript gui = scene.AddComponent<GUIScript>();
		Controller controller = scene.AddComponent<Controller>();
		gui.audioHandler = scene.AddComponent<AudioSource>();
		// Turned off before the frames run, so the fresh-install test can check that startup turns
		// it back on.
		gui.audioHandler.enabled = false;
		Engine.RunFrames();
		return controller;
	}
	
	static void Send(Controller controller, string message, string value = "") {
		controller.gameObject.SendMessage(message, value);
		Engine.RunFrames();
	}
	
	string PlayerDataPath => Path.Combine(folder, "playerData.dat");
	
	string[] PlayerData() {
		// playerData.dat holds Base64 of UTF-8 text whose fields are separated by '|'.
		return Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(PlayerDataPath))).Split('|');
	}
	
	[Fact]
	public void AFreshInstallGetsAUserGuidThatASecondStartKeeps() {
		Controller controller = StartApp();
		string[] playerData = PlayerData();
		
		Assert.Equal(3, playerData.Length);
		Assert.True(Guid.TryParse(playerData[1], out _));
		Assert.Equal(controller.userGUID, playerData[1]);
		Assert.True(controller.GetComponent<GUIScript>().audioHandler.enabled);
		Assert.Equal(12, controller.horoscopes.Count);
		// A second start in the same folder reads the saved file and must keep the same GUID.
		Assert.Equal(controller.userGUID, StartApp().userGUID);
	}
	
	[Fact]
	public void TheHoroscopesStandInZodiacPageOrder() {
		List<Horoscope> horoscopes = StartApp().horoscopes;
		
		// Skips the enum's first member; a sign whose value is n must have the first three letters
		// of its name in horoscopes[n - 1], so value 1 checks horoscopes[0].
		foreach(Controller.ZodiacPage sign in Enum.GetValues<Controller.ZodiacPage>()[1..]) {
			Assert.Contains(sign.ToString().Substring(0, 3), horoscopes[(int)sign - 1].description);
		}
	}
	
	[Fact]
	public void ParseFlagsReadsTheServedFlagsAndNamesTheUser() {
		Controller controller = StartApp();
		GUIScript gui = controller.GetComponent<GUIScript>();
		
		// The served values; the offline test below expects different defaults, for example
		// without "CA".
		Assert.Equal(new[] { "US", "UK", "CA" }, controller.excludedTrialPayCountries);
		Assert.Equal(new[] { 1, 2 }, controller.allowedEmailCaptureTypes);
		Assert.Equal(new[] { "US", "GB" }, controller.emailCaptureCountries);
		Assert.Contains(controller.emailCaptureType, controller.allowedEmailCaptureTypes);
		// The chosen type is saved as the third playerData field.
		Assert.Equal(controller.emailCaptureType.ToString(), PlayerData()[2]);
		Assert.Equal("Jane", gui.userName);
		
		// This name has no "'s", so IndexOf gives -1 and userName is empty.
		SystemInfo.deviceName = "Pixel 7";
		gui.GetName();
		Assert.Equal(string.Empty, gui.userName);
	}
	
	[Fact]
	public void ParseFlagsOfflineFallsBackToItsDefaults() {
		// Every download now fails with a connection error, so startup keeps its built-in values.
		UseServer(false);
		Controller controller = StartApp();
		
		Assert.Equal(new[] { "US", "UK" }, controller.excludedTrialPayCountries);
		Assert.Equal(3, controller.emailCaptureType);
	}
	
	[Fact]
	public void SubmitReceiptAndroidUnlocksOnlyOnAValidReceipt() {
		Controller controller = StartApp();
		GUIScript gui = controller.GetComponent<GUIScript>();
		controller.unlock = gui.restoreDialogOn = true;
		void Submit() {
			controller.SubmitReceiptAndroid("signature", allProduct, "{}");
			Engine.RunFrames();
		}
		
		UseServer(false);
		Submit();
		Assert.Contains("WWW Error", log.ToString());
		
		UseServer(true);
		Submit();
		Assert.Contains("Invalid receipt", log.ToString());
		Assert.True(controller.unlock && gui.restoreDialogOn);
		Assert.Equal(0, PlayerPrefs.GetInt("boughtAll"));
		
		AppVendorServer.receiptsValid = true;
		Submit();
		Assert.False(controller.unlock || gui.restoreDialogOn);
		Assert.Equal(1, PlayerPrefs.GetInt("boughtAll"));
	}
	
	[Fact]
	public void AStartOrAnUnlockInTheUsLoadsTheUnlockedMenuAdInfo() {
		// The AndroidJavaObject stub turns this culture's region into the country code "US".
		CultureInfo.CurrentCulture = new CultureInfo("en-US");
		Controller controller = StartApp();
		GUIScript gui = controller.GetComponent<GUIScript>();
		Assert.Equal(gui.mainMenuAdInfoUnlocked, gui.mainMenuAdInfoLink);
		gui.mainMenuAdInfoLink = gui.mainMenuAdInfo = string.Empty;
		Send(controller, "OnURLSchemeLaunch", "confirmed");
		
		Assert.Equal(gui.mainMenuAdInfoUnlocked, gui.mainMenuAdInfoLink);
		Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "www", "bhm_menu_ad_unlocked.txt")), gui.mainMenuAdInfo);
	}
	
	[Fact]
	public void TheTrialEndsFortyEightHoursAfterItsStart() {
		Send(StartApp(), "StartTrialPeriod");
		Assert.True(StartApp().trialPeriod);
		
		// PlayerPrefs stays in memory for this folder, so the next StartApp sees this value
		// without Save.
		PlayerPrefs.SetString("dateOfTrialPeriod", DateTime.Now.AddHours(-48).ToString());
		Assert.False(StartApp().trialPeriod);
		Assert.Equal(0, PlayerPrefs.GetInt("trialPeriod"));
	}
	
	[Fact]
	public void AMonthlyPurchaseEndsWhenItIsMoreThanThirtyDaysOld() {
		PlayerPrefs.SetInt("boughtMonthly", 1);
		// Thirty days old still counts as bought; at thirty-one days boughtMonthly is off and the
		// saved flag is reset.
		PlayerPrefs.SetString("boughtAllMonthly", DateTime.Now.AddDays(-30).ToString());
		Assert.True(StartApp().boughtMonthly);
		
		PlayerPrefs.SetString("boughtAllMonthly", DateTime.Now.AddDays(-31).ToString());
		Assert.False(StartApp().boughtMonthly);
		Assert.Equal(0, PlayerPrefs.GetInt("boughtMonthly"));
	}
	
	[Theory]
	[InlineData("OnURLSchemeLaunch", "confirmed", true)]
	[InlineData("OnURLSchemeLaunch", "confirmed=", true)]
	[InlineData("OnURLSchemeLaunch", "cancelled", false)]
	[InlineData("TrialPayUnlock", "100", true)]
	public void AConfirmationOrTrialPayUnlocks(string message, string response, bool unlocks) {
		Controller controller = StartApp();
		GUIScript gui = controller.GetComponent<GUIScript>();
		gui.errorDialogOn = true;
		// Removed first, so its presence afterwards shows that the unlock saved it again.
		File.Delete(PlayerDataPath);
		Send(controller, message, response);
		
		Assert.Equal(unlocks, controller.thankyoupage);
		Assert.Equal(unlocks ? 1 : 0, PlayerPrefs.GetInt("boughtAll"));
		Assert.Equal(unlocks, File.Exists(PlayerDataPath));
		if(message == "OnURLSchemeLaunch") {
			Assert.Equal(!unlocks, gui.errorDialogOn);
		}
	}
	
	[Fact]
	public void BillingSupportedTakesThePriceAndRestoresAPurchase() {
		// The store stub returns this product when its id is requested, and the purchase lets
		// BillingSupported restore the unlock.
		IAP.catalogue.Add(new IAPProduct { productId = allProduct, price = "$2.99" });
		IAP.androidPurchasedItems.Add(new GooglePurchase { productId = allProduct });
		Controller controller = StartApp();
		controller.unlock = true;
		Send(controller, "BillingSupported");
		
		Assert.Equal("$2.99", controller.allPrice);
		Assert.False(controller.unlock);
		Assert.Equal(1, PlayerPrefs.GetInt("boughtAll"));
	}
	
	[Fact]
	public void AManualRestoreNeedsAPurchaseAndNoBillingSaysNoStore() {
		Controller controller = StartApp();
		controller.unlock = true;
		Send(controller, "NoBilling");
		// With no purchase, the restore leaves unlock on and boughtAll at 0.
		Send(controller, "AndroidManualRestore");
		Assert.Equal("NO STORE", controller.allPrice);
		Assert.True(controller.unlock);
		Assert.Equal(0, PlayerPrefs.GetInt("boughtAll"));
		
		IAP.androidPurchasedItems.Add(new GooglePurchase { productId = allProduct });
		Send(controller, "AndroidManualRestore");
		Assert.False(controller.unlock);
		Assert.Equal(1, PlayerPrefs.GetInt("boughtAll"));
	}
	
	[Fact]
	public void TheOfferwallAndTheStorePageCloseTheUnlockPage() {
		Controller controller = StartApp();
		controller.unlock = true;
		Send(controller, "URLSchemeOfferwall", "x");
		Assert.Equal(Controller.Page.Offerwall, controller.page);
		Assert.False(controller.unlock);
		
		controller.unlock = true;
		Send(controller, "PhysicalStorePage");
		Assert.Equal(Controller.Page.PhysicalStore, controller.page);
		Assert.False(controller.unlock);
	}
	
	[Fact]
	public void TheRevmobLinkOpensOnlyOnceTheSessionIsStarted() {
		Controller controller = StartApp();
		Send(controller, "URLSchemeRevmob", "x");
		// Before SessionIsStarted the link is missing and only a message is logged.
		Assert.Contains("revmob link is null", log.ToString());
		
		Send(controller, "SessionIsStarted");
		Send(controller, "URLSchemeRevmob", "x");
		Assert.Contains("URLrevmobClicked", log.ToString());
	}
	
	[Fact]
	public void SetLineCamComponentsTakesTheLowPassFilterOfTheObject() {
		// The filter sits on another object, so the assert shows it is taken from the object
		// passed in.
		GameObject lineCam = new GameObject("LineCam");
		AudioLowPassFilter filter = lineCam.AddComponent<AudioLowPassFilter>();
		Controller controller = StartApp();
		controller.SetLineCamComponents(lineCam);
		
		Assert.Same(filter, controller.audioLowpassFilter);
	}
}
