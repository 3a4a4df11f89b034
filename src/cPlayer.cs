/// <summary>
/// Moves the player one grid cell at a time. While idle, Update reads a direction and checks the
/// target cell against cGame's cell states and bomb slots. It then interpolates position over m_t
/// from 0 to 1 and switches the grid coordinates at the halfway mark. Bonus flags and limits load
/// from cGlobal in Start and go back through saveState. Fire1 places bombs registered with cGame,
/// and with the control bonus Fire2 detonates them oldest first. In the level-done and game-win
/// modes, Update only finishes the current step and then sinks the model.
/// </summary>
public class cPlayer : UnityEngine.MonoBehaviour {
 int m_mx;
 int m_my; 
 bool m_isMoving;
 float m_startPosX;
 float m_startPosY;
 float m_endPosX;
 float m_endPosY;
 /// <summary>
 /// Step progress: 0 at the start cell and 1 at the target. m_speedT is its rate per second, so a
 /// step takes about 0.45 s, or 0.3 s with the speed bonus.
 /// </summary>
 float m_t;
 float m_speedT;
 int m_newMatrixX;
 int m_newMatrixY;
 public cBomb	m_bombPref;
 public cStarMark m_starPref;
 public string WalkAnim;
 public string IdleAnim;
 public string DieAnim;
 /// <summary>
 /// Counts this player's bombs on the field. Placement stops at m_maxNumBombs, and decNumBombs
 /// lowers the count.
 /// </summary>
 int m_numBombs;
 // Parameters (bonuses)
 int m_maxNumBombs;
 int m_expLen;
 /// <summary>
 /// The bonus flags here hold 0 or 1, and takeBonus sets each one at most once.
 /// </summary>
 int m_ctrlBomb;
 int m_wallWalk;
 int m_bombWalk;
 int m_fireDef;
 int m_speedUp;
 int m_enemyDef;

 public UnityEngine.AudioClip m_sndBonus;
 public UnityEngine.AudioClip m_sndDie;
 public UnityEngine.AudioClip m_sndLevelDone;

 /// <summary>
 /// Target height is 1 while the player's cell is a wall, which the wall-walk bonus makes
 /// reachable, and 0 otherwise.
 /// </summary>
 float m_needY;

 System.Collections.Generic.LinkedList<int> m_bombQueue;

