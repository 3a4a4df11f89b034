/*
 * Runs one level of a grid-based bomb game. Start builds a 17x17 cell matrix with indestructible
 * pillars, places the player, scatters enemies and destructible walls over a list of free cells,
 * and hides the portal under the first wall and the bonus under the second. Other scripts report
 * through static calls such as checkPortal, checkBonus, enemyDie, bombDie and playerDie, which set
 * event flags or clear slots. Update then acts on those flags while the mode is eMODE_GAME. All
 * shared state is static, so Start must run before any static accessor, since it allocates the
 * matrix and the sound queue.
 */
using UnityEngine;
using System.Collections.Generic;

public class cGame : MonoBehaviour {

		/// <summary>
		/// Unset constants default to 0, so eCELL_FREE and eSND_BOMBEXP are both 0; the sound
		/// constants are indices into m_snd.
		/// </summary>
		public static int eCELL_FREE;
		public static int eCELL_WALL = 1;
		public static int eCELL_UNDEST = 2;
		public static int eSCORE_WALL = 50;
		public static int eSCORE_BONUS = 100;
		public static int eSCORE_ENEMY = 250;
		public static int eMODE_GAME = 1;
		public static int eMODE_PAUSE = 2;
		public static int eMODE_GAMEOVER = 3;
		public static int eMODE_LEVELDONE = 4;
		public static int eMODE_MESSAGE = 5;
		public static int eMODE_PLAYER_DEAD = 6;
		public static int eMODE_GAMEWIN = 7;
		public static int eSND_BOMBEXP;
		public static int eSND_BRICKEXP = 1;
		public static int eSND_BONUS = 2;
		public static int eSND_ENEMYDIE = 3;
		public static int eSND_PLAYERDIE = 4;
		public static int eSND_LEVELCOMPLETED = 5;

		private static int m_maxEnemies = 20;
		private static int m_maxBombs = 10;
		/// <summary>
		/// Side length of the square grid: 17 gives 289 cells, stored row-major as mx + my*17.
		/// </summary>
		private static int m_lvlSize = 17;

		private static int[] m_lvlMatrix;
		private int m_lvlFreeSize;
		/// <summary>
		/// Unordered list of free cell indices. Only the first m_lvlFreeSize entries are valid;
		/// placement picks from them at random.
		/// </summary>
		private int[] m_lvlFree;
		/// <summary>
		/// Offsets of -8 map matrix columns and rows 0..16 onto world coordinates -8..8.
		/// </summary>
		private static float m_lvlLeft = -8f;
		private static float m_lvlFar = -8f;
		public Transform groundBlock_pref = null;
		public Transform undestBlock_pref = null;
		public cBrick wallBlock_pref = null;
		public cPlayer player_pref = null;
		public cEnemy[] enemy_pref;
		public Transform portal_pref = null;
		public cBonus bonus_pref = null;
		public cPortalMark portalMark_pref = null;
		private static cPlayer m_entityPlayer;
		private static cEnemy[] m_entityEnemies;
		private static cBomb[] m_entityBombs;
		private static cBrick[] m_entityBlocks;
		private static int m_numBlocks;
		private static int m_levelScore;
		/// <summary>
		/// These event flags are set to 1 by static calls from other objects and consumed in
		/// Update.
		/// </summary>
		private static int m_addEventPortal;
		private static int m_addEventBonus;
		private static int m_addEventPortalMark;
		private static bool m_isPortalOpen;
		private static int m_portalX;
		private static int m_portalY;
		/// <summary>
		/// Holds the bonus type hidden under a wall; a negative value means no bonus is left to
		/// spawn.
		/// </summary>
		private static int m_iBonus;
		private static int m_bonusX;
		private static int m_bonusY;

		public static int m_numEnemies;

		private static int m_mode;
		private static float m_waitBeforeRestart;

		public AudioClip[] m_snd = null;
		private static LinkedList<int> m_sndQueue;
		public Transform[] m_worldPref;

		/// <summary>
		/// Countdown that limits how fast the open portal can release enemies.
		/// </summary>
		private float m_waitBetweenMobsFromPortal;
		private static float m_gameTime;



