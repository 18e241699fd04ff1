/*
 * Replays a recorded session file of JSON lines through the filter, in the place of Decal.
 * Non-blank lines are read in order. A line with a "host" field fills CoreManager's own character
 * or world view and never reaches the filter. Any other line goes to the filter as a client or
 * server message, and the filter's events are printed as they fire. At the end, the state the
 * filter has built up is printed: objects, positions, character, trade, vendor, allegiance,
 * friends and characters.
 */
using System;
using System.IO;
using System.Linq;
using Decal.Adapter;
using Decal.Adapter.Wrappers;
using AetherFilter;

namespace DecalHost
{
    /// <summary>
    /// Does Decal's part for one session file of JSON lines: starts the filter, hands it each
    /// message and prints what it works out. A line with "host" fills Decal's own views instead.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // Every handler is attached before any message is dispatched, so events raised by the
            // first line are printed too.
            AetherFilter.CharacterFilter filter = new AetherFilter.CharacterFilter();
            filter.ObjectProcessed += (sender, id, e) => Console.WriteLine("ObjectProcessed " + id + " (type " + e.Message.Type + ")");
            filter.ObjectReleased += (sender, id) => Console.WriteLine("ObjectReleased " + id);
            filter.InventoryChanged += (sender, id) => Console.WriteLine("InventoryChanged " + id);
            filter.ActionCastSpell += (sender, spell, target) => Console.WriteLine("ActionCastSpell " + spell + " on " + target);
            filter.MessageProcessed += (sender, e) => Console.WriteLine("MessageProcessed type " + e.Message.Type);
            filter.CharacterChanged += sender => Console.WriteLine("CharacterChanged");
            filter.TextMessage += (sender, e) => Console.WriteLine("TextMessage " + e.AtextType + ": " + e.SenderName + " " + e.Text);
            filter.CombatMessage += (sender, e) => Console.WriteLine("CombatMessage " + e.CombatType + ": " + e.Attacker + " -> " + e.Target + " " + e.Damage);
            filter.TradeMessage += (sender, e) => Console.WriteLine("TradeMessage " + e.TradeEvent);
            filter.ActionUseItem += (sender, target) => Console.WriteLine("ActionUseItem " + target);
            filter.ActionMaterialize += sender => Console.WriteLine("ActionMaterialize");
            // Initialize runs the filter's Startup. DispatchServer and DispatchClient only reach
            // handlers attached to ServerDispatch and ClientDispatch, so this call must come
            // before the loop.
            filter.Initialize();

            // args[0] is required, and running with no argument throws. Lines that are empty or
            // only whitespace are skipped before parsing.
            foreach (string line in File.ReadLines(args[0]).Where(x => x.Trim().Length != 0))
            {
                // Message takes the first "type" field as Type and keeps every other field,
                // including a second "type", for Value lookups.
                Message message = new Message(line);
                // Value returns null when the line has no "host" field. A null string matches no
                // case label, so such lines fall to default.
                switch (message.Value<string>("host"))
                {
                    case "enchantment":
                        // Adds to the host's own list of enchantments. The filter is not called
                        // here.
                        CoreManager.Current.CharacterFilter.Enchantments.Add(new EnchantmentWrapper(message.Value<int>("spell")));
                        break;
                    case "coordinates":
                        // Lets the host know where the object is. The final print uses this to
                        // decide whether an object gets coordinates.
                        CoreManager.Current.WorldFilter.Add(message.Value<int>("object"), message.Value<double>("northSouth"), message.Value<double>("eastWest"));
                        break;
                    default:
                        // 0xF7B1 is 63409, the type the tests send through Client. Every other
                        // type, such as 63408, is treated as coming from the server.
                        if (message.Type == 0xF7B1) // AC_GAME_ACTION
                            filter.DispatchClient(message);
                        else
                            filter.DispatchServer(message);
                        break;
                }
            }

