// Does Unity's part: builds the scene, runs frames, and hands on the native plugins' messages, one a line of
// standard input ("Method" or "Method argument"), as UnitySendMessage does.
using System;
using UnityEngine;

GameObject scene = new GameObject("Controller");
GUIScript gui = scene.AddComponent<GUIScript>();
scene.AddComponent<Controller>();
gui.audioHandler = scene.AddComponent<AudioSource>();
Engine.RunFrames();

string line;
while((line = Console.ReadLine()) != null) {
	string[] message = line.Trim().Split(' ', 2);
	scene.SendMessage(message[0], message.Length > 1 ? message[1] : string.Empty);
	Engine.RunFrames();
}
