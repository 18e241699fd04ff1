/*
 * Checks how a freshly started filter builds and keeps its records for world objects, fed only
 * through the base class's JSON server and client messages. It covers creation, later updates and
 * removal, identify data and spells, stack, health and mana updates, positions, container and
 * equip moves, cast tracking with debuff timers, object class, base values, gear score and a
 * protobuf round trip. Each test reads back the filter's WorldObjects and Positions dictionaries,
 * its WindowState or the ids its events passed. Some tests also touch Decal's static CoreManager
 * state, and the assembly runs tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AetherEnums;
using Decal.Adapter;
using ProtoBuf;
using Xunit;

namespace AetherFilter.Tests
{
    public class WorldObjectTests : FilterTests
    {
        const string Sword = "{'type':63301,'object':7,'game':{'name':'Sword','category':1}}";

        [Fact]
        public void CreateUpdateAndDestroyTrackTheObject()
        {
            var processed = new List<int>();
            var released = new List<int>();
            // The handlers record ids in the order the events fire: ObjectProcessed for the create
            // and the update of 7 only, and ObjectReleased once, when 7 is removed.
            Filter.ObjectProcessed += (sender, id, e) => processed.Add(id);
            Filter.ObjectReleased += (sender, id) => released.Add(id);
            Server(Sword);
            // Held so that Assert.Same can show that the later update changes this same instance
            // in place instead of storing a new one.
            AetherObject sword = Filter.WorldObjects[7];
            Server("{'type':63451,'object':7,'game':{'name':'Fine Sword','category':1}}");
            // Both messages name id 99, which was never created, so they must add no entry and
            // raise no event.
            Server("{'type':718,'object':99,'key':19,'value':5}");
            Server("{'type':36,'object':99}");
            Assert.Same(sword, Filter.WorldObjects[7]);
            Assert.Equal("Fine Sword", sword.Name);
            Server("{'type':36,'object':7}");
            Assert.Empty(Filter.WorldObjects);
            Assert.Equal(new[] { 7, 7 }, processed);
            Assert.Equal(new[] { 7 }, released);
        }

        [Fact]
        public void IdentifyAddsValuesAndSpells()
        {
            Server(Sword);
            // In the identify reply, dwords become long values (key 159 is read back as
            // WieldReqAttribute) and weapVariance becomes Variance. Both spells go to Spells, but
            // only 2598, whose flags are -32768, appears in ActiveSpells.
            Server("{'type':63408,'event':201,'object':7,'flags':49,'dwords':[{'key':159,'value':44}],"
                + "'spells':[{'spell':2598,'flags':-32768},{'spell':1616,'flags':0}],'weapDamage':50,'weapVariance':0.45}");
            AetherObject sword = Filter.WorldObjects[7];
            Assert.True(sword.HasIdData);
            Assert.Equal(44, sword.Values(ALongValueKeys.WieldReqAttribute));
            Assert.Equal(0.45, sword.Values(ADoubleValueKeys.Variance));
            // The order of Spells isn't fixed by the filter's contract here, so it is sorted
            // before comparing.
            Assert.Equal(new[] { 1616, 2598 }, sword.Spells.OrderBy(x => x));
            Assert.Equal(new[] { 2598 }, sword.ActiveSpells);
        }

        [Fact]
        public void PropertyStackAndHealthUpdatesReachTheObject()
        {
            Server(Sword);
            // One update each for a long, a bool and a string property; the string key 1 replaces
            // Name.
            Server("{'type':718,'object':7,'key':19,'value':500}");
            Server("{'type':722,'object':7,'key':69,'value':true}");
            Server("{'type':726,'object':7,'key':1,'value':'Renamed'}");
            AetherObject sword = Filter.WorldObjects[7];
            Assert.Equal(500, sword.Values(ALongValueKeys.Value));
            Assert.True(sword.Values(ABoolValueKeys.CanBeSold));
            Assert.Equal("Renamed", sword.Name);
            // The stack update's own count and value become StackCount and Value, replacing the
            // long value 500 set just above.
            Server("{'type':407,'item':7,'count':60,'value':60}");
            // Health and mana arrive as fractions in separate events and are stored as given.
            Server("{'type':63408,'event':448,'object':7,'health':0.25}");
            Server("{'type':63408,'event':612,'object':7,'mana':0.5}");
            Assert.Equal(60, sword.StackCount);
            Assert.Equal(60, sword.Value);
            Assert.Equal(0.25, sword.FractionalHealth);
            Assert.Equal(0.5, sword.FractionalMana);
        }

        [Fact]
        public void IdentifiedWeaponGetsItsGearScore()
        {
            Server(Sword);
            // The value 5 under key 319 counts as the item level, and weapAttack 1.1 is scored as
            // 10 points in the breakdown below.
            Server("{'type':63408,'event':201,'object':7,'flags':49,'dwords':[{'key':159,'value':44},{'key':319,'value':5}],"
                + "'spells':[{'spell':2598,'flags':-32768}],'weapDamage':50,'weapVariance':0.45,'weapAttack':1.1}");
            // item level 5 + attack 10 + damage (50 less the spell's 2, plus 2 for the spell) - variance penalty 2
            Assert.Equal(63, Filter.WorldObjects[7].GetGearScore());
        }

        [Fact]
        public void CoordinatesComeFromDecalsWorldFilter()
        {
            Server(Sword);
            // Coordinates are read from Decal's world filter, not from any message. Latitude 12.34
            // rounds to 12.3N and the negative longitude -45.6 is shown as 45.6W.
            CoreManager.Current.WorldFilter.Add(7, 12.34, -45.6);
            Assert.Equal("12.3N, 45.6W", Filter.WorldObjects[7].Coordinates());
        }

        [Fact]
        public void PositionsFollowCreateAndMotion()
        {
            // The asserted dX of 4 and dZ of 6 show the physics velocity being copied into the
            // position record next to the landcell, x and wQuat.
            Server("{'type':63301,'object':7,'game':{},'physics':{'flags':32772,"
                + "'position':{'landcell':100,'x':1.5,'y':2,'z':3,'wQuat':1},'velocity':{'x':4,'y':5,'z':6}}}");
            PositionData created = Filter.Positions[7];
            Assert.Equal(new[] { 100f, 1.5f, 1f, 4f, 6f }, new[] { created.LandCell, created.X, created.wQuat, created.dX, created.dZ });
            // A motion update replaces the stored position. It takes the landcell, x, dx and the
            // three quaternion parts given, and zQuat, absent here, reads 0.
            Server("{'type':63304,'object':7,'position':{'landcell':200,'x':9,'y':8,'z':7,'flags':65,'dx':2,'wQuat':0.5,'xQuat':0.25,'yQuat':0.5}}");
            // Motion for the untracked id 8 must not create a position entry.
            Server("{'type':63304,'object':8,'position':{'landcell':300}}");
            PositionData moved = Filter.Positions[7];
            Assert.Equal(new[] { 200f, 9f, 2f, 0.5f, 0.25f, 0.5f, 0f }, new[] { moved.LandCell, moved.X, moved.dX, moved.wQuat, moved.xQuat, moved.yQuat, moved.zQuat });
            Assert.False(Filter.Positions.ContainsKey(8));
            // Removing the object drops its position along with its world object.
            Server("{'type':36,'object':7}");
            Assert.Empty(Filter.Positions);
        }

        [Fact]
        public void InventoryMovesAndWindowState()
        {
            var changed = new List<int>();
            Filter.InventoryChanged += (sender, id) => changed.Add(id);
            Server(Sword);
            AetherObject sword = Filter.WorldObjects[7];
            // The contents event sets Container to 50 on the known item 7 and switches WindowState
            // to Container. The unknown 99 raises nothing, since the final check expects only four
            // InventoryChanged ids, all 7.
            Server("{'type':63408,'event':406,'container':50,'itemCount':2,'items':[{'item':7},{'item':99}]}");
            Assert.Equal(50, sword.Container);
            Assert.Equal(WindowState.Container, Filter.WindowState);
            Server("{'type':63408,'event':35,'item':7,'slot':512}");
            Assert.Equal(512, sword.EquippedSlots);
            // Moving into a container clears the equipped state as well as changing Container.
            Server("{'type':63408,'event':34,'item':7,'container':60}");
            Assert.Equal(60, sword.Container);
            Assert.False(sword.Equipped);
            Server("{'type':63408,'event':35,'item':7,'slot':512}");
            // After re-equipping, this event zeroes both Container and EquippedSlots.
            Server("{'type':63408,'event':410,'item':7}");
            Assert.Equal(0, sword.Container);
            Assert.Equal(0, sword.EquippedSlots);
            // Closing object 50, the container opened above, sets WindowState back to Closed.
            Server("{'type':63408,'event':82,'object':50}");
            Assert.Equal(WindowState.Closed, Filter.WindowState);
            Assert.Equal(new[] { 7, 7, 7, 7 }, changed);
        }

        [Fact]
        public void CastsRaiseActionsAndDebuffTheTarget()
        {
            var casts = new List<Tuple<int, int>>();
            Filter.ActionCastSpell += (sender, spell, target) => casts.Add(Tuple.Create(spell, target));
            Server("{'type':63301,'object':7,'game':{'name':'Drudge','category':16,'behavior':16}}");
            // Every cast raises ActionCastSpell, including one on the untracked id 99, and the
            // untargeted action reports target 0.
            Client("{'type':63409,'action':74,'target':7,'spell':5386}");
            Client("{'type':63409,'action':74,'target':7,'spell':5338}");
            Client("{'type':63409,'action':74,'target':7,'spell':1234}");
            Client("{'type':63409,'action':74,'target':99,'spell':1234}");
            Client("{'type':63409,'action':72,'spell':1605}");
            Assert.Equal(new[] { Tuple.Create(5386, 7), Tuple.Create(5338, 7), Tuple.Create(1234, 7), Tuple.Create(1234, 99), Tuple.Create(1605, 0) }, casts);
            // Debuffs are kept only on the tracked object 7, one per cast in cast order, with
            // durations of 15, 30 and 300 seconds.
            Assert.Equal(new[] { 15d, 30d, 300d }, Filter.WorldObjects[7].DebuffSpells.Select(x => x.Duration));
        }

        [Fact]
        public void DebuffsCountDownAndExpireOnEachServerMessage()
        {
            Server("{'type':63301,'object':7,'game':{'name':'Drudge','category':16,'behavior':16}}");
            Client("{'type':63409,'action':74,'target':7,'spell':5386}");
            Client("{'type':63409,'action':74,'target':7,'spell':5338}");
            List<ObjectDebuff> debuffs = Filter.WorldObjects[7].DebuffSpells;
            // Back-dating both casts by 20 seconds puts the 15 s debuff past its end and leaves 30
            // - 20 = 10 s on the other.
            debuffs.ForEach(x => x.CastTime = DateTime.Now.AddSeconds(-20));
            // Any server message, even one that names no tracked object, makes the filter drop
            // expired debuffs.
            Server("{'type':63408,'event':82}");
            ObjectDebuff left = Assert.Single(debuffs);
            Assert.Equal(5338, left.DebuffId);
            // The range allows for the time the test itself takes to run.
            Assert.InRange(left.SecondsRemaining, 9, 10);
        }

        /// <summary>
        /// Category decides the class, but other inputs change it. Behavior 0x04000010 turns an Npc
        /// into Summoned, behavior 0x102 makes category 0x2000 a Journal but leaves 0x2001 a
        /// MeleeWeapon, and flags1 0x400000 makes 0x2000 a Scroll.
        /// </summary>
        [Theory]
        [InlineData(3, 0, 0, AObjectClass.MeleeWeapon)]
        [InlineData(2, 1, 0, AObjectClass.Container)]
        [InlineData(0x200, 9, 0, AObjectClass.Player)]
        [InlineData(0x10, 0, 0, AObjectClass.Npc)]
        [InlineData(0x10, 0x04000010, 0, AObjectClass.Summoned)]
        [InlineData(0x2000, 0x102, 0, AObjectClass.Journal)]
        [InlineData(0x2001, 0x102, 0, AObjectClass.MeleeWeapon)]
        [InlineData(0x2000, 8, 0x400000, AObjectClass.Scroll)]
        public void ObjectClassFollowsCategoryThenBehavior(int category, int behavior, int flags1, AObjectClass expected)
        {
            Server("{'type':63301,'object':7,'game':{'category':" + category + ",'behavior':" + behavior + ",'flags1':" + flags1 + "}}");
            Assert.Equal(expected, Filter.WorldObjects[7].ObjectClass);
        }

        [Fact]
        public void BaseValuesReverseItemSpellsAndForEquippedItemsTheCharactersEnchantments()
        {
            // Two character enchantments are active. The assertions show them affecting only the
            // equipped copy.
            CoreManager.Current.CharacterFilter.Enchantments.Add(new Decal.Adapter.Wrappers.EnchantmentWrapper(1605));
            CoreManager.Current.CharacterFilter.Enchantments.Add(new Decal.Adapter.Wrappers.EnchantmentWrapper(1478));
            const string identify = "'flags':21,'doubles':[{'key':29,'value':1.2},{'key':144,'value':240}],"
                + "'spells':[{'spell':2600,'flags':-32768},{'spell':3199,'flags':-32768}]}";
            Server("{'type':63301,'object':7,'game':{'category':1}}");
            Server("{'type':63408,'event':201,'object':7," + identify);
            Server("{'type':63301,'object':8,'game':{'category':1}}");
            Server("{'type':63408,'event':201,'object':8," + identify);
            // Only object 8 is equipped, so the two copies differ only in whether the character's
            // enchantments are reversed.
            Server("{'type':63408,'event':35,'item':8,'slot':1048576}");
            AetherObject carried = Filter.WorldObjects[7];
            AetherObject wielded = Filter.WorldObjects[8];
            // Reversing the item's own spells takes the carried copy from 1.2 to 1.17 and from 240
            // to 240 / 1.1. The wielded copy loses a further 0.15 on defense and ends at 160 for
            // mana conversion.
            Assert.Equal(1.17, carried.Values(ABaseValueKeys.MeleeDefenseBonus), 6);
            Assert.Equal(240 / 1.1, carried.Values(ABaseValueKeys.ManaCBonus), 6);
            Assert.Equal(1.02, wielded.Values(ABaseValueKeys.MeleeDefenseBonus), 6);
            Assert.Equal(160, wielded.Values(ABaseValueKeys.ManaCBonus), 6);
        }

        [Theory]
        // armor whose life spells can't be reversed: level / 20 + 12
        [InlineData("'category':2,'flags1':65536,'equipPossible':512", "'dwords':[{'key':28,'value':200}]", 22)]
        // a shirt scores no armor
        [InlineData("'category':2,'flags1':65536,'equipPossible':2", "'dwords':[{'key':28,'value':200}]", 0)]
        // armor with life spells loses points for each protection under 2.0; tinkered armor gains 10 less the tinks
        [InlineData("'category':2,'flags1':16842752,'equipPossible':512,'workmanship':6",
            "'dwords':[{'key':28,'value':200},{'key':36,'value':1},{'key':171,'value':4}]", -34)]
        // missile weapon: damage bonus at 0.04 a point, elemental bonus, atlatl
        [InlineData("'category':256", "'dwords':[{'key':204,'value':4},{'key':353,'value':8}],'doubles':[{'key':167772174,'value':1.2}]", 15)]
        // caster: monster modifier and mana conversion
        [InlineData("'category':32768", "'doubles':[{'key':152,'value':1.08},{'key':144,'value':0.06}]", 14)]
        public void GearScoreBranches(string game, string identify, double expected)
        {
            // Flags 5 in the identify reply are sent for every case, and each case supplies only
            // the game fields and values its branch reads.
            Server("{'type':63301,'object':7,'game':{" + game + "}}");
            Server("{'type':63408,'event':201,'object':7,'flags':5," + identify + "}");
            Assert.Equal(expected, Filter.WorldObjects[7].GetGearScore());
        }

        [Fact]
        public void ContainerWinsOnCreateAndEquipperOnUpdate()
        {
            // One game block carries both a container of 50 and an equipper of 60. Creation keeps
            // the container, and the update keeps the equipper.
            const string game = "'game':{'flags1':49152,'container':50,'equipper':60}}";
            Server("{'type':63301,'object':7," + game);
            Assert.Equal(50, Filter.WorldObjects[7].Container);
            Server("{'type':63451,'object':7," + game);
            Assert.Equal(60, Filter.WorldObjects[7].Container);
        }

        [Fact]
        public void ObjectSurvivesProtobufSaveAndLoad()
        {
            Server("{'type':63301,'object':7,'game':{'name':'Sword','category':1,'flags1':8,'value':900},'model':{'paletteCount':1,'palettes':[{'palette':4}]}}");
            Server("{'type':63408,'event':201,'object':7,'flags':21,'doubles':[{'key':29,'value':1.2}],'spells':[{'spell':2600,'flags':-32768}]}");
            var stream = new MemoryStream();
            // The object is written with protobuf-net and read back into a new instance. The
            // asserts then check that ids, names, long values, derived base values, active spells,
            // palettes and the identify flag survive.
            Serializer.Serialize(stream, Filter.WorldObjects[7]);
            // The stream must be rewound, or deserializing would start at its end.
            stream.Position = 0;
            AetherObject loaded = Serializer.Deserialize<AetherObject>(stream);
            Assert.Equal(7, loaded.Id);
            Assert.Equal("Sword", loaded.Name);
            Assert.Equal(900, loaded.Values(ALongValueKeys.Value));
            Assert.Equal(1.17, loaded.Values(ABaseValueKeys.MeleeDefenseBonus), 6);
            Assert.Equal(new[] { 2600 }, loaded.ActiveSpells);
            Assert.Equal(new[] { 4 }, loaded.Palettes);
            Assert.True(loaded.HasIdData);
        }
    }
}