		///
		/// make reset and redraw of visual elements
		///
		void Start() {
				m_gameTime = 0f;
				m_waitBetweenMobsFromPortal = 0f;
				m_sndQueue = new LinkedList<int>();
				m_sndQueue.Clear();
				
				Screen.showCursor = false;
				int i, j;
				int level = cGlobal.getCurrentLevel();
				int world_index = 0;
				// Picks the scene dressing from the level number. i runs 1,4,...,64, so levels
				// 1,4,7... get world 1 and levels 2,5,8... get world 2. Every other level,
				// including anything above 65, keeps world 0. For example, level 5 matches i=4
				// through i+1 and gets world 2.
				for (i=1; i<65; i+=3) {
					if (level == i) {
						world_index = 1;
						break;
					} else if (level == (i+1)) {
						world_index = 2;
						break;
					}
				}
				Instantiate(m_worldPref[world_index], new Vector3(0.5f, 0f, -0.5f), new Quaternion());

				
				string s = "Starting level " + cGlobal.getCurrentLevel() + "\n";
				s += "Number of walls: " + cGlobal.getNumWalls() + "\n";
				s += "Bonus index: " + cGlobal.getBonusIndex() + "\n";
				s += "Enemy01: " + cGlobal.getNumEnemies(0) + "\n";
				s += "Enemy02: " + cGlobal.getNumEnemies(1) + "\n";
				s += "Enemy03: " + cGlobal.getNumEnemies(2) + "\n";
				s += "Enemy04: " + cGlobal.getNumEnemies(3) + "\n";
				s += "Enemy05: " + cGlobal.getNumEnemies(4) + "\n";
				Debug.Log(s);
				
				m_addEventPortal = 0;
				m_addEventBonus = 0;
				m_levelScore = 0;
				m_mode = eMODE_GAME;
				m_lvlMatrix = new int[m_lvlSize*m_lvlSize];
				m_lvlFree = new int[m_lvlSize*m_lvlSize];
				// The static arrays survive scene reloads, so they are allocated once and their
				// slots are nulled on every Start.
				if (m_entityEnemies == null)
						m_entityEnemies = new cEnemy[m_maxEnemies];
				for (i=0; i<m_maxEnemies; i++) {
						m_entityEnemies[i] = null;
				}
				if (m_entityBombs == null)
						m_entityBombs = new cBomb[m_maxBombs];
				for (i=0; i<m_maxBombs; i++) {
						m_entityBombs[i] = null;
				}
				// Each row starts with isPair true. Rows 0 and 16 force it back to true after
				// every cell, so they are solid. Odd rows set it false after column 0 and true
				// again at column 15, giving walls only at columns 0 and 16. Even inner rows just
				// alternate, so pillars sit wherever both the column and the row are even.
				for (j=0; j<m_lvlSize; j++) {
						bool isPair = true;
						for (i=0; i<m_lvlSize; i++) {
								float shadowOffset = 0.16f;
								Transform tmpBlock = groundBlock_pref;
								m_lvlMatrix[i + j*m_lvlSize] = eCELL_FREE;
								if (isPair == true) {
										m_lvlMatrix[i + j*m_lvlSize] = eCELL_UNDEST;
										shadowOffset = 0.7f;
										tmpBlock = undestBlock_pref;
								}
								else {
									addToFreeArray(i + j*m_lvlSize);
								}
								isPair = !isPair;
								if (j == 0 || j == (m_lvlSize-1)) {
										isPair = true;
								} else if (j == 1 || j == 3 || j == 5 || j == 7 || j == 9 || j == 11 || j == 13 || j == 15) {
										isPair = false;
										if (i == (m_lvlSize-2)) {
												isPair = true;
										}
								}
						}
				}

				m_entityPlayer = Instantiate(player_pref, new Vector3(fromMatrixToRealX(7), 0f, fromMatrixToRealY(1)), new Quaternion()) as cPlayer;
				m_entityPlayer.setMatrixPos(7, 1);
				m_entityPlayer.name = "player";
				// Clears the 3x3 area at columns 6-8 and rows 1-3 around the player's start (7,1),
				// so no enemy or wall spawns next to it. Cells such as (6,2) are pillars and were
				// never in the free list, so those removals do nothing.
				removeFromFreeArray(7 + 1*m_lvlSize);
				removeFromFreeArray(8 + 1*m_lvlSize);
				removeFromFreeArray(6 + 1*m_lvlSize);
				removeFromFreeArray(7 + 2*m_lvlSize);
				removeFromFreeArray(8 + 2*m_lvlSize);
				removeFromFreeArray(6 + 2*m_lvlSize);
				removeFromFreeArray(7 + 3*m_lvlSize);
				removeFromFreeArray(8 + 3*m_lvlSize);
				removeFromFreeArray(6 + 3*m_lvlSize);
				
				m_numEnemies = 0;
				int num;
				// Spawns the count requested for each of the five enemy types. Each spawn cell is
				// removed from the free list, and spawning stops entirely once the 20 slots are
				// full.
				for (i=0; i<5; i++) {
						num = cGlobal.getNumEnemies(i);
						while (num > 0) {
								int rand_index = cGlobal.randRange(0, m_lvlFreeSize-1);
								int index = m_lvlFree[rand_index];
								// Integer division floors, so index 40 gives ey = 2 and ex = 40 -
								// 34 = 6.
								int ey = index/m_lvlSize;
								int ex = index - (ey*m_lvlSize);
								addEnemy(i, ex, ey);
								removeFromFreeArray(index);
								if (m_numEnemies == m_maxEnemies) {
										// too many enemies
										break;
								}
								num--;
						}
						if (m_numEnemies == m_maxEnemies)
								break;
				}
				
				m_numBlocks = cGlobal.getNumWalls();
				
				int numWalls = m_numBlocks;
				int blockIndex = 0;
				// Each wall's index in the free list is removed as it is placed, so two walls
				// never share a cell.
				m_entityBlocks = new cBrick[m_numBlocks];
				while (numWalls > 0) {
						int rand_index = cGlobal.randRange(0, m_lvlFreeSize-1);
						int index = m_lvlFree[rand_index];
						int ey = index/m_lvlSize;
						int ex = index - (ey*m_lvlSize);
						// the first wall hides the portal
						if (numWalls == cGlobal.getNumWalls()) {
								m_isPortalOpen = false;
								m_portalX = ex;
								m_portalY = ey;
						} else if (numWalls == (cGlobal.getNumWalls()-1)) {
								// the second wall hides the bonus
								m_iBonus = cGlobal.getBonusIndex();
								m_bonusX = ex;
								m_bonusY = ey;
						}
						m_lvlMatrix[index] = eCELL_WALL;
						m_entityBlocks[blockIndex] = Instantiate(wallBlock_pref, new Vector3(m_lvlLeft + ex, 0f, m_lvlFar + ey), new Quaternion()) as cBrick;
						// The name carries the cell index; blockDie finds the brick by this name.
						m_entityBlocks[blockIndex].name =  "wall_" + index;
						blockIndex++;
						numWalls--;
						removeFromFreeArray(index);
				}
				m_addEventPortalMark = 0;
		}

