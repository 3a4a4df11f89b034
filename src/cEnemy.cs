/*
 * An enemy walks the level grid one cell at a time. While standing, it keeps its direction if the
 * next cell is free and holds no bomb; otherwise it picks a random open direction, or stays put if
 * there is none. While moving, it glides from where it stands to the next cell at m_speed cells a
 * second. Its grid cell changes halfway through a step, and on every unpaused frame, moving or
 * not, it checks whether it shares that cell with the player.
 */
using UnityEngine;

public class cEnemy : MonoBehaviour {

		// cells a second
		public float m_speed = 1f;

		private int m_mx;
		private int m_my;
		private int m_type;
		/// <summary>
		/// Both start at 0, so the first Update finds canGo(0, 0) false and picks a direction.
		/// </summary>
		private int m_xDir;
		private int m_yDir;
		private bool m_isMoving;
		private float m_t;
		private float m_startPosX;
		private float m_startPosY;
		private int m_newMatrixX;
		private int m_newMatrixY;

		public void setMatrixPos(int mx, int my) {
				m_mx = mx;
				m_my = my;
		}
		public void setEnemyType(int type) {
				m_type = type;
		}
		public int getMatrixX() {
				return m_mx;
		}
		public int getMatrixY() {
				return m_my;
		}
		public void Die() {
				Destroy(gameObject);
		}

		void Update() {
				if (cGame.isGamePaused()) {
						return;
				}
				if (m_isMoving) {
						// For example, with m_speed 1.3 and a 0.02 s frame, m_t gains 0.026 a
						// frame. It passes 0.5 on the 20th frame and is clamped to 1 on the 39th.
						m_t += Time.deltaTime * m_speed;
						if (m_t >= 1f) {
								m_t = 1f;
								m_isMoving = false;
						}
						// the cell changes halfway, as the player's does
						if (m_t >= 0.5f) {
								m_mx = m_newMatrixX;
								m_my = m_newMatrixY;
						}
						float endPosX = cGame.fromMatrixToRealX(m_newMatrixX);
						float endPosY = cGame.fromMatrixToRealY(m_newMatrixY);
						transform.position = new Vector3(m_startPosX + m_t * (endPosX - m_startPosX), 0f, m_startPosY + m_t * (endPosY - m_startPosY));
				} else {
						// straight on while it can, else a free direction, else it stands still
						if (!canGo(m_xDir, m_yDir)) {
								pickDirection();
						}
						if (m_xDir != 0 || m_yDir != 0) {
								m_newMatrixX = m_mx + m_xDir;
								m_newMatrixY = m_my + m_yDir;
								m_startPosX = transform.position.x;
								m_startPosY = transform.position.z;
								m_t = 0f;
								m_isMoving = true;
						}
				}
				checkPlayer();
		}

		/// <summary>
		/// Indestructible cells, walls and bombs block the way.
		/// </summary>
		private bool canGo(int xDir, int yDir) {
				if (xDir == 0 && yDir == 0) {
						return false;
				}
				int mx = m_mx + xDir;
				int my = m_my + yDir;
				if (cGame.getCellState(mx, my) != cGame.eCELL_FREE) {
						return false;
				}
				for (int i=0; i<cGame.getMaxBombs(); i++) {
						cBomb bomb = cGame.getBombPointer(i);
						if (bomb && bomb.getMatrixX() == mx && bomb.getMatrixY() == my) {
								return false;
						}
				}
				return true;
		}

		private void pickDirection() {
				int[] xDirs = {1, -1, 0, 0};
				int[] yDirs = {0, 0, 1, -1};
				int[] free = new int[4];
				int numFree = 0;
				for (int i=0; i<4; i++) {
						if (canGo(xDirs[i], yDirs[i])) {
								free[numFree] = i;
								numFree++;
						}
				}
				// These are cleared first, so that with no open cell the enemy stands still and
				// tries again on the next frame.
				m_xDir = 0;
				m_yDir = 0;
				if (numFree == 0) {
						return;
				}
				// randRange includes both ends. With only left and up open, free holds 1 and 2,
				// and randRange(0, 1) picks one of them.
				int dir = free[cGlobal.randRange(0, numFree-1)];
				m_xDir = xDirs[dir];
				m_yDir = yDirs[dir];
		}

		/// <summary>
		/// The enemy shield is used up on the enemy, which dies; without it the player dies.
		/// </summary>
		private void checkPlayer() {
				cPlayer player = cGame.getPlayerPointer();
				if (!player || player.getMatrixX() != m_mx || player.getMatrixY() != m_my) {
						return;
				}
				if (player.enemyDef() == 1) {
						player.resetEnemyDef();
						cGame.addLevelScore(cGame.eSCORE_ENEMY);
						cGame.enemyDie(this);
				} else {
						cGame.playerDie();
				}
		}

}
