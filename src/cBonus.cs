/*
 * A bonus on a grid cell waits, each unpaused frame, for the player to stand on the same cell,
 * then passes its type to player.takeBonus and destroys itself.
 */
using UnityEngine;

public class cBonus : MonoBehaviour {

		private int m_mx;
		private int m_my;
		private int m_type;

		public void setMatrixPos(int mx, int my) {
				m_mx = mx;
				m_my = my;
		}
		public void setType(int type) {
				m_type = type;
		}

		///
		/// the player who stands on the bonus takes it
		///
		void Update() {
				if (cGame.isGamePaused()) {
						return;
				}
				cPlayer player = cGame.getPlayerPointer();
				if (!player || player.getMatrixX() != m_mx || player.getMatrixY() != m_my) {
						return;
				}
				player.takeBonus(m_type);
				Destroy(gameObject);
		}

}
