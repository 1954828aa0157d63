// The start's scene builders: each scene that the scripts load, made from the real components and the
// blank placeholder prefabs.
using System;
using UnityEngine;

namespace Example {
	public static class Scenes {
		public static void Build(string scene) {
			switch (scene) {
				case "MainMenu": new GameObject("MainMenu").AddComponent<MainMenu>(); break;
				case "NewLobby": NewLobby(); break;
				default: Console.WriteLine("no scene " + scene); break;
			}
		}

		static void NewLobby() {
			Lobby lobby = new GameObject("Lobby").AddComponent<Lobby>();
			lobby.serverPrefab = Prefabs.server;
			lobby.clientPrefab = Prefabs.client;
			lobby.networkHandlerPrefab = Prefabs.networkHandler;
			lobby.chatPrefab = Prefabs.chat;
			lobby.serverList = new GameObject("ServerList").AddComponent<ServerList>();
			lobby.menuSkin = Prefabs.menuSkin;
			lobby.facebookButtons = Prefabs.Pair("btn_facebook", 64, 64);
			lobby.twitterButtons = Prefabs.Pair("btn_twitter", 64, 64);
			lobby.websiteButtons = Prefabs.Pair("btn_website", 64, 64);
			lobby.helpButtons = Prefabs.Pair("btn_help", 64, 64);
			lobby.triangleLogo = Prefabs.Texture("logo_triangle", 420, 80);
		}
	}
}
