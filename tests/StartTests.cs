using System;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zalritor;

namespace Tests {
	// The start: the Lobby fetches the Photon app id and the latest version from the backend, then connects.
	public class StartTests : GameTest {
		[Fact]
		public void LobbyReachesBackendAndPhoton() {
			Lobby();
			Assert.NotEmpty(Posted("getPhotonAppIDregion"));
			Assert.Equal(backend.AppID, PhotonNetwork.PhotonServerSettings.AppID);
			Assert.Equal(CloudRegionCode.eu, PhotonNetwork.PhotonServerSettings.PreferredRegion);
			Assert.True(LoginPanel.s.panelLogin.activeInHierarchy);
			Assert.Contains(UIHost.Texts(), t => t.StartsWith("Welcome to"));
		}

		// From the start, as typed: the backend announces version 101 and its download page to the Lobby loaded next.
		[Fact]
		public void OutdatedClientIsSentToTheDownload() {
			const string url = "https://games.example/autoarena";
			Console.SetIn(new StringReader("version 101 " + url + "\nload Lobby\nrun 120\nclick Download\nrun 60\nquit\n"));
			Program.Main(new string[0]);
			Assert.True(WrongVersionPanel.s.panelObj.activeInHierarchy);
			Assert.Equal(url, WrongVersionPanel.s.link.url);
			Assert.False(PhotonNetwork.connected);
			Assert.Contains(url, Host.OpenedURLs);
			Assert.True(Host.QuitRequested);
		}

		// Without a download URL in the reply the login panel says which version to get.
		[Fact]
		public void OutdatedClientWithoutURLIsToldTheVersion() {
			backend.LatestVersion = 101;
			Host.LoadScene("Lobby");
			Host.Run(120);
			Assert.False(WrongVersionPanel.s.panelObj.activeInHierarchy);
			Assert.Contains("Please download version: 101", LoginPanel.s.txtInfo.text);
			Assert.False(PhotonNetwork.connected);
		}

		// A message from the server ("inform-...") stays on the login panel, and no connection is tried.
		[Fact]
		public void ServerMessageStaysShown() {
			backend.AppID = "inform-Servers are down for maintenance";
			Host.LoadScene("Lobby");
			Host.Run(120);
			Assert.StartsWith("Servers are down for maintenance", LoginPanel.s.txtInfo.text);
			Assert.False(PhotonNetwork.connected);
		}
	}
}
