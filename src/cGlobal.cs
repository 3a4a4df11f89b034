/*
 * Keeps the player's progress between scenes in static fields: the level index, the lives and the
 * player's counters, next to a fixed table of levels. resetPlayerData sets new-game values, and
 * savePlayerData writes each field to PlayerPrefs under its own key. loadPlayerData reads them
 * back and keeps the new-game value for any key not saved. The level-table getters read the row of
 * the current level, and randRange wraps the engine's integer Random.Range with an inclusive upper
 * end.
 */
using UnityEngine;

public class cGlobal {

		/// <summary>
		/// It has no initializer, so it holds 0, the value just below eBONUSTYPE_BOMBUP.
		/// </summary>
		public static int eBONUSTYPE_FIREUP;
		public static int eBONUSTYPE_BOMBUP = 1;
		public static int eBONUSTYPE_NOCLIPBOMB = 2;
		public static int eBONUSTYPE_CONTROL = 3;
		public static int eBONUSTYPE_FIRESHIELD = 4;
		public static int eBONUSTYPE_NOCLIP = 5;
		public static int eBONUSTYPE_LIFE = 6;
		public static int eBONUSTYPE_SPEED = 7;
		public static int eBONUSTYPE_SHIELD = 8;
		public static int eBONUSTYPE_SCORE = 9;

		// A row a level: number of walls, the bonus type under a wall (-1 for none), and the
		// number of enemies of each of the five types.
		private static int[,] m_levels = {
				{20,  0, 3, 0, 0, 0, 0},
				{30,  1, 3, 2, 0, 0, 0},
				{40,  3, 2, 2, 2, 0, 0},
				{50, -1, 2, 2, 2, 2, 0},
				{60,  8, 2, 3, 3, 3, 2},
		};

		private static int m_currentLevel;
		private static int m_lives;
		private static int m_numBombs;
		private static int m_expLen;
		private static int m_controlBomb;
		private static int m_wallWalk;
		private static int m_bombWalk;
		private static int m_fireDef;
		private static int m_speedUp;
		private static int m_enemyDef;

		///
		/// a new game
		///
		public static void resetPlayerData() {
				m_currentLevel = 0;
				m_lives = 3;
				m_numBombs = 1;
				m_expLen = 1;
				m_controlBomb = 0;
				m_wallWalk = 0;
				m_bombWalk = 0;
				m_fireDef = 0;
				m_speedUp = 0;
				m_enemyDef = 0;
		}

		public static void savePlayerData() {
				PlayerPrefs.SetInt("level", m_currentLevel);
				PlayerPrefs.SetInt("lives", m_lives);
				PlayerPrefs.SetInt("bombs", m_numBombs);
				PlayerPrefs.SetInt("expLen", m_expLen);
				PlayerPrefs.SetInt("controlBomb", m_controlBomb);
				PlayerPrefs.SetInt("wallWalk", m_wallWalk);
				PlayerPrefs.SetInt("bombWalk", m_bombWalk);
				PlayerPrefs.SetInt("fireDef", m_fireDef);
				PlayerPrefs.SetInt("speedUp", m_speedUp);
				PlayerPrefs.SetInt("enemyDef", m_enemyDef);
		}

		/// <summary>
		/// With nothing saved, the new-game values stay.
		/// </summary>
		public static void loadPlayerData() {
				// Resetting first makes each GetInt fall back to the new-game value. With only
				// level 2 saved, the load gives level 2, 3 lives and 1 bomb.
				resetPlayerData();
				m_currentLevel = PlayerPrefs.GetInt("level", m_currentLevel);
				m_lives = PlayerPrefs.GetInt("lives", m_lives);
				m_numBombs = PlayerPrefs.GetInt("bombs", m_numBombs);
				m_expLen = PlayerPrefs.GetInt("expLen", m_expLen);
				m_controlBomb = PlayerPrefs.GetInt("controlBomb", m_controlBomb);
				m_wallWalk = PlayerPrefs.GetInt("wallWalk", m_wallWalk);
				m_bombWalk = PlayerPrefs.GetInt("bombWalk", m_bombWalk);
				m_fireDef = PlayerPrefs.GetInt("fireDef", m_fireDef);
				m_speedUp = PlayerPrefs.GetInt("speedUp", m_speedUp);
				m_enemyDef = PlayerPrefs.GetInt("enemyDef", m_enemyDef);
		}

		///
		/// the level table, for the current level
		///
		public static int getNumLevels() {
				return m_levels.GetLength(0);
		}
		public static int getNumWalls() {
				return m_levels[m_currentLevel, 0];
		}
		public static int getBonusIndex() {
				return m_levels[m_currentLevel, 1];
		}
		public static int getNumEnemies(int type) {
				// Types 0 to 4 map to columns 2 to 6. For level 2, type 1 reads m_levels[2, 3],
				// which is 2; a type outside 0 to 4 throws.
				return m_levels[m_currentLevel, 2 + type];
		}

		///
		/// a whole number from min to max, both included
		///
		public static int randRange(int min, int max) {
				// The engine's integer Random.Range excludes its upper bound, hence the + 1.
				// randRange(2, 4) calls Range(2, 5) and gives 2, 3 or 4, while randRange(0, 0)
				// always gives 0.
				return Random.Range(min, max + 1);
		}

		public static int getCurrentLevel() {
				return m_currentLevel;
		}
		/// <summary>
		/// Any int is stored here. The level-table getters index m_levels with this value, so it
		/// must lie in 0 to getNumLevels() - 1.
		/// </summary>
		public static void setCurrentLevel(int level) {
				m_currentLevel = level;
		}
		public static int getLives() {
				return m_lives;
		}
		public static void setLives(int lives) {
				m_lives = lives;
		}
		public static int getNumBombs() {
				return m_numBombs;
		}
		public static void setNumBombs(int num) {
				m_numBombs = num;
		}
		public static int getExpLen() {
				return m_expLen;
		}
		public static void setExpLen(int len) {
				m_expLen = len;
		}
		public static int getControlBomb() {
				return m_controlBomb;
		}
		public static void setControlBomb(int ctrl) {
				m_controlBomb = ctrl;
		}
		public static int getWallWalk() {
				return m_wallWalk;
		}
		public static void setWallWalk(int walk) {
				m_wallWalk = walk;
		}
		public static int getBombWalk() {
				return m_bombWalk;
		}
		public static void setBombWalk(int walk) {
				m_bombWalk = walk;
		}
		public static int getFireDef() {
				return m_fireDef;
		}
		public static void setFireDef(int def) {
				m_fireDef = def;
		}
		public static int getSpeedUp() {
				return m_speedUp;
		}
		public static void setSpeedUp(int speed) {
				m_speedUp = speed;
		}
		public static int getEnemyDef() {
				return m_enemyDef;
		}
		public static void setEnemyDef(int def) {
				m_enemyDef = def;
		}

}
