/*
 * Tests the starting equipment, the random-equip button and the boots slot's swap with the item in
 * hand. Each test builds its own Game and runs one frame before it looks at anything, and it
 * reaches the equipment through the object named Equipment. The static UIItemSlot.Held stands for
 * the item in the player's hand: the test writes it before a click and reads it afterwards.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class InventoryTests
{
    /// <summary>
    /// Looks up by object name on each call, so every test gets the equipment of its own Game.
    /// </summary>
    private static InvEquipment Equipment()
    {
        return GameObject.Find("Equipment").GetComponent<InvEquipment>();
    }

    [Fact]
    public void EquipItemsEquipsTheKnownIDsOnceAtStart()
    {
        using (Game game = new Game())
        {
            game.Frames(Game.FrameTime);
            InvEquipment equipment = Equipment();

            InvGameItem sword = equipment.GetItem(InvBaseItem.Slot.Weapon);
            InvGameItem mail = equipment.GetItem(InvBaseItem.Slot.Body);
            Assert.Equal(1, sword.baseItemID);
            Assert.Equal(3, mail.baseItemID);
            foreach (InvGameItem item in new[] { sword, mail })
            {
                // The quality, as an int, must fall in 0 to 11, and the level must fall within the
                // base item's own minimum and maximum.
                Assert.InRange((int)item.quality, 0, 11);
                Assert.InRange(item.itemLevel, item.baseItem.minItemLevel, item.baseItem.maxItemLevel);
            }
            // Exactly two slots are filled: the IDs 1 and 3 are equipped, and 99 is left out.
            Assert.Equal(2, equipment.equippedItems.Count(i => i != null));
            // An ID missing from the database costs only a logged warning. It does not stop the
            // other items from being equipped.
            Assert.Contains("Warning: Can't resolve the item ID of 99", Debug.Logged);
            // EquipItems is gone after the first frame, which is why the items are equipped only
            // once.
            Assert.Null(GameObject.Find("Equipment").GetComponent<EquipItems>());
        }
    }

    [Fact]
    public void EquipRandomItemEquipsADatabaseItemIntoItsSlot()
    {
        using (Game game = new Game())
        {
            game.Frames(Game.FrameTime);
            InvEquipment equipment = Equipment();
            // The array is cloned because the click changes equippedItems in place. Except then
            // yields the new item, and Single demands that there is exactly one.
            InvGameItem[] before = (InvGameItem[])equipment.equippedItems.Clone();

            game.Send("EquipRandomItem", "OnClick");
            InvGameItem added = equipment.equippedItems.Except(before).Single();
            Assert.Contains(added.baseItem, GameObject.Find("ItemDatabase").GetComponent<InvDatabase>().items);
            Assert.Same(added, equipment.GetItem(added.baseItem.slot));
            Assert.InRange((int)added.quality, 0, 11);
            Assert.InRange(added.itemLevel, added.baseItem.minItemLevel, added.baseItem.maxItemLevel);

            // With an empty database a click changes nothing.
            before = (InvGameItem[])equipment.equippedItems.Clone();
            // Clearing the shared database list makes the next click find no item to choose.
            GameObject.Find("ItemDatabase").GetComponent<InvDatabase>().items.Clear();
            game.Send("EquipRandomItem", "OnClick");
            Assert.Equal(before, equipment.equippedItems);
        }
    }

    [Fact]
    public void EquipmentSlotSwapsTheItemInHandAndShowsItsItem()
    {
        using (Game game = new Game())
        {
            game.Frames(Game.FrameTime);
            InvBaseItem sandals = InvDatabase.FindByID(4);
            InvGameItem first = new InvGameItem(4, sandals);
            InvGameItem second = new InvGameItem(4, sandals);

            // The boots slot is empty, so the click equips the held item and leaves the hand
            // empty.
            UIItemSlot.Held = first;
            game.Send("BootsSlot", "OnClick");
            Assert.Null(UIItemSlot.Held);
            // The label shows the item's name only after a frame has run, not at the moment of the
            // click.
            game.Frames(Game.FrameTime);
            Assert.Equal(first.name, GameObject.Find("BootsSlot").GetComponent<UILabel>().text);

            UIItemSlot.Held = second;
            game.Send("BootsSlot", "OnClick");
            Assert.Same(first, UIItemSlot.Held);
            Assert.Same(second, Equipment().GetItem(InvBaseItem.Slot.Boots));

            // Without equipment the slot hands the same item back and shows nothing.
            GameObject.Find("BootsSlot").GetComponent<UIEquipmentSlot>().equipment = null;
            // With equipment set to null, the click hands back the item in hand unchanged.
            game.Send("BootsSlot", "OnClick");
            Assert.Same(first, UIItemSlot.Held);
            game.Frames(Game.FrameTime);
            Assert.Equal("", GameObject.Find("BootsSlot").GetComponent<UILabel>().text);
        }
    }
}
