/*
 * End-to-end run scenarios, each starting from Play.Menu or Play.Run. Save callbacks preset
 * upgrades and coins, and scene callbacks pin the boost time, the only power-up or the only
 * segment before the first frame. Each test then drives the game with Do commands and polls with
 * Until under a time limit, so a behaviour that never happens fails rather than hangs.
 */
using UnityEngine;
using Xunit;
using static Tests.Play;

namespace Tests
{
    /// <summary>What a run does, one test each.</summary>
    public class RunTests
    {
        [Fact]
        public void Play_hides_the_menu_runs_the_camera_intro_and_shows_the_hud()
        {
            Menu();
            SmoothFollow camera = Camera.main.GetComponent<SmoothFollow>();
            // Right after play the state is Run and the menu is hidden, but the camera is still
            // MenuCamera. Within 8 seconds it becomes Standard, and the HUD then shows speed above
            // 3 and 2/2 lives.
            Do("tap play");
            Assert.Equal(GameManager.EGameState.Run, One<GameManager>().State);
            Assert.False(Shown("main"));
            Assert.Equal(SmoothFollow.ECameraType.MenuCamera, camera.type);
            Assert.True(Until(() => camera.type == SmoothFollow.ECameraType.Standard, 8));
            Assert.True(Shown("HudPanel"));
            Assert.True(Player.speed > 3);
            Assert.Contains("text HudLives: Lives 2/2", Do("show"));
        }

        [Fact]
        public void Track_is_built_ahead_released_behind_and_speeds_up()
        {
            // Setting the boost time to 5 lets a speed-up happen within the 20-second wait.
            Run(scene: () => One<GameManager>().PlayerSpeedUp.BosstTime = 5);
            WorldManager world = One<WorldManager>();
            float speed = Player.speed;
            int score = global::Hud.Score;
            MapNode first = world.currentNode;
            Do("wait 20");
            // After 20 seconds the current node has moved on and the score has risen by more than
            // 300. Speed is up by at least 0.1, the menu segment is inactive, track lies ahead and
            // the curvature offset is nonzero.
            Assert.NotSame(first, world.currentNode);
            Assert.True(global::Hud.Score > score + 300);
            Assert.True(Player.speed > speed + 0.1f, "speed " + Player.speed);
            Assert.False(world.MenuSegment.activeSelf);
            Assert.True(world.currentNode.NodeExits.Count > 0);
            Assert.NotEqual(0f, One<CurvatureManager>().offset.x);
        }

        [Fact]
        public void Swipes_change_lane_jump_and_roll_and_a_double_tap_uses_immortality()
        {
            Run(save: () => UserData.upgradeLevel_immortal = 2);
            // Two swipes in quick succession are not a double tap and do not use immortality.
            Do("swipe left", "swipe right", "wait 1");
            Assert.False(Player.IsImmortal);
            Do("swipe left", "wait 0.5");
            Assert.Equal(0, Player.currentSpline);
            Do("swipe right", "wait 0.5");
            Assert.Equal(1, Player.currentSpline);
            // Up starts a jump and down starts a roll.
            Do("swipe up");
            Assert.True(Player.isJumping);
            Do("wait 1", "swipe down");
            Assert.True(Player.isRolling);
            // The double tap spends one of the two immortality levels, leaving 1, and show lists
            // Immortality.
            Do("wait 1", "doubletap");
            Assert.True(Player.IsImmortal);
            Assert.Equal(1, UserData.upgradeLevel_immortal);
            Assert.Contains("Immortality", Do("show"));
        }

        [Fact]
        public void Coins_count_on_the_hud_and_double_points_run_on_their_timer()
        {
            Run(scene: OnlyPowerUp(CollectableManager.PowerUpType.DoublePoints));
            Assert.True(global::Hud.Coins > 0);
            Assert.Contains("text HudCoins: " + global::Hud.Coins, Do("show"));
            Assert.True(One<Audio>().pitch > 0);
            // The coin sound's pitch is 0.7 plus twice the audio pitch, for example 1.7 when the
            // audio pitch is 0.5.
            Assert.Equal(0.7f + One<Audio>().pitch * 2, Obj("CoinSound").GetComponent<AudioSource>().pitch);
            // Double points switch the multiplier to 2 within 20 seconds and back to 1 within
            // another 15, with the HUD text following.
            Assert.True(Until(() => One<GameManager>().PointMultiplier == 2, 20));
            Assert.Contains("DoublePoints", One<global::Hud>().PowerUpsText.text);
            Assert.True(Until(() => One<GameManager>().PointMultiplier == 1, 15));
            Assert.DoesNotContain("DoublePoints", One<global::Hud>().PowerUpsText.text);
        }

        [Fact]
        public void Low_block_costs_a_heart_and_the_manhole_ends_the_run()
        {
            Run(scene: OnlySegment(3));
            Transform model = One<CharacterManager>().Model.transform;
            Quaternion upright = model.localRotation;
            // A right swipe on prototype 3 costs one life without death, and death follows within
            // 5 seconds. Show then says "dead", and the model has tipped more than 80 degrees from
            // upright.
            Do("swipe right");
            Assert.True(Until(() => One<CharacterManager>().Life == 1, 15));
            Assert.False(Player.IsDead);
            Assert.True(Until(() => Player.IsDead, 5));
            Assert.Contains("dead", Do("show", "wait 0.6"));
            Assert.True(Quaternion.Angle(upright, model.localRotation) > 80);
        }

