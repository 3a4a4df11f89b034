/*
 * A bomb on the level grid burns its fuse on each unpaused frame, or, as a control bomb, waits
 * until setLifeTime brings the fuse to zero, and then explodes. The explosion puts fire on the
 * bomb's own cell and along four rays, frees and scores the first wall each ray meets, and kills
 * any enemy or unshielded player standing in the fire. The bomb then reports itself to
 * cGame.bombDie, calls the player's decNumBombs and destroys its object.
 */
using UnityEngine;

public class cBomb : MonoBehaviour {

		public float m_lifeTime = 3f;
		public Transform m_firePref;

		private int m_mx;
		private int m_my;
		private int m_expLen;
		private int m_ctrlBomb;

		/// <summary>
		/// A control bomb (ctrlBomb 1) has no fuse: it waits until setLifeTime(0).
		/// </summary>
		public void initBomb(int mx, int my, int expLen, int ctrlBomb) {
				m_mx = mx;
				m_my = my;
				m_expLen = expLen;
				m_ctrlBomb = ctrlBomb;
		}
		public int getMatrixX() {
				return m_mx;
		}
		public int getMatrixY() {
				return m_my;
		}
		public void setLifeTime(float t) {
				m_lifeTime = t;
		}

		void Update() {
				if (cGame.isGamePaused()) {
						return;
				}
				if (m_ctrlBomb == 0) {
						m_lifeTime -= Time.deltaTime;
				}
				// Control bombs reach this check too, so setLifeTime(0) makes one explode on its
				// next unpaused frame.
				if (m_lifeTime > 0f) {
						return;
				}
				explode();
		}

		/// <summary>
		/// The blast covers the bomb's cell and up to m_expLen cells in each direction. A ray stops
		/// before an indestructible cell, and at a wall, which it destroys.
		/// </summary>
		private void explode() {
				blastCell(m_mx, m_my);
				blastRay(1, 0);
				blastRay(-1, 0);
				blastRay(0, 1);
				blastRay(0, -1);
				cGame.playSound(cGame.eSND_BOMBEXP);
				cGame.bombDie(this);
				cPlayer player = cGame.getPlayerPointer();
				if (player) {
						player.decNumBombs();
				}
				Destroy(gameObject);
		}

		private void blastRay(int xDir, int yDir) {
				// For example, from (5, 3) with m_expLen 2, the ray to the right tests (6, 3) and
				// then (7, 3). A wall at (6, 3) is burnt, and (7, 3) is never reached.
				for (int i=1; i<=m_expLen; i++) {
						int mx = m_mx + i*xDir;
						int my = m_my + i*yDir;
						int state = cGame.getCellState(mx, my);
						if (state == cGame.eCELL_UNDEST) {
								return;
						}
						if (state == cGame.eCELL_WALL) {
								cGame.blockDie(mx + my*cGame.matrixSize());
								cGame.setCellState(mx, my, cGame.eCELL_FREE);
								cGame.addLevelScore(cGame.eSCORE_WALL);
								blastCell(mx, my);
								return;
						}
						blastCell(mx, my);
				}
		}

		private void blastCell(int mx, int my) {
				Instantiate(m_firePref, new Vector3(cGame.fromMatrixToRealX(mx), 0f, cGame.fromMatrixToRealY(my)), new Quaternion());
				cGame.checkPortal(mx, my);
				cGame.checkBonus(mx, my);
				for (int i=0; i<cGame.getMaxEnemies(); i++) {
						cEnemy e = cGame.getEnemyPointer(i);
						if (e && e.getMatrixX() == mx && e.getMatrixY() == my) {
								cGame.enemyDie(i);
								cGame.addLevelScore(cGame.eSCORE_ENEMY);
						}
				}
				cPlayer player = cGame.getPlayerPointer();
				if (player && player.getMatrixX() == mx && player.getMatrixY() == my && player.fireDef() == 0) {
						cGame.playerDie();
				}
		}

}
