/*
 * Keeps one character's stat tables and computes base and effective attributes, vitals and skills
 * from them. The internal constructor parses one full description message into keyed sets. Set,
 * SpellBookAdd and SpellBookDelete then apply single update messages, and each finds an entry by
 * key and changes it in place or adds a new one. The Values and EffectiveValues overloads read
 * those sets, each through its own one-entry cache field. The effective forms also fold in
 * enchantments, the vitae penalty, and the augmentation and luminance entries held in LongVals.
 * Only the ProtoMember sets are saved and restored by protobuf-net; FillSpellComps and the caches
 * marked ProtoIgnore are rebuilt at run time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace AetherFilter
{
    /// <summary>
    /// UseProtoMembersOnly limits serialization to members tagged ProtoMember. SkipConstructor
    /// makes protobuf-net create instances without running any constructor, so a restored object
    /// gets LogTime and its sets only from the stream. The lazy getters below hand out empty sets
    /// for any collection the stream did not carry, so a restored instance can be read and updated
    /// without null checks.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class AetherStats
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        public AetherStats()
        {
            // Instances built this way start with LogTime holding DateTime.MinValue as a
            // culture-formatted string, and every set empty until it is first read.
            LogTime = DateTime.MinValue.ToString();
        }

        /// <summary>
        /// Constructor with supplied NetworkMessage
        /// </summary>
        /// <param name="e"></param>
        internal AetherStats(Decal.Adapter.NetworkMessageEventArgs e)
        {
            LogTime = DateTime.MinValue.ToString();
            // LogTime keeps the local time at which this message was parsed, formatted by the
            // current culture, so it is text rather than a DateTime.
            LogTime = DateTime.Now.ToString();
            // Id is taken from the message's character field and is saved with tag 2001.
            Id = e.Message.Value<int>("character");
            Decal.Adapter.MessageStruct properties = e.Message.Struct("properties");
            // flags is a bit mask saying which property tables the message carries. Each table
            // below is read only when its bit is set, and only the bit values 1, 2, 4, 8, 16, 64
            // and 128 are tested.
            int flags = properties.Value<int>("flags");
            if ((flags & 1) != 0)
            {
                Decal.Adapter.MessageStruct dwords = properties.Struct("dwords");
                // The loop count comes from the dwords struct itself. On a fresh instance LongVals
                // starts empty, so the lookup only finds an entry when a key repeats within this
                // same message. In that case the later value overwrites the earlier one instead of
                // adding a second entry under the same key.
                for (int i = 0; i < dwords.Count; i++)
                {
                    int key = dwords.Struct(i).Value<int>("key");
                    KeyLong iKeyLongVal = LongVals.FirstOrDefault(x => x.Key == key);
                    if (iKeyLongVal != null)
                    {
                        iKeyLongVal.Val = dwords.Struct(i).Value<long>("value");
                    }
                    else
                    {
                        LongVals.Add(new KeyLong(key, dwords.Struct(i).Value<long>("value")));
                    }
                }
            }

            // Boolean properties follow the same find-or-add rule into BoolVals, reading each
            // value as bool.
            if ((flags & 2) != 0)
            {
                Decal.Adapter.MessageStruct booleans = properties.Struct("booleans");
                for (int i = 0; i < booleans.Count; i++)
                {
                    int key = booleans.Struct(i).Value<int>("key");
                    KeyBool iKeyBoolVal = BoolVals.FirstOrDefault(x => x.Key == key);
                    if (iKeyBoolVal != null)
                    {
                        iKeyBoolVal.Val = booleans.Struct(i).Value<bool>("value");
                    }
                    else
                    {
                        BoolVals.Add(new KeyBool(key, booleans.Struct(i).Value<bool>("value")));
                    }
                }
            }

            // Double properties go into DoubleVals under their own keys, with the same find-or-add
            // rule.
            if ((flags & 4) != 0)
            {
                Decal.Adapter.MessageStruct doubles = properties.Struct("doubles");
                for (int i = 0; i < doubles.Count; i++)
                {
                    int key = doubles.Struct(i).Value<int>("key");
                    KeyDouble iKeyVal = DoubleVals.FirstOrDefault(x => x.Key == key);
                    if (iKeyVal != null)
                    {
                        iKeyVal.Val = doubles.Struct(i).Value<double>("value");
                    }
                    else
                    {                        
                        DoubleVals.Add(new KeyDouble(key, doubles.Struct(i).Value<double>("value")));
                    }
                }
            }

            // Link entries are not stored under their own keys. Keys 2 and 3 both go to the long
            // entry 218103810, key 26 goes to string entry 21, and keys 32 and 25 go to string
            // entry 35. Any other link key is dropped. Set applies the same mapping for message
            // type 0x2D9, so the two places must stay in step.
            if ((flags & 8) != 0)
            {
                Decal.Adapter.MessageStruct links = properties.Struct("links");
                for (int i = 0; i < links.Count; i++)
                {
                    int key = links.Struct(i).Value<int>("key");
                    // Keys 2 and 3 share one target, so if both appear, the one listed later in
                    // the message is the value kept.
                    if (key == 2 || key == 3)
                    {
                        KeyLong iKeyLongVal = LongVals.FirstOrDefault(x => x.Key == 218103810);
                        if (iKeyLongVal != null)
                        {
                            iKeyLongVal.Val = links.Struct(i).Value<long>("value");
                        }
                        else
                        {
                            LongVals.Add(new KeyLong(218103810, links.Struct(i).Value<long>("value")));
                        }
                    }
                    if (key == 26)
                    {
                        KeyString iKeyStringVal = StringVals.FirstOrDefault(x => x.Key == 21);
                        if (iKeyStringVal != null)
                        {
                            iKeyStringVal.Val = links.Struct(i).Value<string>("value");
                        }
                        else
                        {
                            StringVals.Add(new KeyString(21, links.Struct(i).Value<string>("value")));
                        }
                    }

                    if (key == 32 || key == 25)
                    {
                        KeyString iKeyStringVal = StringVals.FirstOrDefault(x => x.Key == 35);
                        if (iKeyStringVal != null)
                        {
                            iKeyStringVal.Val = links.Struct(i).Value<string>("value");
                        }
                        else
                        {
                            StringVals.Add(new KeyString(35, links.Struct(i).Value<string>("value")));
                        }                        
                    }
                }
            }

            // Strings are read after links, so a strings entry whose key is 21 or 35 overwrites
            // the value the links table just stored under that key.
            if ((flags & 16) != 0)
            {
                Decal.Adapter.MessageStruct strings = properties.Struct("strings");
                for (int i = 0; i < strings.Count; i++)
                {
                    int key = strings.Struct(i).Value<int>("key");
                    KeyString iKeyVal = StringVals.FirstOrDefault(x => x.Key == key);
                    if (iKeyVal != null)
                    {
                        iKeyVal.Val = strings.Struct(i).Value<string>("value");
                    }
                    else
                    {
                        StringVals.Add(new KeyString(key, strings.Struct(i).Value<string>("value")));
                    }
                }
            }

            // Resource values are read as int and kept in ResourceVals, separate from LongVals, so
            // the long lookups never see them.
            if ((flags & 64) != 0)
            {
                Decal.Adapter.MessageStruct resources = properties.Struct("resources");
                for (int i = 0; i < resources.Count; i++)
                {
                    int key = resources.Struct(i).Value<int>("key");
                    KeyResource iKeyVal = ResourceVals.FirstOrDefault(x => x.Key == key);
                    if (iKeyVal != null)
                    {
                        iKeyVal.Val = resources.Struct(i).Value<int>("value");
                    }
                    else
                    {
                        ResourceVals.Add(new KeyResource(key, resources.Struct(i).Value<int>("value")));
                    }                    
                }
            }

            // 64-bit values go into QuadVals, a set separate from LongVals, even though both hold
            // long values.
            if ((flags & 128) != 0)
            {
                Decal.Adapter.MessageStruct qwords = properties.Struct("qwords");
                for (int i = 0; i < qwords.Count; i++)
                {
                    int key = qwords.Struct(i).Value<int>("key");
                    KeyQuad iKeyVal = QuadVals.FirstOrDefault(x => x.Key == key);
                    if (iKeyVal != null)
                    {
                        iKeyVal.Val = qwords.Struct(i).Value<long>("value");
                    }
                    else
                    {
                        QuadVals.Add(new KeyQuad(key, qwords.Struct(i).Value<long>("value")));
                    }
                }
            }

            // The vectors struct is read whatever the property flags were. Its own flags select
            // the attribute, skill, spellbook and enchantment sections.
            Decal.Adapter.MessageStruct vectors = e.Message.Struct("vectors");
            int vectorFlags = vectors.Value<int>("flags");
            if ((vectorFlags & 1) != 0)
            {
                // attributeFlags bits 1 to 32 select the six attributes, stored under keys 1 to 6
                // in the order strength, endurance, quickness, coordination, focus, self. Bits 64,
                // 128 and 256 select health, stamina and mana, which are stored as vitals under
                // keys 1, 3 and 5.
                int attributeFlags = vectors.Value<int>("attributeFlags");
                if ((attributeFlags & 1) != 0)
                {
                    Decal.Adapter.MessageStruct attributeStruct = vectors.Struct("strength");
                    // Each attribute is updated through Update with raised, innate and xp when it
                    // is already present, or created with the same three values. The attribute
                    // methods below sum innate and raised.
                    CharKeyAttribute iValAttribute = AttributeVals.FirstOrDefault(x => x.Key == 1);
                    if (iValAttribute != null)
                    {
                        iValAttribute.Update(attributeStruct.Value<int>("raised"), attributeStruct.Value<int>("innate"), attributeStruct.Value<long>("xp"));
                    }
                    else
                    {
                        AttributeVals.Add(new CharKeyAttribute(1, attributeStruct.Value<int>("raised"), attributeStruct.Value<int>("innate"), attributeStruct.Value<long>("xp")));
                    }
                }

                if ((attributeFlags & 2) != 0)
                {
                    Decal.Adapter.MessageStruct attributeStruct = vectors.Struct("endurance");
                    CharKeyAttribute iValAttribute = AttributeVals.FirstOrDefault(x => x.Key == 2);
                    if (iValAttribute != null)
                    {
                        iValAttribute.Update(attributeStruct.Value<int>("raised"), attributeStruct.Value<int>("innate"), attributeStruct.Value<long>("xp"));
                    }
                    else
                    {
                        AttributeVals.Add(new CharKeyAttribute(2, attributeStruct.Value<int>("raised"), attributeStruct.Value<int>("innate"), attributeStruct.Value<long>("xp")));
                    }
                }

                if ((attributeFlags & 4) != 0)
                {
                    Decal.Adapter.MessageStruct attributeStruct = vectors.Struct("quickness");
                    CharKeyAttribute iValAttribute = AttributeVals.FirstOrDefault(x => x.Key == 3);
                    if (iValAttribute != null)
                    {
                        iValAttribute.Update(attributeStruct.Value<int>("raised"), attributeStruct.Value<int>("innate"), attributeStruct.Value<long>("xp"));
                    }
                    else
                    {
                        AttributeVals.Add(new CharKeyAttribute(3, attributeStruct.Value<int>("raised"), attributeStruct.Value<int>("innate"), attributeStruct.Value<long>("xp")));
                    }
                }

                if ((attributeFlags & 8) != 0)
                {
                    Decal.Adapter.MessageStruct attributeStruct = vectors.Struct("coordination");
                    CharKeyAttribute iValAttribute = AttributeVals.FirstOrDefault(x => x.Key == 4);
                    if (iValAttribute != null)
                    {
                        iValAttribute.Update(attributeStruct.Value<int>("raised"), attributeStruct.Value<int>("innate"), attributeStruct.Value<long>("xp"));
                    }
                    else
                    {
                        AttributeVals.Add(new CharKeyAttribute(4, attributeStruct.Value<int>("raised"), attributeStruct.Value<int>("innate"), attributeStruct.Value<long>("xp")));
                    }
                }

                if ((attributeFlags & 16) != 0)
                {
                    Decal.Adapter.MessageStruct attributeStruct = vectors.Struct("focus");
                    CharKeyAttribute iValAttribute = AttributeVals.FirstOrDefault(x => x.Key == 5);
                    if (iValAttribute != null)
                    {
                        iValAttribute.Update(attributeStruct.Value<int>("raised"), attributeStruct.Value<int>("innate"), attributeStruct.Value<long>("xp"));
                    }
                    else
                    {
                        AttributeVals.Add(new CharKeyAttribute(5, attributeStruct.Value<int>("raised"), attributeStruct.Value<int>("innate"), attributeStruct.Value<long>("xp")));
                    }
                }

                if ((attributeFlags & 32) != 0)
                {
                    Decal.Adapter.MessageStruct attributeStruct = vectors.Struct("self");
                    CharKeyAttribute iValAttribute = AttributeVals.FirstOrDefault(x => x.Key == 6);
                    if (iValAttribute != null)
                    {
                        iValAttribute.Update(attributeStruct.Value<int>("raised"), attributeStruct.Value<int>("innate"), attributeStruct.Value<long>("xp"));
                    }
                    else
                    {
                        AttributeVals.Add(new CharKeyAttribute(6, attributeStruct.Value<int>("raised"), attributeStruct.Value<int>("innate"), attributeStruct.Value<long>("xp")));
                    }
                }

                if ((attributeFlags & 64) != 0)
                {
                    Decal.Adapter.MessageStruct attributeStruct = vectors.Struct("health");
                    // Vitals use the odd keys 1, 3 and 5, the same keys Set writes for vital
                    // updates. Update is given raised and xp, and UpdateCurrent is given current,
                    // so both calls are needed to copy the whole record.
                    CharKeyVital iValAttribute = VitalVals.FirstOrDefault(x => x.Key == 1);
                    if (iValAttribute != null)
                    {
                        iValAttribute.Update(attributeStruct.Value<int>("raised"), attributeStruct.Value<long>("xp"));
                        iValAttribute.UpdateCurrent(attributeStruct.Value<int>("current"));
                    }
                    else
                    {
                        // A new vital is built from key, raised and xp only, so current has to be
                        // passed through UpdateCurrent before the object is added to the set.
                        iValAttribute = new CharKeyVital(1, attributeStruct.Value<int>("raised"), attributeStruct.Value<long>("xp"));
                        iValAttribute.UpdateCurrent(attributeStruct.Value<int>("current"));
                        VitalVals.Add(iValAttribute);
                    }
                }

                if ((attributeFlags & 128) != 0)
                {
                    Decal.Adapter.MessageStruct attributeStruct = vectors.Struct("stamina");
                    CharKeyVital iValAttribute = VitalVals.FirstOrDefault(x => x.Key == 3);
                    if (iValAttribute != null)
                    {
                        iValAttribute.Update(attributeStruct.Value<int>("raised"), attributeStruct.Value<long>("xp"));
                        iValAttribute.UpdateCurrent(attributeStruct.Value<int>("current"));
                    }
                    else
                    {
                        iValAttribute = new CharKeyVital(3, attributeStruct.Value<int>("raised"), attributeStruct.Value<long>("xp"));
                        iValAttribute.UpdateCurrent(attributeStruct.Value<int>("current"));
                        VitalVals.Add(iValAttribute);
                    }
                }

                if ((attributeFlags & 256) != 0)
                {
                    Decal.Adapter.MessageStruct attributeStruct = vectors.Struct("mana");
                    CharKeyVital iValAttribute = VitalVals.FirstOrDefault(x => x.Key == 5);
                    if (iValAttribute != null)
                    {
                        iValAttribute.Update(attributeStruct.Value<int>("raised"), attributeStruct.Value<long>("xp"));
                        iValAttribute.UpdateCurrent(attributeStruct.Value<int>("current"));
                    }
                    else
                    {
                        iValAttribute = new CharKeyVital(5, attributeStruct.Value<int>("raised"), attributeStruct.Value<long>("xp"));
                        iValAttribute.UpdateCurrent(attributeStruct.Value<int>("current"));
                        VitalVals.Add(iValAttribute);
                    }
                }
            }

            // The loop runs skillCount times rather than skills.Count, so the count field and the
            // list must agree. Each list entry holds a key and a nested value struct with raised,
            // state, xp, bonus and diff.
            if ((vectorFlags & 2) != 0)
            {
                int skillCount = vectors.Value<int>("skillCount");
                Decal.Adapter.MessageStruct skills = vectors.Struct("skills");
                for (int i = 0; i < skillCount; i++)
                {
                    int key = skills.Struct(i).Value<int>("key");
                    CharKeySkill iKeyDouble = SkillVals.FirstOrDefault(x => x.Key == key);
                    Decal.Adapter.MessageStruct skillStruct = skills.Struct(i).Struct("value");
                    if (iKeyDouble != null)
                    {
                        iKeyDouble.Update(skillStruct.Value<int>("raised"), skillStruct.Value<int>("state"), skillStruct.Value<long>("xp"),
                            skillStruct.Value<int>("bonus"), skillStruct.Value<int>("diff"));
                    }
                    else
                    {
                        SkillVals.Add(new CharKeySkill(key, skillStruct.Value<int>("raised"), skillStruct.Value<int>("state"), skillStruct.Value<long>("xp"),
                            skillStruct.Value<int>("bonus"), skillStruct.Value<int>("diff")));
                    }                    
                }
            }

            // SpellBook is a set of ids, so a spell id listed twice is stored once.
            if ((vectorFlags & 256) != 0)
            {
                int spellbookCount = vectors.Value<int>("spellbookCount");
                Decal.Adapter.MessageStruct spellbook = vectors.Struct("spellbook");
                for (int i = 0; i < spellbookCount; i++)
                {
                    SpellBook.Add(spellbook.Struct(i).Value<int>("spell"));
                }
            }

            // enchantmentMask bit 1 reads the life spell list, bit 2 the creature spell list, and
            // bit 4 a single vitae struct. All three feed the same Enchantments set, which the
            // effective-value methods and the Vitae property search on every call.
            if ((vectorFlags & 512) != 0)
            {
                int enchantmentMask = vectors.Value<int>("enchantmentMask");
                if ((enchantmentMask & 1) != 0)
                {
                    int count = vectors.Value<int>("lifeSpellCount");
                    Decal.Adapter.MessageStruct spells = vectors.Struct("lifeSpells");
                    for (int i = 0; i < count; i++)
                    {
                        Enchantments.Add(new Enchantment(spells.Struct(i).Struct("enchantment")));
                    }
                }

                if ((enchantmentMask & 2) != 0)
                {
                    int count = vectors.Value<int>("creatureSpellCount");
                    Decal.Adapter.MessageStruct spells = vectors.Struct("creatureSpells");
                    for (int i = 0; i < count; i++)
                    {
                        Enchantments.Add(new Enchantment(spells.Struct(i).Struct("enchantment")));
                    }
                }

                if ((enchantmentMask & 4) != 0)
                {
                    // The vitae struct is turned into an Enchantment directly rather than through
                    // a list. The Vitae property later looks among Enchantments for spell id 666.
                    Enchantments.Add(new Enchantment(vectors.Struct("vitae")));
                }
            }

            // The options struct is read on every parse, but only its bit 8 section, the fill
            // component list, is used here.
            Decal.Adapter.MessageStruct options = e.Message.Struct("options");
            int optionFlags = options.Value<int>("flags");
            if ((optionFlags & 8) != 0) //FillSpellComponents
            {
                int count = options.Value<int>("fillcompsCount");
                Decal.Adapter.MessageStruct fillcomps = options.Struct("fillcomps");
                for (int i = 0; i < count; i++)
                {
                    // Components are simply added here. Set's 0x1A1 handler removes an existing
                    // ComponentId first, so that later messages replace counts instead of adding
                    // more entries.
                    FillSpellComps.Add(new SpellComp(fillcomps.Struct(i).Value<int>("component"), fillcomps.Struct(i).Value<int>("count")));
                }
            }
        }

        /// <summary>
        /// Applies one incremental update message to the tables, choosing the handler by
        /// e.Message.Type. Most handlers follow the constructor's rule: find the entry by key and
        /// change it in place, otherwise add a new one. Because entries change in place, the
        /// entries cached by the Values overloads show the new values without being refreshed.
        /// Message types not listed reach the default branch and change nothing.
        /// </summary>
        internal void Set(Decal.Adapter.NetworkMessageEventArgs e)
        {
            switch (e.Message.Type)
            {
                // A single int property update goes into LongVals, the same set that the
                // constructor's dwords table fills.
                case 0x2CD://PrivateUpdateInt
                    //Network.NetworkMessage,InboundMessageDataKVPString(name : action, value : 717),InboundMessageDataKVPString(name : key, value : 52),InboundMessageDataKVPString(name : object, value : 1879048209),InboundMessageDataKVPString(name : value, value : 0)
                    int keyLong = e.Message.Value<int>("key");
                    KeyLong iKeyLongVal = LongVals.FirstOrDefault(x => x.Key == keyLong);
                    if (iKeyLongVal != null)
                    {
                        iKeyLongVal.Val = e.Message.Value<long>("value");
                    }
                    else
                    {
                        LongVals.Add(new KeyLong(keyLong, e.Message.Value<long>("value")));
                    }
                    break;
                // A single 64-bit update goes into QuadVals, so it is visible to
                // Values(AQuadValueKeys) and not to Values(ALongValueKeys).
                case 0x2CF://PrivateUpdateInt64
                    //Network.NetworkMessage,InboundMessageDataKVPString(name : action, value : 719),InboundMessageDataKVPString(name : key, value : 13),InboundMessageDataKVPString(name : object, value : 1879048209),InboundMessageDataKVPString(name : value, value : 0)
                    int keyQuad = e.Message.Value<int>("key");
                    KeyQuad iKeyQuadVal = QuadVals.FirstOrDefault(x => x.Key == keyQuad);
                    if (iKeyQuadVal != null)
                    {
                        iKeyQuadVal.Val = e.Message.Value<long>("value");
                    }
                    else
                    {
                        QuadVals.Add(new KeyQuad(keyQuad, e.Message.Value<long>("value")));
                    }
                    break;
                // A boolean update replaces the stored flag or adds it. A missing key later reads
                // as false.
                case 0x2D1://PrivateUpdateBool
                    //Network.NetworkMessage,InboundMessageDataKVPString(name : action, value : 721),InboundMessageDataKVPString(name : key, value : 165),InboundMessageDataKVPString(name : object, value : 1879048209),InboundMessageDataKVPString(name : value, value : true)

                    int keyBool = e.Message.Value<int>("key");
                    KeyBool iKeyBoolVal = BoolVals.FirstOrDefault(x => x.Key == keyBool);
                    if (iKeyBoolVal != null)
                    {
                        iKeyBoolVal.Val = e.Message.Value<bool>("value");
                    }
                    else
                    {
                        BoolVals.Add(new KeyBool(keyBool, e.Message.Value<bool>("value")));
                    }
                    break;
                // A full skill record arrives in a nested value struct and is applied with the
                // same five fields the constructor uses.
                case 0x2DD://PrivateUpdateSkill
                    //Network.NetworkMessage,InboundMessageDataKVPString(name : action, value : 733),InboundMessageDataKVPString(name : key, value : 2),InboundMessageDataKVPString(name : object, value : 1879048209)
                    int keyStruct = e.Message.Value<int>("key");
                    Decal.Adapter.MessageStruct valStruct = e.Message.Struct("value");
                    CharKeySkill iKeySkillVal = SkillVals.FirstOrDefault(x => x.Key == keyStruct);
                    if (iKeySkillVal != null)
                    {
                        iKeySkillVal.Update(valStruct.Value<int>("raised"), valStruct.Value<int>("state"), valStruct.Value<long>("xp"),
                            valStruct.Value<int>("bonus"), valStruct.Value<int>("diff"));
                    }
                    else
                    {
                        SkillVals.Add(new CharKeySkill(keyStruct, valStruct.Value<int>("raised"), valStruct.Value<int>("state"), valStruct.Value<long>("xp"),
                            valStruct.Value<int>("bonus"), valStruct.Value<int>("diff")));
                    }
                    break;
                // Only the state changes here. If the skill is unknown, a key-only CharKeySkill is
                // created so that the state is not lost. Its other fields keep whatever that
                // constructor gives them until a full skill update arrives.
                case 0x2E1://Skill state
                    int keySkillState = e.Message.Value<int>("key");
                    CharKeySkill iKeySkillState = SkillVals.FirstOrDefault(x => x.Key == keySkillState);
                    if (iKeySkillState != null)
                    {
                        iKeySkillState.UpdateState(e.Message.Value<int>("value"));
                    }
                    else
                    {
                        iKeySkillState = new CharKeySkill(keySkillState);
                        iKeySkillState.UpdateState(e.Message.Value<int>("value"));
                        SkillVals.Add(iKeySkillState);
                    }
                    break;
                case 0x2E3://PrivateUpdateAttribute
                    //Network.NetworkMessage,InboundMessageDataKVPString(name : action, value : 739),InboundMessageDataKVPString(name : key, value : 8),InboundMessageDataKVPString(name : object, value : 1879048209),InboundMessageDataKVPString(name : value, value : 10)
                    int keyAttribute1 = e.Message.Value<int>("key");
                    // The new values are read from the nested value struct, not from the message's
                    // top level.
                    Decal.Adapter.MessageStruct attributeStruct1 = e.Message.Struct("value");
                    CharKeyAttribute iValAttribute1 = AttributeVals.FirstOrDefault(x => x.Key == keyAttribute1);
                    // If the attribute is missing, a key-only entry is added and then found again,
                    // so one set of assignments below serves both new and existing attributes.
                    if (iValAttribute1 == null)
                    {
                        AttributeVals.Add(new CharKeyAttribute(keyAttribute1));
                        iValAttribute1 = AttributeVals.First(x => x.Key == keyAttribute1);
                    }

                    iValAttribute1.Raised = attributeStruct1.Value<int>("raised");
                    iValAttribute1.Innate = attributeStruct1.Value<int>("innate");
                    iValAttribute1.XP = attributeStruct1.Value<long>("xp");
                    break;
                case 0x2E7://PrivateUpdateAttribute2nd
                    //Network.NetworkMessage,InboundMessageDataKVPString(name : action, value : 743),InboundMessageDataKVPString(name : key, value : 4),InboundMessageDataKVPString(name : object, value : 1879048209)

                    int key = 0;
                    // Only keys 1, 3 and 5 pass through, and they keep their own numbers as the
                    // stored vital keys. Any other key leaves key at 0, and the return then leaves
                    // Set with nothing changed.
                    switch (e.Message.Value<int>("key"))
                    {
                        case 1:
                            key = 1;//Health
                            break;
                        case 3:
                            key = 3;//Stamina
                            break;
                        case 5:
                            key = 5;//Mana
                            break;
                    }

                    if (key == 0)
                    {
                        return;
                    }                    

                    Decal.Adapter.MessageStruct valVital = e.Message.Struct("value");
                    CharKeyVital iValVital = VitalVals.FirstOrDefault(x => x.Key == key);
                    if (iValVital != null)
                    {
                        // The three-argument Update here takes raised, xp and current together. A
                        // new vital instead gets current through UpdateCurrent after construction.
                        iValVital.Update(valVital.Value<int>("raised"), valVital.Value<long>("xp"), valVital.Value<int>("current"));
                    }
                    else
                    {
                        iValVital = new CharKeyVital(key, valVital.Value<int>("raised"), valVital.Value<long>("xp"));
                        iValVital.UpdateCurrent(valVital.Value<int>("current"));
                        VitalVals.Add(iValVital);
                    }
                    break;
                case 0x2E9://PrivateUpdateVital
                    //Network.NetworkMessage,InboundMessageDataKVPString(name : action, value : 745),InboundMessageDataKVPString(name : key, value : 6),InboundMessageDataKVPString(name : object, value : 1879048209),InboundMessageDataKVPString(name : value, value : 999)
                    key = 0;

                    // key was declared in the previous case section, and C# switch sections share
                    // one scope, so it is reused here and reset to 0 first. This message numbers
                    // vitals 2, 4 and 6, which map to the stored keys 1, 3 and 5. For example, key
                    // 4 updates the entry under key 3. Unmapped keys return early.
                    switch (e.Message.Value<int>("key"))
                    {
                        case 2:
                            key = 1;//Health
                            break;
                        case 4:
                            key = 3;//Stamina
                            break;
                        case 6:
                            key = 5;//Mana
                            break;
                    }

                    if (key == 0)
                    {
                        return;
                    }

                    CharKeyVital iValVital2 = VitalVals.FirstOrDefault(x => x.Key == key);
                    if (iValVital2 != null)
                    {
                        iValVital2.UpdateCurrent(e.Message.Value<int>("value"));
                    }
                    else
                    {
                        // Only the current value is known here. An unknown vital is created from
                        // its key alone, and raised and xp stay at that constructor's values until
                        // a full vital update arrives.
                        iValVital2 = new CharKeyVital(key);
                        iValVital2.UpdateCurrent(e.Message.Value<int>("value"));
                        VitalVals.Add(iValVital2);
                    }
                    break;
                // Game events carry a second code in their event field. Only the title and
                // enchantment events below change state.
                case 0xF7B0: //GameEvent
                    switch (e.Message.Value<int>("event"))
                    {
                        case 41://PlayerDescription
                            // count is read from the message on every pass, and each title id is
                            // added to a set, so ids already present are not stored twice.
                            for (int i = 0; i < e.Message.Value<int>("count"); i++)
                            {
                                Titles.Add(e.Message.Struct("titles").Struct(i).Value<int>("title"));
                            }
                            break;
                        case 43://Titles
                            // A title is added only when the message's active field is false and
                            // the id is not yet in Titles. Nothing is removed for either value of
                            // active.
                            if (e.Message.Value<bool>("active") == false)
                            {
                                if (Titles.Any(x => x == e.Message.Value<int>("title")) == false)
                                {
                                    Titles.Add(e.Message.Value<int>("title"));
                                }
                            }
                            break;
                        case 706://AddEnchantment
                            // Enchantments added here show up on the next call to EffectiveValues
                            // or Vitae, since neither keeps a cached result built from
                            // enchantments.
                            Enchantments.Add(new Enchantment(e.Message.Struct("enchantment")));
                            break;
                        case 707://RemoveEnchantment
                        case 711://EnchantmentPurged
                            // Removes every enchantment whose SpellId and Layer both match the
                            // message. The same spell on another layer stays.
                            Enchantments.RemoveWhere(x => x.SpellId == e.Message.Value<int>("spell") && x.Layer == e.Message.Value<int>("layer"));
                            break;
                        case 709://RemoveMultipleEnchantment
                        case 712://MultipleEnchantmentsPurged
                            // For each listed spell and layer pair the same removal runs. Pairs
                            // that match nothing remove nothing.
                            for (int i = 0; i < e.Message.Value<int>("count"); i++)
                            {
                                Enchantments.RemoveWhere(x => x.SpellId == e.Message.Struct("enchantments").Struct(i).Value<int>("spell") && x.Layer == e.Message.Struct("enchantments").Struct(i).Value<int>("layer"));
                            }
                            break;
                        case 710://EnchantmentsPurged
                            // Clears every enchantment, including vitae.
                            Enchantments.Clear();
                            break;
                        default:
                            break;
                    }
                    break;
                // Single link updates use the constructor's links mapping. Keys 2 or 3 go to long
                // key 218103810, 26 to string key 21, and 32 or 25 to string key 35. Other keys
                // change nothing.
                case 0x2D9:
                    if (e.Message.Value<int>("key") == 2 || e.Message.Value<int>("key") == 3)
                    {
                        KeyLong iKeyLong = LongVals.FirstOrDefault(x => x.Key == 218103810);
                        if (iKeyLong != null)
                        {
                            iKeyLong.Val = e.Message.Value<long>("value");
                        }
                        else
                        {
                            LongVals.Add(new KeyLong(218103810, e.Message.Value<long>("value")));
                        }
                    }
                    if (e.Message.Value<int>("key") == 26)
                    {
                        KeyString iKeyString = StringVals.FirstOrDefault(x => x.Key == 21);
                        if (iKeyString != null)
                        {
                            iKeyString.Val = e.Message.Value<string>("value");
                        }
                        else
                        {
                            StringVals.Add(new KeyString(21, e.Message.Value<string>("value"))); 
                        }                        
                    }
                    if (e.Message.Value<int>("key") == 32 || e.Message.Value<int>("key") == 25)
                    {
                        KeyString iKeyString = StringVals.FirstOrDefault(x => x.Key == 35);
                        if (iKeyString != null)
                        {
                            iKeyString.Val = e.Message.Value<string>("value");
                        }
                        else
                        {
                            StringVals.Add(new KeyString(35, e.Message.Value<string>("value")));
                        }                        
                    }
                    break;
                case 0xF7B1:
                    //Network.NetworkMessage,InboundMessageDataKVPString(name : object, value : 91751),InboundMessageDataKVPString(name : action, value : 417)
                    int action = e.Message.Value<int>("action");
                    // Only action 0x1A1 is handled. Its options struct uses the same bit 8 fill
                    // component section as the constructor's options.
                    switch (action)
                    {
                        case 0x1A1://SetAppraiseInfo
                            Decal.Adapter.MessageStruct mixturesStruct = e.Message.Struct("options");
                            int optionFlags = mixturesStruct.Value<int>("flags");
                            if ((optionFlags & 8) != 0) //FillSpellComponents
                            {
                                int count = mixturesStruct.Value<int>("fillcompsCount");
                                Decal.Adapter.MessageStruct fillcompsStruct = mixturesStruct.Struct("fillcomps");
                                for (int i = 0; i < count; i++)
                                {
                                    // The old entry for this component is removed before the new
                                    // one is added, so each ComponentId keeps a single current
                                    // count. For example, a stored count of 10 followed by a
                                    // message count of 25 leaves only 25.
                                    FillSpellComps.RemoveWhere(x => x.ComponentId == fillcompsStruct.Struct(i).Value<int>("component"));
                                    FillSpellComps.Add(new SpellComp(fillcompsStruct.Struct(i).Value<int>("component"), fillcompsStruct.Struct(i).Value<int>("count")));
                                }
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }            
        }

        /// <summary>
        /// Remove a spell from the character
        /// </summary>
        /// <param name="e"></param>
        internal void SpellBookDelete(Decal.Adapter.NetworkMessageEventArgs e)
        {
            // Removes the id in the message's spell field. An id not in SpellBook leaves the set
            // unchanged.
            SpellBook.RemoveWhere(x => x == e.Message.Value<int>("spell"));
            
        }

        internal void SpellBookAdd(Decal.Adapter.NetworkMessageEventArgs e)
        {
            // Adding an id that is already present does nothing, because SpellBook is a HashSet.
            SpellBook.Add(e.Message.Value<int>("spell"));
        }

        /// <summary>
        /// The tags from 2000 upward identify each saved member in the protobuf stream. Renumbering
        /// one would stop earlier saved data from loading into that member.
        /// </summary>
        [ProtoMember(2000)]
        public string LogTime { get; set; }
        [ProtoMember(2001)]
        public int Id { get; set; }
        [ProtoMember(2002)]
        public HashSet<CharKeyVital> VitalVals
        {
            // The set is created on first read. This also covers instances restored with
            // SkipConstructor whose stream had no vitals.
            get { return _VitalVals ?? (_VitalVals = new HashSet<CharKeyVital>()); }
            set { _VitalVals = value; }
        }

        /// <summary>
        /// Returns the Character Vital of the base Vital Key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int Values(AetherEnums.ACharVitalKeys key)
        {
            // The cache holds the last vital read by this overload, and a call with another key
            // scans VitalVals again. A missing vital returns 0 before any attribute lookup.
            if (_LastBaseVital == null || _LastBaseVital.Key != (int)key)
            {
                _LastBaseVital = VitalVals.FirstOrDefault(x => x.Key == (int)key);
            }

            if (_LastBaseVital == null)
            {
                return 0;
            }

            // The result is an attribute part plus Raised, rounded. For example, effective
            // Endurance 101 with Raised 50 gives Health 50.5 + 50 = 100.5, which Math.Round's
            // default to-even rule takes to 100. No enchantment or vitae enters this value.
            double attributeVal = 0;
            double effectiveVal = 0;
            switch (key)
            {
                case AetherEnums.ACharVitalKeys.Health:
                    attributeVal = EffectiveValues(AetherEnums.ACharAttributeKeys.Endurance) / 2d;
                    break;
                case AetherEnums.ACharVitalKeys.Stamina:
                    attributeVal = EffectiveValues(AetherEnums.ACharAttributeKeys.Endurance);
                    break;
                case AetherEnums.ACharVitalKeys.Mana:
                    attributeVal = EffectiveValues(AetherEnums.ACharAttributeKeys.Self);
                    break;
            }
            // For a key outside the three cases the attribute part stays 0, so only Raised is
            // returned.
            attributeVal += _LastBaseVital.Raised;

            return (int) Math.Round(attributeVal, 0);
        }

        /// <summary>
        /// Returns the Effective Vital Value of the Character
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int EffectiveValues(AetherEnums.ACharVitalKeys key)
        {
            // This overload keeps its own cache, _LastVital. The attribute lookups it makes go
            // through _LastAttribute, so they cannot replace the vital it is working on.
            if (_LastVital == null || _LastVital.Key != (int)key)
            {
                _LastVital = VitalVals.FirstOrDefault(x => x.Key == (int)key);
            }

            if (_LastVital == null)
            {
                return 0;
            }

            // attributeVal becomes the unenchanted maximum: half of effective Endurance for
            // Health, full Endurance for Stamina, Self for Mana, plus Raised. effectiveVal starts
            // from it and gathers every change below.
            double attributeVal = 0;
            double effectiveVal = 0;
            switch (key)
            {
                case AetherEnums.ACharVitalKeys.Health:
                    attributeVal = EffectiveValues(AetherEnums.ACharAttributeKeys.Endurance) / 2d;
                    break;
                case AetherEnums.ACharVitalKeys.Stamina:
                    attributeVal = EffectiveValues(AetherEnums.ACharAttributeKeys.Endurance);
                    break;
                case AetherEnums.ACharVitalKeys.Mana:
                    attributeVal = EffectiveValues(AetherEnums.ACharAttributeKeys.Self);
                    break;
            }
            attributeVal += _LastVital.Raised;
            effectiveVal = attributeVal;
            // Vitae is a whole percentage, so this subtracts that share of the unenchanted value,
            // truncated. For example, attributeVal 200 with Vitae 5 removes Truncate(10.0) = 10,
            // and 205 removes Truncate(10.25) = 10.
            effectiveVal -= Math.Truncate(attributeVal * Vitae * 0.01);

            //Enchantments
            List<Enchantment> bonusEnchantments = Enchantments.Where(x => x.Key == (int)key && (x.Flags & 2) != 0).ToList();

            // Only enchantments whose Key equals this vital key and whose Flags include the bit
            // value 2 count. They are grouped by Family, and within a family only the largest and
            // the smallest values are applied, so two spells of one family never both add.
            foreach (int Family in bonusEnchantments.Select(x => x.Family).Distinct())
            {
                List<Enchantment> familyMembers = bonusEnchantments.Where(x => x.Family == Family).OrderByDescending(x => x.Value).ToList();
                // A value with a fractional part is treated as a multiplier of the unenchanted
                // value, and a whole value as a flat addition. With attributeVal 200, a top value
                // of 1.1 adds 200 × 0.1 = 20, while a top value of 25 adds 25.
                if (familyMembers.First().Value > 0)
                {
                    #region Positive
                    //multiplicative
                    if ((int)familyMembers.First().Value != familyMembers.First().Value)
                    {
                        effectiveVal += attributeVal * (familyMembers.First().Value - 1);
                    }
                    else
                    {
                        effectiveVal += (int)familyMembers.First().Value;
                    }
                    #endregion
                }
                // The smallest value is applied only when it is negative. A whole negative value
                // is added as it is, so -10 lowers the result by 10. A family with both a positive
                // and a negative member gets both adjustments, and an all-zero family changes
                // nothing.
                if (familyMembers.Last().Value < 0)
                {
                    #region Negative
                    if ((int)familyMembers.Last().Value != familyMembers.Last().Value)
                    {
                        effectiveVal += attributeVal * (familyMembers.Last().Value - 1);
                    }
                    else
                    {
                        effectiveVal += familyMembers.Last().Value;
                    }
                    #endregion
                }
            }
           
            // Rounding happens once at the end, after the vitae loss and all enchantments have
            // been applied.
            return (int) Math.Round(effectiveVal, 0);
        }

        /// <summary>
        /// Returns the base Attribute Value of the Character
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int Values(AetherEnums.ACharAttributeKeys key)
        {
            // The base attribute is Innate plus Raised, with no enchantments. For example, Innate
            // 60 and Raised 40 give 100. A missing attribute gives 0. The base skill overload
            // calls this for every attribute share it uses.
            if (_LastBaseAttribute == null || _LastBaseAttribute.Key != (int)key)
            {
                _LastBaseAttribute = AttributeVals.FirstOrDefault(x => x.Key == (int)key);
            }

            if (_LastBaseAttribute == null)
            {
                return 0;
            }

            double attributeVal = _LastBaseAttribute.Innate + _LastBaseAttribute.Raised;

            return (int) Math.Round(attributeVal, 0);
        }

        /// <summary>
        /// Returns the Effective Attribute Value of the Character
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int EffectiveValues(AetherEnums.ACharAttributeKeys key)
        {
            // This overload keeps its own cache, _LastAttribute. The effective vital and skill
            // overloads call it repeatedly with different keys, so it is rescanned whenever the
            // key changes.
            if (_LastAttribute == null || _LastAttribute.Key != (int)key)
            {
                _LastAttribute = AttributeVals.FirstOrDefault(x => x.Key == (int)key);
            }

            if (_LastAttribute == null)
            {
                return 0;
            }

            // attributeVal stays fixed as the base for multiplicative enchantments while
            // effectiveVal gathers changes, so multipliers do not compound. For example, 1.2 and
            // 1.1 from different families on base 100 give 100 + 20 + 10 = 130, not 132.
            double attributeVal = _LastAttribute.Innate + _LastAttribute.Raised;
            double effectiveVal = _LastAttribute.Innate + _LastAttribute.Raised;

            //Enchantments on this attribute
            List<Enchantment> bonusEnchantments = Enchantments.Where(x => x.Key == (int)key && (x.Flags & 1) != 0).ToList();

            // Enchantments tied to this attribute key with the Flags bit value 1 are grouped by
            // Family, and within each family only the largest positive and the smallest negative
            // value apply, as in the vital calculation.
            foreach (int Family in bonusEnchantments.Select(x => x.Family).Distinct())
            {
                List<Enchantment> familyMembers = bonusEnchantments.Where(x => x.Family == Family).OrderByDescending(x => x.Value).ToList();
                if (familyMembers.First().Value > 0)
                {
                    #region Positive
                    //multiplicative
                    if ((int)familyMembers.First().Value != familyMembers.First().Value)
                    {
                        effectiveVal += attributeVal * (familyMembers.First().Value - 1);
                    }
                    else
                    {
                        effectiveVal += (int)familyMembers.First().Value;
                    }
                    #endregion
                }
                if (familyMembers.Last().Value < 0)
                {
                    #region Negative
                    if ((int)familyMembers.Last().Value != familyMembers.Last().Value)
                    {
                        effectiveVal += attributeVal * (familyMembers.Last().Value - 1);
                    }
                    else
                    {
                        effectiveVal += familyMembers.Last().Value;
                    }
                    #endregion
                }
            }

            //Enchantments on all attributes
            List<Enchantment> allAttributeEnchantments = Enchantments.Where(x => x.Key == 0 && (x.Flags & 1) != 0).ToList();

            // Entries with Key 0 and the Flags bit value 1 apply to every attribute. They are
            // grouped apart from the per-attribute entries, so a family found in both lists is
            // applied once from each.
            foreach (int Family in allAttributeEnchantments.Select(x => x.Family).Distinct())
            {
                List<Enchantment> familyMembers = allAttributeEnchantments.Where(x => x.Family == Family).OrderByDescending(x => x.Value).ToList();
                if (familyMembers.First().Value > 0)
                {
                    #region Positive
                    //multiplicative
                    if ((int)familyMembers.First().Value != familyMembers.First().Value)
                    {
                        effectiveVal += attributeVal * (familyMembers.First().Value - 1);
                    }
                    else
                    {
                        effectiveVal += (int)familyMembers.First().Value;
                    }
                    #endregion
                }
                if (familyMembers.Last().Value < 0)
                {
                    #region Negative
                    if ((int)familyMembers.Last().Value != familyMembers.Last().Value)
                    {
                        effectiveVal += attributeVal * (familyMembers.Last().Value - 1);
                    }
                    else
                    {
                        effectiveVal += familyMembers.Last().Value;
                    }
                    #endregion
                }
            }

            // The result is rounded once, after both enchantment passes, so fractional multiplier
            // gains are not lost between passes.
            return (int) Math.Round(effectiveVal, 0);
        }

        [ProtoMember(2006)]
        public HashSet<KeyBool> BoolVals
        {
            // Created on first read, like the other set properties, so callers and Set never see
            // null.
            get { return _BoolVals ?? (_BoolVals = new HashSet<KeyBool>()); }
            set { _BoolVals = value; }
        }

        /// <summary>
        /// Returns false when the key is absent. A miss leaves _LastBool null, so the next call
        /// scans BoolVals again.
        /// </summary>
        public bool Values(AetherEnums.ABoolValueKeys key)
        {
            if (_LastBool != null && _LastBool.Key == (int)key)
            {
                return _LastBool.Val;
            }
            _LastBool = BoolVals.FirstOrDefault(x => x.Key == (int) key);
            return _LastBool != null && _LastBool.Val;
        }

        [ProtoMember(2007)]
        public HashSet<KeyLong> LongVals
        {
            // LongVals also holds the augmentation, luminance, link-derived and spell count
            // entries read by the overloads and properties further down.
            get { return _LongVals ?? (_LongVals = new HashSet<KeyLong>()); }
            set { _LongVals = value; }
        }

        /// <summary>
        /// Returns 0 for an absent key, so callers cannot tell a stored 0 from a missing entry.
        /// </summary>
        public long Values(AetherEnums.ALongValueKeys key)
        {
            if(_LastLong != null && _LastLong.Key == (int)key)
            {
                return _LastLong.Val;
            }
            _LastLong = LongVals.FirstOrDefault(x => x.Key == (int) key);
            if (_LastLong != null)
            {
                return _LastLong.Val;
            }
            return 0;
        }

        [ProtoMember(2008)]
        public HashSet<KeyDouble> DoubleVals
        {
            get { return _DoubleVals ?? (_DoubleVals = new HashSet<KeyDouble>()); }
            set { _DoubleVals = value; }
        }

        /// <summary>
        /// Same cached lookup as the long overload, returning 0 when the key is absent.
        /// </summary>
        public double Values(AetherEnums.ADoubleValueKeys key)
        {
            if (_LastDouble != null && _LastDouble.Key == (int)key)
            {
                return _LastDouble.Val;
            }
            _LastDouble = DoubleVals.FirstOrDefault(x => x.Key == (int) key);
            if (_LastDouble != null)
            {
                return _LastDouble.Val;
            }
            return 0;
        }

        [ProtoMember(2009)]
        public HashSet<KeyString> StringVals
        {
            get { return _StringVals ?? (_StringVals = new HashSet<KeyString>()); }
            set { _StringVals = value; }
        }

        /// <summary>
        /// Returns string.Empty for an absent key, so callers never get null from a missing entry.
        /// </summary>
        public string Values(AetherEnums.AStringValueKeys key)
        {
            if (_LastString != null && _LastString.Key == (int)key)
            {
                return _LastString.Val;
            }
            _LastString = StringVals.FirstOrDefault(x => x.Key == (int) key);
            if (_LastString != null)
            {
                return _LastString.Val;
            }
            return string.Empty;
        }

        [ProtoMember(2010)]
        public HashSet<KeyQuad> QuadVals
        {
            get { return _QuadVals ?? (_QuadVals = new HashSet<KeyQuad>()); }
            set { _QuadVals = value; }
        }

        /// <summary>
        /// Reads QuadVals, which only the qwords table and the 64-bit update message fill.
        /// </summary>
        public long Values(AetherEnums.AQuadValueKeys key)
        {
            if (_LastQuad != null && _LastQuad.Key == (int)key)
            {
                return _LastQuad.Val;
            }
            _LastQuad = QuadVals.FirstOrDefault(x => x.Key == (int) key);
            if (_LastQuad != null)
            {
                return _LastQuad.Val;
            }
            return 0;
        }

        [ProtoMember(2011)]
        public HashSet<KeyResource> ResourceVals
        {
            // Filled by the constructor's resources table with int values.
            get { return _ResourceVals ?? (_ResourceVals = new HashSet<KeyResource>()); }
            set { _ResourceVals = value; }
        }

        [ProtoMember(2014)]
        public HashSet<CharKeyAttribute> AttributeVals
        {
            // Attributes are stored under keys 1 to 6, matching the order in which the constructor
            // reads them.
            get { return _AttributeVals ?? (_AttributeVals = new HashSet<CharKeyAttribute>()); }
            set { _AttributeVals = value; }
        }

        [ProtoMember(2015)]
        public HashSet<CharKeySkill> SkillVals
        {
            // Skills are stored under the keys the message uses, and the skill overloads look them
            // up through the ASkillKeyValues integer value.
            get { return _SkillVals ?? (_SkillVals = new HashSet<CharKeySkill>()); }
            set { _SkillVals = value; }
        }

        /// <summary>
        /// Augmentations are read from LongVals under the enum's integer value, with their own
        /// cache so they do not displace _LastLong. An absent entry gives 0, which the skill
        /// methods treat as off.
        /// </summary>
        public long Values(AetherEnums.AAugmentations key)
        {
            if (_LastAug != null && _LastAug.Key == (int)key)
            {
                return _LastAug.Val;
            }
            _LastAug = LongVals.FirstOrDefault(x => x.Key == (int)key);
            if (_LastAug != null)
            {
                return _LastAug.Val;
            }
            return 0;
        }

        /// <summary>
        /// Luminance values also come from LongVals with their own cache. The skill methods add the
        /// stored amount itself, not a fixed bonus.
        /// </summary>
        public long Values(AetherEnums.ALuminance key)
        {
            if (_LastLumi != null && _LastLumi.Key == (int)key)
            {
                return _LastLumi.Val;
            }
            _LastLumi = LongVals.FirstOrDefault(x => x.Key == (int) key);
            if (_LastLumi != null)
            {
                return _LastLumi.Val;
            }
            return 0;
        }

        [ProtoMember(2016)]
        public HashSet<int> SpellBook
        {
            // The constructor, SpellBookAdd and SpellBookDelete are what change this set.
            get { return _SpellBook ?? (_SpellBook = new HashSet<int>()); }
            set { _SpellBook = value; }
        }




        [ProtoMember(2018)]
        public HashSet<int> Titles
        {
            // Titles is filled by the game event handlers in Set. Being a set, it keeps each id
            // once.
            get { return _Titles ?? (_Titles = new HashSet<int>()); }
            set { _Titles = value; }
        }

        [ProtoMember(2019)]
        public HashSet<Enchantment> Enchantments
        {
            // Enchantments is searched again by Vitae, EnchantmentIds and the effective-value
            // methods on every call, so changes made by Set show up right away.
            get { return _Enchantments ?? (_Enchantments = new HashSet<Enchantment>()); }
            set { _Enchantments = value; }
        }

        /// <summary>
        /// Not saved. A restored instance has an empty set until a constructor parse or a 0x1A1
        /// action message fills it.
        /// </summary>
        [ProtoIgnore]
        public HashSet<SpellComp> FillSpellComps
        {
            get { return _FillSpellComponents ?? (_FillSpellComponents = new HashSet<SpellComp>()); }
            set { _FillSpellComponents = value; }
        }       

        [ProtoIgnore]
        private HashSet<int> _EnchantmentHash
        {
            get
            {
                // Builds a new set on each read, so changes to it do not affect Enchantments.
                return new HashSet<int>(Enchantments.Select(x => x.SpellId));
            }
        }

        /// <summary>
        /// Gives the distinct spell ids. A spell active on several layers appears once.
        /// </summary>
        [ProtoIgnore]
        public HashSet<int> EnchantmentIds
        {
            get
            {
                return _EnchantmentHash;
            }
        }

        /// <summary>
        /// Let's us know how much to subtract from certain stats, Vitae is always negative
        /// </summary>
        [ProtoIgnore]
        public double Vitae
        {
           // Vitae is (1 − Value) as a whole percentage. An entry with Value 0.95 gives 5, and 0.9
           // gives 10. Math.Abs keeps the result non-negative even when Value is above 1. With no
           // such entry it is 0, so the subtractions in EffectiveValues remove nothing.
           get{
               // Looked up on each read, so adding or removing spell 666 shows at once.
               _Vitae = Enchantments.FirstOrDefault(x => x.SpellId == 666);
               if (_Vitae == null)
               {
                   return 0;
               }
               return Math.Abs(Math.Round((1.0 - _Vitae.Value) * 100));
           }
        }

        /// <summary>
        /// Holds the entry found by the most recent Vitae read. Each read overwrites it.
        /// </summary>
        [ProtoIgnore]
        private Enchantment _Vitae;

        /// <summary>
        /// Character Name
        /// </summary>
        [ProtoIgnore]
        public string Name
        {
            get
            {
                // Once found, the KeyString is kept, and later reads return its current Val
                // because string updates change that object in place. While no entry with key 1
                // exists, each read scans again and returns string.Empty.
                if (_Name == null)
                {
                    _Name = StringVals.FirstOrDefault(x => x.Key == 1);
                }

                if (_Name == null)
                {
                    return string.Empty;
                }

                return _Name.Val;
            }
        }
        [ProtoIgnore]
        private KeyString _Name;

        /// <summary>
        /// Character Spell Count
        /// </summary>
        [ProtoIgnore]
        public int ActiveSpellCount
        {
            get
            {
                // Looks up the long entry with key 218103848 and keeps it once found. Its value is
                // cast to int, and 0 is returned while it is absent.
                if (_ActiveSpellCount == null)
                {
                    _ActiveSpellCount = LongVals.FirstOrDefault(x => x.Key == 218103848);
                }

                if (_ActiveSpellCount == null)
                {
                    return 0;
                }

                return (int)_ActiveSpellCount.Val;
            }
        }
        [ProtoIgnore]
        private KeyLong _ActiveSpellCount;

        /// <summary>
        /// Returns an Effective Skill Value
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int Values(AetherEnums.ASkillKeyValues key)
        {
            // The base skill is an attribute share chosen per skill from base attributes, plus
            // Raised and Bonus, plus flat augmentation and luminance amounts. No enchantment,
            // vitae or JackOfAllTrades bonus enters it. Attribute lookups use their own cache, so
            // _LastBaseSkill stays on this skill throughout.
            if (_LastBaseSkill == null || _LastBaseSkill.Key != (int)key)
            {
                _LastBaseSkill = SkillVals.FirstOrDefault(x => x.Key == (int) key);
            }

            if (_LastBaseSkill == null)
            {
                return 0;
            }

            double attributeVal = 0;
            double skillVal = 0;
            // A skill key not named in the switch gets no attribute share and no augmentation
            // amount. For MeleeDefense with base Coordination 100 and Quickness 200, the share is
            // (100 + 200) / 3 = 100, and Raised 50 plus Bonus 10 make 160.
            switch (key)
            {
                case AetherEnums.ASkillKeyValues.Healing:
                case AetherEnums.ASkillKeyValues.Fletching:
                case AetherEnums.ASkillKeyValues.Alchemy:
                case AetherEnums.ASkillKeyValues.Cooking:
                    // For these four skills, state 1 removes both the attribute share and the
                    // AuraOfTheCraftsman amount, leaving Raised, Bonus and the later auras.
                    if (_LastBaseSkill.State != 1)
                    {
                        attributeVal += (Values(AetherEnums.ACharAttributeKeys.Coordination) + (double)Values(AetherEnums.ACharAttributeKeys.Focus)) / 3;
                        //Craftmen Aura.
                        if (Values(AetherEnums.ALuminance.AuraOfTheCraftsman) != 0)
                        {
                            // The stored luminance value is added as it is. A stored 3 adds 3 to
                            // skillVal, outside the attribute part.
                            skillVal += Values(AetherEnums.ALuminance.AuraOfTheCraftsman);
                        }
                    }
                    break;
                case AetherEnums.ASkillKeyValues.Lockpick:
                    if (_LastBaseSkill.State != 1)
                    {
                        attributeVal += (Values(AetherEnums.ACharAttributeKeys.Coordination) + (double)Values(AetherEnums.ACharAttributeKeys.Focus)) / 3;
                    }
                    break;
                // The tinkering skills add their attribute share and the craftsman amount whatever
                // the state is. Here Focus and Coordination are averaged: 120 and 100 give 110.
                case AetherEnums.ASkillKeyValues.ItemTinkering:
                    attributeVal += ((double) Values(AetherEnums.ACharAttributeKeys.Focus) +
                                     (double) Values(AetherEnums.ACharAttributeKeys.Coordination))/2;
                    //Craftmen Aura.
                    if (Values(AetherEnums.ALuminance.AuraOfTheCraftsman) != 0)
                    {
                        skillVal += Values(AetherEnums.ALuminance.AuraOfTheCraftsman);
                    }
                    break;
                case AetherEnums.ASkillKeyValues.ArcaneLore:
                    attributeVal += (double) Values(AetherEnums.ACharAttributeKeys.Focus)/3;
                    break;
                case AetherEnums.ASkillKeyValues.ArmorTinkering:
                    attributeVal += ((double)Values(AetherEnums.ACharAttributeKeys.Focus) +
                                     (double)Values(AetherEnums.ACharAttributeKeys.Endurance)) / 2;
                    //Craftmen Aura.
                    if (Values(AetherEnums.ALuminance.AuraOfTheCraftsman) != 0)
                    {
                        skillVal += Values(AetherEnums.ALuminance.AuraOfTheCraftsman);
                    }
                    break;
                case AetherEnums.ASkillKeyValues.CreatureEnchantment:
                case AetherEnums.ASkillKeyValues.ItemEnchantment:
                case AetherEnums.ASkillKeyValues.LifeMagic:
                case AetherEnums.ASkillKeyValues.WarMagic:
                case AetherEnums.ASkillKeyValues.VoidMagic:
                    // The attribute share depends on state, but the 10 for MasterOfTheFiveFoldPath
                    // is added whenever that augmentation value is nonzero, even in state 1.
                    if (_LastBaseSkill.State != 1)
                    {
                        attributeVal += ((double) Values(AetherEnums.ACharAttributeKeys.Focus) +
                                         (double) Values(AetherEnums.ACharAttributeKeys.Self))/4;
                    }

                    //Master of Fivefold Path is +10 skill to all magics.
                    if (Values(AetherEnums.AAugmentations.MasterOfTheFiveFoldPath) != 0)
                    {
                        skillVal += 10;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.DirtyFighting:
                    if (_LastBaseSkill.State != 1)
                    {
                        attributeVal += ((double) Values(AetherEnums.ACharAttributeKeys.Strength) +
                                         (double) Values(AetherEnums.ACharAttributeKeys.Coordination))/3;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.TwoHandedCombat:
                case AetherEnums.ASkillKeyValues.HeavyWeapons:
                case AetherEnums.ASkillKeyValues.LightWeapons:
                    attributeVal += ((double) Values(AetherEnums.ACharAttributeKeys.Strength) +
                                     (double) Values(AetherEnums.ACharAttributeKeys.Coordination))/3;
                    //Melee skills +10
                    if (Values(AetherEnums.AAugmentations.MasterOfTheSteelCircle) != 0)
                    {
                        skillVal += 10;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.DualWield:
                    // Dual wield uses two thirds of Coordination alone. Coordination 150 gives
                    // 100.
                    attributeVal += (((double)Values(AetherEnums.ACharAttributeKeys.Coordination) * 2) / 3);
                    break;
                case AetherEnums.ASkillKeyValues.FinesseWeapons:
                    attributeVal += ((double) Values(AetherEnums.ACharAttributeKeys.Coordination) +
                                     (double) Values(AetherEnums.ACharAttributeKeys.Quickness))/3;
                    //Melee skills +10
                    if (Values(AetherEnums.AAugmentations.MasterOfTheSteelCircle) != 0)
                    {
                        skillVal += 10;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.MeleeDefense:
                    attributeVal += ((double) Values(AetherEnums.ACharAttributeKeys.Coordination) +
                                     (double) Values(AetherEnums.ACharAttributeKeys.Quickness))/3;
                    break;
                case AetherEnums.ASkillKeyValues.Jump:
                case AetherEnums.ASkillKeyValues.Shield:
                    attributeVal += ((double) Values(AetherEnums.ACharAttributeKeys.Strength) +
                                     (double) Values(AetherEnums.ACharAttributeKeys.Coordination))/2;
                    break;
                case AetherEnums.ASkillKeyValues.MagicDefense:
                    // Magic defense uses a seventh of Focus plus Self. Focus 140 and Self 140 give
                    // 40.
                    attributeVal += ((double) Values(AetherEnums.ACharAttributeKeys.Focus) +
                                     (double) Values(AetherEnums.ACharAttributeKeys.Self))/7;
                    break;
                case AetherEnums.ASkillKeyValues.MagicItemTinkering:
                    attributeVal += Values(AetherEnums.ACharAttributeKeys.Focus);
                    //Craftmen Aura.
                    if (Values(AetherEnums.ALuminance.AuraOfTheCraftsman) != 0)
                    {
                        skillVal += Values(AetherEnums.ALuminance.AuraOfTheCraftsman);
                    }
                    break;
                case AetherEnums.ASkillKeyValues.ManaConversion:
                    if (_LastBaseSkill.State != 1)
                    {
                        attributeVal += ((double) Values(AetherEnums.ACharAttributeKeys.Focus) +
                                         (double) Values(AetherEnums.ACharAttributeKeys.Self))/6;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.MissileDefense:
                    attributeVal += ((double) Values(AetherEnums.ACharAttributeKeys.Quickness) +
                                     (double) Values(AetherEnums.ACharAttributeKeys.Coordination))/5;
                    break;
                case AetherEnums.ASkillKeyValues.MissileWeapons:
                    attributeVal += (double) Values(AetherEnums.ACharAttributeKeys.Coordination)/2;
                    // The 10 for MasterOfTheFocusedEyed lands in skillVal, not in attributeVal.
                    if (Values(AetherEnums.AAugmentations.MasterOfTheFocusedEyed) != 0)
                    {
                        skillVal += 10;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.Recklessness:
                    if (_LastBaseSkill.State != 1)
                    {
                        attributeVal += ((double) Values(AetherEnums.ACharAttributeKeys.Strength) +
                                         (double) Values(AetherEnums.ACharAttributeKeys.Quickness))/3;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.Run:
                    attributeVal += (double)Values(AetherEnums.ACharAttributeKeys.Quickness);
                    break;
                case AetherEnums.ASkillKeyValues.SneakAttack:
                    if (_LastBaseSkill.State != 1)
                    {
                        attributeVal += ((double) Values(AetherEnums.ACharAttributeKeys.Quickness) +
                                         (double) Values(AetherEnums.ACharAttributeKeys.Coordination))/3;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.Summoning:
                    if (_LastBaseSkill.State != 1)
                    {
                        attributeVal += ((double) Values(AetherEnums.ACharAttributeKeys.Endurance) +
                                         (double) Values(AetherEnums.ACharAttributeKeys.Self))/3;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.WeaponTinkering:
                    attributeVal += ((double)Values(AetherEnums.ACharAttributeKeys.Focus) +
                                     (double)Values(AetherEnums.ACharAttributeKeys.Strength)) / 2;
                    //Craftmen Aura.
                    if (Values(AetherEnums.ALuminance.AuraOfTheCraftsman) != 0)
                    {
                        skillVal += Values(AetherEnums.ALuminance.AuraOfTheCraftsman);
                    }
                    break;
            }
            // Raised and Bonus are added for every skill, so a state-1 skill still reports them.
            attributeVal += _LastBaseSkill.Raised;
            attributeVal += _LastBaseSkill.Bonus;

            // skillVal now holds the flat augmentation or luminance amounts plus attributeVal. The
            // auras below add on top.
            skillVal += attributeVal;
            //The World Aura
            if (Values(AetherEnums.ALuminance.AuraOfTheWorld) != 0)
            {
                skillVal += Values(AetherEnums.ALuminance.AuraOfTheWorld);
            }

            //Specialized Skill Aura
            if (_LastBaseSkill.State == 3) //Specialized
            {
                // The specialization aura counts twice and only for state 3. A stored 4 adds 8.
                if (Values(AetherEnums.ALuminance.AuraOfSpecialization) != 0)
                {
                    skillVal += Values(AetherEnums.ALuminance.AuraOfSpecialization)*2;
                }
            }           

            // A single rounding at the end. Fractions from the divided attribute shares survive
            // until here, so 100.4 becomes 100 and 100.6 becomes 101.
            return (int)Math.Round(skillVal, 0);
        }

        /// <summary>
        /// Returns the Effective Skill of the Character
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int EffectiveValues(AetherEnums.ASkillKeyValues key)
        {
            // Uses the same per-skill shares as the base overload but with effective attributes,
            // then adds enchantments, the vitae loss, JackOfAllTrades and the auras. _LastSkill is
            // kept apart from _LastBaseSkill, and the attribute overloads it calls use their own
            // caches, so nested calls cannot change _LastSkill partway through.
            if (_LastSkill == null || _LastSkill.Key != (int)key)
            {
                _LastSkill = SkillVals.FirstOrDefault(x => x.Key == (int)key);
            }

            if (_LastSkill == null)
            {
                return 0;
            }

            // attributeVal gathers the share, Raised and Bonus, and serves as the base for
            // multiplicative enchantments and for vitae. skillVal collects everything else.
            double attributeVal = 0;
            double skillVal = 0;
            switch (key)
            {
                case AetherEnums.ASkillKeyValues.Healing:
                case AetherEnums.ASkillKeyValues.Fletching:
                case AetherEnums.ASkillKeyValues.Alchemy:
                case AetherEnums.ASkillKeyValues.Cooking:
                    if (_LastSkill.State != 1) //Untrained
                    {
                        // For Alchemy in any state other than 1, effective Coordination 150 and
                        // Focus 120 give (150 + 120) / 3 = 90 before Raised and Bonus.
                        attributeVal += (EffectiveValues(AetherEnums.ACharAttributeKeys.Coordination) +
                                       (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Focus)) / 3;
                        //Craftmen Aura.
                        if (Values(AetherEnums.ALuminance.AuraOfTheCraftsman) != 0)
                        {
                            skillVal += Values(AetherEnums.ALuminance.AuraOfTheCraftsman);
                        }
                    }
                    break;
                case AetherEnums.ASkillKeyValues.Lockpick:
                    if (_LastSkill.State != 1) //Untrained
                    {
                        attributeVal += (EffectiveValues(AetherEnums.ACharAttributeKeys.Coordination) +
                                         (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Focus)) / 3;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.ItemTinkering:
                    attributeVal += ((double)EffectiveValues(AetherEnums.ACharAttributeKeys.Focus) +
                                     (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Coordination)) / 2;
                    //Craftmen Aura.
                    if (Values(AetherEnums.ALuminance.AuraOfTheCraftsman) != 0)
                    {
                        skillVal += Values(AetherEnums.ALuminance.AuraOfTheCraftsman);
                    }
                    break;
                case AetherEnums.ASkillKeyValues.ArcaneLore:
                    attributeVal += (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Focus) / 3;
                    break;
                case AetherEnums.ASkillKeyValues.ArmorTinkering:
                    attributeVal += ((double)EffectiveValues(AetherEnums.ACharAttributeKeys.Focus) +
                                     (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Endurance)) / 2;
                    //Craftmen Aura.
                    if (Values(AetherEnums.ALuminance.AuraOfTheCraftsman) != 0)
                    {
                        skillVal += Values(AetherEnums.ALuminance.AuraOfTheCraftsman);
                    }
                    break;
                case AetherEnums.ASkillKeyValues.CreatureEnchantment:
                case AetherEnums.ASkillKeyValues.ItemEnchantment:
                case AetherEnums.ASkillKeyValues.LifeMagic:
                case AetherEnums.ASkillKeyValues.WarMagic:
                case AetherEnums.ASkillKeyValues.VoidMagic:
                    if (_LastSkill.State != 1) //Untrained
                    {
                        attributeVal += ((double)EffectiveValues(AetherEnums.ACharAttributeKeys.Focus) +
                                         (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Self)) / 4;
                    }

                    //Master of Fivefold Path is +10 skill to all magics.
                    if (Values(AetherEnums.AAugmentations.MasterOfTheFiveFoldPath) != 0)
                    {
                        skillVal += 10;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.DirtyFighting:
                    if (_LastSkill.State != 1) //Untrained
                    {
                        attributeVal += ((double)EffectiveValues(AetherEnums.ACharAttributeKeys.Strength) +
                                         (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Coordination)) / 3;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.TwoHandedCombat:
                case AetherEnums.ASkillKeyValues.HeavyWeapons:
                case AetherEnums.ASkillKeyValues.LightWeapons:
                    attributeVal += ((double)EffectiveValues(AetherEnums.ACharAttributeKeys.Strength) +
                                     (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Coordination)) / 3;
                    //Melee skills +10
                    if (Values(AetherEnums.AAugmentations.MasterOfTheSteelCircle) != 0)
                    {
                        skillVal += 10;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.DualWield:
                    // As in the base overload, dual wield takes two thirds of Coordination, now
                    // effective Coordination.
                    attributeVal += (((double)EffectiveValues(AetherEnums.ACharAttributeKeys.Coordination) * 2) / 3);
                    break;
                case AetherEnums.ASkillKeyValues.FinesseWeapons:
                    attributeVal += ((double)EffectiveValues(AetherEnums.ACharAttributeKeys.Coordination) +
                                     (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Quickness)) / 3;
                    //Melee skills +10
                    if (Values(AetherEnums.AAugmentations.MasterOfTheSteelCircle) != 0)
                    {
                        skillVal += 10;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.MeleeDefense:
                    attributeVal += ((double)EffectiveValues(AetherEnums.ACharAttributeKeys.Coordination) +
                                     (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Quickness)) / 3;
                    break;
                case AetherEnums.ASkillKeyValues.Jump:
                case AetherEnums.ASkillKeyValues.Shield:
                    attributeVal += ((double)EffectiveValues(AetherEnums.ACharAttributeKeys.Strength) +
                                     (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Coordination)) / 2;
                    break;
                case AetherEnums.ASkillKeyValues.MagicDefense:
                    attributeVal += ((double)EffectiveValues(AetherEnums.ACharAttributeKeys.Focus) +
                                     (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Self)) / 7;
                    break;
                case AetherEnums.ASkillKeyValues.MagicItemTinkering:
                    attributeVal += EffectiveValues(AetherEnums.ACharAttributeKeys.Focus);
                    //Craftmen Aura.
                    if (Values(AetherEnums.ALuminance.AuraOfTheCraftsman) != 0)
                    {
                        skillVal += Values(AetherEnums.ALuminance.AuraOfTheCraftsman);
                    }
                    break;
                case AetherEnums.ASkillKeyValues.ManaConversion:
                    if (_LastSkill.State != 1) //Untrained
                    {
                        attributeVal += ((double)EffectiveValues(AetherEnums.ACharAttributeKeys.Focus) +
                                         (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Self)) / 6;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.MissileDefense:
                    attributeVal += ((double)EffectiveValues(AetherEnums.ACharAttributeKeys.Quickness) +
                                     (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Coordination)) / 5;
                    break;
                case AetherEnums.ASkillKeyValues.MissileWeapons:
                    attributeVal += (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Coordination) / 2;
                    if (Values(AetherEnums.AAugmentations.MasterOfTheFocusedEyed) != 0)
                    {
                        skillVal += 10;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.Recklessness:
                    if (_LastSkill.State != 1) //Untrained
                    {
                        attributeVal += ((double)EffectiveValues(AetherEnums.ACharAttributeKeys.Strength) +
                                         (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Quickness)) / 3;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.Run:
                    attributeVal += (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Quickness);
                    break;
                case AetherEnums.ASkillKeyValues.SneakAttack:
                    if (_LastSkill.State != 1) //Untrained
                    {
                        attributeVal += ((double)EffectiveValues(AetherEnums.ACharAttributeKeys.Quickness) +
                                         (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Coordination)) / 3;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.Summoning:
                    if (_LastSkill.State != 1) //Untrained
                    {
                        attributeVal += ((double)EffectiveValues(AetherEnums.ACharAttributeKeys.Endurance) +
                                         (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Self)) / 3;
                    }
                    break;
                case AetherEnums.ASkillKeyValues.WeaponTinkering:
                    attributeVal += ((double)EffectiveValues(AetherEnums.ACharAttributeKeys.Focus) +
                                     (double)EffectiveValues(AetherEnums.ACharAttributeKeys.Strength)) / 2;
                    //Craftmen Aura.
                    if (Values(AetherEnums.ALuminance.AuraOfTheCraftsman) != 0)
                    {
                        skillVal += Values(AetherEnums.ALuminance.AuraOfTheCraftsman);
                    }
                    break;
            }
            // The attribute part is complete after these two additions, so the enchantment and
            // vitae steps below scale a value that already includes Raised and Bonus.
            attributeVal += _LastSkill.Raised;
            attributeVal += _LastSkill.Bonus;

            // Flat augmentation and craftsman amounts already in skillVal are kept out of
            // attributeVal, so multipliers and vitae do not scale them.
            skillVal += attributeVal;
            
            //Enchantments
            List<Enchantment> bonusEnchantments = Enchantments.Where(x => x.Key == (int)key && (x.Flags & 16) != 0).ToList();
            // Skill enchantments match on the skill key and the Flags bit value 16, and are
            // grouped by Family with the same largest and smallest rule as attributes.
            foreach (int Family in bonusEnchantments.Select(x => x.Family).Distinct())
            {
                List<Enchantment> familyMembers = bonusEnchantments.Where(x => x.Family == Family).OrderByDescending(x => x.Value).ToList();
                // With attributeVal 300, a top family value of 1.05 adds 300 × 0.05 = 15, while a
                // top value of 20 adds 20.
                if (familyMembers.First().Value > 0)
                {
                    #region Positive
                    //multiplicative
                    if ((int)familyMembers.First().Value != familyMembers.First().Value)
                    {
                        skillVal += attributeVal * (familyMembers.First().Value - 1);
                    }
                    else
                    {
                        skillVal += (int)familyMembers.First().Value;
                    }
                    #endregion
                }
                // A negative whole value such as -15 is added directly, lowering the skill by 15.
                if (familyMembers.Last().Value < 0)
                {
                    #region Negative
                    if ((int)familyMembers.Last().Value != familyMembers.Last().Value)
                    {
                        skillVal += attributeVal * (familyMembers.Last().Value - 1);
                    }
                    else
                    {
                        skillVal += familyMembers.Last().Value;
                    }
                    #endregion
                }
            }

            // Vitae is taken from attributeVal, not from skillVal, so enchantment, augmentation
            // and aura additions are not reduced. For example, attributeVal 300 with Vitae 5
            // subtracts Truncate(15.0) = 15.
            skillVal -= Math.Truncate(attributeVal * Vitae * 0.01);

            //Jack of All Trades +5 to all skills that don't have major bonusses.
            if (Values(AetherEnums.AAugmentations.JackOfAllTrades) != 0)
            {
                // The +5 is added for every skill once the JackOfAllTrades value is nonzero. The
                // base overload does not add it.
                skillVal += 5;
            }

            //The World Aura
            if (Values(AetherEnums.ALuminance.AuraOfTheWorld) != 0)
            {
                // The AuraOfTheWorld amount is added after vitae, so the vitae loss never reduces
                // it.
                skillVal += Values(AetherEnums.ALuminance.AuraOfTheWorld);
            }

            //Specialized Skill Aura
            if (_LastSkill.State == 3) //Specialized
            {
                // As in the base overload, the specialization aura adds twice its stored value,
                // only for state 3.
                if (Values(AetherEnums.ALuminance.AuraOfSpecialization) != 0)
                {
                    skillVal += Values(AetherEnums.ALuminance.AuraOfSpecialization)*2;
                }
            }
            
            // Rounded once. For example, 300 + 15 − 15 + 5 = 305 stays 305.
            return (int)Math.Round(skillVal, 0);
        }

        /// <summary>
        /// These backing fields start null, and their property getters create them. Code in the
        /// class goes through the properties, which keeps restored instances without those sets
        /// working.
        /// </summary>
        private HashSet<KeyBool> _BoolVals;
        private HashSet<KeyLong> _LongVals;
        private HashSet<KeyDouble> _DoubleVals;
        private HashSet<KeyString> _StringVals;
        private HashSet<KeyQuad> _QuadVals;
        private HashSet<KeyResource> _ResourceVals;
        private HashSet<CharKeyAttribute> _AttributeVals;
        private HashSet<CharKeySkill> _SkillVals;
        private HashSet<int> _SpellBook;
        private HashSet<Enchantment> _Enchantments;
        private HashSet<SpellComp> _FillSpellComponents;
        private HashSet<int> _Titles;
        private HashSet<CharKeyVital> _VitalVals;

        /// <summary>
        /// One last-lookup cache per Values or EffectiveValues overload. Each holds a reference to
        /// an entry in its set, and they are not saved, so they start null after loading and fill
        /// on first use.
        /// </summary>
        [ProtoIgnore]
        private KeyLong _LastLong;
        [ProtoIgnore]
        private KeyQuad _LastQuad;
        [ProtoIgnore]
        private KeyLong _LastAug;
        [ProtoIgnore]
        private KeyLong _LastLumi;
        [ProtoIgnore]
        private KeyDouble _LastDouble;
        [ProtoIgnore]
        private KeyBool _LastBool;
        [ProtoIgnore]
        private KeyString _LastString;
        [ProtoIgnore]
        private CharKeyVital _LastBaseVital;
        [ProtoIgnore]
        private CharKeyVital _LastVital;
        [ProtoIgnore]
        private CharKeyAttribute _LastBaseAttribute;
        [ProtoIgnore]
        private CharKeyAttribute _LastAttribute;
        [ProtoIgnore]
        private CharKeySkill _LastBaseSkill;
        [ProtoIgnore]
        private CharKeySkill _LastSkill;
    }
}
