/*
 * Runs the game's scenes through Program.Play and the stub engine's frame loop. The tests assert
 * on grid cell states, live components, cGlobal values and the text the stub prints. xUnit builds
 * a new instance for each test, so the constructor captures console output, deletes the saved
 * prefs file, reseeds Random with 3 and clears the quit flag before any scene loads. The static
 * constructor registers the scenes once. Most tests start from Level, which builds GameLevel from
 * fresh player data, runs one frame and, by default, kills the enemies.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Drives the game through the example's scenes and the stand-in's frame, as the program joins them.
public class GameTests {

	/// <summary>
	/// These are the four grid neighbours in the same order as cEnemy's direction tables: right,
	/// left, up, down.
	/// </summary>
	static readonly (int x, int y)[] Dirs = { (1, 0), (-1, 0), (0, 1), (0, -1) };
	readonly StringWriter m_out = new StringWriter();

	static GameTests() {
		Program.AddScenes();
	}

	public GameTests() {
		Console.SetOut(m_out);
		File.Delete("PlayerPrefs.txt");
		UnityEngine.Random.seed = 3;
		// A test that quits leaves this static flag set, and Program.Play runs no frames while it
		// is true.
		Engine.quit = false;
	}

	static void Play(string line) { Program.Play(line); }
	int Count(string text) { return Regex.Matches(m_out.ToString(), Regex.Escape(text)).Count; }
	static int Cell((int x, int y) c) { return cGame.getCellState(c.x, c.y); }
	/// <summary>
	/// Reads a 17 by 17 grid, with cell i at x = i % 17 and y = i / 17, the same numbering that
	/// CellOf decodes.
	/// </summary>
	static int[] Cells() { return Enumerable.Range(0, 17 * 17).Select(i => cGame.getCellState(i)).ToArray(); }
	static int Bombs() { return Enumerable.Range(0, cGame.getMaxBombs()).Count(i => cGame.getBombPointer(i)); }
	static T[] Live<T>() { return Engine.scene.Where(go => go).SelectMany(go => go.components).OfType<T>().ToArray(); }

	static (int x, int y) CellOf(cBrick wall) {
		// Reads the wall's cell index from its name: "wall_37" gives (37 % 17, 37 / 17) = (3, 2).
		int index = int.Parse(wall.name.Substring("wall_".Length));
		return (index % 17, index / 17);
	}

	static void Put(dynamic c, (int x, int y) cell) {
		// dynamic lets one helper move either a cPlayer or a cEnemy. The grid cell and the world
		// position are set together, with the grid's y going to z.
		c.setMatrixPos(cell.x, cell.y);
		c.transform.position = new Vector3(cGame.fromMatrixToRealX(cell.x), 0, cGame.fromMatrixToRealY(cell.y));
	}

	static string Way((int x, int y) from, (int x, int y) to) {
		return to.x > from.x ? "right" : to.x < from.x ? "left" : to.y > from.y ? "up" : "down";
	}

	// A level as New game starts it, after its first frame; without its enemies unless asked.
	static cPlayer Level(int level = 0, Action setup = null, bool enemies = false) {
		// Player data is reset and the level chosen before the load, so the new scene starts from
		// them. setup runs in between and can change lives or powers.
		cGlobal.resetPlayerData();
		cGlobal.setCurrentLevel(level);
		setup?.Invoke();
		Engine.Load("GameLevel");
		Play("1");
		// Every enemy slot is emptied unless enemies is true, so enemies don't get in the way of
		// player tests.
		for (int i = 0; !enemies && i < cGame.getMaxEnemies(); i++) {
			cGame.enemyDie(i);
		}
		return cGame.getPlayerPointer();
	}

	// The player, with the fire shield, bombs a wall from a free cell beside it and stays there.
	static (int x, int y) BlowUp(cPlayer player, (int x, int y) wall) {
		(int x, int y) from = Dirs.Select(d => (wall.x + d.x, wall.y + d.y)).First(c => Cell(c) == cGame.eCELL_FREE);
		Put(player, from);
		// The bomb goes down on this frame. The next 160 frames are 3.2 s at 0.02 s a frame, past
		// the 3 s fuse, and the fire shield both callers set keeps the player alive beside the
		// blast.
		Play("1 fire1");
		Play("160");
		return from;
	}

	[Fact]
	public void SplashScreenHandsOverToTheMainMenu() {
		Engine.Load("SplashScreen");
		Play("300");
		// 300 frames are 6 s without leaving the splash; 60 more, 7.2 s in all, load the menu
		// exactly once.
		Assert.Equal(0, Count("LoadLevel MainMenu"));
		Play("60");
		Assert.Equal(1, Count("LoadLevel MainMenu"));
		Assert.Single(Live<cMainMenu>());
	}

	[Fact]
	public void MenuButtonsDoTheirActionsAndHoverPlaysOnce() {
		cGlobal.resetPlayerData();
		cGlobal.setCurrentLevel(2);
		cGlobal.setLives(5);
		cGlobal.savePlayerData();
		Engine.Load("MainMenu");
		// The cursor at 480, 388 is over the button that loads the saved level 2 with 5 lives.
		// Over five frames its hover sound plays once.
		Play("5 mouse 480 388");
		Assert.Equal(1, Count("Play button_over"));
		Play("60 click");
		Assert.Equal(1, Count("LoadLevel GameLevel"));
		Assert.Equal((2, 5), (cGlobal.getCurrentLevel(), cGlobal.getLives()));

		Engine.Load("MainMenu");
		// The button at 480, 468 starts a new game (level 0, 3 lives, blast length 1), and the one
		// at 480, 248 quits.
		Play("60 mouse 480 468 click");
		Assert.Equal(2, Count("LoadLevel GameLevel"));
		Assert.Equal((0, 3, 1), (cGlobal.getCurrentLevel(), cGlobal.getLives(), cGlobal.getExpLen()));

		Engine.Load("MainMenu");
		Play("60 mouse 480 248 click");
		Assert.True(Engine.quit);
		Assert.Equal(1, Count("Quit"));
	}

	[Fact]
	public void PlayerWalksACellAndAPillarStopsIt() {
		cPlayer player = Level();
		Play("23 right");
		Assert.Equal((8, 1), (player.getMatrixX(), player.getMatrixY()));
		Play("30 up");
		Assert.Equal((8, 1), (player.getMatrixX(), player.getMatrixY()));
		Assert.Equal((8, 1), (cGame.fromRealToMatrixX(player.transform.position.x), cGame.fromRealToMatrixY(player.transform.position.z)));
		Play("23 left");
		Play("1");
		Assert.Equal((7, 1), (cGame.fromRealToMatrixX(player.transform.position.x), cGame.fromRealToMatrixY(player.transform.position.z)));
	}

	[Fact]
	public void LevelStartsWithTheWallsAndEnemiesOfItsRow() {
		for (int level = 0; level < cGlobal.getNumLevels(); level++) {
			Level(level, enemies: true);
			Assert.Equal(1, Count("Starting level " + level));
			Assert.Equal(cGlobal.getNumWalls(), Cells().Count(c => c == cGame.eCELL_WALL));
			Assert.Equal(cGlobal.getNumWalls(), Live<cBrick>().Length);
			Assert.Equal(Enumerable.Range(0, 5).Sum(cGlobal.getNumEnemies), cGame.getNumEnemies());
		}
	}

	[Fact]
	public void RandRangeGivesBothEnds() {
		Assert.Equal(new[] { 2, 3, 4 }, Enumerable.Range(0, 100).Select(i => cGlobal.randRange(2, 4)).Distinct().OrderBy(v => v));
	}

	[Fact]
	public void WonLevelLoadsTheNextAndContinueResumesThereInANewRun() {
		cPlayer player = Level(0, () => { cGlobal.setLives(5); cGlobal.setFireDef(1); });
		(int x, int y) portal = CellOf(Live<cBrick>()[0]);
		(int x, int y) from = BlowUp(player, portal);
		// Here the first live wall covers the portal; the bonus test relies on the second one
		// covering the bonus.
		Assert.Equal(1, Count("Instantiate portal ("));
		Play("23 " + Way(from, portal));
		Assert.Contains("Level completed", m_out.ToString());
		Assert.Equal(1, Count("Play level_completed"));
		Play("160");
		Assert.Equal(1, Count("Starting level 1"));

		// Only the private static ints are zeroed; the public bonus constants and the int[,] table
		// are left as they are. The menu must therefore read level 1, 5 lives and the fire shield
		// back from PlayerPrefs.
		foreach (FieldInfo f in typeof(cGlobal).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(int))) {
			f.SetValue(null, 0);
		}
		Engine.Load("MainMenu");
		Play("60 mouse 480 388 click");
		Assert.Equal((1, 5, 1), (cGlobal.getCurrentLevel(), cGlobal.getLives(), cGlobal.getFireDef()));
	}

	[Fact]
	public void EscapePausesTheGameAndItsBombsAndASecondOneResumesIt() {
		cPlayer player = Level();
		Play("1 fire1");
		Play("1 escape");
		Play("200 right");
		// While paused, the player stays at x 7, and the bomb is still the one live bomb after 4
		// s, past its 3 s fuse.
		Assert.Equal((7, 1), (player.getMatrixX(), Bombs()));
		Assert.Contains("| Paused", m_out.ToString());
		Play("1 escape");
		Play("23 right");
		Assert.Equal(8, player.getMatrixX());
	}

	[Fact]
	public void LosingALifeReloadsTheLevelAndTheLastOneEndsTheGame() {
		Level();
		cGame.playerDie();
		Play("80");
		Assert.Equal(2, Count("LoadLevel GameLevel"));
		Assert.Equal(2, cGlobal.getLives());

		cGlobal.setLives(1);
		cGame.playerDie();
		Play("1");
		Assert.Contains("| Game over", m_out.ToString());
		Play("160");
		Assert.Equal(1, Count("LoadLevel MainMenu"));
	}

	[Fact]
	public void BombBlowsUpTheFirstWallOfEachRayInReachAtTheEndOfItsFuse() {
		cPlayer player = Level(4, () => { cGlobal.setFireDef(1); cGlobal.setExpLen(2); });
		// a free cell with a wall behind a wall, and a wall behind a pillar
		Func<(int x, int y), (int x, int y), int, int> at = (c, d, i) => Cell((c.x + i * d.x, c.y + i * d.y));
		(int x, int y) bomb = Enumerable.Range(0, 17 * 17).Select(i => (i % 17, i / 17)).First(c => Cell(c) == cGame.eCELL_FREE
				&& Dirs.Any(d => at(c, d, 1) == cGame.eCELL_WALL && at(c, d, 2) == cGame.eCELL_WALL)
				&& Dirs.Any(d => at(c, d, 1) == cGame.eCELL_UNDEST && at(c, d, 2) == cGame.eCELL_WALL));
		int[] expected = Cells();
		foreach ((int x, int y) d in Dirs) {
			// A ray of length 2 reaches the second cell only when the first one is free. With a
			// pillar first, the wall behind it stays in expected.
			int i = at(bomb, d, 1) == cGame.eCELL_FREE ? 2 : 1;
			if (at(bomb, d, i) == cGame.eCELL_WALL) {
				expected[bomb.x + i * d.x + (bomb.y + i * d.y) * 17] = cGame.eCELL_FREE;
			}
		}
		int walls = Cells().Count(c => c == cGame.eCELL_WALL) - expected.Count(c => c == cGame.eCELL_WALL);
		Put(player, bomb);
		Play("1 fire1");
		// 145 frames are 2.9 s, just short of the 3 s fuse; the next 10 frames pass it.
		Play("145");
		Assert.Equal(cGlobal.getNumWalls(), Live<cBrick>().Length);
		Play("10");
		Assert.Equal(expected, Cells());
		Assert.Equal(cGlobal.getNumWalls() - walls, Live<cBrick>().Length);
		Assert.Equal(walls * cGame.eSCORE_WALL, cGame.getLevelScore());
		Assert.Equal(3, cGlobal.getLives());
	}

	[Fact]
	public void BlastKillsThePlayerWithoutTheFireShield() {
		Level();
		Play("1 fire1");
		Play("160");
		Assert.Equal(2, cGlobal.getLives());
		Assert.Equal(1, Count("Play bomb_explosion"));
	}

	[Fact]
	public void ControlBombWaitsForFire2() {
		Level(0, () => { cGlobal.setControlBomb(1); cGlobal.setFireDef(1); });
		Play("1 fire1");
		Play("300");
		Assert.Equal(1, Bombs());
		Play("1 fire2");
		Assert.Equal(0, Bombs());

		// a bomb set off by its fuse before the bonus is not left in the queue
		cPlayer player = Level(0, () => cGlobal.setFireDef(1));
		Play("1 fire1");
		Play("160");
		player.takeBonus(cGlobal.eBONUSTYPE_CONTROL);
		Play("1 fire2");
		// The stub's Call prints any exception a script throws, so a count of 0 shows that fire2
		// ran without throwing.
		Assert.Equal(0, Count("Exception"));
	}

	[Fact]
	public void NoMoreBombsLieAtOnceThanTheLimitUntilTheBlastFreesIt() {
		Level(0, () => cGlobal.setFireDef(1));
		Play("1 fire1");
		Play("23 right");
		Play("1 fire1");
		// The limit is 1 bomb, so the second fire1 at (8, 1) places nothing. 150 frames later the
		// first bomb has gone off and a new one can be placed.
		Assert.Equal(1, Count("Instantiate bomb"));
		Play("150");
		Assert.Equal(0, Bombs());
		Play("1 fire1");
		Assert.Equal(1, Bombs());
	}

	[Fact]
	public void EnemiesWalkCellToCellAndNeverOntoAPillarAWallOrABomb() {
		cPlayer player = Level(2, () => cGlobal.setControlBomb(1), enemies: true);
		Put(cGame.getEnemyPointer(0), (8, 1));
		Play("1 fire1");
		// With the player gone, checkPlayer finds no one to meet, and the control bomb at (7, 1)
		// stays in place for all 1000 frames.
		UnityEngine.Object.Destroy(player.gameObject);
		cEnemy[] enemies = Live<cEnemy>();
		(int, int)[] cells = enemies.Select(e => (e.getMatrixX(), e.getMatrixY())).ToArray();
		int steps = 0;
		for (int frame = 0; frame < 1000; frame++) {
			Play("1");
			for (int i = 0; i < enemies.Length; i++) {
				(int x, int y) cell = (enemies[i].getMatrixX(), enemies[i].getMatrixY());
				Assert.Equal(cGame.eCELL_FREE, Cell(cell));
				Assert.NotEqual((7, 1), cell);
				Assert.True(Math.Abs(cell.x - cells[i].Item1) + Math.Abs(cell.y - cells[i].Item2) <= 1);
				steps += cell == cells[i] ? 0 : 1;
				cells[i] = cell;
			}
		}
		Assert.True(steps > 20);
	}

	[Fact]
	public void EnemyOnThePlayerKillsItAndDiesInsteadOnTheShield() {
		Level(0, enemies: true);
		Put(cGame.getEnemyPointer(0), (7, 1));
		Play("1");
		Assert.Equal(2, cGlobal.getLives());

		cPlayer player = Level(0, () => cGlobal.setEnemyDef(1), enemies: true);
		Put(cGame.getEnemyPointer(0), (7, 1));
		Play("1");
		// With the shield, the lives stay at 3 and the shield is used up. Level 0's three enemies
		// drop to two, and the score gains eSCORE_ENEMY.
		Assert.Equal(3, cGlobal.getLives());
		Assert.Equal(0, player.enemyDef());
		Assert.Equal(2, cGame.getNumEnemies());
		Assert.Equal(cGame.eSCORE_ENEMY, cGame.getLevelScore());
	}

	[Fact]
	public void BlastOnTheOpenPortalCallsAnEnemyOut() {
		cPlayer player = Level(0, () => cGlobal.setFireDef(1));
		(int x, int y) portal = CellOf(Live<cBrick>()[0]);
		BlowUp(player, portal);
		Assert.Equal(1, Count("Instantiate portal ("));
		Assert.Equal(0, cGame.getNumEnemies());
		Play("1 fire1");
		Play("160");
		Assert.Equal(1, cGame.getNumEnemies());
		Assert.Equal(portal, (cGame.getEnemyPointer(0).getMatrixX(), cGame.getEnemyPointer(0).getMatrixY()));
	}

	[Fact]
	public void BonusUnderABlownUpWallGivesItsGain() {
		cPlayer player = Level(0, () => cGlobal.setFireDef(1));
		(int x, int y) bonus = CellOf(Live<cBrick>()[1]);
		(int x, int y) from = BlowUp(player, bonus);
		Assert.Equal(1, Count("Instantiate bonus"));
		Play("23 " + Way(from, bonus));
		// Level 0's bonus index is 0, Fire up, so the blast length goes from 1 to 2 and the bonus
		// object is gone.
		Assert.Equal(2, player.getExpLen());
		Assert.Contains("| Fire up", m_out.ToString());
		Assert.Equal(2, Count("Play bonus"));
		Assert.Empty(Live<cBonus>());
	}

	[Fact]
	public void BonusAlreadyHeldOrAtItsCapGives500Points() {
		cPlayer player = Level(0, () => cGlobal.setExpLen(8));
		Play("1");
		player.takeBonus(cGlobal.eBONUSTYPE_FIREUP);
		// At a blast length of 8, Fire up leaves it at 8 and gives 500 points. The first Speed up
		// gives speed 1, and the second gives another 500.
		Assert.Equal((8, 500), (player.getExpLen(), cGame.getLevelScore()));
		player.takeBonus(cGlobal.eBONUSTYPE_SPEED);
		player.takeBonus(cGlobal.eBONUSTYPE_SPEED);
		Assert.Equal((1, 1000), (player.getSpeedUp(), cGame.getLevelScore()));
	}

	[Fact]
	public void ShieldBonusPutsTheStarOverThePlayer() {
		cPlayer player = Level();
		Play("1");
		player.takeBonus(cGlobal.eBONUSTYPE_SHIELD);
		Play("23 right");
		Vector3 star = Live<cStarMark>().Single().transform.position - player.transform.position;
		Assert.Equal((0f, 1.7f, 0f), (star.x, star.y, star.z));
	}

}
