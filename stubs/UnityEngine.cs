// Stand-in for the Unity engine, which hosts the project's scripts; it is not rebuilt. It holds only the members
// that the project calls, and Engine.RunFrames, through which the host (the example, the tests) runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
	public class Object {
		public string name;
	}
	
	public class GameObject : Object {
		readonly List<Component> components = new List<Component>();
		
		public GameObject(string name) {
			this.name = name;
		}
		
		/// <summary>
		/// Unity calls Awake and OnEnable as the component is added; this stub calls neither and
		/// only queues a behaviour for its Start in the next Engine.RunFrames.
		/// </summary>
		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			if(component is MonoBehaviour behaviour) {
				Engine.unstarted.Add(behaviour);
			}
			return component;
		}
		
		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}
		
		//As a native plugin's UnitySendMessage arrives: each component's method of that name is called.
		public void SendMessage(string methodName, object value = null) {
			bool received = false;
			foreach(Component component in components.ToArray()) {
				received |= Engine.Invoke(component, methodName, value);
			}
			if(!received) {
				Debug.Log("SendMessage " + methodName + " has no receiver!");
			}
		}
	}
	
	public class Component : Object {
		public GameObject gameObject;
		
		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}
	}
	
	public class Behaviour : Component {
		public bool enabled = true;
	}
	
	public class MonoBehaviour : Behaviour {
		//Runs the coroutine up to its first yield now; Engine.RunFrames resumes it in later frames.
		public void StartCoroutine(IEnumerator routine) {
			if(routine.MoveNext()) {
				Engine.coroutines.Add(routine);
			}
		}
	}
	
	public class AudioSource : Behaviour { }
	
	public class AudioLowPassFilter : Behaviour { }
	
	public struct Vector2 {
		public float x;
		public float y;
		
		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}
	}
	
	//Unity's own part of running scripts: Start once before a component's first frame, coroutines frame by frame.
	public static class Engine {
		internal static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
		internal static readonly List<IEnumerator> coroutines = new List<IEnumerator>();
		
		//Runs frames until no component waits for its Start and no coroutine is left.
		public static void RunFrames() {
			while(unstarted.Count > 0 || coroutines.Count > 0) {
				IEnumerator[] running = coroutines.ToArray();
				MonoBehaviour[] starting = unstarted.ToArray();
				unstarted.Clear();
				foreach(MonoBehaviour behaviour in starting) {
					Invoke(behaviour, "Start", null);
				}
				
				bool resumed = starting.Length > 0;
				foreach(IEnumerator routine in running) {
					// Only a WWW that is still loading holds a coroutine back; any other yielded
					// value resumes it in the next pass at once, so nothing here waits for time
					// the way Unity's yield instructions can.
					if(routine.Current is WWW www && !www.isDone) {
						continue;
					}
					resumed = true;
					if(!routine.MoveNext()) {
						coroutines.Remove(routine);
					}
				}
				if(!resumed) {
					Thread.Sleep(10);
				}
			}
		}
		
		internal static bool Invoke(Component target, string methodName, object value) {
			MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if(method == null) {
				return false;
			}
			object[] arguments = method.GetParameters().Length == 0 ? null : new[] { value };
			method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arguments, null);
			return true;
		}
	}
	
	public static class Application {
		static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Assembly-CSharp");
		
		public static string persistentDataPath {
			get {
				Directory.CreateDirectory(dataPath);
				return dataPath;
			}
			// Unity's persistentDataPath is read-only; this setter lets a host move it, and
			// PlayerPrefs then reloads from the new folder.
			set { dataPath = value; }
		}
		
		public static NetworkReachability internetReachability {
			// Reports only LAN or none, never the carrier data reachability that Unity can report.
			get { return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}
	}
	
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
	
	//Kept in a file under persistentDataPath, so that a later start sees what an earlier one saved.
	public static class PlayerPrefs {
		static Dictionary<string, object> prefs;
		static string loadedFrom;
		
		static string FilePath {
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}
		
		static Dictionary<string, object> Prefs {
			get {
				if(loadedFrom != FilePath) {
					loadedFrom = FilePath;
					prefs = new Dictionary<string, object>();
					if(File.Exists(loadedFrom)) {
						foreach(string line in File.ReadAllLines(loadedFrom)) {
							string[] typeKeyValue = line.Split('\t', 3);
							prefs[typeKeyValue[1]] = typeKeyValue[0] == "int" ? int.Parse(typeKeyValue[2]) : typeKeyValue[2];
						}
					}
				}
				return prefs;
			}
		}
		
		public static int GetInt(string key) {
			return Prefs.TryGetValue(key, out object value) && value is int number ? number : 0;
		}
		
		public static string GetString(string key) {
			return Prefs.TryGetValue(key, out object value) && value is string text ? text : string.Empty;
		}
		
		public static void SetInt(string key, int value) {
			Prefs[key] = value;
		}
		
		public static void SetString(string key, string value) {
			Prefs[key] = value;
		}
		
		public static void Save() {
			File.WriteAllLines(FilePath, Prefs.Select(pref => (pref.Value is int ? "int" : "string") + "\t" + pref.Key + "\t" + pref.Value));
		}
	}
	
	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}
	
	public static class Random {
		//max is excluded.
		public static int Range(int min, int max) {
			return System.Random.Shared.Next(min, max);
		}
	}
	
	public static class SystemInfo {
		/// <summary>
		/// Settable here, unlike Unity, where deviceName is read-only.
		/// </summary>
		public static string deviceName { get; set; } = Environment.MachineName;
	}
	
	//A request through .NET's HttpClient, so that the standard http_proxy setting applies.
	public class WWW {
		readonly Task request;
		
		public string error;
		public string text = string.Empty;
		
		public string data {
			get { return text; }
		}
		
		public bool isDone {
			get { return request.IsCompleted; }
		}
		
		public WWW(string url) : this(url, null) { }
		
		public WWW(string url, WWWForm form) {
			request = Load(url, form);
		}
		
		async Task Load(string url, WWWForm form) {
			try {
				using HttpClient client = new HttpClient();
				HttpResponseMessage response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
				text = await response.Content.ReadAsStringAsync();
				if(!response.IsSuccessStatusCode) {
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch(Exception e) {
				error = e.Message;
			}
		}
	}
	
	public class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		
		public void AddField(string fieldName, string value) {
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}
	
	//Answers only what the project asks: java/util/Locale's getDefault, then getCountry, from this machine's culture.
	public class AndroidJavaClass {
		readonly string className;
		
		public AndroidJavaClass(string className) {
			this.className = className;
		}
		
		/// <summary>
		/// Any other class or method throws NotSupportedException, whereas Unity's AndroidJavaClass
		/// calls it on the Java side.
		/// </summary>
		public T CallStatic<T>(string methodName) {
			if(className != "java/util/Locale" || methodName != "getDefault") {
				throw new NotSupportedException(className + "." + methodName);
			}
			return (T)(object)new AndroidJavaObject(CultureInfo.CurrentCulture);
		}
	}
	
	public class AndroidJavaObject {
		readonly CultureInfo locale;
		
		internal AndroidJavaObject(CultureInfo locale) {
			this.locale = locale;
		}
		
		public T Call<T>(string methodName) {
			if(methodName != "getCountry") {
				throw new NotSupportedException(methodName);
			}
			bool hasCountry = locale.Name != string.Empty && !locale.IsNeutralCulture;
			return (T)(object)(hasCountry ? new RegionInfo(locale.Name).TwoLetterISORegionName : string.Empty);
		}
	}
}
