// Does the engine's part for the game in src/: registers the three scenes, built from our scripts
// with their public fields set as the engine's editor would and blank placeholder art, then feeds
// the input read from standard input a line at a time and runs frames.
using System;
using UnityEngine;

public static class Program {

	static Texture2D Tex(string name) { return new Texture2D { name = name }; }
	static AudioClip Snd(string name) { return new AudioClip { name = name }; }
	static Transform Pref(string name) { return new GameObject(name, false).transform; }
	static T Pref<T>(string name) where T : Component, new() { return new GameObject(name, false).AddComponent<T>(); }

	public static void AddScenes() {
		Engine.AddScene("SplashScreen", () => {
			cSplashScreen splash = new GameObject("splash").AddComponent<cSplashScreen>();
			splash.m_logoTexture1 = Tex("logo1");
			splash.m_logoTexture2 = Tex("logo2");
			splash.m_linkTexture = Tex("link");
			splash.m_whiteTexture = Tex("white");
			splash.m_logoQuadeVel = Tex("logo");
		});
		Engine.AddScene("MainMenu", () => {
			cMainMenu menu = new GameObject("menu").AddComponent<cMainMenu>();
			menu.m_btnTextures = new Texture2D[8];
			for (int i = 0; i < 8; i++) {
				menu.m_btnTextures[i] = Tex("button" + i);
			}
			menu.m_headerTexture = Tex("header");
			menu.m_windowTexture = Tex("window");
			menu.m_cursorTexture = new Texture2D[] { Tex("cursor"), Tex("cursor_over") };
			menu.m_sndButtonOver = Snd("button_over");
			menu.m_sndExp = Snd("menu_explosion");
			menu.m_boomPref = Pref("menu_blast");
			menu.m_boomPref2 = Pref("menu_blast2");
			menu.m_blackTexture = Tex("black");
		});
		Engine.AddScene("GameLevel", () => {
			cGame game = new GameObject("game").AddComponent<cGame>();
			game.groundBlock_pref = Pref("ground");
			game.undestBlock_pref = Pref("pillar");
			game.wallBlock_pref = Pref<cBrick>("wall");
			game.m_snd = new AudioClip[] { Snd("bomb_explosion"), Snd("brick_explosion"), Snd("bonus"), Snd("enemy_die"), Snd("player_die"), Snd("level_completed") };
			cPlayer player = Pref<cPlayer>("player");
			player.m_bombPref = Pref<cBomb>("bomb");
			player.m_bombPref.m_firePref = Pref("fire");
			player.m_starPref = Pref<cStarMark>("star");
			player.WalkAnim = "walk";
			player.IdleAnim = "idle";
			player.DieAnim = "die";
			player.m_sndBonus = game.m_snd[cGame.eSND_BONUS];
			player.m_sndDie = game.m_snd[cGame.eSND_PLAYERDIE];
			player.m_sndLevelDone = game.m_snd[cGame.eSND_LEVELCOMPLETED];
			game.player_pref = player;
			game.enemy_pref = new cEnemy[5];
			for (int i = 0; i < 5; i++) {
				game.enemy_pref[i] = Pref<cEnemy>("enemy" + (i + 1));
				game.enemy_pref[i].m_speed = 1f + 0.3f * i;
			}
			game.portal_pref = Pref("portal");
			game.bonus_pref = Pref<cBonus>("bonus");
			game.portalMark_pref = Pref<cPortalMark>("portal_mark");
			game.m_worldPref = new Transform[] { Pref("world1"), Pref("world2"), Pref("world3") };
			new GameObject("gui").AddComponent<cGameGUI>().m_blackTexture = Tex("black");
		});
	}

	/// <summary>
	/// One input line: a number of frames, then what is held during them (left, right, up, down,
	/// fire1, fire2), a key pressed on the first of them (escape, p, m), mouse X Y (kept until
	/// changed) and click (mouse button 0 on the first frame); # starts a comment.
	/// </summary>
	public static void Play(string line) {
		string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return;
		}
		Input.buttons.Clear();
		for (int i = 1; i < words.Length; i++) {
			switch (words[i]) {
				case "left": Input.buttons["Horizontal"] = -1; break;
				case "right": Input.buttons["Horizontal"] = 1; break;
				case "up": Input.buttons["Vertical"] = 1; break;
				case "down": Input.buttons["Vertical"] = -1; break;
				case "fire1": Input.buttons["Fire1"] = 1; break;
				case "fire2": Input.buttons["Fire2"] = 1; break;
				case "click": Input.mouseButtonDown = true; break;
				case "mouse":
					Input.mousePosition = new Vector3(float.Parse(words[i + 1]), float.Parse(words[i + 2]), 0);
					i += 2;
					break;
				default: Input.keysDown.Add(words[i]); break;
			}
		}
		for (int frame = int.Parse(words[0]); frame > 0 && !Engine.quit; frame--) {
			Engine.Frame();
			Input.keysDown.Clear();
			Input.mouseButtonDown = false;
		}
	}

	static void Main() {
		AddScenes();
		Engine.Load("SplashScreen");
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			Play(line);
		}
	}

}
