using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StageSceneTests {
    private static Run Enter(params string[] iSections) {
        Run aRun = new Run();
        string[] aDone = { "GAME", "{\"LanguageQuestion\":\"True\"}", "TTR", "{\"Enabled\":\"False\",\"Flag_013\":\"True\"}",
            "DB", "{\"LastDate\":\"" + DateTime.Now.Date + "\",\"Count\":\"0\",\"Index\":\"0\"}" };
        aRun.Saved(iSections.Concat(aDone.Where((iPart, i) => i % 2 == 0 && Array.IndexOf(iSections, iPart) < 0).SelectMany(iName => new[] { iName, aDone[Array.IndexOf(aDone, iName) + 1] })).ToArray());
        aRun.StartTitle();
        Program.Tap("Menu_Title/Start");
        Program.Wait(5.0f);
        return aRun;
    }

    static void Log(string s) { File.AppendAllText("/tmp/explore/log.txt", s + "\n"); }

    [Fact]
    public void Scratch1() {
        Run aRun = Enter();
        Log("==== enter\n" + Program.Look());
        Log("cam " + Camera.main.transform.position + " " + Camera.main.transform.rotation.eulerAngles);
        Program.Tap("Menu_Stage/StageList/Contents/UI_Stage[1]");
        Program.Wait(1);
        Log("after tap stage2 page=" + ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Stage>("Menu_Stage").StageList.GetCurrentPage());
        Program.Drag(400, 400, 100, 400, 0.3f);
        Program.Wait(1);
        Log("after drag page=" + ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Stage>("Menu_Stage").StageList.GetCurrentPage());
        Log("cam " + Camera.main.transform.position + " " + Camera.main.transform.rotation.eulerAngles);
        Program.Tap("Menu_Stage/Levels/Level1");
        Program.Wait(1);
        Log("==== tap level1 on stage2\n" + Program.Look());
        Program.Drag(100, 400, 400, 400, 0.3f);
        Program.Wait(1);
        Program.Tap("Menu_Stage/Levels/Level2");
        Program.Wait(1);
        Log("==== tap level2 on stage1\n" + Program.Look());
        Program.Tap("Menu_Stage/Levels/Level1");
        Program.Wait(1);
        Program.Tap("Menu_Ready/Center/Item");
        Program.Wait(1);
        Log("==== item\n" + Program.Look());
        Program.Back();
        Program.Wait(1);
        Program.Tap("Menu_Ready/Center/UFO");
        Program.Wait(1);
        Log("==== ufo settings\n" + Program.Look());
        Program.Back();
        Program.Wait(1);
        Program.Back();
        Program.Wait(1);
        Program.Tap("Menu_Universe/Top/UFO");
        Program.Wait(1);
        Log("==== ufo\n" + Program.Look());
    }

    static string Yesterday => DateTime.Now.Date.AddDays(-1).ToString();
    [Fact]
    public void Scratch2() {
        Run aRun = Enter("ENG", "{\"Value\":\"3\",\"IsHealing\":\"True\",\"Time\":\"" + (DateTime.Now - TimeSpan.FromMinutes(5)) + "\"}",
            "DB", "{\"LastDate\":\"" + Yesterday + "\",\"Count\":\"0\",\"Index\":\"0\"}");
        Log("==== energy+db\n" + Program.Look());
        Program.Tap("Menu_DailyBonus/Center/OK");
        Program.Wait(3);
        Log("==== after ok\n" + Program.Look());
        Log(File.ReadAllText(Path.Combine(aRun.Folder, "GameData.json")));
    }
    [Fact]
    public void Scratch3() {
        Run aRun = Enter("STG", "{\"Stage_001_Level_003.Unlocked\":\"True\",\"Stage_001_Level_003.Clear\":\"True\",\"Stage_001_Level_003.Score\":\"5000\",\"Stage_002.UnlockRequest\":\"True\"}");
        Log("==== reward\n" + Program.Look());
        Program.Tap("Menu_ClearReward/Center/OK");
        Program.Wait(1);
        Log("==== after ok\n" + Program.Look());
        Program.Wait(0.3f);
        Log("==== unlock 0.3\n" + Program.Look());
        Program.Wait(5);
        Log("==== unlock 5\n" + Program.Look());
        Log("page=" + ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Stage>("Menu_Stage").StageList.GetCurrentPage());
        Program.Tap("Dialog_Common/Yes");
        Program.Wait(1);
        Log(string.Join("|", Activity.Calls));
        Log(File.ReadAllText(Path.Combine(aRun.Folder, "GameData.json")));
    }

    static Animation CamAnim() { return ST_Singleton<StageSelectController>.GetInstance().CameraTransform.GetComponent<Animation>(); }
    [Fact]
    public void Scratch4() {
        Run aRun = Enter("STG", "{\"Stage_001_Level_001.Clear\":\"True\",\"Stage_001_Level_001.Score\":\"1500\",\"Stage_001_Level_002.UnlockRequest\":\"True\"}",
           "PR", "{\"BuyUFO_000.Unlocked\":\"True\"}", "ITEM", "{\"Item_002.PossessCount\":\"2\"}");
        Menu_Stage aMenu = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Stage>("Menu_Stage");
        Log("unlocking=" + aMenu.IsUnlocking() + " objs=" + string.Join(",", Engine.GetObjects().Where(o => o.name.StartsWith("UI_Production") || o.name.StartsWith("UnlockLevel")).Select(o=>o.name)));
        Program.Wait(1);
        Log("unlocking=" + aMenu.IsUnlocking() + " objs=" + string.Join(",", Engine.GetObjects().Where(o => o.name.StartsWith("UI_Production") || o.name.StartsWith("UnlockLevel")).Select(o=>o.name)));
        Program.Wait(3);
        Log("unlocking=" + aMenu.IsUnlocking() + " L2=" + ST_Singleton<Stages>.GetInstance().GetStage(1).GetLevel(2).IsUnlocked());
        Log("stars " + string.Join(",", aMenu.LevelUIs.Select(l => l.Stars.Count(x => x.activeSelf))));
        Log("anim " + CamAnim()["Select_CameraAnimation"].time);
        Program.Drag(400, 400, 100, 400, 0.3f);
        Program.Wait(1);
        Log("anim after swipe " + CamAnim()["Select_CameraAnimation"].time + " page " + aMenu.StageList.GetCurrentPage());
        Log("cam " + Camera.main.transform.position + " " + Camera.main.transform.rotation.eulerAngles);
        // pinch
        for (int i = 0; i <= 20; ++i) {
            Input.Touches.Clear();
            TouchPhase ph = i == 0 ? TouchPhase.Began : i == 20 ? TouchPhase.Ended : TouchPhase.Moved;
            Input.Touches.Add(new Touch { fingerId = 0, position = new Vector2(100 + 5 * i, 120), phase = ph });
            Input.Touches.Add(new Touch { fingerId = 1, position = new Vector2(380 - 5 * i, 120), phase = ph });
            Engine.Step();
        }
        Input.Touches.Clear();
        Program.Wait(0.5f);
        Log("cam after pinch " + Camera.main.transform.position + " " + Camera.main.transform.rotation.eulerAngles + " page " + aMenu.StageList.GetCurrentPage());
        Program.Tap("Menu_Stage/Levels/Level2");
        Program.Wait(1);
        Program.Tap("Menu_Ready/Center/Item");
        Program.Wait(1);
        Program.Tap("Menu_ItemSelect/Center/Item2");
        Program.Wait(0.2f);
        Log("==== item\n" + Program.Look());
        Log("check=" + Engine.GetObjects().Count(o => o.name == "Check" && o.activeInHierarchy));
        Program.Back();
        Program.Wait(1);
        Log("==== ready after item\n" + Program.Look());
        Program.Tap("Menu_Ready/Center/UFO");
        Program.Wait(1);
        Log("==== ufo settings\n" + Program.Look());
        Program.Tap("Menu_UFOSettings/Center/UFO1/Settings/Active");
        Program.Tap("Menu_UFOSettings/Center/FriendUFO");
        Program.Tap("Menu_UFOSettings/Center/UFO1/Settings/Color");
        Program.Wait(0.5f);
        Program.Tap("Menu_UFOSettings/Center/ColorSelect/BLUE");
        Program.Wait(0.5f);
        Log("==== ufo settings after\n" + Program.Look());
        Program.Back();
        Program.Wait(1);
        Log(File.ReadAllText(Path.Combine(aRun.Folder, "GameData.json")));
        Program.Tap("Menu_Ready/Center/Play");
        Program.Wait(0.1f);
        Log("play requested=" + ST_Singleton<ST_SceneManager>.GetInstance().IsRequestScene(Scene.PUZZLE));
        Program.Wait(5);
        Log("==== play\n" + Program.Look());
    }

    [Fact]
    public void Scratch5() {
        Run aRun = new Run();
        aRun.Saved("GAME", "{\"LanguageQuestion\":\"True\"}", "TTR", "{\"Enabled\":\"False\",\"Flag_013\":\"True\"}",
            "DB", "{\"LastDate\":\"" + DateTime.Now.Date + "\",\"Count\":\"0\",\"Index\":\"0\"}", "STG", "{\"Stage_001_Level_002.UnlockRequest\":\"True\"}");
        aRun.StartTitle();
        Program.Tap("Menu_Title/Start");
        for (int i = 0; i < 400; i++) {
            Engine.Step();
            Menu_Stage m = ST_Singleton<ST_UIManager>.GetInstance().GetMenu<Menu_Stage>("Menu_Stage");
            if (i % 10 == 0) Log(i + " boot=" + (m != null && m.IsBoot()) + " unlocking=" + (m != null && m.IsUnlocking()) + " objs=" + string.Join(",", Engine.GetObjects().Where(o => o.name.StartsWith("UI_Production") || o.name.StartsWith("UnlockLevel")).Select(o=>o.name + (o.activeInHierarchy ? "" : "-"))) + " L2=" + ST_Singleton<Stages>.GetInstance().GetStage(1).GetLevel(2).IsUnlocked());
        }
    }

    static string Menus() { return string.Join(" ", Program.Look().Split('\n').Where(l => l.StartsWith("menu ") || l.StartsWith("scene ")).Select(l => l.Trim())); }
    [Fact]
    public void Scratch6() {
        Run aRun = Enter("STG", "{\"Stage_001_Level_001.Clear\":\"True\",\"Stage_001_Level_001.Score\":\"2000\",\"Stage_001_Level_002.Unlocked\":\"True\",\"Stage_001_Level_002.Clear\":\"True\",\"Stage_001_Level_002.Score\":\"4000\"}",
           "PR", "{\"BuyUFO_000.Unlocked\":\"True\",\"BuyUFO_001.Unlocked\":\"True\",\"UFO_001.ID\":\"2\"}", "ENG", "{\"Value\":\"0\",\"IsHealing\":\"True\",\"Time\":\"" + DateTime.Now + "\"}");
        Log("A " + Menus());
        Program.Tap("Menu_Universe/Top/UFO");
        Program.Wait(1);
        Log("==== ufo\n" + Program.Look());
        Program.Tap("Menu_UFO/LevelList/Contents/UI_UFO[1]");
        Program.Wait(1);
        Log("==== ufo lv2\n" + Program.Look());
        Log("tap set " + Program.Tap("Menu_UFO/Info/Set"));
        Log("ufo0 level " + Player.GetMyself().GetUFO(0).Level.GetLevel());
        Program.Tap("Menu_UFO/LevelList/Contents/UI_UFO[2]");
        Program.Wait(1);
        Log("==== ufo lv3\n" + Program.Look());
        Log("tap set " + Program.Tap("Menu_UFO/Info/Set"));
        Program.Tap("Menu_UFO/UFO2");
        Program.Wait(1);
        Log("==== ufo2\n" + Program.Look());
        Program.Back();
        Program.Wait(1);
        Log("B " + Menus());
        Program.Tap("Menu_Stage/Levels/Level1");
        Program.Wait(1);
        Program.Tap("Menu_Ready/Center/Play");
        Program.Wait(1);
        Log("C " + Menus());
        Program.Back();
        Program.Wait(1);
        Log("D " + Menus());
        Program.Tap("Menu_Ready/Center/Item");
        Program.Wait(1);
        Program.Tap("Menu_ItemSelect/Center/Item1");
        Program.Wait(1);
        Log("E " + Menus());
        Program.Back();
        Program.Wait(1);
        Log("F " + Menus());
        Program.Back();
        Program.Wait(1);
        Log("G " + Menus());
        Program.Back();
        Program.Wait(1);
        Log("H " + Menus());
    }
    [Fact]
    public void Scratch7() {
        Run aRun = Enter("PR", "{\"BuyUFO_000.Unlocked\":\"True\"}", "DB", "{\"LastDate\":\"" + Yesterday + "\",\"Count\":\"0\",\"Index\":\"4\"}");
        Log("A " + Menus() + "\n" + Program.Look());
        Program.Back();
        Program.Wait(3);
        Log("B " + Menus());
        Log(File.ReadAllText(Path.Combine(aRun.Folder, "GameData.json")));
        Program.Tap("Menu_Stage/Levels/Level1");
        Program.Wait(1);
        Program.Tap("Menu_Ready/Center/UFO");
        Program.Wait(1);
        Program.Tap("Menu_UFOSettings/Center/UFO2/Unlock");
        Program.Wait(1);
        Log("C " + Menus());
        Program.Back();
        Program.Wait(1);
        Log("D " + Menus());
    }
}