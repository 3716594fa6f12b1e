using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    static class Ext { public static T Also<T>(this T t, Action<T> a) { a(t); return t; } }
    public class BuildingTests
    {
        readonly ITestOutputHelper o;
        public BuildingTests(ITestOutputHelper o) { this.o = o; }
        System.Collections.Generic.List<string> errs = new System.Collections.Generic.List<string>();
        int seen;
        void Dump(Game game, string step)
        {
            o.WriteLine("== " + step);
            foreach (var l in errs.Skip(seen).Distinct()) if (!l.Contains("user32") && !l.Contains("kernel32")) o.WriteLine("ERR " + string.Join("\n", l.Split('\n').Take(8)));
            seen = errs.Count;
        }

        [Fact]
        public void Probe3()
        {
            using var game = new Game();
            Application.logMessageReceived += (m, st, t) => { if (t == LogType.Exception || t == LogType.Error) errs.Add(m + "\n" + st); };
            game.Start();
            game.Frames(5);
            TutorialManager.Instance.GoToStep(TutorialStep.Completed);
            game.Frames(30);
            Dump(game, "start");
            var town = TownMng.Instance;
            town.CoinCount = 100000; town.GoldAmount = 1000;
            game.Input.Click("decorateTab");
            game.Frames(3);
            var pnd = UIController.Instance.pnDecorate.GetComponent<PnDecorate>();
            var inv = MenuDataManager.Instance.inventoryDataDict;
            int plot = 2;
            foreach (var data in MenuDataManager.Instance.decorateDataList.ToList())
            {
                inv["tablet"] = 20; inv["3001"] = 20; inv["3002"] = 20;
                MenuDataManager.Instance.pnDecorateData.lv = 6;
                data.is_unlock = true; data.is_created = true;
                pnd.RefreshBars();
                var bar = pnd.content.GetComponentsInChildren<BarDecorate>().First(b => b.data == data);
                bar.name = "bar_" + data.id;
                game.Frames(1);
                game.Input.Click("bar_" + data.id + "/btn_build");
                game.Frames(1);
                game.Input.Click("plot_" + plot); plot += 2;
                game.Frames(30);
                var deco = town.FindDecorate(data.id.ToString());
                o.WriteLine(data.id + " placed " + (deco != null) + " built " + data.is_build + " " + deco?.GetComponent<DecorateController>()?.GetType().Name);
                Dump(game, "" + data.id);
                if (deco != null)
                {
                    game.Input.Click(deco.name);
                    game.Frames(3);
                    o.WriteLine(" menu " + UIController.Instance.pnDecorateDefault.activeSelf);
                    Dump(game, "click " + data.id);
                }
            }
        }

        [Fact]
        public void Probe2()
        {
            using var game = new Game();
            Application.logMessageReceived += (m, st, t) => { if (t == LogType.Exception || t == LogType.Error) errs.Add(m + "\n" + st); };
            game.Start();
            game.Frames(5);
            TutorialManager.Instance.GoToStep(TutorialStep.Completed);
            game.Frames(30);
            Dump(game, "start");
            var town = TownMng.Instance;
            town.CoinCount = 100000; town.GoldAmount = 1000;
            var pnd = UIController.Instance.pnDecorate.GetComponent<PnDecorate>();
            o.WriteLine("bars " + pnd.content.childCount + " menu active " + UIController.Instance.uIMainMenu.activeInHierarchy);
            game.Input.Click("decorateTab");
            game.Frames(3);
            o.WriteLine("pnDecorate " + UIController.Instance.pnDecorate.activeInHierarchy + " bars " + pnd.content.childCount);
            Dump(game, "tab");
            var inv = MenuDataManager.Instance.inventoryDataDict;
            inv["tablet"] = 20; inv["3001"] = 20; inv["3002"] = 20;
            var data = MenuDataManager.Instance.FindDecorateByIdThird(20002);
            data.is_unlock = true;
            pnd.RefreshBars();
            var bar = pnd.FindBarByIdThird(new GameObject().AddComponent<DecorateController>().Also(d => d.data = data));
            bar.name = "bar_20002";
            game.Frames(2);
            game.Input.Click("bar_20002/btn_create");
            game.Frames(2);
            o.WriteLine("created " + data.is_created + " tablets " + inv["tablet"] + " 3001 " + (inv.ContainsKey("3001") ? inv["3001"] : -1));
            Dump(game, "create");
            game.Input.Click("bar_20002/btn_build");
            game.Frames(2);
            o.WriteLine("editing " + BuildController.Instance.isEditing + " " + BuildController.Instance.currentBuilding);
            Dump(game, "build");
            game.Input.Click("plot_12");
            game.Frames(2);
            var deco = town.FindDecorate("20002");
            o.WriteLine("placed " + deco + " " + (deco == null ? "" : deco.transform.position.ToString()) + " built " + data.is_build + " decorates " + town.decorates.Count + " editing " + BuildController.Instance.isEditing);
            Dump(game, "place");
            var field = deco.GetComponent<DecorateField>();
            o.WriteLine("field cd " + data.cd_current + " harvest active " + field.btn_harvest.activeSelf + " items " + town.items.Count);
            data.cd_current = 0; game.Frames(2);
            game.Input.Click("20002(Clone)/btn_harvest");
            game.Frames(2);
            o.WriteLine("field cd " + data.cd_current + " harvest active " + field.btn_harvest.activeSelf + " items " + town.items.Count + " pnDecorateDefault " + UIController.Instance.pnDecorateDefault.activeSelf);
            Dump(game, "harvest");
        }

        [Fact]
        public void Probe()
        {
            using var game = new Game();
            Application.logMessageReceived += (m, st, t) => { if (t == LogType.Exception || t == LogType.Error) errs.Add(m + "\n" + st); };
            game.Start();
            game.Frames(5);
            TutorialManager.Instance.GoToStep(TutorialStep.Completed);
            game.Frames(30);
            Dump(game, "start");
            var town = TownMng.Instance;
            town.CoinCount = 100000; town.GoldAmount = 1000;
            game.Input.Click("Altar");
            game.Frames(5);
            o.WriteLine("pnAltar " + UIController.Instance.pnAltar.activeSelf);
            Dump(game, "click altar");
            int heroes = town.heros.Count;
            game.Input.Click("HeroJoin_Button");
            game.Frames(60);
            o.WriteLine("heroes " + heroes + " -> " + town.heros.Count + " coin " + town.CoinCount);
            Dump(game, "join");
            var altar = town.altar.GetComponent<AltarController>();
            int lv = altar.altarUnit.level;
            game.Input.Click("LevelUp_Button");
            game.Frames(5);
            o.WriteLine("altar lv " + lv + " -> " + altar.altarUnit.level + " honor " + town.GoldAmount);
            Dump(game, "levelup");
            var b = town.buildings[0];
            o.WriteLine("building " + b.name + " " + b.transform.position + " tax " + b.GetComponent<BuildingController>().buildingUnit.tax);
            game.Input.Click(b.name);
            game.Frames(5);
            o.WriteLine("pnBuilding " + UIController.Instance.pnBuilding.activeSelf);
            Dump(game, "click building");
            game.Input.Click("Altar");
            game.Frames(2);
            game.Input.Click("BuildNewBuilding_Button");
            game.Frames(5);
            o.WriteLine("editing " + BuildController.Instance.isEditing + " " + BuildController.Instance.currentBuilding + " buildings " + town.buildings.Count);
            Dump(game, "build btn");
            var plot = GameObject.Find("plot_20");
            o.WriteLine("plot " + plot.transform.position + " screen " + Camera.main.WorldToScreenPoint(plot.transform.position) + " cams " + MainController.Instance.ObjectsCamera.transform.position + " rt " + MainController.Instance.RenderTexture.transform.position + " ui " + MainController.Instance.UICamera.transform.position + " main " + Camera.main.name);
            game.Input.Click("plot_20");
            game.Frames(5);
            o.WriteLine("editing " + BuildController.Instance.isEditing + " buildings " + town.buildings.Count + " " + string.Join(",", town.buildings.Select(x => x.name + x.transform.position)) + " heroes " + town.heros.Count);
            Dump(game, "place");

            var bc = town.buildings[0].GetComponent<BuildingController>();
            bc.buildingUnit.tax = 50;
            long c0 = town.CoinCount;
            UIController.Instance.HideAllPanels();
            game.Input.Click(bc.name);
            game.Frames(3);
            o.WriteLine("coin " + c0 + " -> " + town.CoinCount + " tax " + bc.buildingUnit.tax + " pnBuilding " + UIController.Instance.pnBuilding.activeSelf);
            Dump(game, "tax");
            game.Input.Click(bc.name);
            game.Frames(3);
            o.WriteLine("pnBuilding " + UIController.Instance.pnBuilding.activeSelf);
            game.Input.Click("btn_upgrade");
            game.Frames(3);
            o.WriteLine("lv " + bc.buildingUnit.level + " isBuild " + bc.buildingUnit.isBuild + " time " + bc.buildingUnit.build_time + " pnBuild " + UIController.Instance.pnBuild.activeSelf);
            Dump(game, "upgrade");
            for (int i = 0; i < 3000 && bc.buildingUnit.isBuild; i++) game.Frames(1);
            o.WriteLine("lv " + bc.buildingUnit.level + " isBuild " + bc.buildingUnit.isBuild + " frame " + Time.frameCount);
            Dump(game, "built");
            game.Input.Click(bc.name);
            game.Frames(3);
            game.Input.Click("btn_replace");
            game.Frames(3);
            o.WriteLine("editing " + BuildController.Instance.isEditing);
            game.Input.Click("plot_25");
            game.Frames(3);
            o.WriteLine("moved to " + bc.transform.position + " plot " + GameObject.Find("plot_25").transform.position + " editing " + BuildController.Instance.isEditing);
            Dump(game, "replace");
            var portrait = UIController.Instance.getPnBuildingPortraitApi(bc);
            var free = town.heros.Select(h => h.GetComponent<HeroManager>()).First(h => string.IsNullOrEmpty(h.heroUnit.buildingGuid));
            free.name = "newcomer";
            o.WriteLine("free hero " + free.transform.position + " lvl " + free.heroUnit.level + " state " + free.fsm?.ToString());
            game.Input.Drag("newcomer", bc.name);
            game.Frames(3);
            o.WriteLine("after drag residents " + bc.buildingUnit.residents.Count + " bguid " + free.heroUnit.buildingGuid + " pos " + free.transform.position);
            Dump(game, "drag");
            o.WriteLine("portrait " + portrait + " frames " + (portrait == null ? -1 : portrait.residents_frame.Count) + " residents " + bc.buildingUnit.residents.Count);
        }
    }
}
