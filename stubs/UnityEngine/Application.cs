// Stand-in for UnityEngine's Application: a player build (not the editor); OpenURL and Quit are recorded for the host.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public static class Application {
		internal static readonly List<string> openedURLs = new List<string>();
		internal static bool quitRequested;

		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static string productName { get; internal set; } = "Game";
		public static int targetFrameRate { get; set; } = -1;
		public static int loadedLevel => SceneManager.GetActiveScene().buildIndex;
		public static string loadedLevelName => SceneManager.GetActiveScene().name;

		public static void OpenURL(string url) { openedURLs.Add(url); Console.WriteLine("Application.OpenURL: " + url); }
		/// <summary>
		/// Only records the request and prints it; in Unity, Quit ends the running player.
		/// </summary>
		public static void Quit() { quitRequested = true; Console.WriteLine("Application.Quit"); }

		internal static void Reset() { openedURLs.Clear(); quitRequested = false; productName = "Game"; targetFrameRate = -1; }
	}
}
