using UnityEngine;

public class cBrick : MonoBehaviour {

		///
		/// the wall is blown up and leaves the scene
		///
		public void die() {
				cGame.playSound(cGame.eSND_BRICKEXP);
				Destroy(gameObject);
		}

}
