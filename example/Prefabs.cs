// The start's blank placeholder prefabs and art: objects made once, outside every scene, from the real
// components, with blank textures and clips of plain lengths.
using UnityEngine;

namespace Example {
	public static class Prefabs {
		static bool built;
		public static Server server;
		public static Client client;
		public static NetworkHandler networkHandler;
		public static Chat chat;
		public static GUISkin menuSkin;

		public static Texture2D Texture(string name, int width, int height) {
			Texture2D t = new Texture2D(width, height);
			t.name = name;
			return t;
		}
		/// <summary>A button's normal and pressed images.</summary>
		public static Texture2D[] Pair(string name, int width, int height) {
			return new Texture2D[] { Texture(name, width, height), Texture(name + "_down", width, height) };
		}
		static T Make<T>(string name) where T : Component {
			return new GameObject(name).AddComponent<T>();
		}

		public static void Build() {
			if (built) { return; }
			built = true;
			menuSkin = new GUISkin();
			menuSkin.name = "MenuSkin";

			server = Scene.MakePrefab(Make<Server>("Server"));
			client = Scene.MakePrefab(Make<Client>("Client"));
			networkHandler = Make<NetworkHandler>("NetworkHandler");
			networkHandler.gameObject.AddComponent<NetworkView>();
			Scene.MakePrefab(networkHandler);
			chat = Make<Chat>("Chat");
			chat.gameObject.AddComponent<NetworkView>();
			chat.chatWindow = Texture("chat_window", 560, 250);
			chat.chatInput = Texture("chat_input", 560, 60);
			chat.menuSkin = menuSkin;
			Scene.MakePrefab(chat);
		}
	}
}