		/// <summary>
		/// Fills the first null slot in m_entityEnemies and returns false when all slots are taken.
		/// It does not touch the free list, so callers handle that.
		/// </summary>
		private bool addEnemy(int enemy_type, int mx, int my) {
				// get an free spot
				int freeEnemyIndex = -1;
				for (int i=0; i<m_maxEnemies; i++) {
						if (m_entityEnemies[i] != null)
								continue;
						freeEnemyIndex = i;
						break;
				}
				if (freeEnemyIndex < 0) {
						return false;
				}
				m_entityEnemies[freeEnemyIndex] = Instantiate(enemy_pref[enemy_type], new Vector3(fromMatrixToRealX(mx), 0f, fromMatrixToRealY(my)), new Quaternion()) as cEnemy;
				m_entityEnemies[freeEnemyIndex].setMatrixPos(mx, my);
				m_entityEnemies[freeEnemyIndex].setEnemyType(enemy_type);
				m_entityEnemies[freeEnemyIndex].name = "enemy_" + freeEnemyIndex;
				m_numEnemies++;
				Debug.Log("created enemy {index:  " + freeEnemyIndex + ", type: " + enemy_type + ", (mx, my):  (" + mx + ", " + my + "), time: " + (int)m_gameTime + "}");
				return true;
		}
		
