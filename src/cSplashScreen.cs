public class cSplashScreen : UnityEngine.MonoBehaviour {
public UnityEngine.Texture2D m_logoTexture1;
public UnityEngine.Texture2D m_logoTexture2;
public UnityEngine.Texture2D m_linkTexture;
public UnityEngine.Texture2D m_whiteTexture;
public UnityEngine.Texture2D m_logoQuadeVel;

/// <summary>
/// Fade fields are static, so Start must reset them each time the scene loads.
/// </summary>
static float m_alphaFadeValue;
static float m_iFadeDir;
float m_modeTime;

void Start () {
 m_alphaFadeValue = 1.0f;
 m_iFadeDir = -1.0f;
 m_modeTime = 0;
}

void OnGUI() {
  float scrWidth = UnityEngine.Screen.width;
  float scrHeight = UnityEngine.Screen.height;
  
  UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), m_whiteTexture);
  
  UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(scrWidth/2-512, scrHeight/2 - 384, 1024, 768), m_logoQuadeVel);
  // Fade runs at half speed: two seconds from opaque white to clear and two seconds back. It steps
  // on the repaint call alone, as OnGUI runs for each event of a frame.
  if (UnityEngine.Event.current.type == UnityEngine.EventType.Repaint) m_alphaFadeValue += m_iFadeDir * UnityEngine.Time.deltaTime * 0.5f;
  if (m_iFadeDir < 0) {
    if (m_alphaFadeValue <= 0) {
      m_alphaFadeValue = 0;
      m_iFadeDir = 0;
    }
  } else if (m_iFadeDir > 0) {
    if (m_alphaFadeValue >= 1.0f) {
      m_alphaFadeValue = 1.0f;
      m_iFadeDir = 0;
      // The menu loads only when the fade-out reaches full white, so the scene switch is hidden.
      UnityEngine.Application.LoadLevel ("MainMenu"); 
     }
  }
  // This white overlay is drawn last with the fade alpha, over the logo.
  UnityEngine.GUI.color = new UnityEngine.Color(1, 1, 1, m_alphaFadeValue);
  UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), m_whiteTexture);
  
}

void Update() {
 m_modeTime += UnityEngine.Time.deltaTime;

 // Fade-out begins after 5 seconds, but only once the fade-in has finished.
 if (m_modeTime > 5 && m_iFadeDir == 0) {
  m_iFadeDir = 1.0f;
 }
}
}
