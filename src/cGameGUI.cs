using UnityEngine;

public class cGameGUI : MonoBehaviour {

		public Texture2D m_blackTexture;

		private static string[] m_bonusNames = {"Fire up", "Bomb up", "Bomb walk", "Remote control", "Fire shield", "Wall walk", "Extra life", "Speed up", "Enemy shield", "Score"};
		private static float m_waitBeforeNextScene = 3f;

		/// <summary>
		/// Static state, so Start must reset it each time the scene loads.
		/// </summary>
		private static float m_modeTime;
		private static float m_alphaFadeValue;
		private static float m_iFadeDir;
		private static int m_bonusType;
		private static float m_bonusTime;

		void Start() {
				m_modeTime = 0f;
				// each level starts by fading out from black
				m_alphaFadeValue = 1f;
				m_iFadeDir = -1f;
				m_bonusTime = 0f;
		}

		public static void startNewMode() {
				m_modeTime = 0f;
		}

		public static void setFadeDir(float dir) {
				m_iFadeDir = dir;
		}

		public static void showBonusMessage(int type) {
				m_bonusType = type;
				m_bonusTime = 2f;
		}

		void Update() {
				m_modeTime += Time.deltaTime;
				m_bonusTime -= Time.deltaTime;
				// the overlay fades in or out over a second
				m_alphaFadeValue = Mathf.Clamp01(m_alphaFadeValue + m_iFadeDir * Time.deltaTime);

				int mode = cGame.getGameMode();
				if (m_modeTime < m_waitBeforeNextScene) {
						return;
				}
				// cGame has already moved cGlobal to the next level and saved
				if (mode == cGame.eMODE_LEVELDONE) {
						Application.LoadLevel("GameLevel");
				} else if (mode == cGame.eMODE_GAMEOVER || mode == cGame.eMODE_GAMEWIN) {
						Application.LoadLevel("MainMenu");
				}
		}

		void OnGUI() {
				GUI.Label(new Rect(10, 10, 200, 20), "Level " + (cGlobal.getCurrentLevel() + 1));
				GUI.Label(new Rect(10, 30, 200, 20), "Lives " + cGlobal.getLives());
				GUI.Label(new Rect(10, 50, 200, 20), "Score " + cGame.getLevelScore());

				Rect message = new Rect(Screen.width/2 - 100, Screen.height/2 - 10, 200, 20);
				int mode = cGame.getGameMode();
				if (mode == cGame.eMODE_PAUSE) {
						GUI.Label(message, "Paused");
				} else if (mode == cGame.eMODE_LEVELDONE) {
						GUI.Label(message, "Level completed");
				} else if (mode == cGame.eMODE_GAMEOVER) {
						GUI.Label(message, "Game over");
				} else if (mode == cGame.eMODE_GAMEWIN) {
						GUI.Label(message, "You win");
				}
				if (m_bonusTime > 0f) {
						GUI.Label(new Rect(Screen.width/2 - 100, Screen.height/2 + 20, 200, 20), m_bonusNames[m_bonusType]);
				}

				// the black overlay is drawn last, over everything else
				GUI.color = new Color(0, 0, 0, m_alphaFadeValue);
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_blackTexture);
		}

}