		void Update() {
				// Escape, P or M toggle between game and pause; they do nothing in any other mode.
				if (Input.GetKeyDown("escape") || Input.GetKeyDown("p") || Input.GetKeyDown("m")) {
						if (m_mode == eMODE_GAME) {
								m_mode = eMODE_PAUSE;
						} else if (m_mode == eMODE_PAUSE) {
								m_mode = eMODE_GAME;
						}
				}

				// After a death with lives left, this counts down m_waitBeforeRestart and then
				// reloads the scene, which runs Start again.
				if (m_mode == eMODE_PLAYER_DEAD) {
						m_waitBeforeRestart -= Time.deltaTime;
						if (m_waitBeforeRestart <= 0f) {
								Application.LoadLevel("GameLevel");
						}
				}
				
				// Plays at most one queued sound per frame, and this happens even while paused.
				if (m_sndQueue.Count > 0) {
						audio.clip = m_snd[m_sndQueue.First.Value];
						audio.Play();
						m_sndQueue.RemoveFirst();
				}
				
				if (m_mode != eMODE_GAME) {
						return;
				}
				m_gameTime += Time.deltaTime;
				m_waitBetweenMobsFromPortal -= Time.deltaTime;

				// make events
				if (m_addEventPortal == 1) {
						if (m_isPortalOpen == true) {
								if (m_waitBetweenMobsFromPortal <= 0f) {
										addEnemy(0, m_portalX, m_portalY);
										m_waitBetweenMobsFromPortal = 3f;
								}
						} else {
								// create portal
								Instantiate(portal_pref, new Vector3(fromMatrixToRealX(m_portalX), 0f, fromMatrixToRealY(m_portalY)), new Quaternion());
								m_isPortalOpen = true;
						}
						m_addEventPortal = 0;
				}
				
				// The flag from decNumEnemies stays set until the portal is open, so the mark
				// appears as soon as both hold.
				if (m_addEventPortalMark == 1 && m_isPortalOpen == true) {
						Quaternion rot = Quaternion.AngleAxis(45f, Vector3.right);
						Instantiate(portalMark_pref, new Vector3(fromMatrixToRealX(m_portalX), 1f, fromMatrixToRealY(m_portalY)), rot);
						m_addEventPortalMark = 0;
				}
				
				// Setting m_iBonus to -1 makes the bonus spawn only once, even though
				// m_addEventBonus stays 1.
				if (m_addEventBonus == 1 && m_iBonus >= 0) {
						cBonus b = Instantiate(bonus_pref, new Vector3(fromMatrixToRealX(m_bonusX), 0.5f, fromMatrixToRealY(m_bonusY)), new Quaternion()) as cBonus;
						b.setMatrixPos(m_bonusX, m_bonusY);
						b.setType(m_iBonus);
						m_iBonus = -1;
				}
				
				// The level is won by standing on the open portal once no enemies remain. Reaching
				// the last level index switches to the win mode instead of advancing.
				if (m_numEnemies == 0 && m_isPortalOpen == true) {
						if (m_portalX == m_entityPlayer.getMatrixX() && m_portalY == m_entityPlayer.getMatrixY()) {
								// win the level
								int lvl = cGlobal.getCurrentLevel();
								lvl++;
								if (lvl < cGlobal.getNumLevels()) {
										setGameMode(eMODE_LEVELDONE);
										playSound(eSND_LEVELCOMPLETED);
										m_entityPlayer.saveState();
										cGlobal.setCurrentLevel(lvl);
										cGlobal.savePlayerData();
								} else {
										setGameMode(eMODE_GAMEWIN);
								}
						}
				}
		}
		
		///
		/// play sound
		///
		public static void playSound(int index) {
				m_sndQueue.AddLast(index);
		}
		
