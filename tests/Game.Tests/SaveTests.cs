/*
 * These tests drive the save system through a running game: quitting and relaunching, timed
 * autosave, switching and deleting slots, tampered and legacy files, backup pruning, saved
 * settings and the version-migration planner. Relaunch.Again quits the live player so that the
 * quit path writes the slot. It keeps the persistent data path from the old Game for the new one,
 * and it can run a hook between the two that edits files on disk. Relaunch.SlotFile gives the
 * tests the slot file they read, delete, corrupt or compare. Most tests run a few frames after
 * Start so the scene settles before any input.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
    // Quitting and starting the program again on the same save folder.
    static class Relaunch
    {
        /// <summary>
        /// The order is needed: Quit runs while the old game is still alive, so its save lands on
        /// disk. The data path is read before Dispose and set again after the new Game is built, so
        /// it is the value in force when Start runs. beforeStart runs while no game is alive, so
        /// its file edits are what the next start loads.
        /// </summary>
        public static Game Again(Game game, Action beforeStart = null)
        {
            Player.Quit();
            string data = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            game.Dispose();
            beforeStart?.Invoke();
            var next = new Game();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
            return next.Start();
        }

        /// <summary>
        /// The file sits in a folder named by the Steam user id under the persistent data path;
        /// slot 0 gives SaveFile0.dat.
        /// </summary>
        public static string SlotFile(int slot) =>
            Path.Combine(Application.persistentDataPath, Steamworks.SteamUser.GetSteamID().ToString(), "SaveFile" + slot + ".dat");
    }

    public class SaveTests
    {
        /// <summary>
        /// The ids are sorted, so the comparisons after a reload hold whatever order the town lists
        /// come back in.
        /// </summary>
        static string[] Ids(System.Collections.Generic.IEnumerable<GameObject> objects, Func<GameObject, string> id) =>
            objects.Select(id).OrderBy(s => s).ToArray();

        [Fact]
        public void QuitSavesTheTownAndARelaunchLoadsItBack()
        {
            using var first = new Game().Start();
            first.Frames(10);
            var town = TownMng.Instance;
            town.AddCoin(123);
            // This adds one egg, so the egg list is not empty and Assert.Single below has exactly
            // one id to check.
            FriendshipMng.Instance.SpawnEggWithParents("1", "1", "a", "b", town.altar.transform.position, 1f, 1f, false, false);
            first.Frames(5);
            // The values are taken before the relaunch and compared with the loaded town
            // afterwards.
            long coin = town.CoinCount, honor = town.HonorCount;
            var buildings = Ids(town.buildings, b => b.GetComponent<BuildingController>().buildingUnit.guid);
            var heroes = Ids(town.heros, h => h.GetComponent<HeroManager>().heroUnit.guid);
            var eggs = Ids(town.eggs, e => e.GetComponent<EggManager>().eggUnit.guid);

            using var game = Relaunch.Again(first);
            game.Frames(10);
            town = TownMng.Instance;
            Assert.Equal(0, MainController.Instance.saveManager.currentSlot);
            Assert.Equal(coin, town.CoinCount);
            Assert.Equal(honor, town.HonorCount);
            Assert.Equal(buildings, Ids(town.buildings, b => b.GetComponent<BuildingController>().buildingUnit.guid));
            Assert.Equal(heroes, Ids(town.heros, h => h.GetComponent<HeroManager>().heroUnit.guid));
            Assert.Equal(eggs, Ids(town.eggs, e => e.GetComponent<EggManager>().eggUnit.guid));
            Assert.Single(eggs);
            // The first hero must be listed among the residents of its assigned building again, so
            // the link between them survives the save.
            var resident = town.heros[0].GetComponent<HeroManager>();                   // back in its house
            Assert.Contains(resident.heroUnit.guid, resident.AssignedBuilding.buildingUnit.residents);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void PlaySavesEvery600Seconds()
        {
            using var game = new Game().Start();
            game.Frames(10);
            // The slot file is deleted, so its return can only come from the timed save.
            File.Delete(Relaunch.SlotFile(0));
            // 590 seconds of frames stay under the 600-second mark, and the next 15 seconds pass
            // it. The two checks bracket the interval.
            game.Frames((int)(590 / Player.DeltaTime));
            Assert.False(File.Exists(Relaunch.SlotFile(0)));
            game.Frames((int)(15 / Player.DeltaTime));
            Assert.True(File.Exists(Relaunch.SlotFile(0)));
        }

        [Fact]
        public void ANewGameInSlotOneAndBackToSlotZero()
        {
            using var game = new Game().Start();
            game.Frames(10);
            // The 200 coins mark slot 0: a new game starts with 300 coins, and a return to slot 0
            // shows 500 (300 + 200), so slot 0 was saved when play left it.
            TownMng.Instance.AddCoin(200);
            game.Input.Click("settingTab");
            game.Input.Click("BtnSave1");
            game.Frames(10);
            Assert.Equal(1, MainController.Instance.saveManager.currentSlot);
            Assert.Equal(300, TownMng.Instance.CoinCount);
            // A new slot also starts its tutorial from the beginning.
            Assert.Equal(TutorialStep.WelcomeIntro, TutorialManager.Instance.currentStep);
            game.Input.Click("settingTab");
            game.Input.Click("BtnSave0");
            game.Frames(10);
            Assert.Equal(0, MainController.Instance.saveManager.currentSlot);
            Assert.Equal(500, TownMng.Instance.CoinCount);
            Assert.True(File.Exists(Relaunch.SlotFile(1)));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void ASlotCardPastTheLastStageShowsItsCycleAndStep()
        {
            using var game = new Game().StartPastTutorial();
            game.Frames(10);
            // A level equal to the table's row count starts a new cycle. The card should then show
            // "1+0".
            TownMng.Instance.HotLevel = ConfigTable.GetAll().Count;           // past the last stage: a new cycle begins
            // The save is made explicitly because the card reads the stored slot and not the live
            // town.
            MainController.Instance.saveManager.SaveCurrentSlot();
            // Switching to another tab and back makes the setting panel build its cards again.
            game.Input.Click("monsterTab");
            game.Input.Click("settingTab");                                   // the save cards read the slots again
            Assert.Equal("1+0", GameObject.Find("BtnSave0").GetComponent<BtnSave>().hot_level.text);
        }

        [Fact]
        public void ARelaunchContinuesTheLastSavedSlot()
        {
            using var first = new Game().Start();
            first.Frames(10);
            first.Input.Click("settingTab");
            first.Input.Click("BtnSave1");
            first.Frames(10);
            // These 5 coins are added in slot 1 after the switch. 305 after the relaunch shows
            // that quit saved slot 1 and that startup resumed it.
            TownMng.Instance.AddCoin(5);
            using var game = Relaunch.Again(first);
            game.Frames(10);
            Assert.Equal(1, MainController.Instance.saveManager.currentSlot);
            Assert.Equal(305, TownMng.Instance.CoinCount);
        }

        [Fact]
        public void AnotherSlotIsDeletedAfterTheConfirmButNotTheCurrentOne()
        {
            using var game = new Game().Start();
            game.Frames(10);
            game.Input.Click("settingTab");
            game.Input.Click("BtnSave1");
            game.Frames(10);
            game.Input.Click("settingTab");
            // The current slot's card offers no delete button.
            Assert.Null(Example.Commands.Find("BtnSave1/btn_delete"));
            // The file stays on disk until the confirm button is clicked.
            game.Input.Click("BtnSave0/btn_delete");
            Assert.True(File.Exists(Relaunch.SlotFile(0)));
            game.Input.Click("b_confirm");
            Assert.False(File.Exists(Relaunch.SlotFile(0)));
            // The emptied card shows its new-game object, and play stays in slot 1.
            Assert.True(UIController.Instance.pnSetting.GetComponentsInChildren<BtnSave>()[0].newGameObj.activeSelf);
            Assert.Equal(1, MainController.Instance.saveManager.currentSlot);
        }

        [Fact]
        public void ATamperedSaveIsRefusedAndItsBackupLoads()
        {
            using var first = new Game().Start();
            first.Frames(10);
            TownMng.Instance.AddCoin(50);
            string hero = TownMng.Instance.heros[0].GetComponent<HeroManager>().heroUnit.guid;
            // One bit is flipped in the middle of slot 0's file while no game runs, so the next
            // load finds altered bytes.
            using var game = Relaunch.Again(first, () =>
            {
                byte[] bytes = File.ReadAllBytes(Relaunch.SlotFile(0));
                bytes[bytes.Length / 2] ^= 0x01;
                File.WriteAllBytes(Relaunch.SlotFile(0), bytes);
            });
            game.Frames(10);
            // The load reports its check failure through the game's error log.
            Assert.Contains(game.Errors, e => e.Contains("校验失败"));
            Assert.Equal(0, MainController.Instance.saveManager.currentSlot);
            // 300 and not 350 means the loaded copy lacks the 50 coins. The hero check below shows
            // that it is still the saved town.
            Assert.Equal(300, TownMng.Instance.CoinCount);
            Assert.NotNull(TownMng.Instance.GetHeroById(hero));                // the town of the backup, not a new one
        }

        [Fact]
        public void ALegacyPlainSaveIsMigratedToItsSlotAndLoaded()
        {
            using var first = new Game().Start();
            first.Frames(10);
            TownMng.Instance.AddCoin(77);
            using var game = Relaunch.Again(first, () =>
            {
                // The slot is decrypted to its JSON text, and the slot file and its .bak copy are
                // removed. The JSON is written as a plain save_0.json in the same folder, so only
                // the plain file remains.
                string json = CryptoVault.DecryptString(File.ReadAllBytes(Relaunch.SlotFile(0)));
                File.Delete(Relaunch.SlotFile(0));
                File.Delete(Relaunch.SlotFile(0) + ".bak");
                File.WriteAllText(Path.Combine(Path.GetDirectoryName(Relaunch.SlotFile(0)), "save_0.json"), json);
            });
            game.Frames(10);
            // 377 is 300 + 77, so the plain file was loaded.
            Assert.Equal(377, TownMng.Instance.CoinCount);
            // Right after migration the slot file has no version header; the quit below writes it
            // with one.
            Assert.False(CryptoVault.FileHasVersionHeader(Relaunch.SlotFile(0)));
            Player.Quit();
            Assert.True(CryptoVault.FileHasVersionHeader(Relaunch.SlotFile(0)));
        }

        [Fact]
        public void QuitBacksUpTheSlotAndKeepsTheThreeNewestBackups()
        {
            using var game = new Game().Start();
            game.Frames(10);
            string backups = Path.Combine(Path.GetDirectoryName(Relaunch.SlotFile(0)), "Backups");
            // Three backups with old stamps are made. The quit adds one and prunes the oldest,
            // which leaves three.
            foreach (var stamp in new[] { "20000101_000000", "20000102_000000", "20000103_000000" })
                File.WriteAllText(Path.Combine(backups, "SaveFile0_" + stamp + ".dat"), stamp);
            Player.Quit();
            var left = Directory.GetFiles(backups, "SaveFile0_*.dat").Select(Path.GetFileName).ToArray();
            Assert.Equal(3, left.Length);
            Assert.DoesNotContain("SaveFile0_20000101_000000.dat", left);
            // The backup made by the quit is the one whose stamp does not start with 2000.
            string newest = left.Single(f => !f.StartsWith("SaveFile0_2000"));
            Assert.Equal(File.ReadAllBytes(Relaunch.SlotFile(0)), File.ReadAllBytes(Path.Combine(backups, newest)));
        }

        [Fact]
        public void ASettingIsSavedWithTheSlotAlsoAfterAResolutionChange()
        {
            using var first = new Game().Start();
            first.Frames(10);
            first.Input.Click("settingTab");
            first.Input.Slide("sliderMusic", 0.25f);
            first.Input.Click("toggleMuteMusic");
            Assert.Equal(0f, AudioManager.Instance.musicSource.volume);
            first.Input.Click("btn_resolution_plus");                                   // the view is clamped to (0,0)
            first.Input.Click("toggleMiniScreen");
            using var game = Relaunch.Again(first);
            game.Frames(10);
            var setting = UIController.Instance.pnSetting.GetComponent<PnSetting>();
            Assert.Equal(0, MainController.Instance.saveManager.currentSlot);
            // The resolution step chosen before the relaunch is shown again.
            Assert.Equal("1/2", setting.text_resolution.text);
            Assert.True(setting.settingData.isMuteMusic);
            Assert.True(setting.toggleMuteMusic.isOn);
            Assert.Equal(0.25f, setting.sliderMusic.value, 3);
            // Muted, the music stays at 0 while the slider keeps 0.25.
            Assert.Equal(0f, AudioManager.Instance.musicSource.volume);
            Assert.True(setting.toggleMiniScreen.isOn);                                 // and the view is mini again
            // The mini view sets the pixel-perfect camera's reference width to the saved mini
            // width.
            Assert.Equal(setting.settingData.MiniScreenWidth, MainController.Instance.ObjectsCamera.GetComponent<UnityEngine.Experimental.Rendering.Universal.PixelPerfectCamera>().refResolutionX);
            game.Input.Click("settingTab");
            game.Input.Click("toggleMuteMusic");
            // Unmuting brings the volume back to the slider's value.
            Assert.Equal(0.25f, AudioManager.Instance.musicSource.volume, 3);
        }

        [Fact]
        public void EncryptionSelfTestPasses()
        {
            // The Game is not started; only its log capture is used. The self-test runs on a bare
            // GameObject and must log its success line.
            using var game = new Game();
            new GameObject("check").AddComponent<SaveEncryptionTest>().RunAllTests();
            Assert.Contains("✓ 所有加密功能测试通过！", game.Logs);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void MigrationPlanNeedsAValidVersionTheSameMajorAndAKnownPath()
        {
            // The same version plans successfully with no migration needed. A four-part version
            // and a different major version both fail. Within the same major, a start version with
            // no known path fails, and the message names that version.
            Assert.True(SaveMigrationManager.PlanVersionMigration("2.1.3", "2.1.3").IsSuccess);
            Assert.False(SaveMigrationManager.PlanVersionMigration("2.1.3", "2.1.3").NeedsMigration);
            Assert.False(SaveMigrationManager.PlanVersionMigration("2.1.3.1", "2.1.3").IsSuccess);
            Assert.False(SaveMigrationManager.PlanVersionMigration("1.0.0", "2.1.3").IsSuccess);
            var noPath = SaveMigrationManager.PlanVersionMigration("2.0.0", "2.1.3");
            Assert.False(noPath.IsSuccess);
            Assert.Contains("2.0.0", noPath.Message);
        }
    }
}