            // The blank line separates the live event log above from the final state below.
            Console.WriteLine();
            Console.WriteLine("Window: " + filter.WindowState);
            foreach (AetherObject obj in filter.WorldObjects.Values)
            {
                // WorldFilter's indexer gives null for an id that no "coordinates" line placed.
                // Only those objects are printed with ", at" and their coordinates.
                Console.WriteLine("Object " + obj.Id + " " + obj.Name + ": " + obj.ObjectClass
                    + ", container " + obj.Container + ", equipped slot " + obj.EquippedSlots + ", stack " + obj.StackCount
                    + ", gear score " + obj.GetGearScore()
                    + (CoreManager.Current.WorldFilter[obj.Id] != null ? ", at " + obj.Coordinates() : "")
                    + string.Concat(obj.DebuffSpells.Select(x => ", debuff " + x.DebuffId + " " + Math.Round(x.SecondsRemaining) + "s")));
            }
            foreach (var position in filter.Positions)
            {
                // LandCell is printed as eight hex digits. Both the position and its velocity come
                // from the same entry.
                Console.WriteLine("Position " + position.Key + ": cell " + position.Value.LandCell.ToString("X8") + " x " + position.Value.X
                    + " y " + position.Value.Y + " z " + position.Value.Z + ", velocity " + position.Value.dX + " " + position.Value.dY + " " + position.Value.dZ);
            }

            AetherStats stats = filter.CharacterStats;
            // CharacterStats stays null until a login message arrives, so a session without one
            // prints no character block.
            if (stats != null)
            {
                Console.WriteLine("Character " + stats.Name + ", vitae " + stats.Vitae + "%, spellbook " + string.Join(" ", stats.SpellBook));
                foreach (CharKeyAttribute attribute in stats.AttributeVals)
                {
                    // Each raw key is cast to its enum for printing. A key the enum does not name
                    // prints as its number.
                    AetherEnums.ACharAttributeKeys key = (AetherEnums.ACharAttributeKeys)attribute.Key;
                    Console.WriteLine("  " + key + " " + stats.Values(key) + " / " + stats.EffectiveValues(key));
                }
                foreach (CharKeyVital vital in stats.VitalVals)
                {
                    AetherEnums.ACharVitalKeys key = (AetherEnums.ACharVitalKeys)vital.Key;
                    Console.WriteLine("  " + key + " " + stats.Values(key) + " / " + stats.EffectiveValues(key));
                }
                foreach (CharKeySkill skill in stats.SkillVals)
                {
                    AetherEnums.ASkillKeyValues key = (AetherEnums.ASkillKeyValues)skill.Key;
                    Console.WriteLine("  " + key + " " + stats.Values(key) + " / " + stats.EffectiveValues(key));
                }
            }
            // The trade line is printed without a null check. Its windows are listed by item name,
            // side 1 before side 2.
            TradeStatus trade = filter.TradeStatus;
            Console.WriteLine("Trade: in trade " + trade.InTrade + ", traders " + trade.Trader1 + " and " + trade.Trader2
                + ", windows " + string.Join(" ", trade.TradeWindow1.Select(x => x.Name)) + " / " + string.Join(" ", trade.TradeWindow2.Select(x => x.Name)));
            // The vendor, allegiance and friends sections are printed only when the filter holds
            // one.
            if (filter.Vendor != null)
            {
                Console.WriteLine("Vendor " + filter.Vendor.VendorId + ":");
                foreach (Vendor.VendorItem item in filter.Vendor.VendorItems)
                {
                    Console.WriteLine("  " + item.Name + ": " + item.ObjectClass + ", value " + item.Values(AetherEnums.ALongValueKeys.Value));
                }
            }
            if (filter.Allegiance != null)
                Console.WriteLine("Allegiance " + filter.Allegiance.AllegianceName + ", monarch " + filter.Allegiance.MonarchId + ", online "
                    + string.Join(" ", filter.Allegiance.Members.Where(x => x.Online).Select(x => x.CharacterId)));
            if (filter.Friends != null)
                Console.WriteLine("Friends: " + string.Join(", ", filter.Friends.FriendsList.Select(x => x.FriendName + (x.Online ? " (online)" : ""))));
            // CharacterList already exists before any message, so a session without a character
            // list prints an empty line.
            Console.WriteLine("Characters: " + string.Join(", ", filter.CharacterList.Select(x => x.Id + " " + x.Name)));
            // Terminate runs the filter's Shutdown after all output is written.
            filter.Terminate();
        }
    }
}
