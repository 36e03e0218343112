/*
 * Builds the whole starting scene in code. A main camera carries the game's scripts along with
 * every prefab, light, material, texture and text asset they read. The menu's text and UI objects
 * are placed in screen fractions, and an equipment demo is added. Build runs from Game's
 * constructor after the engine and services are reset. Objects are later found and printed by the
 * names given here.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Builds the game's scene as the engine would load it: the main camera with the game's scripts,
/// the menu texts and NGUI's inventory example.
/// </summary>
public static class Scene
{
    public static void Build()
    {
        GameObject camera = new GameObject("Main Camera");
        // The MainCamera tag is what Camera.main looks up.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.rotation = Quaternion.Euler(20, 0, 0);
        // The references below are assigned straight onto the MainScript component.
        MainScript main = camera.AddComponent<MainScript>();
        camera.AddComponent<MenuManager>();
        camera.AddComponent<Net>();

        // Racer and Block carry a PhotonView, which PhotonServer.Instantiate reads and numbers on
        // the prefab before copying it; the other prefabs have none.
        main.RacerPrefab = Prefab("Racer", typeof(PhotonView), typeof(Racer));
        main.TrackPrefab = Prefab("Track", typeof(MeshFilter), typeof(MeshRenderer), typeof(Track));
        main.WallPrefab = Prefab("Wall", typeof(MeshFilter), typeof(MeshRenderer), typeof(Walls));
        main.GlowPrefab = Prefab("Glow", typeof(MeshFilter), typeof(MeshRenderer), typeof(Glow));
        main.BlockPrefab = Prefab("Block", typeof(PhotonView), typeof(BlockItem));
        main.SpotlightPrefab = Prefab("Spotlight", typeof(Light));

        main.DayWater = new GameObject("DayWater");
        main.NightWater = new GameObject("NightWater");
        main.SunLight = new GameObject("SunLight");
        main.SunLight.AddComponent<Light>();
        // Each track gets its own Material, both on the shader found by the name Skybox.
        main.Track1Skybox = new Material(Shader.Find("Skybox"));
        main.Track2Skybox = new Material(Shader.Find("Skybox"));

        // Track2Generator reads these lane by row: 11 lanes (TrackDefaultLanes + 1) by the rows
        // of the piece plus one.
        main.EggCrate = new Texture2D(11, 46);
        main.TrackR1 = new Texture2D(11, 46);
        main.TrackR2 = new Texture2D(11, 46);
        main.TrackL1 = new Texture2D(11, 46);
        // By the rule above, the straight pieces have 45 rows, and the two turns have 20 and 60.
        main.TrackRight90_2 = new Texture2D(11, 21);
        main.TrackRight90_3 = new Texture2D(11, 61);

        // Splits.txt is read from beside the executable; if the file is missing, the Game
        // constructor throws.
        main.Splits = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Splits.txt")));
        main.CameraStartTrack1 = new Vector3(0, 20, -40);
        main.CameraStartTrack2 = new Vector3(0, 30, -50);

        // MenuType, here -1, 3 and 0, selects the menu each TitleText belongs to. Every text sits
        // at x 0.5, the middle, at its own height.
        Text("TitleText", -1, 0.9f);
        Text("WelcomeText", 3, 0.8f);
        Text("MenuText", 0, 0.3f);
        UI("TitleBar", 0.5f, 0.9f, typeof(GUITexture), typeof(TitleBar));
        UI("Copyright", 0.5f, 0.05f, typeof(UILabel), typeof(Copyright)).GetComponent<UILabel>().text = "COPYRIGHT";
        UI("MultiStartLabel", 0.5f, 0.6f, typeof(UILabel), typeof(MultiStartLabel));
        UI("SeedButton", 0.5f, 0.45f, typeof(GUITexture), typeof(SeedButton));

        Inventory();
    }

    private static GameObject Prefab(string name, params Type[] components)
    {
        GameObject prefab = Engine.NewPrefab(name);
        // Components are added in the order listed.
        foreach (Type type in components)
            prefab.AddComponent(type);
        return prefab;
    }

    private static GameObject UI(string name, float x, float y, params Type[] components)
    {
        GameObject ui = new GameObject(name);
        // The position holds screen fractions, not world units.
        ui.transform.position = new Vector3(x, y, 0);
        foreach (Type type in components)
            ui.AddComponent(type);
        return ui;
    }

    private static void Text(string name, int menuType, float y)
    {
        // Every menu text is a GUIText paired with a TitleText that carries its menu type.
        UI(name, 0.5f, y, typeof(GUIText), typeof(TitleText)).GetComponent<TitleText>().MenuType = menuType;
    }

    private static void Inventory()
    {
        InvDatabase database = new GameObject("ItemDatabase").AddComponent<InvDatabase>();
        // Four items in one database, ids 1 to 4, one each for Weapon, Shield, Body and Boots.
        database.items.Add(Item(1, "Sword", InvBaseItem.Slot.Weapon, 1, 10));
        database.items.Add(Item(2, "Buckler", InvBaseItem.Slot.Shield, 5, 15));
        database.items.Add(Item(3, "Chainmail", InvBaseItem.Slot.Body, 10, 20));
        database.items.Add(Item(4, "Sandals", InvBaseItem.Slot.Boots, 1, 5));

        // Item 99 is in no database.
        GameObject equipment = new GameObject("Equipment");
        InvEquipment equip = equipment.AddComponent<InvEquipment>();
        // Ids 1 and 3 are Sword and Chainmail.
        equipment.AddComponent<EquipItems>().itemIDs = new int[] { 1, 3, 99 };

        // EquipRandomItem shares the slots' InvEquipment, so whatever it equips appears in their
        // labels.
        new GameObject("EquipRandomItem").AddComponent<EquipRandomItem>().equipment = equip;

        // Every slot except None gets an object named after it, such as WeaponSlot, seven in all.
        // The slot's label is a UILabel on that same object, so its text prints under that name.
        foreach (InvBaseItem.Slot slot in Enum.GetValues(typeof(InvBaseItem.Slot)))
        {
            if (slot == InvBaseItem.Slot.None)
                continue;
            GameObject o = new GameObject(slot + "Slot");
            UIEquipmentSlot equipmentSlot = o.AddComponent<UIEquipmentSlot>();
            equipmentSlot.equipment = equip;
            equipmentSlot.slot = slot;
            equipmentSlot.label = o.AddComponent<UILabel>();
        }
    }

    private static InvBaseItem Item(int id, string name, InvBaseItem.Slot slot, int minLevel, int maxLevel)
    {
        // The two level numbers become the item's range: the Sword spans levels 1 to 10.
        return new InvBaseItem { id = id, name = name, slot = slot, minItemLevel = minLevel, maxItemLevel = maxLevel };
    }
}
