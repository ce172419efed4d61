/*
 * Each test drives the game the way a player would. Start or Menu sets up a session, and Menu can
 * take a setup action. Do then runs scripted steps such as "tap name", "wait seconds", "swipe",
 * "drag", "key" and "show". The assertions check the loaded scene, MenuManager's active element,
 * UserData, and the call logs kept by the ad, store and game-service classes. A "show" step
 * returns text that the tests search for lines of the form "text object: value".
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Play;

namespace Tests
{
    /// <summary>What the loading screen and the menu do, one test each.</summary>
    public class MenuTests
    {
        [Fact]
        public void Loading_holds_at_100_percent_until_a_tap()
        {
            // One host frame is enough to reach 100%, but the scene must stay on the loading
            // screen until the percentage label is tapped.
            Start();
            Host.Run(1);
            Assert.Equal("LoadingScene", Application.loadedLevelName);
            Assert.Contains("text percentage: 100%", Do("show"));
            Host.Run(1);
            Assert.Equal("LoadingScene", Application.loadedLevelName);
            // The short wait after the tap lets the scene change take effect before the checks.
            Do("tap percentage", "wait 0.1");
            Assert.Equal("GameScene", Application.loadedLevelName);
            Assert.Equal("main", MenuManager.ActiveElement.name);

            // A second start with the hour at 22 expects the night version of the game scene once
            // a key is pressed.
            Start(hour: 22);
            Do("wait 1", "key A", "wait 0.1");
            Assert.Equal("GameSceneNight", Application.loadedLevelName);
        }

        [Fact]
        public void Menu_buttons_switch_elements_and_back_returns_with_an_ad()
        {
            Menu();
            Do("tap settings_button");
            Assert.Equal("settings", MenuManager.ActiveElement.name);
            Assert.True(Shown("reset"));
            Assert.False(Shown("play"));
            Assert.True(Obj("NextSound").GetComponent<AudioSource>().isPlaying);
            // The log is cleared first, so the ad check below can only match calls made by the
            // back tap.
            PlayHavenManager.calls.Clear();
            Do("tap settings_back");
            Assert.Equal("main", MenuManager.ActiveElement.name);
            Assert.True(Obj("BackSound").GetComponent<AudioSource>().isPlaying);
            Assert.Contains(PlayHavenManager.calls, c => c.Contains("ads_1"));
        }

        [Fact]
        public void Side_bar_opens_and_closes_by_button_and_swipe_and_switches_toggle()
        {
            Menu();
            Do("tap hide_bar");
            Assert.True(Shown("bar_coins"));
            // The hide_bar button keeps a marked state that mirrors whether the bar is open, and
            // it flips on each tap.
            Assert.True(Obj("hide_bar").GetComponent<MenuButton>().Marked);
            Do("tap hide_bar");
            Assert.False(Shown("bar_coins"));
            Assert.False(Obj("hide_bar").GetComponent<MenuButton>().Marked);
            // Swipes reach the same open and close states as the button.
            Do("swipe right");
            Assert.True(Shown("bar_coins"));
            Do("swipe left");
            Assert.False(Shown("bar_coins"));

            Do("tap settings_button");
            // The switch starts unmarked: its "marked" child's renderer is off.
            Assert.False(Obj("sound_switch").transform.Find("marked").renderer.enabled);
            Do("tap sound_switch");
            Assert.Contains("text sound_switch: sound_switch [marked]", Do("show"));
            Do("tap sound_switch");
            Assert.False(Obj("sound_switch").GetComponent<MenuButton>().Marked);
        }

        [Fact]
        public void List_scrolls_within_bounds_with_its_bar_and_rows_open_one_at_a_time()
        {
            Menu();
            Do("tap achievements_button");
            MenuSwipeContent list = One<MenuSwipeContent>();
            // After a drag of 300 the wait lets the list settle. Its offset must be past 0.5 but
            // not beyond maxOffset, and the bar must stay inside its own range.
            Do("drag scroll 0 300", "wait 1");
            float z = list.SwipeTransform.localPosition.z;
            Assert.True(z > 0.5f && z <= list.maxOffset, "scrolled to " + z);
            float bar = list.BarTransform.localPosition.z;
            Assert.InRange(bar, list.barMinOffset, list.barMaxOffset);
            // The drag of -900 overshoots on purpose. The list must come to rest within 0.5 of
            // minOffset, which shows it is clamped rather than left past the end.
            Do("drag scroll 0 -900", "wait 1");
            Assert.InRange(list.SwipeTransform.localPosition.z, list.minOffset, list.minOffset + 0.5f);
            Assert.InRange(list.BarTransform.localPosition.z, list.barMinOffset, list.barMaxOffset);

            MorphTargets first = Obj("achievement_0").GetComponentInChildren<MorphTargets>();
            MorphTargets second = Obj("achievement_1").GetComponentInChildren<MorphTargets>();
            Do("tap achievement_0", "wait 2");
            Assert.Equal(1f, first.attributeProgress[0]);
            // Opening the second row must close the first, so the first row's progress falls back
            // to 0.
            Do("tap achievement_1", "wait 2");
            Assert.Equal(1f, second.attributeProgress[0]);
            Assert.Equal(0f, first.attributeProgress[0]);
        }

        [Fact]
        public void Arrows_choose_the_robot_its_dot_model_and_price()
        {
            Menu();
            // One step forward from the first robot selects index 1: its dot lights, dot0 goes
            // dark, and its model is cloned as the chosen character.
            Do("tap robots_button", "tap arrow_next");
            string shown = Do("show");
            Assert.Contains("text robot_name: Girl Robo", shown);
            Assert.Contains("text info_text: 1000 coins", shown);
            Assert.True(Obj("dot1").GetComponent<MeshRenderer>().enabled);
            Assert.False(Obj("dot0").GetComponent<MeshRenderer>().enabled);
            Assert.Equal("Robo1(Clone)", One<CharacterManager>().chosenCharacter.name);
            // Two steps back from index 1 pass 0 and wrap round to index 5.
            Do("tap arrow_prev", "tap arrow_prev");
            Assert.Contains("text robot_name: Football Robo", Do("show"));
            Assert.Equal(5, UserData.chosenCharacterIndex);
        }

        [Fact]
        public void Buying_a_robot_takes_its_price_and_keeps_it_owned()
        {
            // 1500 coins minus the 1000 price leaves 500.
            Menu(() => UserData.coins = 1500);
            Do("tap robots_button", "tap arrow_next", "tap buy_robot");
            Assert.Equal(500, UserData.coins);
            Assert.True(UserData.IsCharacterOwned());
            Assert.Contains("text info_text: Owned", Do("show"));
            // Load re-reads the saved data, so the coins and ownership must have been written out,
            // not only held in memory.
            UserData.Load();
            Assert.Equal(500, UserData.coins);
            Assert.True(UserData.IsCharacterOwned());

            // The next robot costs more than the 500 left, and the one after requires
            // achievements. Neither refusal may spend coins.
            Do("tap arrow_next", "tap buy_robot");
            Assert.Contains("text message: Not Enough Coins", Do("show"));
            Do("tap arrow_next", "tap arrow_next", "tap buy_robot");
            Assert.Contains("text message: Complete Achievements", Do("show"));
            Assert.Equal(500, UserData.coins);
        }

        [Fact]
        public void Shop_items_level_up_at_doubling_prices_and_pages_step()
        {
            // With 350 coins, the first level costs 100 (leaving 250) and the second costs 200
            // (leaving 50). The third purchase is refused because 50 is short of its price.
            Menu(() => UserData.coins = 350);
            Do("tap shop_button");
            Assert.Contains("text InfoPrice: 100 coins", Do("show"));
            Do("tap energy");
            Assert.Equal(250, UserData.coins);
            Assert.Equal(1, UserData.upgradeLevel_energy);
            ItemController energy = Obj("energy").GetComponent<ItemController>();
            // Only the first level marker is lit after one purchase.
            Assert.True(energy.Markers[0].enabled);
            Assert.False(energy.Markers[1].enabled);
            Assert.Equal("200 coins", energy.PriceText.text);
            Do("tap energy");
            Assert.Equal(50, UserData.coins);
            Do("tap energy");
            Assert.Equal(50, UserData.coins);
            Assert.Contains("text message: Not Enough Coins", Do("show"));

            Animation pages = Obj("shop").GetComponent<Animation>();
            // The tap starts the page1 animation. After the wait the target's current animation is
            // page2.
            Do("tap page_next");
            Assert.True(pages.IsPlaying("page1"));
            Do("wait 1");
            Assert.Equal("page2", Obj("shop").GetComponent<ScrollAnimTarget>().currentAnimationName);
            Do("tap page_prev");
            Assert.Equal("page1", Obj("shop").GetComponent<ScrollAnimTarget>().currentAnimationName);
            // Stepping back from the first page is blocked, which the block sound signals.
            Do("tap page_prev");
            Assert.True(Obj("BlockSound").GetComponent<AudioSource>().isPlaying);
        }

        [Fact]
        public void Gear_tier_is_bought_used_and_unused()
        {
            Menu(() => UserData.coins = 1000);
            // 1000 minus 600 shows tier 1 costs 400. Buying it also puts it in use, swapping the
            // buy button for the use button.
            Do("tap shop_button", "tap aquagear_buy1");
            Assert.Equal(600, UserData.coins);
            Assert.True(UserData.IsItemOwned(EItemType.EIT_AQUAGEAR, 1));
            Assert.True(UserData.IsItemUsed(EItemType.EIT_AQUAGEAR, 1));
            Assert.False(Shown("aquagear_buy1"));
            Assert.True(Shown("aquagear_use1"));
            // The use button toggles the tier between used and unused.
            Do("tap aquagear_use1");
            Assert.False(UserData.IsItemUsed(EItemType.EIT_AQUAGEAR, 1));
            Do("tap aquagear_use1");
            Assert.True(UserData.IsItemUsed(EItemType.EIT_AQUAGEAR, 1));
        }

        [Fact]
        public void Unpaid_store_credits_nothing_and_a_paying_store_credits_the_pack()
        {
            Menu();
            Do("tap shop_button", "tap coin_pack1", "tap diamonds", "wait 0.5");
            // Only the last two purchase entries are compared, so calls from earlier tests do not
            // matter. With no payment nothing is credited, and the scene and shop element stay as
            // they were.
            Assert.Equal(new[] { "coin1", "diamond" }, GoogleIAB.purchases.Skip(GoogleIAB.purchases.Count - 2));
            Assert.Equal(0, UserData.coins);
            Assert.Equal(0, UserData.upgradeLevel_diamonds);
            Assert.Equal("GameScene", Application.loadedLevelName);
            Assert.Equal("shop", MenuManager.ActiveElement.name);

            // Once the test store pays, one coin pack credits 1000 coins and the diamonds purchase
            // raises its level to 1, shown in its counter.
            GoogleIAB.setTestPaying(true);
            Do("tap coin_pack1", "tap diamonds", "wait 0.2");
            Assert.Equal(1000, UserData.coins);
            Assert.Equal(1, UserData.upgradeLevel_diamonds);
            Assert.Contains("1", Obj("diamonds").GetComponent<ItemController>().CounterText.text);
        }

        [Fact]
        public void Achievements_screen_shows_the_mission_and_saved_progress()
        {
            Menu(() =>
            {
                // The library is loaded before recording, so the progress has achievements to
                // apply to.
                AchievementLibrary.Load();
                RecordProgress(Achievement.EAchivmentType.Coins, 50);
            });
            Do("tap achievements_button");
            string shown = Do("show");
            Assert.Contains("text mission_info: 1/" + AchievementLibrary.MissionPresets.Count, shown);
            Assert.Contains("text multiplier_info: x0", shown);
            Assert.Contains("text InfoText: Coin Collector", shown);
            Assert.Contains("text AchivDescriptionText: Collect 100 coins", shown);
            // 50 of the 100 coins the first achievement asks for shows as 50%.
            Assert.Contains("text CountText: 50%", shown);
        }

        /// <summary>Progress as a run makes it, through the scene's ScoreScript.</summary>
        static void RecordProgress(Achievement.EAchivmentType type, int value)
        {
            // A temporary object carries a ScoreScript only to report the progress. It is
            // destroyed at once so it does not remain in the scene.
            GameObject go = new GameObject("score");
            go.AddComponent<ScoreScript>().OnAchivment(type, true, value);
            Object.DestroyImmediate(go);
        }

        [Fact]
        public void Game_services_and_ads_buttons_call_their_services()
        {
            // Both logs are cleared before Menu, so the init, authenticate and cacheMoreApps calls
            // checked next must come from opening the menu itself.
            PlayGameServices.calls.Clear();
            ChartboostAndroid.calls.Clear();
            Menu();
            Assert.Contains(PlayGameServices.calls, c => c.StartsWith("init"));
            Assert.Contains(PlayGameServices.calls, c => c.StartsWith("authenticate"));
            Assert.Contains(ChartboostAndroid.calls, c => c.StartsWith("cacheMoreApps"));
            Do("tap leaderboard", "tap gc_achievements", "tap more_apps");
            Assert.Contains(PlayGameServices.calls, c => c.StartsWith("showLeaderboard"));
            Assert.Contains(PlayGameServices.calls, c => c.StartsWith("showAchievements"));
            Assert.Contains(ChartboostAndroid.calls, c => c.StartsWith("showMoreApps"));
        }

        [Fact]
        public void Reset_wipes_the_save_and_returns_to_the_main_menu()
        {
            Menu(() => { UserData.coins = 700; UserData.upgradeLevel_energy = 3; });
            Assert.Equal(700, UserData.coins);
            Do("tap settings_button", "tap reset");
            Assert.Equal(0, UserData.coins);
            Assert.Equal(0, UserData.upgradeLevel_energy);
            // Passes whether the reset deleted the coins key (the -1 default maps to 0) or stored
            // 0 under it.
            Assert.Equal(0, PlayerPrefs.GetInt("coins", -1) == -1 ? 0 : PlayerPrefs.GetInt("coins"));
            Assert.Equal("main", MenuManager.ActiveElement.name);
        }
    }
}
