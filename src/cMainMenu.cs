/// <summary>
/// Runs the main menu scene. Update counts down three staggered timers and spawns m_boomPref at
/// three fixed points about every ten seconds. Each blast starts a 0.4 s shake that moves this
/// object and the main camera along x. OnGUI draws the window, three buttons with hover textures
/// and a custom cursor, which replaces the system cursor that Start hides. A click on a button
/// stores its index and starts a fade to black, after which actionAfterFade runs the matching
/// command.
/// </summary>
public class cMainMenu : UnityEngine.MonoBehaviour {
int m_buttonOverIndex;
public UnityEngine.Texture2D[] m_btnTextures;
public UnityEngine.Texture2D m_headerTexture;
public UnityEngine.Texture2D m_windowTexture;
public UnityEngine.Texture2D[] m_cursorTexture;
public UnityEngine.AudioClip m_sndButtonOver;
public UnityEngine.AudioClip m_sndExp;
public UnityEngine.Transform m_boomPref;
public UnityEngine.Transform m_boomPref2;
float m_timeToBoom1;
float m_timeToBoom2;
float m_timeToBoom3;
float m_timeShake;
float m_sinArg;
float m_baseX;

public UnityEngine.Texture2D m_blackTexture;

private float m_alphaFadeValue;
private bool m_bFadeIn;
private int m_actionAfterFade;

float m_minClickTime;

private void Start() {
  UnityEngine.Screen.showCursor = false;  
  m_buttonOverIndex = -1;
  // Blasts start at 7.4 s, 7.733 s and 8.067 s. Each timer resets to 10 after firing, so the
  // third-of-a-second stagger repeats.
  m_timeToBoom1 = 7.733333f - 0.333333f;
  m_timeToBoom2 = m_timeToBoom1 + 0.333333f;
  m_timeToBoom3 = m_timeToBoom2 + 0.333333f;
  m_sinArg = 0;
  m_baseX = transform.position.x;
  m_timeShake = 0;

  m_alphaFadeValue = 0;
  m_bFadeIn = false;
  m_actionAfterFade = -1;
}

private void Update() {
  UnityEngine.Vector3 pos = new UnityEngine.Vector3(8.55f, 4.54f, 3.92f);
  UnityEngine.Vector3 pos2 = new UnityEngine.Vector3(8.14f, 2.58f, 3.52f);
  UnityEngine.Vector3 pos3 = new UnityEngine.Vector3(7.43f, 0.34f, 3.07f);
  m_timeToBoom1 -= UnityEngine.Time.deltaTime;
  m_timeToBoom2 -= UnityEngine.Time.deltaTime;
  m_timeToBoom3 -= UnityEngine.Time.deltaTime;

  if (m_timeToBoom1 <= 0) {
    UnityEngine.Object.Instantiate(m_boomPref, pos, new UnityEngine.Quaternion());
    m_timeToBoom1 = 10;
    m_timeShake = 0.4f;
  }

  if (m_timeToBoom2 <= 0) {
    UnityEngine.Object.Instantiate(m_boomPref, pos3, new UnityEngine.Quaternion());
    m_timeToBoom2 = 10;
    m_timeShake = 0.4f;
  }
  if (m_timeToBoom3 <= 0) {
    UnityEngine.Object.Instantiate(m_boomPref, pos2, new UnityEngine.Quaternion());
    m_timeToBoom3 = 10;
    m_timeShake = 0.4f;
  } 

  m_timeShake -= UnityEngine.Time.deltaTime;
  // The object swings by sin(m_sinArg) around m_baseX, and the camera is translated by the same
  // delta, so the two move together. The phase advances 30 radians per second.
  if (m_timeShake > 0) {
   UnityEngine.Vector3 p = transform.position;
   p.x = m_baseX + 1 * UnityEngine.Mathf.Sin(m_sinArg);
   UnityEngine.Camera.main.transform.Translate(p - transform.position);
   transform.position = p;
   m_sinArg += UnityEngine.Time.deltaTime * 30;
  } else {
   UnityEngine.Camera.main.transform.Translate(new UnityEngine.Vector3(m_baseX - transform.position.x, 0, 0));
   transform.position = new UnityEngine.Vector3(m_baseX, transform.position.y, transform.position.z);
  }
}

void OnGUI() {

  float wndWidth = 528;
  float wndHeight = 472;
  float headerWidth = 792;
  float headerHeight = 732; 
  float endX = 352;
  float endY = 64;
  float modeY = 154;
  float scrWidth = UnityEngine.Screen.width;
  float scrHeight = UnityEngine.Screen.height;

  UnityEngine.GUI.Label(new UnityEngine.Rect(scrWidth/2 - wndWidth/2, modeY, wndWidth, wndHeight), m_windowTexture); 
  UnityEngine.GUI.Label(new UnityEngine.Rect(scrWidth/2 - headerWidth/2, modeY - 100, headerWidth, headerHeight), m_headerTexture); 
  
  float mx = UnityEngine.Input.mousePosition.x;
  // Input.mousePosition counts y from the bottom, while GUI rectangles count it from the top.
  float my = scrHeight - UnityEngine.Input.mousePosition.y;

  int iOverBtn = -1;
  // Visits j = 0, 2 and 6. j picks the normal texture and j + 1 the hover one, so m_btnTextures
  // needs eight entries. Rows sit at y = 274, 346 and 490.
  for (int j = 0; j < 7; j += 2) {
   if (j == 4 || j == 5) continue;
   float width = endX;
   float height = endY;
   float cx = scrWidth/2 - width/2;
   float cy = modeY + 120 + j * 36;
   // The hit area runs from 75 px in to 130 px before the right edge of the 352 px image, which
   // makes it 147 px wide.
   if (mx >= cx + 75 && mx <= (cx + width - 130) && my >= cy && my <= (cy + height)) {
     UnityEngine.GUI.Label(new UnityEngine.Rect(cx, cy, width, height), m_btnTextures[j + 1]); 
     iOverBtn = j;
   } else {
    UnityEngine.GUI.Label(new UnityEngine.Rect(cx, cy, width, height), m_btnTextures[j]);
   }
  }     

  // The hover sound plays only when the pointer moves onto a different button. Leaving all buttons
  // resets the index.
  if (iOverBtn < 0) {
    m_buttonOverIndex = -1;
  } else if (m_buttonOverIndex != iOverBtn) {
    audio.clip = m_sndButtonOver;
    audio.Play();
    m_buttonOverIndex = iOverBtn;
  }
  
  // Time steps on the repaint call alone, as OnGUI runs for each event of a frame.
  if (UnityEngine.Event.current.type == UnityEngine.EventType.Repaint) m_minClickTime -= UnityEngine.Time.deltaTime;
  if (UnityEngine.Input.GetMouseButtonDown(0) && iOverBtn >= 0 && m_minClickTime <= 0) {
    // GetMouseButtonDown stays true for every OnGUI call in the frame, so this half-second
    // hold-off keeps one click from restarting the fade.
    m_minClickTime = 0.5f;
    fadeIn(iOverBtn);
  } 

  if (iOverBtn >= 0) {
    UnityEngine.GUI.Label (new UnityEngine.Rect (mx-32, my-32, 64, 64), m_cursorTexture[1]);
  } else {
    UnityEngine.GUI.Label (new UnityEngine.Rect (mx-32, my-32, 64, 64), m_cursorTexture[0]);
  }   

   if (m_bFadeIn) {
    if (UnityEngine.Event.current.type == UnityEngine.EventType.Repaint) m_alphaFadeValue += UnityEngine.Time.deltaTime;
    // Alpha rises by deltaTime on each repaint and reaches black after about one second.
    // actionAfterFade clears m_bFadeIn, so the command runs once.
    if (m_alphaFadeValue >= 1.0f) { 
      actionAfterFade(m_actionAfterFade);
    }
  } 
  UnityEngine.GUI.color = new UnityEngine.Color (0, 0, 0, m_alphaFadeValue);
  UnityEngine.GUI.DrawTexture (new UnityEngine.Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), m_blackTexture);
}
 
void fadeIn(int cmd) {
  m_alphaFadeValue = 0;
  m_bFadeIn = true;
  m_actionAfterFade = cmd; 
}

/// <summary>
/// cmd is the button index. 0 resets player data and 2 loads saved data, and both then load
/// GameLevel. 6 quits and 4 returns.
/// </summary>
void actionAfterFade(int cmd) {
    m_bFadeIn = false;
    if (cmd == 0) {
        cGlobal.resetPlayerData();
        UnityEngine.Application.LoadLevel("GameLevel");
    } else if (cmd == 2) {
        cGlobal.loadPlayerData();
        UnityEngine.Application.LoadLevel("GameLevel");
    } else if (cmd == 4) {
        return;
    } else if (cmd == 6) {
        UnityEngine.Application.Quit ();
    }
}

}