		///
		/// return size of game matrix.
		///
		public static int matrixSize() {
				return m_lvlSize;
		}

		///
		/// from matrix to real coords
		///
		public static float fromMatrixToRealX(int mx) {
				// Out-of-range input is clamped to the grid edge; for example, mx = 20 becomes 16,
				// which gives 8.
				if (mx > (m_lvlSize-1))
						mx = m_lvlSize-1;
				if (mx < 0)
						mx = 0;
				return m_lvlLeft + mx;
		}
		public static float fromMatrixToRealY(int my) {
				if (my > (m_lvlSize-1))
						my = m_lvlSize-1;
				if (my < 0)
						my = 0;
				return m_lvlFar + my;
		}

		///
		/// from real to matrix coords, to the nearest cell, as a step can end a little past a
		/// cell's centre
		///
		public static int fromRealToMatrixX(float pos_x) {
				// Adds 0.5 before truncating to round to the nearest cell: x = -0.6 gives -0.6 + 8
				// + 0.5 = 7.9, which becomes 7.
				return (int)(pos_x - m_lvlLeft + 0.5f);
		}
		public static int fromRealToMatrixY(float pos_y) {
				return (int)(pos_y - m_lvlFar + 0.5f);
		}


		public static int getCellState(int index) {
				return m_lvlMatrix[index];
		}
		/// <summary>
		/// Only the combined index is range-checked. Anything outside the array reads as
		/// indestructible, so callers treat it as blocked.
		/// </summary>
		public static int getCellState(int mx, int my) {
				int index = mx + my*m_lvlSize;
				if (index > (m_lvlSize*m_lvlSize-1) || index < 0) {
						return eCELL_UNDEST;
				}
				return m_lvlMatrix[mx + my*m_lvlSize];
		}
		/// <summary>
		/// No bounds check is made here; the caller must pass a cell inside the grid.
		/// </summary>
		public static void setCellState(int mx, int my, int state) {
				m_lvlMatrix[mx + my*m_lvlSize] = state;
		}

		private void addToFreeArray(int index) {
				m_lvlFree[m_lvlFreeSize] = index;
				m_lvlFreeSize++;
		}
		/// <summary>
		/// Removes an entry by moving the last entry into its place, so order is not kept. An index
		/// that is not in the list is ignored.
		/// </summary>
		private void removeFromFreeArray(int index) {
				for (int i=0; i<m_lvlFreeSize; i++) {
						if (m_lvlFree[i] != index)
								continue;
						m_lvlFree[i] = m_lvlFree[m_lvlFreeSize-1];
						m_lvlFreeSize--;
						break;
				}
		}
		public static cPlayer getPlayerPointer() {
				return m_entityPlayer;
		}
		public static cEnemy getEnemyPointer(int index) {
				if (index < 0 || index > m_maxEnemies-1) {
						return null;
				}
				return m_entityEnemies[index];
		}
		public static cBomb getBombPointer(int index) {
				if (index < 0 || index > m_maxBombs-1) {
						return null;
				}
				return m_entityBombs[index];
		}
		/// <summary>
		/// Stores the bomb in the first empty slot and returns that slot, or -1 when all 10 are in
		/// use.
		/// </summary>
		public static int setBombPointer(cBomb b) {
				int foundIndex = -1;
				for (int i=0; i<m_maxBombs; i++) {
						if (m_entityBombs[i] != null)
								continue;
						m_entityBombs[i] = b;
						foundIndex = i;
						break;
				}
				return foundIndex;
		}

		public static int getMaxEnemies() {
				return m_maxEnemies;
		}
		public static int getMaxBombs() {
				return m_maxBombs;
		}
		public static int getLevelScore() {
				return m_levelScore;
		}
		public static void addLevelScore(int add) {
				m_levelScore += add;
		}

