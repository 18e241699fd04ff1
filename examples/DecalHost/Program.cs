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
            AetherFilter.CharacterFilter filter = new AetherFilter.CharacterFilter();
            filter.ObjectProcessed += (sender, id, e) => Console.WriteLine("ObjectProcessed " + id + " (type " + e.Message.Type + ")");
            filter.ObjectReleased += (sender, id) => Console.WriteLine("ObjectReleased " + id);
            filter.InventoryChanged += (sender, id) => Console.WriteLine("InventoryChanged " + id);
            filter.ActionCastSpell += (sender, spell, target) => Console.WriteLine("ActionCastSpell " + spell + " on " + target);
            filter.MessageProcessed += (sender, e) => Console.WriteLine("MessageProcessed type " + e.Message.Type);
            filter.Initialize();

            foreach (string line in File.ReadLines(args[0]).Where(x => x.Trim().Length != 0))
            {
                Message message = new Message(line);
                switch (message.Value<string>("host"))
                {
                    case "enchantment":
                        CoreManager.Current.CharacterFilter.Enchantments.Add(new EnchantmentWrapper(message.Value<int>("spell")));
                        break;
                    case "coordinates":
                        CoreManager.Current.WorldFilter.Add(message.Value<int>("object"), message.Value<double>("northSouth"), message.Value<double>("eastWest"));
                        break;
                    default:
                        if (message.Type == 0xF7B1) // AC_GAME_ACTION
                            filter.DispatchClient(message);
                        else
                            filter.DispatchServer(message);
                        break;
                }
            }

            Console.WriteLine();
            Console.WriteLine("Window: " + filter.WindowState);
            foreach (AetherObject obj in filter.WorldObjects.Values)
            {
                Console.WriteLine("Object " + obj.Id + " " + obj.Name + ": " + obj.ObjectClass
                    + ", container " + obj.Container + ", equipped slot " + obj.EquippedSlots + ", stack " + obj.StackCount
                    + ", gear score " + obj.GetGearScore()
                    + (CoreManager.Current.WorldFilter[obj.Id] != null ? ", at " + obj.Coordinates() : "")
                    + string.Concat(obj.DebuffSpells.Select(x => ", debuff " + x.DebuffId + " " + Math.Round(x.SecondsRemaining) + "s")));
            }
            foreach (var position in filter.Positions)
            {
                Console.WriteLine("Position " + position.Key + ": cell " + position.Value.LandCell.ToString("X8") + " x " + position.Value.X
                    + " y " + position.Value.Y + " z " + position.Value.Z + ", velocity " + position.Value.dX + " " + position.Value.dY + " " + position.Value.dZ);
            }
            filter.Terminate();
        }
    }
}
