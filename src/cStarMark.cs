/// <summary>
/// Floats 1.7 units above the player while the shield is on. Otherwise it rises 10 units per second
/// and destroys itself above height 50.
/// </summary>
public class cStarMark: UnityEngine.MonoBehaviour {
void Start() {
}

void Update() {
 cPlayer player = cGame.getPlayerPointer();
 if (player == false || player.enemyDef() == 0) {
    UnityEngine.Vector3 newPos = transform.position;
    newPos.y += 10 * UnityEngine.Time.deltaTime;
    transform.position = newPos;
    if (newPos.y > 50) {
     UnityEngine.Object.Destroy(gameObject);
    }
 } else {
    UnityEngine.Vector3 newPos = player.transform.position;
    newPos.y += 1.7f;
    transform.position = newPos;
 }
}
}
