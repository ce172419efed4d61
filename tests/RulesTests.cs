/*
 * Tests the save file, item and coin-pack rules, shop locking, achievements and missions, pooling,
 * track generation, splines, lanes, lives, immortality, power-up timers, the revive store path and
 * menu switching. Tests that need no frames build objects directly, such as AchievementSet, Bezier
 * and PoolingSystem. Scene tests begin through Play.Start, Play.Menu or Play.Run, which wipe the
 * save and restart the host, then drive it with Do commands, queued touches and Until polls.
 * Static state such as UserData, Hud and PlayerPrefs is shared between tests, which is why Play
 * disables parallel test runs for the assembly.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Play;

namespace Tests
{
    /// <summary>The rules, branches and error paths that the menu and run tests rest on.</summary>
    public class RulesTests
    {
        // ------------------------------------------------------------------ saved game and items

        [Fact]
        public void Saved_game_survives_a_restart_through_its_file()
        {
            // A GUID in the name gives each run its own temp file, and the finally block removes
            // it.
            string file = Path.Combine(Path.GetTempPath(), "runner-prefs-" + System.Guid.NewGuid() + ".txt");
            try
            {
                Start();
                // From here on the save goes to the temp file, and the values set below are the
                // state that must come back after the restart.
                Host.PlayerPrefsPath = file;
                UserData.coins = 1234;
                UserData.chosenCharacterIndex = 2;
                // This marks character index 2 as owned, so the check after reloading also shows
                // that the chosen index survived.
                UserData.OwnCharacter();
                // The jetpack owns and uses level 2 only, and after reloading level 1 must still
                // read as not owned.
                UserData.OwnItem(EItemType.EIT_JETPACK, 2);
                UserData.UseItem(EItemType.EIT_JETPACK, 2);
                // The multiplier is used at level 3 without an OwnItem call, yet after reloading
                // GetItemLevel reads 3.
                UserData.UseItem(EItemType.EIT_MULTIPLIER, 3);
                UserData.Save();

                // The host is shut down and the in-memory values are zeroed, so every value
                // asserted after Load can only have come from the file.
                Host.Shutdown();
                UserData.coins = 0;
                UserData.upgradeLevel_multiplier = 0;
                Host.PlayerPrefsPath = file;
                UserData.Load();
                Assert.Equal(1234, UserData.coins);
                Assert.Equal(3, UserData.GetItemLevel(EItemType.EIT_MULTIPLIER));
                Assert.True(UserData.IsCharacterOwned());
                Assert.True(UserData.IsItemUsed(EItemType.EIT_JETPACK, 2));
                Assert.False(UserData.IsItemOwned(EItemType.EIT_JETPACK, 1));
            }
            finally
            {
                // Shutting down in finally keeps the next test from starting on a host whose save
                // path points at a deleted file.
                Host.Shutdown();
                File.Delete(file);
            }
        }

        [Fact]
        public void Item_rules_tiers_levels_and_coin_packs()
        {
            Start();
            // On a fresh save the default character counts as owned, while index 3 without
            // OwnCharacter does not.
            Assert.True(UserData.IsCharacterOwned());
            UserData.chosenCharacterIndex = 3;
            Assert.False(UserData.IsCharacterOwned());

            // Owning tiers 1 and 3 leaves tier 2 unowned. Using tier 3 makes it the used tier and
            // the item level, and using 0 clears it.
            UserData.OwnItem(EItemType.EIT_AQUAGEAR, 1);
            UserData.OwnItem(EItemType.EIT_AQUAGEAR, 3);
            UserData.UseItem(EItemType.EIT_AQUAGEAR, 3);
            Assert.False(UserData.IsItemOwned(EItemType.EIT_AQUAGEAR, 2));
            Assert.True(UserData.IsItemUsed(EItemType.EIT_AQUAGEAR, 3));
            Assert.False(UserData.IsItemUsed(EItemType.EIT_AQUAGEAR, 1));
            Assert.Equal(3, UserData.GetItemLevel(EItemType.EIT_AQUAGEAR));
            UserData.UseItem(EItemType.EIT_AQUAGEAR, 0);
            Assert.False(UserData.IsItemUsed(EItemType.EIT_AQUAGEAR, 3));

            // Unlike the jetpack above, using energy at level 2 makes level 1 read as owned, but
            // not level 3.
            UserData.UseItem(EItemType.EIT_ENERGY, 2);
            Assert.True(UserData.IsItemOwned(EItemType.EIT_ENERGY, 1));
            Assert.False(UserData.IsItemOwned(EItemType.EIT_ENERGY, 3));
            // Coin pack 2 adds CoinPackCoins[1] to the balance (5 plus that entry) and keeps no
            // level of its own.
            UserData.coins = 5;
            UserData.UseItem(EItemType.EIT_COINPACK_2, 0);
            Assert.Equal(5 + UserData.CoinPackCoins[1], UserData.coins);
            Assert.Equal(0, UserData.GetItemLevel(EItemType.EIT_COINPACK_2));

            // Reset brings coins, item levels and the chosen character back to zero.
            UserData.Reset();
            Assert.Equal(0, UserData.coins);
            Assert.Equal(0, UserData.GetItemLevel(EItemType.EIT_ENERGY));
            Assert.Equal(0, UserData.chosenCharacterIndex);
        }

        [Fact]
        public void Shop_item_locks_at_its_top_level_and_a_slow_press_buys_nothing()
        {
            // The save callback runs on the loading screen, so the menu opens with 5000 coins and
            // bonus level already at 4.
            Menu(() => { UserData.coins = 5000; UserData.upgradeLevel_bonusLevel = 4; });
            // A single buy from level 4 costs 150 * 16 = 2400, leaving 2600 coins. The item then
            // locks, its price text goes empty and every marker is lit.
            Do("tap shop_button", "tap bonus_level");
            ItemController bonus = Obj("bonus_level").GetComponent<ItemController>();
            Assert.Equal(5000 - 150 * 16, UserData.coins);
            Assert.True(bonus.IsLocked);
            Assert.Equal("", bonus.PriceText.text);
            Assert.True(bonus.Markers.All(m => m.enabled));
            // Tapping the locked item again leaves the balance at 2600.
            Do("tap bonus_level");
            Assert.Equal(5000 - 150 * 16, UserData.coins);

            int coins = UserData.coins;
            // The collider centre is projected to screen space so the queued touches land on the
            // immortal button.
            Vector2 at = Camera.main.WorldToScreenPoint(Obj("immortal").collider.bounds.center);
            // This touch is held Stationary for 40 frames before it ends and must not change the
            // balance, while the two quick taps below cost 600 together and take the level to 2.
            Host.QueueTouch(0, at, TouchPhase.Began);
            for (int i = 0; i < 40; i++)
            {
                Host.Frame();
                Host.QueueTouch(0, at, TouchPhase.Stationary);
            }
            Host.QueueTouch(0, at, TouchPhase.Ended);
            Host.Frame();
            Assert.Equal(coins, UserData.coins);
            Do("tap immortal", "tap immortal");
            Assert.Equal(coins - 600, UserData.coins);
            Assert.Equal(2, UserData.upgradeLevel_immortal);
        }

        // ------------------------------------------------------------------ achievements and missions

        [Fact]
        public void Achievement_set_marks_done_in_order_and_keeps_local_and_global_apart()
        {
            // The two elements built with true answer GetActive(true), and the other answers
            // GetActive(). With a global value of 3, the true-flagged element with 2 is marked
            // done, while the one with 5 stays as the active global element.
            AchievementSet set = new AchievementSet();
            set.Elements = new[]
            {
                new Achievement("a", "", "", "", 2, true), new Achievement("b", "", "", "", 1),
                new Achievement("c", "", "", "", 5, true)
            };
            set.GlobalValue = 3;
            set.RecalculateAchivments();
            Assert.True(set.Elements[0].Done);
            Assert.Same(set.Elements[2], set.GetActive(true));
            Assert.Same(set.Elements[1], set.GetActive());
            // SetDone with no argument finishes the local element, which leaves the local side
            // done with nothing active.
            set.SetDone();
            Assert.True(set.Elements[1].Done);
            Assert.True(set.IsLocalDone);
            Assert.Null(set.GetActive());
            // SetDone(true) finishes the global side in the same way.
            set.SetDone(true);
            Assert.True(set.IsGlobalDone);
            Assert.Null(set.GetActive(true));
        }

        [Fact]
        public void Finished_mission_moves_on_and_raises_the_multiplier_on_screen()
        {
            Menu();
            ScoreScript score = One<ScoreScript>();
            // Coin amounts add up: 99 alone leaves the first coins element open, and 99 + 1 closes
            // it.
            score.OnAchivment(Achievement.EAchivmentType.Coins, true, 99);
            Assert.False(AchievementLibrary.dict[(int)Achievement.EAchivmentType.Coins].Elements[0].Done);
            score.OnAchivment(Achievement.EAchivmentType.Coins, true, 1);
            Assert.True(AchievementLibrary.dict[(int)Achievement.EAchivmentType.Coins].Elements[0].Done);
            // Ten jumps leave ActiveMission at 0, while the powerup report moves it to 1 and
            // writes it to PlayerPrefs under "active_mission".
            for (int i = 0; i < 10; i++)
                score.OnAchivment(Achievement.EAchivmentType.Jump);
            Assert.Equal(0, AchievementLibrary.ActiveMission);
            score.OnAchivment(Achievement.EAchivmentType.Powerup, true, 1);
            Assert.Equal(1, AchievementLibrary.ActiveMission);
            Assert.Equal(1, PlayerPrefs.GetInt("active_mission"));

            // The menu list is refreshed before showing it. Mission index 1 then reads as "2/",
            // with the multiplier at x2.
            One<MenuAchivments>().setAchivments();
            Do("tap achievements_button");
            string shown = Do("show");
            Assert.Contains("text mission_info: 2/", shown);
            Assert.Contains("text multiplier_info: x2", shown);
            Assert.Equal(2, global::Hud.AchievementsMultiplier);
        }

        [Fact]
        public void All_missions_done_shows_complete_and_the_top_multiplier()
        {
            // The mission index is preset to 4 before the menu reads the save. The screen then
            // shows the finished state with x20 and hides the first achievement entry.
            Menu(() => PlayerPrefs.SetInt("active_mission", 4));
            Do("tap achievements_button");
            string shown = Do("show");
            Assert.Contains("text mission_info: Complete!!", shown);
            Assert.Contains("text multiplier_info: x20", shown);
            Assert.False(Shown("achievement_0"));
        }

        // ------------------------------------------------------------------ world and pooling

        [Fact]
        public void Pool_hands_out_free_copies_grows_and_takes_them_back()
        {
            Start();
            GameObject prefab = new GameObject("piece");
            // The pool starts with one copy, so the second GetElement has to grow it, and both
            // copies come out active.
            PoolingSystem<GameObject> pool = new PoolingSystem<GameObject>(prefab, 1);
            GameObject a = pool.GetElement();
            GameObject b = pool.GetElement();
            Assert.NotSame(a, b);
            Assert.True(a.activeSelf && b.activeSelf);
            // A released copy goes inactive and is the next one handed out, and ReleaseAll
            // deactivates every copy.
            pool.ReleaseElement(a);
            Assert.False(a.activeSelf);
            Assert.Same(a, pool.GetElement());
            pool.ReleaseAll();
            Assert.False(a.activeSelf || b.activeSelf);
        }

        [Fact]
        public void Turn_segments_join_at_their_exits_and_the_player_follows_the_curve()
        {
            // Every segment is prototype 2, a turn. It starts at z 30, exits at (30, 0, 30) and
            // has a connection offset of (15, 0, 0).
            Run(scene: OnlySegment(2));
            WorldManager world = One<WorldManager>();
            MapNode turn = world.currentNode.NodeExits[0];
            Assert.Equal(new Vector3(0, 0, 30), turn.Position);
            Assert.Equal(new Vector3(30, 0, 30), turn.NodeExits[0].Position);
            Assert.Equal(new Vector3(15, 0, 0), world.ConnectionPosition(turn, turn.NodePrefab.Exits[0]));
            SplineInfo spline = SplineManager.I[turn];
            // The middle lane's length is between 23 and 24.2. Lane 0 is longer than lane 2
            // because, on this turn towards +x, it runs on the outside.
            Assert.InRange(spline.lengths[0][1], 23f, 24.2f);
            Assert.True(spline.lengths[0][0] > spline.lengths[0][2]);
            // Within 20 seconds the player reaches the segment after the turn, past x 14 and
            // facing within 10 degrees of +x.
            Assert.True(Until(() => world.currentNode == turn.NodeExits[0], 20));
            Assert.True(Player.transform.position.x > 14);
            Assert.True(Vector3.Angle(Player.transform.forward, Vector3.right) < 10);
        }

        [Fact]
        public void Generated_track_never_repeats_a_segment_twice_in_a_row()
        {
            // Seed 3 fixes the random generator. Each node up to 12 deep must differ in prototype
            // from its first exit, and the loop stops early if no exit has been built yet.
            Run(seed: 3);
            WorldManager world = One<WorldManager>();
            MapNode node = world.currentNode;
            for (int i = 0; i < 12 && node.NodeExits.Count > 0; i++)
            {
                // Waiting 3 seconds on each step lets more track be generated ahead before the
                // next exit is read.
                Assert.NotEqual(node.NodePrefab.Index, node.NodeExits[0].NodePrefab.Index);
                node = node.NodeExits[0];
                Do("wait 3");
            }
        }

        // ------------------------------------------------------------------ splines and lanes

        [Fact]
        public void Spline_waypoints_take_the_objects_scale_rotation_offset_and_start_point()
        {
            Menu();
            ImportSpline spline = One<WorldManager>().MenuSegment.GetComponentInChildren<ImportSpline>();
            Transform t = spline.transform;
            // After the 90 degree turn, the (2, 1, 3) scale, an offset of 1 and StartPoint 1, the
            // first waypoint must equal mesh vertex 1 in world space plus one unit up, to within
            // 0.001.
            t.rotation = Quaternion.Euler(0, 90, 0);
            t.localScale = new Vector3(2, 1, 3);
            spline.YAxisOffset = 1;
            spline.StartPoint = 1;
            Vector3[] vertices = spline.GetComponent<MeshFilter>().sharedMesh.vertices;
            Vector3[,] waypoints = spline.GetWaypoints(3);
            Vector3 expected = t.TransformPoint(vertices[1]) + Vector3.up;
            Assert.True((waypoints[0, 0] - expected).magnitude < 0.001f, waypoints[0, 0] + " " + expected);
        }

        [Fact]
        public void Bezier_passes_its_ends_and_handles_are_offsets()
        {
            // The handles are offsets from their ends, giving control points 0, 1, 2 and 3 on z.
            // The midpoint is (0 + 3·1 + 3·2 + 3) / 8 = 1.5, whereas absolute handles would give
            // 0.375.
            Bezier curve = new Bezier(Vector3.zero, new Vector3(0, 0, 1), new Vector3(0, 0, -1), new Vector3(0, 0, 3));
            Assert.Equal(Vector3.zero, curve.GetPointAtTime(0));
            Assert.Equal(new Vector3(0, 0, 3), curve.GetPointAtTime(1));
            Assert.Equal(new Vector3(0, 0, 1.5f), curve.GetPointAtTime(0.5f));
        }

        [Fact]
        public void Pressing_into_the_edge_lane_costs_a_heart()
        {
            Run();
            // The drag goes left by a third of the screen height from the centre and is held for
            // 20 frames. It moves the player into lane 0 without costing a life.
            Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f), end = centre - new Vector2(Screen.height / 3f, 0);
            Host.QueueTouch(0, centre, TouchPhase.Began);
            Host.Frame();
            Host.QueueTouch(0, end, TouchPhase.Moved);
            for (int i = 0; i < 20; i++)
            {
                Host.Frame();
                Host.QueueTouch(0, end, TouchPhase.Stationary);
            }
            Host.QueueTouch(0, end, TouchPhase.Ended);
            Do("wait 0.5");
            Assert.Equal(0, Player.currentSpline);
            Assert.Equal(2, One<CharacterManager>().Life);
            // A further left swipe from lane 0 keeps the lane and takes lives from 2 to 1.
            Do("swipe left", "wait 0.2");
            Assert.Equal(0, Player.currentSpline);
            Assert.Equal(1, One<CharacterManager>().Life);
        }

        // ------------------------------------------------------------------ collisions and lives

        [Fact]
        public void Lives_are_clamped_and_a_life_pickup_gives_one_back()
        {
            // The power-up thresholds make every spawned power-up a life.
            Run(scene: OnlyPowerUp(CollectableManager.PowerUpType.Life));
            CharacterManager characters = One<CharacterManager>();
            // At full lives, a heal still returns true but stays at 2.
            Assert.True(characters.UpdateLife(false));
            Assert.Equal(2, characters.Life);
            Assert.True(characters.UpdateLife(true));
            Assert.Equal(1, characters.Life);
            Assert.True(Until(() => characters.Life == 2, 20));
            // Going from 1 to 0 returns false. Both calls must run, since a false first call would
            // leave Life at 1.
            Assert.False(characters.UpdateLife(true) && characters.UpdateLife(true));
            Assert.Equal(0, characters.Life);
        }

        [Fact]
        public void Immortality_respawns_instead_of_dying()
        {
            // The save holds one immortality, and prototype 3 contains the Obstacles segment that
            // the player is steered into.
            Run(save: () => UserData.upgradeLevel_immortal = 1, scene: OnlySegment(3));
            Do("swipe left");
            WorldManager world = One<WorldManager>();
            Assert.True(Until(() => world.currentNode.NodePrefab.name == "Obstacles", 15));
            Do("doubletap");
            Assert.True(Player.IsImmortal);
            // After immortality wears off the player is not dead, and two more seconds later the
            // scene is still GameScene.
            Assert.True(Until(() => !Player.IsImmortal, 15));
            Assert.False(Player.IsDead);
            Do("wait 2");
            Assert.False(Player.IsDead);
            Assert.Equal("GameScene", Application.loadedLevelName);
        }

        [Fact]
        public void Double_tap_before_the_run_starts_gives_no_immortality_never_bought()
        {
            Menu();
            // A double tap one second after play, with no immortality bought, neither turns it on
            // nor changes the stored level from 0.
            Do("tap play", "wait 1", "doubletap", "wait 0.5");
            Assert.False(Player.IsImmortal);
            Assert.Equal(0, PlayerPrefs.GetInt("upgradeLevel_immortal"));
        }

        [Fact]
        public void A_fourth_finger_leaves_the_three_listed_ones_so_a_double_tap_still_counts()
        {
            Run(save: () => UserData.upgradeLevel_immortal = 1);
            Vector2 one = new Vector2(100, 100), three = new Vector2(500, 300);
            // Fingers 1 and 2 each tap once, finger 3 then stays down, and finger 4 comes and goes
            // while finger 3 is held. The new tap by finger 1 must still count as a double tap.
            foreach (int finger in new[] { 1, 2 })
            {
                Host.QueueTouch(finger, one * finger, TouchPhase.Began);
                Host.Frame();
                Host.QueueTouch(finger, one * finger, TouchPhase.Ended);
                Host.Frame();
            }
            Host.QueueTouch(3, three, TouchPhase.Began);
            Host.Frame();
            foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
            {
                Host.QueueTouch(3, three, TouchPhase.Stationary);
                Host.QueueTouch(4, three * 0.5f, phase);
                Host.Frame();
            }
            Host.QueueTouch(1, one, TouchPhase.Began);
            Host.Frame();
            Assert.True(Player.IsImmortal);
        }

        [Fact]
        public void Magnet_pickup_pulls_coins_on_its_timer()
        {
            Run(scene: OnlyPowerUp(CollectableManager.PowerUpType.CollectAll));
            GameObject magnet = One<CharacterManager>().Magnet;
            Assert.True(Until(() => magnet.activeSelf, 20));
            // Replace lets the show output pass whether it names the power-up Magnet or
            // CollectAll.
            Assert.Contains("CollectAll", Do("show").Replace("Magnet", "CollectAll"));
            // When the magnet switches off within 15 seconds, the power-up text on the HUD
            // empties.
            Assert.True(Until(() => !magnet.activeSelf, 15));
            Assert.Equal("", One<global::Hud>().PowerUpsText.text);
        }

        [Fact]
        public void Tower_fires_again_after_its_bullet_hit_and_the_moving_obstacle_moves()
        {
            Run(scene: OnlySegment(3));
            TowerController tower = Host.SceneObjects().First(o => o.name == "Tower" && o.activeInHierarchy).GetComponent<TowerController>();
            Assert.True(tower.animation.isPlaying);
            // RestartAnimation hides the bullet, which must show again within 3 seconds.
            tower.RestartAnimation();
            Assert.False(tower.bullet.renderer.enabled);
            Assert.True(Until(() => tower.bullet.renderer.enabled, 3));
            // A car counts as moving once its local z has passed -3.5.
            System.Func<GameObject, bool> movingCar = o => o.name == "Car" && o.activeInHierarchy && o.transform.localPosition.z > -3.5f;
            Assert.True(Until(() => Host.SceneObjects().Any(movingCar), 40));
            GameObject car = Host.SceneObjects().First(movingCar);
            MovingObstacle moving = car.transform.parent.GetComponent<MovingObstacle>();
            // With spawnProbability below zero and IsHit set, waiting resetTime plus half a second
            // must leave the car inactive.
            moving.spawnProbability = -1;
            moving.IsHit = true;
            Do("wait " + (moving.resetTime + 0.5f));
            Assert.False(car.activeSelf);
        }

        // ------------------------------------------------------------------ revive and the store

        [Fact]
        public void Revive_tap_without_diamonds_asks_the_store_unpaid_ends_paid_revives()
        {
            Run(save: () => UserData.upgradeLevel_diamonds = 1, scene: OnlySegment(3));
            Do("swipe left");
            Assert.True(Until(() => Player.IsDead, 15));
            Do("wait 2");
            DeathCounter counter = One<DeathCounter>();
            // Diamonds are zeroed only after death and then the screen is shown again, so it
            // offers the store.
            UserData.upgradeLevel_diamonds = 0;
            counter.OnShow(true);
            Assert.Contains("text ReviveInfo1: Get diamonds for revive!", Do("show"));
            // With test paying on, the tap revives without spending diamonds, and the counter
            // hides within another 1.5 seconds.
            GoogleIAB.setTestPaying(true);
            Do("tap DeathCounter", "wait 1");
            Assert.False(Player.IsDead);
            Assert.Equal(0, UserData.upgradeLevel_diamonds);
            Do("wait 1.5");
            Assert.False(counter.isShown);

            // The second death has paying off and no diamonds, so the tap leads to LoadingScene
            // within 0.1 seconds.
            GoogleIAB.setTestPaying(false);
            UserData.upgradeLevel_diamonds = 1;
            Do("swipe left");
            Assert.True(Until(() => Player.IsDead, 15));
            Do("wait 2");
            UserData.upgradeLevel_diamonds = 0;
            counter.OnShow(true);
            Do("tap DeathCounter", "wait 0.1");
            Assert.Equal("LoadingScene", Application.loadedLevelName);
        }

        // ------------------------------------------------------------------ menu switching

        [Fact]
        public void Menu_switch_keeps_the_way_back_and_one_marked_button()
        {
            Menu();
            MenuElement main = MenuManager.ActiveElement;
            // Switching to null keeps main active.
            MenuManager.SwitchElement(null, ESoundType.EST_NEXT);
            Assert.Same(main, MenuManager.ActiveElement);
            // Opening robots hides its button and records main as the way back, and going back
            // leaves that link in place.
            Do("tap robots_button");
            Assert.False(Shown("robots_button"));
            MenuElement robots = MenuManager.ActiveElement;
            Assert.Same(main, robots.previous);
            Do("tap robots_back");
            Assert.Same(main, MenuManager.ActiveElement);
            Assert.Same(main, robots.previous);
            // After going back the robots button is not marked. Tapping shop makes shop_button the
            // one marked button.
            Assert.False(Obj("robots_button").GetComponent<MenuButton>().Marked);
            Do("tap shop_button");
            Assert.True(MenuManager.MarkedButton.name == "shop_button");
        }
    }
}