 /// <summary>
 /// Placing and detonating share this cooldown, which is set to 0.2 s after each.
 /// </summary>
 float m_waitBeforeFire;


void Start () {
  m_waitBeforeFire = 0;  
  UnityEngine.Debug.Log ("Player was created at (" + m_mx + "," + m_my + ")");
  m_bombQueue = new System.Collections.Generic.LinkedList<int>();
  m_bombQueue.Clear();
  m_isMoving = false;
  m_speedT = 2.2f;
  m_numBombs = 0;

  // Load some player states
  loadState();
  m_needY = 0;
}

// Update is called once per frame
void Update () {
  float deltaTime = UnityEngine.Time.deltaTime;
  int xDir = 0;
  int yDir = 0;
  if (cGame.getGameMode () == cGame.eMODE_LEVELDONE || cGame.getGameMode() == cGame.eMODE_GAMEWIN) {
    // Completes the step in progress at base speed and plays the level-done sound when it ends.
    // After that the model sinks 2 units per second.
    if (m_isMoving) {
      m_t += deltaTime * m_speedT;
      if (m_t >= 1.0f) {
       m_isMoving = false;
       audio.clip = m_sndLevelDone;
       audio.Play();
      }
      if (m_t >= 0.5f) {
        if (m_mx != m_newMatrixX || m_my != m_newMatrixY) {
         m_mx = m_newMatrixX;
         m_my = m_newMatrixY;
        }
      }
      UnityEngine.Vector3 newPos = new UnityEngine.Vector3(m_startPosX + m_t * (m_endPosX - m_startPosX), transform.position.y, m_startPosY + m_t * (m_endPosY - m_startPosY));
      transform.position = newPos;
    } else {
      UnityEngine.Vector3 newPos = new UnityEngine.Vector3(transform.position.x, transform.position.y - deltaTime * 2.0f, transform.position.z);
      transform.position = newPos;
    }
    return;
  } 

  if (cGame.isGamePaused()) return; 

  // Horizontal input wins over vertical, so each step goes along one axis only.
  if (UnityEngine.Input.GetButton("Horizontal")) {
    if (UnityEngine.Input.GetAxis("Horizontal") < 0) {
     xDir = -1;
    } else {
     xDir = 1;
    }
   } else if (UnityEngine.Input.GetButton("Vertical")) {
    if (UnityEngine.Input.GetAxis("Vertical") < 0) {
     yDir = -1;
    } else {
     yDir = 1;
    }
   }
 
   if (m_isMoving) {
    float speedT = m_speedT;
    // The speed bonus raises the rate by half, so 2.2 becomes 3.3 per second.
    if (m_speedUp == 1) {
     speedT += m_speedT * 0.5f;
    }
    m_t += deltaTime * speedT;
    if (m_t >= 1.0f) {
     m_isMoving = false;
    }
    // The grid cell switches at the halfway point, so bomb placement and the wall-height check use
    // the cell the model mostly covers.
    if (m_t >= 0.5f) {
      if (m_mx != m_newMatrixX || m_my != m_newMatrixY) {
       m_mx = m_newMatrixX;
       m_my = m_newMatrixY;
      }
    }

    m_needY = 0;
    if (cGame.getCellState(m_mx, m_my) == cGame.eCELL_WALL) {
     m_needY = 1;
    }

    // Height eases toward m_needY at 10 units per second and is clamped so it never overshoots.
    float curY = transform.position.y;
    if (curY < m_needY) {
     curY += UnityEngine.Time.deltaTime * 10.0f;
     if (curY > m_needY) {
      curY = m_needY;
     }
    }
    else if (curY > m_needY) {
     curY -= UnityEngine.Time.deltaTime * 10.0f;
     if (curY < m_needY) {
      curY = m_needY;
     }
    }

    UnityEngine.Vector3 newPos = new UnityEngine.Vector3(m_startPosX + m_t * (m_endPosX - m_startPosX), curY, m_startPosY + m_t * (m_endPosY - m_startPosY));
    transform.position = newPos;
   } else {
    if (xDir != 0 || yDir != 0) {
     m_newMatrixX = m_mx + xDir;
     m_newMatrixY = m_my + yDir;
     // Undestroyable cells always block. Walls block unless wall-walk is owned, and any live bomb
     // blocks unless bomb-walk is owned.
     if (cGame.getCellState(m_newMatrixX, m_newMatrixY) == cGame.eCELL_UNDEST) {
      return;
     }
     if (m_wallWalk == 0 && cGame.getCellState(m_newMatrixX, m_newMatrixY) == cGame.eCELL_WALL) {
      return;
     }

     if (m_bombWalk == 0) {
       // Check bomb collisions
        // Get the collided object
        int n; 
        for (n = 0; n < cGame.getMaxBombs(); n++) {
         cBomb bombObj = cGame.getBombPointer(n);
         // UnityEngine.Object's bool conversion is false for empty or destroyed slots, so those
         // slots are skipped.
         if (bombObj == false) continue;
         if ((bombObj.getMatrixX() == m_newMatrixX) && (bombObj.getMatrixY() == m_newMatrixY)) {
           return;
         }
        }
     }

     // The step starts from the current world position rather than the cell center and ends at the
     // target cell's center. The grid's second axis maps to world z.
     m_startPosX = transform.position.x;
     m_startPosY = transform.position.z;
     m_endPosX = cGame.fromMatrixToRealX(m_newMatrixX);
     m_endPosY = cGame.fromMatrixToRealY(m_newMatrixY);

     // Turns the model about the up axis to face the step direction.
     if (xDir == 1) {
      transform.rotation = UnityEngine.Quaternion.AngleAxis(90, UnityEngine.Vector3.up);
     } else if (xDir == -1) {
      transform.rotation = UnityEngine.Quaternion.AngleAxis(-90, UnityEngine.Vector3.up);
     } else if (yDir == -1) {
      transform.rotation = UnityEngine.Quaternion.AngleAxis(180, UnityEngine.Vector3.up);
     } else {
      transform.rotation = UnityEngine.Quaternion.AngleAxis(0, UnityEngine.Vector3.up);
     }
     m_isMoving = true;
     m_t = 0;
     animation.Blend(WalkAnim);
     // With the speed bonus the walk animation plays at double speed, matching the shorter step.
     if (m_speedUp == 1) animation[WalkAnim].speed = 2.0f; 
     else animation[WalkAnim].speed = 1.0f;
    } else {
     animation.Play(IdleAnim);
    }
   }

   m_waitBeforeFire -= UnityEngine.Time.deltaTime;
   if (UnityEngine.Input.GetButton ("Fire1") && m_waitBeforeFire <= 0) {
    // Returning here ends Update, so Fire2 detonation is not checked on this frame either.
    if (m_numBombs >= m_maxNumBombs) return;
    if (cGame.getCellState(m_mx, m_my) != cGame.eCELL_FREE) {
      return;
    }
    // Check if there is a bomb object
    int i;
    // Allows one bomb per cell: an existing bomb on the player's cell blocks placement.
    for (i = 0; i < cGame.getMaxBombs(); i++) {
     cBomb bomb = cGame.getBombPointer(i);
     if (bomb == false) continue;
     if (bomb.getMatrixX() == m_mx && bomb.getMatrixY() == m_my) {
       return;
     }
    }

    // The bomb receives the current blast length and control flag. setBombPointer returns the slot
    // index that getBombPointer later takes.
    cBomb g = UnityEngine.Object.Instantiate(m_bombPref, new UnityEngine.Vector3(cGame.fromMatrixToRealX(m_mx), 0, cGame.fromMatrixToRealY(m_my)), new UnityEngine.Quaternion()) as cBomb;
    g.initBomb(m_mx, m_my, m_expLen, m_ctrlBomb);
    int bombIndex = cGame.setBombPointer(g);
    // Control bomb indices are queued in placement order so remote detonation fires the oldest
    // bomb first; a fused bomb is not queued, as it goes off and frees its slot on its own.
    if (m_ctrlBomb == 1) m_bombQueue.AddLast(bombIndex);
    m_numBombs++;
    m_waitBeforeFire = 0.2f;
   }
   // Detonation needs the control bonus, a queued bomb and an expired cooldown. It always takes
   // the earliest queued slot.
   if (m_ctrlBomb == 1 && UnityEngine.Input.GetButton("Fire2") && m_bombQueue.Count > 0 && m_waitBeforeFire <= 0) {
    int i = m_bombQueue.First.Value;
    m_bombQueue.RemoveFirst();
    cBomb bomb = cGame.getBombPointer(i);
    bomb.setLifeTime(0);
    m_waitBeforeFire = 0.2f;
   }  
}


/// <summary>
/// Blast length and bomb count cap at 8, and lives cap at 9. A bonus already capped or owned turns
/// into a score bonus through a nested call, and bInserted then skips this call's message and
/// sounds. Example: FIREUP at m_expLen 8 calls takeBonus(SCORE) instead of raising the length.
/// </summary>
public void takeBonus(int bonusType) {
  bool bInserted = false;
  if (bonusType == cGlobal.eBONUSTYPE_FIREUP) {
   if (m_expLen < 8) {
    m_expLen++;
   } else {
    bInserted = true;
    // For fireup specialy - give score bonus
    takeBonus(cGlobal.eBONUSTYPE_SCORE);
   }
  } else if (bonusType == cGlobal.eBONUSTYPE_BOMBUP) {
   if (m_maxNumBombs < 8) {
    m_maxNumBombs++;
   } else {
    bInserted = true;
    // Already at maximum - give score bonus
    takeBonus(cGlobal.eBONUSTYPE_SCORE);
   }
  } else if (bonusType == cGlobal.eBONUSTYPE_NOCLIPBOMB) {
   if (m_bombWalk == 0) {
    m_bombWalk = 1;
   } else {
    bInserted = true;
    // Already owned - give score bonus
    takeBonus(cGlobal.eBONUSTYPE_SCORE);
   }
  } else if (bonusType == cGlobal.eBONUSTYPE_CONTROL) {
   if (m_ctrlBomb == 0) {
    m_ctrlBomb = 1;
   } else {
    bInserted = true;
    // Already owned - give score bonus
    takeBonus(cGlobal.eBONUSTYPE_SCORE);
   }
  } else if (bonusType == cGlobal.eBONUSTYPE_FIRESHIELD) {
   if (m_fireDef == 0) {
    m_fireDef = 1;
   } else {
    bInserted = true;
    // Already owned - give score bonus
    takeBonus(cGlobal.eBONUSTYPE_SCORE);
   }
  } else if (bonusType == cGlobal.eBONUSTYPE_NOCLIP) {
   if (m_wallWalk == 0) {
    m_wallWalk = 1;
   } else {
    bInserted = true;
    // Already owned - give score bonus
    takeBonus(cGlobal.eBONUSTYPE_SCORE);
   }
  } else if (bonusType == cGlobal.eBONUSTYPE_LIFE) {
   int lives = cGlobal.getLives();
   if (lives < 9) {
    lives++;
    cGlobal.setLives(lives);
   } else {
    bInserted = true;
    // Already at maximum - give score bonus
    takeBonus(cGlobal.eBONUSTYPE_SCORE);
   }
  } else if (bonusType == cGlobal.eBONUSTYPE_SPEED) {
   if (m_speedUp == 0) {
    m_speedUp = 1;
   } else {
    bInserted = true;
    // Already owned - give score bonus
    takeBonus(cGlobal.eBONUSTYPE_SCORE);
   }
  } else if (bonusType == cGlobal.eBONUSTYPE_SHIELD) {
   if (m_enemyDef == 0) {
    m_enemyDef = 1;
    // The shield also spawns a star marker at the player's cell, and cStarMark keeps it above the
    // player while the shield lasts.
    UnityEngine.Object.Instantiate(m_starPref, new UnityEngine.Vector3(cGame.fromMatrixToRealX(m_mx), 0, cGame.fromMatrixToRealY(m_my)), new UnityEngine.Quaternion());
   } else {
    bInserted = true;
    // Already owned - give score bonus
    takeBonus(cGlobal.eBONUSTYPE_SCORE);
   }
  } else {
    // Add score
    cGame.addLevelScore(500);
  }
 
  if (!bInserted) {
   cGameGUI.showBonusMessage(bonusType); 
   audio.clip = m_sndBonus;
   audio.Play();
   cGame.playSound(cGame.eSND_BONUS);
  }
}

/// <summary>
/// Start calls this, and saveState writes the same eight values back to cGlobal.
/// </summary>
void loadState() {
  m_maxNumBombs = cGlobal.getNumBombs();
  m_expLen = cGlobal.getExpLen();
  m_ctrlBomb = cGlobal.getControlBomb();
  m_wallWalk = cGlobal.getWallWalk();
  m_bombWalk = cGlobal.getBombWalk();
  m_fireDef = cGlobal.getFireDef();
  m_speedUp = cGlobal.getSpeedUp();
  m_enemyDef = cGlobal.getEnemyDef();
}

public void saveState() {
  cGlobal.setNumBombs(m_maxNumBombs);
  cGlobal.setExpLen(m_expLen);
  cGlobal.setControlBomb(m_ctrlBomb);
  cGlobal.setWallWalk(m_wallWalk);
  cGlobal.setBombWalk(m_bombWalk);
  cGlobal.setFireDef(m_fireDef);
  cGlobal.setSpeedUp(m_speedUp);
  cGlobal.setEnemyDef(m_enemyDef);
}

/// <summary>
/// Clamped at 0, so extra calls cannot push the count negative and lift the placement limit.
/// </summary>
public void decNumBombs() {
  m_numBombs--;
  if (m_numBombs < 0) {
   m_numBombs = 0;
  }
}

/// <summary>
/// Sets only the grid coordinates; the transform is not moved here.
/// </summary>
public void setMatrixPos(int mx, int my) {
  m_mx = mx;
  m_my = my;
}

public int getMatrixX() {
  return m_mx;
}


public   int getMatrixY() {
  return m_my;
}

public   void Die() {
  animation.Play(DieAnim);
  audio.clip = m_sndDie;
  audio.Play();
}

public int getExpLen() { 
 return m_expLen; 
}

public int getNumBombCan() { 
 return m_maxNumBombs;
}
public int getBombWalk() {
 return m_bombWalk;
}


public int getCtrlBomb() { 
 return m_ctrlBomb;
}

public int getWallWalk() {
 return m_wallWalk;
}

public int fireDef() {
 return m_fireDef;
}

public int enemyDef() {
 return m_enemyDef;
}

public   int getSpeedUp() {
 return m_speedUp;
}

/// <summary>
/// Clearing the flag makes the star marker fly off and destroy itself.
/// </summary>
public void resetEnemyDef() {
 m_enemyDef = 0;
}
}
