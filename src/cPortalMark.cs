/// <summary>
/// Destroys its object on any frame with a nonzero enemy count.
/// </summary>
public class cPortalMark: UnityEngine.MonoBehaviour {
void Start() {
}

void Update() {
  int numEnemies = cGame.getNumEnemies();
  if (numEnemies != 0) {
   UnityEngine.Object.Destroy(gameObject);
  }
}
}