		public static void checkBonus(int mx, int my) {
				if (m_iBonus < 0) {
						return;
				}
				if (mx != m_bonusX || my != m_bonusY) {
						return;
				}
				m_addEventBonus = 1;
		}
		public static void checkPortal(int mx, int my) {
				if (mx != m_portalX || my != m_portalY) {
						return;
				}
				m_addEventPortal = 1;
		}
		/// <summary>
		/// Clamps at zero, and the first time the count reaches zero it requests the portal mark.
		/// </summary>
		public static void decNumEnemies() {
				m_numEnemies--;
				if (m_numEnemies <= 0) {
						m_numEnemies = 0;
						m_addEventPortalMark = 1;
				}
		}
		/// <summary>
		/// Every mode other than eMODE_GAME counts as paused, including game over and level done.
		/// </summary>
		public static bool isGamePaused() {
				if (m_mode != eMODE_GAME) {
						return true;
				}
				return false;
		}

		public static int getGameMode() {
				return m_mode;
		}
		/// <summary>
		/// Mode changes go through here so that cGameGUI is told of each new mode.
		/// </summary>
		public static void setGameMode(int m) {
				m_mode = m;
				cGameGUI.startNewMode();
		}
		public static void bombDie(cBomb b) {
				int n = -1;
				for (int i=0; i<m_maxBombs; i++) {
						if (m_entityBombs[i] != b) {
								continue;
						}
						n = i;
						break;
				}
				if (n < 0) {
						return;
				}
				bombDie(n);
		}
		public static void bombDie(int index) {
				if (index < 0 || index > m_maxBombs-1) {
						return;
				}
				// Unity's object-to-bool test is false for null and for destroyed objects, so an
				// empty slot is skipped.
				if (!m_entityBombs[index]) {
						return;
				}
				m_entityBombs[index] = null;
		}

		/// <summary>
		/// Plays the death sound, calls Die on the enemy, frees its slot and lowers the count,
		/// which may trigger the portal mark.
		/// </summary>
		public static void enemyDie(int index) {
				if (index < 0 || index > m_maxEnemies-1) {
						return;
				}
				if (!m_entityEnemies[index]) {
						return;
				}
				Debug.Log("m_entityEnemies[" + index + "] = null; time: " + (int)m_gameTime + ";");
				playSound(eSND_ENEMYDIE);
				m_entityEnemies[index].Die();
				m_entityEnemies[index] = null;
				decNumEnemies();
		}

		/// <summary>
		/// An enemy that is not found leaves n at -1, which the range check in enemyDie(int)
		/// ignores.
		/// </summary>
		public static void enemyDie(cEnemy e) {
				int n = -1;
				for (int i=0; i<m_maxEnemies; i++) {
						if (m_entityEnemies[i] != e) {
								continue;
						}
						n = i;
						break;
				}
				enemyDie(n);
		}

		/// <summary>
		/// Only acts during play, so a second hit in the same frame, or one after the mode has
		/// changed, does nothing.
		/// </summary>
		public static void playerDie() {
				if (m_mode != eMODE_GAME) {
						return;
				}
				if (!m_entityPlayer) {
						return;
				}
				playSound(eSND_PLAYERDIE);
				m_entityPlayer.Die();
				m_entityPlayer = null;
				
				int num = cGlobal.getLives();
				num--;
				cGlobal.setLives(num);
				
				// With lives left, the scene reloads after 1.5 s while the GUI fades; at zero
				// lives the game is over.
				if (num > 0) {
						// reset and try again
						setGameMode(eMODE_PLAYER_DEAD);
						m_waitBeforeRestart = 1.5f;
						cGameGUI.setFadeDir(1f);
				} else {
						setGameMode(eMODE_GAMEOVER);
				}
		}

		/// <summary>
		/// Searches the bricks linearly by the "wall_" name set in Start. It returns true only if a
		/// live brick stood on that cell.
		/// </summary>
		public static bool blockDie(int cell_index) {
				for (int i=0; i<m_numBlocks; i++) {
						if (!m_entityBlocks[i]) {
								continue;
						}
						if (m_entityBlocks[i].name != "wall_"+cell_index) {
								continue;
						}
						m_entityBlocks[i].die();
						m_entityBlocks[i] = null;
						return true;
				}
				return false;
		}

		public static int getNumEnemies() {
				return m_numEnemies;
		}

}
