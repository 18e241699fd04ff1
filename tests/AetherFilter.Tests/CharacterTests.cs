/*
 * Tests how the filter builds and updates the character from JSON messages sent through Server and
 * Client, then checks CharacterStats. The login message gives the character its base attributes,
 * vitals, skills, enchantments and vitae. Each later message changes one part of that, and the
 * test asserts the resulting plain or effective values. Newtonsoft's reader accepts the
 * single-quoted JSON used throughout.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AetherEnums;
using ProtoBuf;
using Xunit;

namespace AetherFilter.Tests
{
    public class CharacterTests : FilterTests
    {
        // Strength 100 + 10 with a +20 and a -10 in one family, Endurance, Quickness, Coordination and
        // Self 100, Focus 50; vitae 5%; the three melee augmentations and a specialization aura of 2.
        const string Login = "{'type':63408,'event':19,'character':1000,"
            + "'properties':{'flags':17,'dwords':[{'key':300,'value':1},{'key':326,'value':1},{'key':344,'value':2}],'strings':[{'key':1,'value':'Tester'}]},"
            + "'vectors':{'flags':771,'attributeFlags':511,'strength':{'innate':100,'raised':10},'endurance':{'innate':100},"
            + "'quickness':{'innate':100},'coordination':{'innate':100},'focus':{'innate':50},'self':{'innate':100},"
            + "'health':{'raised':10,'current':50},'stamina':{'current':100},'mana':{'raised':20,'current':120},"
            + "'skillCount':4,'skills':[{'key':6,'value':{'raised':10,'state':2}},{'key':21,'value':{'state':1}},"
            + "{'key':39,'value':{'state':3}},{'key':44,'value':{'raised':5,'state':3}}],"
            + "'spellbookCount':1,'spellbook':[{'spell':1}],'enchantmentMask':6,'creatureSpellCount':2,'creatureSpells':["
            + "{'enchantment':{'spell':2,'layer':1,'family':1,'key':1,'flags':1,'value':20}},"
            + "{'enchantment':{'spell':1328,'layer':1,'family':1,'key':1,'flags':1,'value':-10}}],"
            + "'vitae':{'spell':666,'layer':1,'value':0.95}},'options':{'flags':0}}";

        /// <summary>
        /// Builds an event 706 message that adds one enchantment. The value is written with
        /// InvariantCulture, so 1.1 keeps its dot in any locale.
        /// </summary>
        static string Enchant(int spell, int layer, int family, int key, int flags, double value)
        {
            return "{'type':63408,'event':706,'enchantment':{'spell':" + spell + ",'layer':" + layer + ",'family':" + family
                + ",'key':" + key + ",'flags':" + flags + ",'value':" + value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "}}";
        }

        [Fact]
        public void LoginBuildsTheCharacterAndLaterMessagesUpdateIt()
        {
            // Seven messages are sent in this test, and six CharacterChanged events are expected.
            int changed = 0;
            Filter.CharacterChanged += sender => changed++;
            // A private update arriving before login leaves CharacterStats null.
            Server("{'type':717,'key':25,'value':100}");
            Assert.Null(Filter.CharacterStats);
            Server(Login);
            AetherStats stats = Filter.CharacterStats;
            Assert.Equal("Tester", stats.Name);
            // Strength 110 is innate 100 plus raised 10, with no enchantments counted.
            Assert.Equal(110, stats.Values(ACharAttributeKeys.Strength));
            Assert.Equal(60, stats.Values(ACharVitalKeys.Health));
            Assert.Equal(77, stats.Values(ASkillKeyValues.MeleeDefense));
            // Event 705 adds spell 2 and event 424 removes spell 1, so only 2 remains.
            Server("{'type':63408,'event':705,'spell':2}");
            Server("{'type':63408,'event':424,'spell':1}");
            Assert.Equal(new[] { 2 }, stats.SpellBook);
            Server("{'type':63408,'event':41,'count':2,'titles':[{'title':5},{'title':6}]}");
            // Title 7 is added even though the message marks it not active.
            Server("{'type':63408,'event':43,'title':7,'active':false}");
            Assert.Equal(new[] { 5, 6, 7 }, stats.Titles);
            // A client action 417 carries the fill-component options. Component 3 ends up with a
            // total of 50.
            Client("{'type':63409,'action':417,'options':{'flags':8,'fillcompsCount':1,'fillcomps':[{'component':3,'count':50}]}}");
            Assert.Equal(50, stats.FillSpellComps.Single(x => x.ComponentId == 3).Total);
            Assert.Equal(6, changed);
        }

        [Fact]
        public void PrivateUpdatesOfEachKind()
        {
            Server(Login);
            Server("{'type':717,'key':25,'value':275}");
            // 5000000000 is larger than int.MaxValue, so this checks that the quad value keeps all
            // 64 bits.
            Server("{'type':719,'key':1,'value':5000000000}");
            Server("{'type':721,'key':110,'value':true}");
            Server("{'type':729,'key':26,'value':'Monarch'}");
            // Raised goes from 10 to 20, taking melee defense from 77 to 87.
            Server("{'type':733,'key':6,'value':{'raised':20,'state':2}}");
            // Moves Healing from training state 1 to state 2. Its value goes from 0 to 67.
            Server("{'type':737,'key':21,'value':2}");
            // Focus changes from innate 50 to innate 60 plus raised 40, which is 100.
            Server("{'type':739,'key':5,'value':{'innate':60,'raised':40}}");
            // Stamina goes from 100 to 150 with raised 50. Its current value becomes 90.
            Server("{'type':743,'key':3,'value':{'raised':50,'current':90}}");
            Server("{'type':745,'key':6,'value':99}");
            AetherStats stats = Filter.CharacterStats;
            Assert.Equal(275, stats.LongVals.Single(x => x.Key == 25).Val);
            Assert.Equal(5000000000, stats.Values(AQuadValueKeys.TotalExperience));
            Assert.True(stats.Values(ABoolValueKeys.AwayFromKeyboard));
            Assert.Equal("Monarch", stats.StringVals.Single(x => x.Key == 21).Val);
            Assert.Equal(87, stats.Values(ASkillKeyValues.MeleeDefense));
            Assert.Equal(67, stats.Values(ASkillKeyValues.Healing));
            Assert.Equal(100, stats.Values(ACharAttributeKeys.Focus));
            Assert.Equal(150, stats.Values(ACharVitalKeys.Stamina));
            Assert.Equal(new[] { 90, 99 }, new[] { stats.VitalVals.Single(x => x.Key == 3).Current, stats.VitalVals.Single(x => x.Key == 5).Current });
        }

        [Fact]
        public void EffectiveAttributesTakeEachFamilysStrongestBuffAndDebuff()
        {
            Server(Login);
            AetherStats stats = Filter.CharacterStats;
            Assert.Equal(120, stats.EffectiveValues(ACharAttributeKeys.Strength));
            // Both of these are in family 2 on key 4. Coordination becomes 100 × 1.1 = 110, and
            // the weaker 1.05 is not added.
            Server(Enchant(3, 1, 2, 4, 1, 1.1));
            Server(Enchant(4, 1, 2, 4, 1, 1.05));
            Assert.Equal(110, stats.EffectiveValues(ACharAttributeKeys.Coordination));
            // Key 0 changes both attributes checked: Strength 120 + 5 − 2 = 123 and Coordination
            // 110 + 5 − 2 = 113.
            Server(Enchant(5, 1, 3, 0, 1, 5));
            Server(Enchant(12, 1, 3, 0, 1, -2));
            Assert.Equal(123, stats.EffectiveValues(ACharAttributeKeys.Strength));
            Assert.Equal(113, stats.EffectiveValues(ACharAttributeKeys.Coordination));
        }

        [Fact]
        public void EffectiveVitalsLoseVitaeUntilItIsRemoved()
        {
            Server(Login);
            AetherStats stats = Filter.CharacterStats;
            // The login's vitae value of 0.95 shows as 5.
            Assert.Equal(5, stats.Vitae);
            // Health 60 × 0.95 = 57, and Mana 120 × 0.95 = 114.
            Assert.Equal(57, stats.EffectiveValues(ACharVitalKeys.Health));
            Assert.Equal(114, stats.EffectiveValues(ACharVitalKeys.Mana));
            Server(Enchant(6, 1, 4, 1, 2, 10));
            Server(Enchant(10, 1, 4, 1, 2, -4));
            // With +10 and −4, Health is 66. With vitae still on, that gives 66 × 0.95 = 62.7,
            // which rounds to 63.
            Assert.Equal(63, stats.EffectiveValues(ACharVitalKeys.Health));
            // Event 707 removes the vitae enchantment, spell 666 layer 1. Vitae drops to 0 and
            // Health returns to the full 66.
            Server("{'type':63408,'event':707,'spell':666,'layer':1}");
            Assert.Equal(0, stats.Vitae);
            Assert.Equal(66, stats.EffectiveValues(ACharVitalKeys.Health));
        }

        [Fact]
        public void SkillsFollowTrainingAugmentationsAurasAndEnchantments()
        {
            Server(Login);
            AetherStats stats = Filter.CharacterStats;
            Assert.Equal(0, stats.Values(ASkillKeyValues.Healing));
            Assert.Equal(54, stats.Values(ASkillKeyValues.Cooking));
            Assert.Equal(89, stats.Values(ASkillKeyValues.HeavyWeapons));
            // Healing is untrained, state 1, so its plain value is 0. Its effective value is still
            // 5.
            Assert.Equal(5, stats.EffectiveValues(ASkillKeyValues.Healing));
            // 76.7 from coordination, quickness and raised, less 3 of vitae, plus 5 of Jack of All Trades
            Assert.Equal(79, stats.EffectiveValues(ASkillKeyValues.MeleeDefense));
            // A 1.1 multiplier in family 5 and a +10/−3 pair in family 6, all on key 6, take melee
            // defense from 79 to 93.
            Server(Enchant(7, 1, 5, 6, 16, 1.1));
            Server(Enchant(8, 1, 6, 6, 16, 10));
            Server(Enchant(11, 1, 6, 6, 16, -3));
            Assert.Equal(93, stats.EffectiveValues(ASkillKeyValues.MeleeDefense));
        }

        [Fact]
        public void EnchantmentsAreRemovedBySpellAndLayer()
        {
            Server(Login);
            AetherStats stats = Filter.CharacterStats;
            Server(Enchant(9, 1, 7, 2, 1, 5));
            // The same spell on two layers gives two separate enchantments.
            Server(Enchant(9, 2, 7, 2, 1, 5));
            Assert.NotEqual(stats.Enchantments.First(x => x.SpellId == 9 && x.Layer == 1), stats.Enchantments.First(x => x.SpellId == 9 && x.Layer == 2));
            // Event 711 removes only the given spell and layer.
            Server("{'type':63408,'event':711,'spell':9,'layer':1}");
            Assert.Equal(new[] { 2 }, stats.Enchantments.Where(x => x.SpellId == 9).Select(x => x.Layer));
            // Event 709 removes each listed spell and layer. What is left is vitae 666 and the
            // login's 1328.
            Server("{'type':63408,'event':709,'count':2,'enchantments':[{'spell':9,'layer':2},{'spell':2,'layer':1}]}");
            Assert.Equal(new[] { 666, 1328 }, stats.EnchantmentIds.OrderBy(x => x));
            // Event 710 clears every enchantment, vitae included. The DeepClone check shows that
            // the cleared state also survives a protobuf round trip.
            Server("{'type':63408,'event':710}");
            Assert.Empty(stats.Enchantments);
            Assert.Empty(Serializer.DeepClone(stats).EnchantmentIds);
        }

        [Fact]
        public void CharacterSurvivesProtobufSaveAndLoad()
        {
            Server(Login);
            var stream = new MemoryStream();
            Serializer.Serialize(stream, Filter.CharacterStats);
            stream.Position = 0;
            AetherStats loaded = Serializer.Deserialize<AetherStats>(stream);
            Assert.Equal(1000, loaded.Id);
            Assert.Equal("Tester", loaded.Name);
            // Strength 120 after loading means the enchantments were saved along with the base
            // values.
            Assert.Equal(120, loaded.EffectiveValues(ACharAttributeKeys.Strength));
            Assert.Equal(60, loaded.Values(ACharVitalKeys.Health));
            Assert.Equal(89, loaded.Values(ASkillKeyValues.HeavyWeapons));
            Assert.Equal(5, loaded.Vitae);
            Assert.Equal(new[] { 1 }, loaded.SpellBook);
        }

        [Fact]
        public void AwayMessageIsTextAndOtherActionsAreNot()
        {
            var texts = new List<TextEventArgs>();
            Filter.TextMessage += (sender, e) => texts.Add(e);
            // Client action 16 is the away message and is raised as text. Action 5 raises nothing.
            Client("{'type':63409,'action':16,'text':'Gone fishing'}");
            Client("{'type':63409,'action':5,'text':'Option'}");
            TextEventArgs message = Assert.Single(texts);
            Assert.Equal(ATextTypes.AFKMessage, message.AtextType);
            Assert.Equal("Gone fishing", message.Text);
        }

        [Theory]
        [InlineData("{'type':480,'text':'You say','sender':2,'senderName':'Me'}", ATextTypes.IndirectText, "You say")]
        [InlineData("{'type':699,'type':18,'text':'Grr'}", ATextTypes.CreatureChat, "Grr")]
        [InlineData("{'type':63408,'event':4,'text':'Box'}", ATextTypes.MessageBox, "Box")]
        [InlineData("{'type':63408,'event':327,'type':2048,'text':'Hi fellows'}", ATextTypes.Fellowship, "Hi fellows")]
        [InlineData("{'type':63408,'event':428,'text':'You died'}", ATextTypes.YourDeath, "You died")]
        [InlineData("{'type':63408,'event':451,'age':'3 days'}", ATextTypes.Age, "3 days")]
        [InlineData("{'type':63408,'event':650,'type':30}", ATextTypes.StatusMessage, "")]
        [InlineData("{'type':63408,'event':701,'text':'psst','type':3}", ATextTypes.Tell, "psst")]
        [InlineData("{'type':63454,'type':5}", ATextTypes.TurbineChat, "Acknowledged")]
        [InlineData("{'type':63454,'type':3,'outText':'out'}", ATextTypes.TurbineChat, "out")]
        [InlineData("{'type':63456,'text':'Server restart'}", ATextTypes.ServerMessage, "Server restart")]
        public void TextMessagesOfEachFamily(string json, ATextTypes type, string text)
        {
            var texts = new List<TextEventArgs>();
            Filter.TextMessage += (sender, e) => texts.Add(e);
            // Each case must raise exactly one TextMessage. Where the message has no text, the
            // expected text is "" or "Acknowledged".
            Server(json);
            TextEventArgs message = Assert.Single(texts);
            Assert.Equal(type, message.AtextType);
            Assert.Equal(text, message.Text);
        }
    }
}
