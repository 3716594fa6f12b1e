/*
 * Plays the town's items, inventory, codex, language, audio, achievement, DLC and quick-hide
 * features through whole game runs, and checks what the game holds and shows afterwards. Each test
 * starts a Game, advances it with Frames or Until, and acts through named clicks, slides, drags
 * and typed commands. The test then reads singletons such as TownMng, MenuDataManager and
 * MainController, together with the text that Shown captures from a panel. Relaunch.Again starts a
 * new run from an earlier one, so a test can check what is kept across launches.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    // Items and inventory, the codex, the language switch, audio, Steam achievements and the DLC check, and the
    // quick-hide hotkey: each played from the start through the scene, frames and the player's clicks.
    public class ItemTests
    {
        // What `show NAME` prints for a panel.
        static string Shown(string name)
        {
            // The command writes into this StringWriter, so the panel dump comes back as a string
            // and is not printed to the console.
            var text = new StringWriter();
            new Example.Commands(text).Show(name);
            return text.ToString();
        }

        // The mouse moving onto an object before it is pressed: Unity sends the pointer-enter and OnMouseEnter.
        static void Hover(GameObject go)
        {
            // Each IPointerEnterHandler on the object is called directly with a fresh event, so a
            // UI element reacts as if the pointer had entered it.
            foreach (var h in go.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(new PointerEventData(EventSystem.current));
            // DontRequireReceiver lets the same helper hover plain UI objects that have no
            // OnMouseEnter method, without an error.
            go.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
        }

        static Game AfterTutorial()
        {
            // Ten frames after the start let the town settle before a test begins.
            var game = new Game().StartPastTutorial();
            game.Frames(10);
            return game;
        }

        /// <summary>
        /// Stock is 0 both for an id that was never picked up and for one sold down to zero,
        /// because the dictionary drops the key at zero (see the second selling test).
        /// </summary>
        static int Stock(string id) => MenuDataManager.Instance.inventoryDataDict.TryGetValue(id, out int n) ? n : 0;

        [Fact]
        public void AMonsterDropIsPickedUpAndListedInTheInventoryPanel()
        {
            using var game = AfterTutorial();
            var hero = TownMng.Instance.heros[0];
            var monster = TownMng.Instance.SpawnMonster("Slime", "0");
            monster.transform.position = hero.transform.position + new Vector3(60f, 0f, 0f);
            var unit = monster.GetComponent<MonsterManager>().monsterUnit;
            // The monster's own extra drop, made certain so that the outcome does not depend on the roll.
            unit.extraDropItemId = "9102";
            // A rate of 1000 matches the boss test's per mille rates, so the drop happens on every
            // roll.
            unit.extraDropItemRate = "1000";
            unit.extraDropItemQuantity = 2;
            // The loop waits up to 200 × 10 = 2000 frames and stops as soon as any of item 9102
            // arrives.
            for (int i = 0; i < 200 && Stock("9102") == 0; i++) game.Frames(10);

            Assert.Equal(2, Stock("9102"));
            game.Input.Click("inventoryTab");
            // The inventory tab is opened first, so the panel lists the picked-up quantity.
            Assert.Contains("Quantity: 2", Shown("pnInventory"));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void HoveringAnItemShowsItsPriceAndSellingPaysItUntilTheLastOneLeaves()
        {
            using var game = AfterTutorial();
            // Two of item 9101 are spawned at the altar and given 120 frames to be collected, so
            // the sell steps start from a stock of 2.
            TownMng.Instance.SpawnItem("9101", 2, TownMng.Instance.altar.transform.position, "Slime", "");
            game.Frames(120);
            game.Input.Click("inventoryTab");
            long coin = TownMng.Instance.CoinCount;
            // The coin count is read before hovering, so each sale can be checked as a difference:
            // 5 for the first, 10 after both.
            Hover(Example.Commands.Find("BarInventoryItem(Clone)"));
            string tooltip = Shown("pnItemInfo");
            Assert.Contains("t_name: Wood", tooltip);
            Assert.Contains("t_price: 5", tooltip);
            // The row is clicked to select it before selling. BtnSell is hovered first to match
            // how the mouse reaches it.
            game.Input.Click("BarInventoryItem(Clone)");
            Hover(Example.Commands.Find("BtnSell"));
            game.Input.Click("BtnSell");
            Assert.Equal(coin + 5, TownMng.Instance.CoinCount);
            Assert.Equal(1, Stock("9101"));
            Assert.Contains("Quantity: 1", Shown("pnInventory"));

            Hover(Example.Commands.Find("BtnSell"));
            game.Input.Click("BtnSell");
            // One frame lets the panel rebuild after the last unit leaves, so its row and
            // "Quantity" text are gone.
            game.Frames(1);
            Assert.Equal(coin + 10, TownMng.Instance.CoinCount);
            Assert.False(MenuDataManager.Instance.inventoryDataDict.ContainsKey("9101"));
            Assert.DoesNotContain("Quantity", Shown("pnInventory"));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void OnceTheRiteIsOpenTheInventoryExchangesHonorForCoins()
        {
            using var game = AfterTutorial();
            TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.level = 1;    // the rite opens at altar level 1
            TownMng.Instance.HonorCount = 100;
            long coin = TownMng.Instance.CoinCount;
            game.Input.Click("inventoryTab");
            game.Input.Click("btn_exchange_coin");
            // One click trades 10 honor for 30000 coins: 100 becomes 90, and CoinCount rises by
            // 30000.
            Assert.Equal(90, TownMng.Instance.HonorCount);
            Assert.Equal(coin + 30000, TownMng.Instance.CoinCount);
        }

        [Fact]
        public void CoinsGoToTheTownAndNotToTheInventory()
        {
            using var game = AfterTutorial();
            long coin = TownMng.Instance.CoinCount;
            // Seven units of item 1001 are added straight to CoinCount; the inventory and the
            // town's item list both end up empty.
            TownMng.Instance.SpawnItem("1001", 7, TownMng.Instance.altar.transform.position, "Slime", "");
            game.Frames(120);
            Assert.Equal(coin + 7, TownMng.Instance.CoinCount);
            Assert.Empty(MenuDataManager.Instance.inventoryDataDict);
            Assert.Empty(TownMng.Instance.items);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void ATombClickedThreeTimesLeavesItsGoldAsCoins()
        {
            using var game = AfterTutorial();
            game.Input.Click("monsterTab");
            // With auto mode on and no slot filled, the town spawns nothing that could disturb the
            // tomb.
            game.Input.Click("toggle_auto");                                // auto mode with no monster slotted: no monster on it
            long coin = TownMng.Instance.CoinCount;
            var hero = TownMng.Instance.heros[0].GetComponent<HeroManager>().heroUnit;
            // The name is set so that Input.Click can find the tomb. Its first argument, 12, is
            // the gold the test expects back as coins.
            TownMng.Instance.SpawnTomb(12, new Vector3(400f, 0f, 0f), hero).name = "tomb";
            game.Frames(90);                                                // it lands
            // Three clicks in a row open the tomb; the 150 frames after them let the coins be
            // collected and the tomb be removed.
            for (int i = 0; i < 3; i++) game.Input.Click("tomb");
            game.Frames(150);
            Assert.Empty(TownMng.Instance.tombs);
            Assert.Equal(coin + 12, TownMng.Instance.CoinCount);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void AMonstersLootTableDropsABlueprintThatTheMouseTurnsIntoItsDecoration()
        {
            using var game = AfterTutorial();
            var monster = TownMng.Instance.SpawnMonster("Slime", "0").GetComponent<MonsterManager>();
            TownMng.Instance.townData.RecordMonsterKill("Slime");
            // The blueprint comes at 10 % a roll: roll until it does, with a cap.
            GameObject blueprint = null;
            // The loop makes up to 300 rolls; at 10 % a roll, all of them fail with a chance of
            // 0.9^300, about 2e-14.
            for (int i = 0; i < 300 && blueprint == null; i++)
            {
                monster.DropRewards();
                blueprint = TownMng.Instance.items.FirstOrDefault(g => g.GetComponent<ItemManager>().itemUnit.itemID == Strings.StringTable.hkn());
            }
            Assert.NotNull(blueprint);
            Assert.Equal("20001", blueprint.GetComponent<ItemManager>().itemUnit.decorateId);
            // 150 frames later the blueprint is still lying in the town. Unlike coins, it is only
            // taken when the mouse reaches it.
            game.Frames(150);
            Assert.Contains(blueprint, TownMng.Instance.items);

            Hover(blueprint);
            // One frame after the hover, the decoration 20001 is unlocked and the blueprint has
            // left the item list.
            game.Frames(1);
            Assert.True(MenuDataManager.Instance.decorateDataList.First(d => d.id == 20001).is_unlock);
            Assert.DoesNotContain(blueprint, TownMng.Instance.items);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void TheCodexListsTheFirstHero()
        {
            using var game = AfterTutorial();
            game.Input.Click("CodexTab");
            string codex = Shown("pnCodex");
            // The expected name is built through the translator, so the check holds in whichever
            // language the run starts.
            Assert.Contains("Name: " + HeroName(0), codex);
            Assert.Contains("t_progress: 1/", codex);
            // Heroes not yet met are listed as "???", while the progress line counts one met hero.
            Assert.Contains("Name: ???", codex);
        }

        static string HeroName(int heroId) =>
            MainController.Instance.i18N_Controller.Translate(HeroTable.GetMyRecord(heroId.ToString()).Name);

        [Fact]
        public void TheLanguageDropdownSwitchesTheOpenPanelsTextsKeptAcrossARelaunchAndBack()
        {
            using var first = new Game().Start();
            first.Frames(30);
            first.Input.Click("settingTab");
            Assert.Contains("t_language: Language", Shown("pnSetting"));
            first.Input.Click("languageDropdown");
            // Choosing the dropdown entry changes the text of the panel already open, with no need
            // to reopen it.
            first.Input.Click("Item 1: Chinese_simplified");
            Assert.Contains("t_language: 语言", Shown("pnSetting"));

            // The relaunch keeps the chosen language, so the settings panel opens with it.
            // Choosing English afterwards switches it back.
            using var game = Relaunch.Again(first);
            game.Frames(30);
            game.Input.Click("settingTab");
            Assert.Contains("t_language: 语言", Shown("pnSetting"));
            Assert.Contains("t_music: 音乐", Shown("pnSetting"));
            game.Input.Click("languageDropdown");
            game.Input.Click("Item 0: English");
            Assert.Contains("t_language: Language", Shown("pnSetting"));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void ALanguageWithoutATranslationShowsTheEnglishText()
        {
            using var game = new Game().Start();
            game.Frames(30);
            game.Input.Click("settingTab");
            game.Input.Click("languageDropdown");
            game.Input.Click("Item 7: German");
            // The language value changes even though the panel keeps its English text, which shows
            // the fallback for a missing translation.
            Assert.Equal(Language.German, MainController.Instance.i18N_Controller.language);
            Assert.Contains("t_language: Language", Shown("pnSetting"));
            // a tip the code names by its Chinese text, as the monster shop's placing hint
            Assert.Equal("Click in the town to place the monster.", MainController.Instance.i18N_Controller.TryTranslate("点击城镇放置怪物。"));
        }

        [Fact]
        public void MusicStartsAtBootAndAButtonClickPlaysItsSound()
        {
            using var game = new Game().Start();
            game.Frames(10);
            Assert.Contains("[Audio] musicSource plays 村城_平静", game.Logs);
            Assert.True(AudioManager.Instance.musicSource.isPlaying);
            // Only the log lines after this count are searched, so the boot music line cannot
            // satisfy the click check.
            int before = game.Logs.Count;
            game.Input.Click("settingTab");
            Assert.Contains(game.Logs.Skip(before), l => l.StartsWith("[Audio]") && l.EndsWith("plays ui_click"));
        }

        [Fact]
        public void TheVolumeSlidersAndMuteTogglesSetTheMusicAndTheClicks()
        {
            using var game = new Game().Start();
            game.Frames(10);
            game.Input.Click("settingTab");
            game.Input.Slide("sliderMusic", 0.25f);
            Assert.Equal(0.25f, AudioManager.Instance.musicSource.volume, 3);
            game.Input.Slide("sliderSFX", 0.5f);
            // Another click is needed to produce a sound that can show the new SFX volume, read
            // from any playing pooled source.
            game.Input.Click("settingTab");
            Assert.Contains(AudioSourcePool.Instance.GetComponentsInChildren<AudioSource>(), a => a.isPlaying && Mathf.Abs(a.volume - 0.5f) < 0.001f);
            game.Input.Click("toggleMuteMusic");
            Assert.Equal(0f, AudioManager.Instance.musicSource.volume);
            game.Input.Click("toggleMuteSFX");
            game.Frames(30);
            game.Input.Click("settingTab");
            // Assert.All over only the playing sources requires every sound heard after the SFX
            // mute to be at volume 0.
            Assert.All(AudioSourcePool.Instance.GetComponentsInChildren<AudioSource>().Where(a => a.isPlaying), a => Assert.Equal(0f, a.volume));

            game.Input.Click("toggleMuteMusic");
            // Unmuting brings back the slider's 0.25 and not a default volume.
            Assert.Equal(0.25f, AudioManager.Instance.musicSource.volume, 3);
        }

        [Fact]
        public void SummoningHeroesAtTheAltarUnlocksTheFirstSummonAchievement()
        {
            using var game = AfterTutorial();
            game.Input.Click("Altar");
            game.Input.Click("HeroJoin_Button");
            game.Frames(30);
            game.Input.Click("HeroJoin_Button");
            game.Frames(30);
            // Two summons on top of the single starting hero make 3.
            Assert.Equal(3, TownMng.Instance.heros.Count);
            // Assert.Single requires exactly one such log line, so two summons unlock the
            // achievement only once.
            Assert.Single(game.Logs, "[Steam] achievement unlocked: ACH_SUMMON_1");
            Assert.Empty(game.GameErrors);
        }

        static GameObject AltarSkinRow() =>
            UIController.Instance.pnSetting.GetComponent<PnSetting>().toggleDevSupportAltarSkin.transform.parent.gameObject;

        [Fact]
        public void TheSupporterAltarSkinStaysLockedWithoutTheDlc()
        {
            using var first = AfterTutorial();
            first.Input.Click("settingTab");
            Assert.False(AltarSkinRow().activeInHierarchy);
            // The skin is switched on in the saved settings before the relaunch, to show that a
            // launch without the DLC resets it to false.
            UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.devSupportAltarSkin = true;

            using var game = Relaunch.Again(first);
            game.Frames(10);
            Assert.False(MainController.Instance.dLC_Checker.DLC_DEV_SUPPORT);
            Assert.False(UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.devSupportAltarSkin);
            Assert.False(AltarSkinRow().activeSelf);
        }

        [Fact]
        public void WithTheDlcOwnedTheAltarSkinRowIsOffered()
        {
            using var first = AfterTutorial();
            using var game = Relaunch.Again(first);
            // Ownership is set after the relaunch but before any frame runs, so the DLC check of
            // the new run sees it.
            Steamworks.SteamApps.SetDlcInstalledForTests(new Steamworks.AppId_t(0), true);
            game.Frames(10);
            Assert.True(MainController.Instance.dLC_Checker.DLC_DEV_SUPPORT);
            Assert.True(AltarSkinRow().activeSelf);
        }

        [Fact]
        public void TheQuickHideHotkeyFailsOutsideWindowsAndTheGameRunsOn()
        {
            using var game = new Game().Start();
            game.Frames(10);
            // The kernel32 failure shows up in Errors, while GameErrors stays empty at the end, so
            // the two lists are kept apart.
            Assert.Contains(game.Errors, e => e.Contains("kernel32"));
            Assert.Contains("Quick hide settings loaded: enabled = True, hotkey = Ctrl + W", game.Logs);
            double t = GameTime.CurrentTime;
            game.Frames(30);
            // Game time still advances after the failed hotkey setup.
            Assert.True(GameTime.CurrentTime > t);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void TheSunButtonHidesTheGameViewAndTheNextClickShowsIt()
        {
            using var game = new Game().Start();
            game.Frames(10);
            var view = MainController.Instance.resolutionChange.rawImage;
            game.Input.Click("BtnSun");
            game.Frames(2);
            // Two frames after each click the raw image is checked; the sun button toggles it
            // between hidden and shown.
            Assert.False(view.activeSelf);
            game.Input.Click("BtnSun");
            game.Frames(2);
            Assert.True(view.activeSelf);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void ACustomQuickHideKeyIsShownAndKeptForTheNextLaunch()
        {
            using var first = new Game().Start();
            first.Frames(10);
            first.Input.Click("settingTab");
            first.Input.Click("btnQuickHideCustomHotkeyEdit");
            // The typed key is combined with Ctrl in the displayed hotkey.
            first.Input.Run("key F");
            first.Frames(3);
            Assert.Contains("txtQuickHideCustomHotkey: Ctrl + F", Shown("pnSetting"));

            using var game = Relaunch.Again(first);
            game.Frames(10);
            // After the relaunch, the saved key F is the manager's primary key.
            Assert.Equal(KeyCode.F, QuickHideHotkeyManager.Instance.primaryKey);

            game.Input.Click("settingTab");
            game.Input.Click("toggleQuickHide");                            // quick hide off: a new key is kept, not taken
            int logs = game.Logs.Count;
            game.Input.Click("btnQuickHideCustomHotkeyEdit");
            game.Input.Run("key G");
            game.Frames(3);
            Assert.Contains("txtQuickHideCustomHotkey: Ctrl + G", Shown("pnSetting"));
            // Only the logs after the count taken above are searched, so the hotkey registered at
            // launch does not count.
            Assert.DoesNotContain(game.Logs.Skip(logs), log => log.StartsWith("[GlobalHotkey] Setting hotkey as"));
        }
    }
}