        [Fact]
        public void With_diamonds_the_revive_screen_revives_and_at_zero_goes_to_the_menu()
        {
            // Starting with 2 diamonds, one tap on the revive prompt spends one, leaving 1, and
            // the player lives on.
            Run(save: () => UserData.upgradeLevel_diamonds = 2, scene: OnlySegment(3));
            Do("swipe left");
            Assert.True(Until(() => Player.IsDead, 15));
            Do("wait 3");
            Assert.Contains("text ReviveInfo1: Use Revive Diamond?", Do("show"));
            Do("tap DeathCounter", "wait 1");
            Assert.False(Player.IsDead);
            Assert.Equal(1, UserData.upgradeLevel_diamonds);
            Do("wait 12");
            Assert.Equal("GameScene", Application.loadedLevelName);
            // After the second death the prompt is left untapped, and within 14 seconds the game
            // is back on LoadingScene.
            Do("swipe left");
            Assert.True(Until(() => Player.IsDead, 20));
            Do("wait 14");
            Assert.Equal("LoadingScene", Application.loadedLevelName);
        }

        [Fact]
        public void Bonus_pickup_flies_the_bonus_level_on_its_timer_and_returns()
        {
            Run(scene: OnlyPowerUp(CollectableManager.PowerUpType.BonusLevel));
            WorldManager world = One<WorldManager>();
            // A camera fade appears first, then the bonus level turns on and the menu segment is
            // off. The bonus level must end within 15 seconds with the player alive.
            Assert.True(Until(() => GameObject.Find("CameraFade") != null, 20));
            Assert.True(Until(() => world.BonusLevelEnabled, 2));
            Assert.False(world.MenuSegment.activeSelf);
            Assert.True(GameManager.IsBonusLevel);
            Do("wait 2");
            Assert.Contains("BonusLevel", One<global::Hud>().PowerUpsText.text);
            Assert.InRange(BonusLevelController.animationTime, 0f, 1.5f);
            Assert.True(Until(() => !world.BonusLevelEnabled, 15));
            Assert.False(GameManager.IsBonusLevel);
            Assert.False(Player.IsDead);
        }

        [Fact]
        public void A_run_without_diamonds_ends_on_the_summary_with_its_coins_saved()
        {
            Run(save: () => UserData.coins = 100, scene: OnlySegment(3));
            Do("swipe left");
            Assert.True(Until(() => Player.IsDead, 15));
            // Coins and score are read at death, before the scene leaves the run.
            int coins = global::Hud.Coins;
            int points = global::Hud.Score;
            Assert.True(coins > 0);
            Assert.True(Until(() => Application.loadedLevelName == "LoadingScene", 3));
            // The run's coins are already added to the saved 100 when LoadingScene is reached, and
            // Load confirms they are in the save.
            Assert.Equal(100 + coins, UserData.coins);
            // Key A passes the loading screen onto the summary, which shows this run's coins and
            // points.
            Do("wait 1", "key A", "wait 0.2");
            Assert.Equal("summary_screen", MenuManager.ActiveElement.name);
            string shown = Do("show");
            Assert.Contains("text race_coins: " + coins, shown);
            Assert.Contains("text race_points: " + points, shown);
            UserData.Load();
            Assert.Equal(100 + coins, UserData.coins);
            // A swipe on the summary must log no host errors.
            Do("swipe right");
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void Pause_stops_time_and_run_restarts_it()
        {
            Run();
            // While paused the player does not move, and the item lock still lapses within that
            // paused second.
            TimeController.Pause();
            TalvemexInputManager.LockAllItemForTime();
            float pos = Player.pos;
            Do("wait 1");
            Assert.Equal(pos, Player.pos);
            Assert.False(TalvemexInputManager.ItemsLocked);
            // After resuming, one second covers more than 2 units.
            TimeController.Run();
            Do("wait 1");
            Assert.True(Player.pos > pos + 2);
        }

        [Fact]
        public void Scene_helpers_keep_the_menu_on_the_camera_and_set_shader_values()
        {
            Menu();
            Transform camera = Camera.main.transform;
            Transform menu = Obj("Menu Root").transform;
            // The menu root sits 5 units in front of the camera.
            Assert.True((menu.position - (camera.position + camera.forward * 5)).magnitude < 0.01f);
            Assert.Equal(2001, Obj("RenderQueue").renderer.sharedMaterial.renderQueue);
            Do("tap achievements_button");
            Transform clipper = Obj("scroll").transform;
            clipper.localScale = new Vector3(4, 1, 1);
            clipper.position += Vector3.right;
            Do("wait 0.1");
            // MultiplyVector leaves out translation, so m03 is added by hand. The clipper's local
            // x of -2 and 2 must map to 0 and 1.
            Matrix4x4 clip = Shader.GetGlobalMatrix("_ClipTextureMatrix");
            Assert.Equal(0f, clip.MultiplyVector(clipper.TransformPoint(-2, 0, 0)).x + clip.m03, 3);
            Assert.Equal(1f, clip.MultiplyVector(clipper.TransformPoint(2, 0, 0)).x + clip.m03, 3);
            Material curved = Obj("Ground").renderer.sharedMaterial;
            // Ten seconds into a run the curved ground's offset is nonzero, and its distance stays
            // at 30.
            Do("tap achievements_back", "tap play", "wait 10");
            Assert.NotEqual(0f, curved.GetVector("_QOffset").x);
            Assert.Equal(30f, curved.GetFloat("_Dist"));
        }
    }
}
