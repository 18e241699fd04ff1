/*
 * Holds what the plugin knows about one game object and turns server messages into typed key/value
 * sets. The create-message constructor fills the sets. Update refreshes them from a later create
 * message, Identify merges appraisal data, and Set, SetStack, SetContainer and SetEquippedSlot
 * apply single changes. These methods mostly change an existing entry in place and add one only
 * when the key is missing, so cached entry references stay live. Read-side properties and the
 * Values overloads look keys up and remember the last entry found. CreateBaseValues strips spell
 * and enchantment bonuses into BaseVals, which the gear score methods combine with spells and
 * ratings into one number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Decal.Adapter;
using Decal.Adapter.Wrappers;

namespace AetherFilter {
    using ProtoBuf;

    /// <summary>
    /// protobuf-net serializes only the members tagged ProtoMember. SkipConstructor means loaded
    /// instances are built without running any constructor, so fields set only in a constructor,
    /// such as _FractionalHealth and _FractionalMana, are 0 on a deserialized object. Collections
    /// left null are covered by the lazy getters further down, which create an empty set on first
    /// read.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class AetherObject {

        #region Event Calls

        // internal

        internal AetherObject() {
            // Parameterless construction leaves Id at 0 and every collection null until first
            // touched. LogTime gets the default DateTime formatted as text, and both fractions
            // start at 1, the same starting point the create-message constructor uses before Set
            // reports a real health or mana fraction.
            _LogTime = new DateTime().ToString();
            _FractionalHealth = 1;
            _FractionalMana = 1;
        }

        /// <summary>
        /// Builds a fresh object from a create message in a fixed sequence: the id, the game fields
        /// that are always present, one optional property per set bit of flags1, the data gated by
        /// the behavior word, and finally the palette, texture and model lists. Properties go in
        /// with a plain Add because the sets start empty; Update is the variant that copes with
        /// keys that already exist.
        /// </summary>
        internal AetherObject(NetworkMessageEventArgs CreateMsg) {

            // Same defaults as the parameterless constructor; only LogTime is replaced at once
            // with the current time.
            _LogTime = new DateTime().ToString();
            _FractionalHealth = 1;
            _FractionalMana = 1;

            LogTime = DateTime.Now.ToString();

            // The id is the only thing Equals and == compare, so two AetherObject instances built
            // from messages about the same object compare equal whatever their properties hold.
            Id = CreateMsg.Message.Value<int>("object");

            MessageStruct game = CreateMsg.Message.Struct("game");
            // Key 1 holds the name and is always written, so Name finds an entry even for an
            // object created with no optional flags.
            StringVals.Add(new KeyString(1, game.Value<string>("name")));
            LongVals.Add(new KeyLong(218103808, game.Value<int>("type"))); // ITEM_TYPE_INT
            LongVals.Add(new KeyLong(218103809, game.Value<int>("icon"))); // ICON_INT
            LongVals.Add(new KeyLong(218103834, game.Value<int>("category"))); // CATEGORY_INT

            // BEHAVIOR_INT is stored unconditionally. ObjectClass later tests its bits, and its
            // 0x04000000 bit decides below whether flags2 and the icon underlay are read at all.
            LongVals.Add(new KeyLong(218103835, game.Value<int>("behavior"))); // BEHAVIOR_INT
            // flags1 decides which optional fields follow. A zero value is not stored, so
            // FLAGS1_INT is simply absent on such an object and the Values lookups report 0 for it
            // through their defaults.
            int flags = game.Value<int>("flags1");
            if (flags != 0) {
                LongVals.Add(new KeyLong(218103832, flags)); // FLAGS1_INT
            }
            // flags2 stays 0 unless the behavior word has bit 0x04000000 set, so an object without
            // that bit never gets a FLAGS2_INT entry even if the message carries a flags2 field.
            int flags2 = 0;
            if ((game.Value<int>("behavior") & 0x04000000) != 0) // this is a flag2 - icon underlay
                flags2 = game.Value<int>("flags2");
            if (flags2 != 0) {
                LongVals.Add(new KeyLong(218103833, flags2)); // FLAGS2_INT
            }

            // From here each set bit of flags1 adds exactly one property under the key named in
            // its trailing comment, and a clear bit adds nothing. Example: flags1 = 0x1008 adds
            // VALUE_INT through bit 0x8 and STACK_INT through bit 0x1000, and no other optional
            // property.
            if ((flags & 0x1) != 0)
                StringVals.Add(new KeyString(184549376, game.Value<string>("namePlural"))); // NAME_PLURAL_STRING
            if ((flags & 0x2) != 0)
                LongVals.Add(new KeyLong(218103812, game.Value<int>("itemSlots"))); // ITEM_SLOTS_INT
            if ((flags & 0x4) != 0)
                LongVals.Add(new KeyLong(218103813, game.Value<int>("packSlots"))); // PACK_SLOTS_INT
            // VALUE_INT uses the small key 19, which SetStack writes and the Value property reads.
            if ((flags & 0x8) != 0)
                LongVals.Add(new KeyLong(19, game.Value<int>("value"))); // VALUE_INT
            if ((flags & 0x10) != 0)
                LongVals.Add(new KeyLong(218103843, game.Value<int>("unknown10"))); // UNKNOWN10_INT
            // Approach distance is a double, so it goes into DoubleVals rather than LongVals;
            // lookups for it must use the double overload of Values.
            if ((flags & 0x20) != 0)
                DoubleVals.Add(new KeyDouble(167772168, game.Value<double>("approachDistance"))); // APPROACH_DISTANCE_FLOAT
            if ((flags & 0x40) != 0)
                LongVals.Add(new KeyLong(218103820, game.Value<int>("monarch"))); // MONARCH_INT
            if ((flags & 0x80) != 0)
                LongVals.Add(new KeyLong(218103824, game.Value<int>("iconHighlight"))); // ICON_HIGHLIGHT_INT
            if ((flags & 0x100) != 0)
                LongVals.Add(new KeyLong(218103825, game.Value<int>("ammunition"))); // AMMUNITION_INT
            if ((flags & 0x200) != 0)
                LongVals.Add(new KeyLong(218103823, game.Value<int>("wieldType"))); // WIELD_TYPE_INT
            // Uses and use limit also sit under small keys, 92 and 91, rather than the large keys
            // most create-message properties use.
            if ((flags & 0x400) != 0)
                LongVals.Add(new KeyLong(92, game.Value<int>("uses"))); // USES_INT
            if ((flags & 0x800) != 0)
                LongVals.Add(new KeyLong(91, game.Value<int>("usesLimit"))); // USE_LIMIT_INT
            if ((flags & 0x1000) != 0)
                LongVals.Add(new KeyLong(218103814, game.Value<int>("stack"))); // STACK_INT
            if ((flags & 0x2000) != 0)
                LongVals.Add(new KeyLong(218103815, game.Value<int>("stackLimit"))); // STACK_LIMIT_INT
            if ((flags & 0x4000) != 0)
                LongVals.Add(new KeyLong(218103810, game.Value<int>("container"))); // CONTAINER_INT
            if ((flags & 0x8000) != 0)
                LongVals.Add(new KeyLong(218103810, game.Value<int>("equipper"))); // CONTAINER_INT
            if ((flags & 0x10000) != 0)
                LongVals.Add(new KeyLong(218103822, game.Value<int>("equipPossible"))); // EQUIP_POSSIBLE_INT
            // EQUIP_ACTUAL_INT is key 10, the same key SetEquippedSlot writes and the equipped
            // checks in CreateBaseValues and Equipped read.
            if ((flags & 0x20000) != 0)
                LongVals.Add(new KeyLong(10, game.Value<int>("equipActual"))); // EQUIP_ACTUAL_INT = EQUIP_SLOTS_INT?
            if ((flags & 0x40000) != 0)
                LongVals.Add(new KeyLong(218103821, game.Value<int>("coverage"))); // COVERAGE_INT
            if ((flags & 0x80000) != 0)
                LongVals.Add(new KeyLong(218103826, game.Value<int>("useableOn"))); // USEABLE_ON_INT
            if ((flags & 0x100000) != 0)
                LongVals.Add(new KeyLong(218103844, game.Value<int>("unknown100000"))); // UNKNOWN100000_INT
            if ((flags & 0x200000) != 0)
                LongVals.Add(new KeyLong(5, game.Value<int>("burden"))); // BURDEN_INT
            if ((flags & 0x400000) != 0)
                LongVals.Add(new KeyLong(218103816, game.Value<int>("spell"))); // SPELL_INT
            if ((flags & 0x800000) != 0)
                LongVals.Add(new KeyLong(218103845, game.Value<int>("unknown800000"))); // UNKNOWN800000_INT
            // Workmanship is the second double property from the create message and goes into
            // DoubleVals.
            if ((flags & 0x1000000) != 0)
                DoubleVals.Add(new KeyDouble(167772169, game.Value<double>("workmanship"))); // WORKMANSHIP_FLOAT
            if ((flags & 0x2000000) != 0)
                LongVals.Add(new KeyLong(218103827, game.Value<int>("owner"))); // OWNER_INT
            if ((flags & 0x8000000) != 0)
                LongVals.Add(new KeyLong(218103846, game.Value<int>("unknown8000000"))); // UNKNOWN8000000_INT
            if ((flags & 0x10000000) != 0)
                LongVals.Add(new KeyLong(218103828, game.Value<int>("hookableOn"))); // HOOK_ON_INT
            if ((flags & 0x20000000) != 0)
                LongVals.Add(new KeyLong(218103829, game.Value<int>("hookType"))); // HOOK_TYPE_INT
            if ((flags & 0x40000000) != 0)
                LongVals.Add(new KeyLong(218103849, game.Value<int>("iconOverlay"))); // UNKNOWN40000000_INT
            // flags is an int and 0x80000000 a uint, so both operands promote to long; sign
            // extension keeps bit 31 set for a negative flags value, so the test still detects
            // that bit.
            if ((flags & 0x80000000) != 0)
                LongVals.Add(new KeyLong(131, game.Value<int>("material"))); // MATERIAL_INT
            // Tested apart from flags2: the underlay is read whenever the behavior bit is set,
            // even when flags2 itself came back as 0.
            if ((game.Value<int>("behavior") & 0x04000000) != 0) // this is a flag2 - icon underlay
                LongVals.Add(new KeyLong(218103850, game.Value<int>("iconUnderlay"))); // ICON_UNDERLAY_INT

            // Visual data: each count is read first and its sub-struct is opened only when the
            // count is nonzero, so an object with no overrides leaves Palettes, Textures and
            // Models empty.
            MessageStruct model = CreateMsg.Message.Struct("model");
            int paletteCount = model.Value<int>("paletteCount");
            if (paletteCount != 0) {
                MessageStruct palettes = model.Struct("palettes");
                // Entries are read by position from 0 to count-1 and appended in that order; these
                // lists keep message order and, unlike the keyed sets, may hold repeated values.
                for (int i = 0; i < paletteCount; i++) {
                    Palettes.Add(palettes.Struct(i).Value<int>("palette"));
                }
            }
            int textureCount = model.Value<int>("textureCount");
            if (textureCount != 0) {
                MessageStruct textures = model.Struct("textures");
                for (int i = 0; i < textureCount; i++) {
                    // Each texture override keeps its slot index with the old and new texture ids
                    // as three plain ints.
                    txture tmpttur = new txture();
                    tmpttur.Index = textures.Struct(i).Value<int>("index");
                    tmpttur.Old = textures.Struct(i).Value<int>("old");
                    tmpttur.New = textures.Struct(i).Value<int>("new");
                    Textures.Add(tmpttur);
                }
            }
            int modelCount = model.Value<int>("modelCount");
            if (modelCount != 0) {
                MessageStruct models = model.Struct("models");
                for (int i = 0; i < modelCount; i++) {
                    // Each model override pairs a part index with its replacement model id.
                    model newmod = new model();
                    newmod.Index = models.Struct(i).Value<int>("index");
                    newmod.Model = models.Struct(i).Value<int>("model");
                    Models.Add(newmod);
                }
            }
        }

        // external

        internal void Identify(NetworkMessageEventArgs IdentMsg) {

            // Merges an appraisal reply into the object. Each section is guarded by one bit of the
            // message flags, and within it every key is upserted: an existing entry has its value
            // changed in place, otherwise a new entry is added. In-place change matters twice
            // over: HashSet.Add ignores an entry whose key is already present, and the cached
            // references held by properties such as Name keep pointing at the same entry objects.
            LogTime = DateTime.Now.ToString();

            // Bits read below: 0x1 longs, 0x2 bools, 0x4 doubles, 0x8 strings, 0x10 spells, 0x20
            // weapon data, 0x80 protections, 0x100 vitals, 0x1000 resources and 0x2000 quad
            // values. Other bits are not examined.
            int flags = IdentMsg.Message.Value<int>("flags");

            if ((flags & 0x1) != 0) {
                MessageStruct dwords = IdentMsg.Message.Struct("dwords");
                
                // Iterates over dwords.Count entries; an empty section changes nothing, and a key
                // seen twice in one message ends with its later value because the second pass
                // finds and overwrites the first.
                for (int i = 0; i < dwords.Count; i++) {
                    int key = dwords.Struct(i).Value<int>("key");
                    if (LongVals.FirstOrDefault(x => x.Key == key) is KeyLong kl) {
                        // Read as long so the full width of KeyLong.Val is filled; the
                        // create-message paths store int-sized values in the same set.
                        kl.Val = dwords.Struct(i).Value<long>("value");
                    }
                    else {
                        LongVals.Add(new KeyLong(key, dwords.Struct(i).Value<long>("value")));
                    }
                }
            }
            if ((flags & 0x2) != 0) {
                MessageStruct booleans = IdentMsg.Message.Struct("booleans");
                
                // Booleans follow the same upsert pattern into BoolVals.
                for (int i = 0; i < booleans.Count; i++) {
                    int key = booleans.Struct(i).Value<int>("key");
                    if (BoolVals.FirstOrDefault(x => x.Key == key) is KeyBool kb) {
                        kb.Val = booleans.Struct(i).Value<bool>("value");
                    }
                    else {
                        BoolVals.Add(new KeyBool(key, booleans.Struct(i).Value<bool>("value")));
                    }
                }
            }
            if ((flags & 0x4) != 0) {
                MessageStruct doubles = IdentMsg.Message.Struct("doubles");
                
                // Doubles follow the same upsert pattern into DoubleVals.
                for (int i = 0; i < doubles.Count; i++) {
                    int key = doubles.Struct(i).Value<int>("key");
                    if (DoubleVals.FirstOrDefault(x => x.Key == key) is KeyDouble kd) {
                        kd.Val = doubles.Struct(i).Value<double>("value");
                    }
                    else {
                        DoubleVals.Add(new KeyDouble(key, doubles.Struct(i).Value<double>("value")));
                    }
                }
            }
            if ((flags & 0x8) != 0) {
                MessageStruct strings = IdentMsg.Message.Struct("strings");
                
                for (int i = 0; i < strings.Count; i++) {
                    int key = strings.Struct(i).Value<int>("key");
                    // String properties share the key space that holds key 1, so an appraisal name
                    // replaces the create-message name and Name shows it at once through its
                    // cached entry.
                    if (StringVals.FirstOrDefault(x => x.Key == key) is KeyString ks) {
                        ks.Val = strings.Struct(i).Value<string>("value");
                    }
                    else {
                        StringVals.Add(new KeyString(key, strings.Struct(i).Value<string>("value")));
                    }
                }
            }
            // The spell list is emptied on every Identify, whether or not bit 0x10 is set, so
            // after an appraisal without spell data SpellVals, Spells and ActiveSpells are empty;
            // with spell data the list is rebuilt from this message alone.
            SpellVals.Clear();
            if ((flags & 0x10) != 0) {
                MessageStruct spells = IdentMsg.Message.Struct("spells");
                
                for (int i = 0; i < spells.Count; i++) {
                    int key = spells.Struct(i).Value<int>("spell");
                    // Because the list was just cleared, a match here can only be an earlier entry
                    // from this same message, and its flags are overwritten with the later value.
                    if (SpellVals.FirstOrDefault(x => x.SpellId == key) is ObjectSpell os) {
                        os.Flags = spells.Struct(i).Value<int>("flags");
                    }
                    else {
                        SpellVals.Add(new ObjectSpell(key, spells.Struct(i).Value<int>("flags")));
                    }
                }
                // Key 218103838 records how many spell entries the message carried, and SpellCount
                // reads it. It counts raw message entries, so a spell id that appears twice adds
                // two here but only one entry to SpellVals.
                if (LongVals.FirstOrDefault(x => x.Key == 218103838) is KeyLong kl) {
                    kl.Val = spells.Count;
                }
                else {
                    LongVals.Add(new KeyLong(218103838, spells.Count));
                }
                // Key 218103848 stores ActiveSpells.Count, the number of spells whose flags equal
                // -0x8000, taken after the loop so it reflects the rebuilt list. ActiveSpellCount
                // reads this key, and CreateBaseValues skips its item-spell adjustments while it
                // reads 0.
                if (LongVals.FirstOrDefault(x => x.Key == 218103848) is KeyLong kl2) {
                    kl2.Val = ActiveSpells.Count;
                }
                else {
                    LongVals.Add(new KeyLong(218103848, ActiveSpells.Count));
                }
            }

            // Protections arrive as eight fixed message fields rather than a keyed list, so each
            // is upserted under its own fixed key in DoubleVals. CreateBaseValues reads these same
            // keys back to derive base protections.
            if ((flags & 0x80) != 0) {
                if (DoubleVals.FirstOrDefault(x => x.Key == 167772160) is KeyDouble kd) {
                    kd.Val = IdentMsg.Message.Value<double>("protSlashing");
                }
                else {
                    DoubleVals.Add(new KeyDouble(167772160, IdentMsg.Message.Value<double>("protSlashing")));
                }
                if (DoubleVals.FirstOrDefault(x => x.Key == 167772161) is KeyDouble kd2) {
                    kd2.Val = IdentMsg.Message.Value<double>("protPiercing");
                }
                else {
                    DoubleVals.Add(new KeyDouble(167772161, IdentMsg.Message.Value<double>("protPiercing")));
                }
                if (DoubleVals.FirstOrDefault(x => x.Key == 167772162) is KeyDouble kd3) {
                    kd3.Val = IdentMsg.Message.Value<double>("protBludgeoning");
                }
                else {
                    DoubleVals.Add(new KeyDouble(167772162, IdentMsg.Message.Value<double>("protBludgeoning")));
                }
                if (DoubleVals.FirstOrDefault(x => x.Key == 167772166) is KeyDouble kd4) {
                    kd4.Val = IdentMsg.Message.Value<double>("protCold");
                }
                else {
                    DoubleVals.Add(new KeyDouble(167772166, IdentMsg.Message.Value<double>("protCold")));
                }
                if (DoubleVals.FirstOrDefault(x => x.Key == 167772165) is KeyDouble kd5) {
                    kd5.Val = IdentMsg.Message.Value<double>("protFire");
                }
                else {
                    DoubleVals.Add(new KeyDouble(167772165, IdentMsg.Message.Value<double>("protFire")));
                }
                if (DoubleVals.FirstOrDefault(x => x.Key == 167772163) is KeyDouble kd6) {
                    kd6.Val = IdentMsg.Message.Value<double>("protAcid");
                }
                else {
                    DoubleVals.Add(new KeyDouble(167772163, IdentMsg.Message.Value<double>("protAcid")));
                }
                if (DoubleVals.FirstOrDefault(x => x.Key == 167772164) is KeyDouble kd7) {
                    kd7.Val = IdentMsg.Message.Value<double>("protLightning");
                }
                else {
                    DoubleVals.Add(new KeyDouble(167772164, IdentMsg.Message.Value<double>("protLightning")));
                }
                if (DoubleVals.FirstOrDefault(x => x.Key == 167772175) is KeyDouble kd8) {
                    kd8.Val = IdentMsg.Message.Value<double>("protNether");
                }
                else {
                    DoubleVals.Add(new KeyDouble(167772175, IdentMsg.Message.Value<double>("protNether")));
                }
            }
            if ((flags & 0x1000) != 0) {
                // Resources use KeyResource, which is a KeyLong, but live in their own set, so the
                // same key can exist in ResourceVals and LongVals without one replacing the other.
                // Values are read as int and widened to long.
                MessageStruct resources = IdentMsg.Message.Struct("resources");
                for (int i = 0; i < resources.Count; i++) {
                    int key = resources.Struct(i).Value<int>("key");
                    if (ResourceVals.FirstOrDefault(x => x.Key == key) is KeyResource kr) {
                        kr.Val = resources.Struct(i).Value<int>("value");
                    }
                    else {
                        ResourceVals.Add(new KeyResource(key, resources.Struct(i).Value<int>("value")));
                    }
                }
            }
            if ((flags & 0x2000) != 0) {
                // Quad values are read as long and stored in QuadVals, which only the
                // AQuadValueKeys overload of Values reads.
                MessageStruct qwords = IdentMsg.Message.Struct("qwords");
                for (int i = 0; i < qwords.Count; i++) {
                    int key = qwords.Struct(i).Value<int>("key");
                    if (QuadVals.FirstOrDefault(x => x.Key == key) is KeyQuad kq) {
                        kq.Val = qwords.Struct(i).Value<long>("value");
                    }
                    else {
                        QuadVals.Add(new KeyQuad(key, qwords.Struct(i).Value<long>("value")));
                    }
                }
            }
            // Vitals go to VitalVals, which is not serialized. Health under key 7 is written
            // whenever this bit is set, with its max as Base and its current value as Current;
            // BaseHealth and CurrentHealth read those two numbers.
            if ((flags & 0x100) != 0) {
                // A second flags word inside the message; only its bit 8 is tested, and it gates
                // the attribute entries and the stamina and mana entries below.
                int vitals = IdentMsg.Message.Value<int>("flags1");
                if (VitalVals.FirstOrDefault(x => x.Key == 7) is KeyVital kv) {
                    kv.Base = IdentMsg.Message.Value<int>("healthMax");
                    kv.Current = IdentMsg.Message.Value<int>("health");
                }
                else {
                    VitalVals.Add(new KeyVital(7,
                        IdentMsg.Message.Value<int>("healthMax"),
                        IdentMsg.Message.Value<int>("health")));
                }
                if ((vitals & 8) != 0) {
                    if (VitalVals.FirstOrDefault(x => x.Key == 1) is KeyVital kv2) {
                        // For keys 1 to 6 an existing entry only has Current changed, so Base
                        // keeps the figure first recorded; a new entry gets the same number as
                        // both Base and Current.
                        kv2.Current = IdentMsg.Message.Value<int>("strength");
                    }
                    else {
                        VitalVals.Add(new KeyVital(1, 
                            IdentMsg.Message.Value<int>("strength"), 
                            IdentMsg.Message.Value<int>("strength")));
                    }
                    if (VitalVals.FirstOrDefault(x => x.Key == 2) is KeyVital kv3) {
                        kv3.Current = IdentMsg.Message.Value<int>("endurance");
                    }
                    else {
                        VitalVals.Add(new KeyVital(2,
                            IdentMsg.Message.Value<int>("endurance"),
                            IdentMsg.Message.Value<int>("endurance")));
                    }
                    if (VitalVals.FirstOrDefault(x => x.Key == 3) is KeyVital kv4) {
                        kv4.Current = IdentMsg.Message.Value<int>("quickness");
                    }
                    else {
                        VitalVals.Add(new KeyVital(3,
                            IdentMsg.Message.Value<int>("quickness"),
                            IdentMsg.Message.Value<int>("quickness")));
                    }
                    if (VitalVals.FirstOrDefault(x => x.Key == 4) is KeyVital kv5) {
                        kv5.Current = IdentMsg.Message.Value<int>("coordination");
                    }
                    else {
                        VitalVals.Add(new KeyVital(4,
                            IdentMsg.Message.Value<int>("coordination"),
                            IdentMsg.Message.Value<int>("coordination")));
                    }
                    if (VitalVals.FirstOrDefault(x => x.Key == 5) is KeyVital kv6) {
                        kv6.Current = IdentMsg.Message.Value<int>("focus");
                    }
                    else {
                        VitalVals.Add(new KeyVital(5,
                            IdentMsg.Message.Value<int>("focus"),
                            IdentMsg.Message.Value<int>("focus")));
                    }
                    if (VitalVals.FirstOrDefault(x => x.Key == 6) is KeyVital kv7) {
                        kv7.Current = IdentMsg.Message.Value<int>("self");
                    }
                    else {
                        VitalVals.Add(new KeyVital(6,
                            IdentMsg.Message.Value<int>("self"),
                            IdentMsg.Message.Value<int>("self")));
                    }
                    // Stamina (8) and mana (9), like health, take their max for Base and their
                    // value for Current.
                    if (VitalVals.FirstOrDefault(x => x.Key == 8) is KeyVital kv8) {
                        kv8.Base = IdentMsg.Message.Value<int>("staminaMax");
                        kv8.Current = IdentMsg.Message.Value<int>("stamina");
                    }
                    else {
                        VitalVals.Add(new KeyVital(8,
                            IdentMsg.Message.Value<int>("staminaMax"),
                            IdentMsg.Message.Value<int>("stamina")));
                    }
                    if (VitalVals.FirstOrDefault(x => x.Key == 9) is KeyVital kv9) {
                        kv9.Base = IdentMsg.Message.Value<int>("manaMax");
                        kv9.Current = IdentMsg.Message.Value<int>("mana");
                    }
                    else {
                        VitalVals.Add(new KeyVital(9,
                            IdentMsg.Message.Value<int>("manaMax"),
                            IdentMsg.Message.Value<int>("mana")));
                    }
                }
            }
            // Weapon data: four long properties then four double properties, each upserted under a
            // fixed key. Three of these keys, 218103839, 218103842 and 167772172, are read back by
            // CreateBaseValues to derive base speed, damage and attack values.
            if ((flags & 0x20) != 0) {
                if (LongVals.FirstOrDefault(x => x.Key == 218103841) is KeyLong kl) {
                    kl.Val = IdentMsg.Message.Value<long>("weapType");
                }
                else {
                    LongVals.Add(new KeyLong(218103841, IdentMsg.Message.Value<long>("weapType")));
                }
                if (LongVals.FirstOrDefault(x => x.Key == 218103839) is KeyLong kl2) {
                    kl2.Val = IdentMsg.Message.Value<long>("weapSpeed");
                }
                else {
                    LongVals.Add(new KeyLong(218103839, IdentMsg.Message.Value<long>("weapSpeed")));
                }
                if (LongVals.FirstOrDefault(x => x.Key == 218103840) is KeyLong kl3) {
                    kl3.Val = IdentMsg.Message.Value<long>("weapSkill");
                }
                else {
                    LongVals.Add(new KeyLong(218103840, IdentMsg.Message.Value<long>("weapSkill")));
                }
                if (LongVals.FirstOrDefault(x => x.Key == 218103842) is KeyLong kl4) {
                    kl4.Val = IdentMsg.Message.Value<long>("weapDamage");
                }
                else {
                    LongVals.Add(new KeyLong(218103842, IdentMsg.Message.Value<long>("weapDamage")));
                }
                if (DoubleVals.FirstOrDefault(x => x.Key == 167772171) is KeyDouble kd) {
                    kd.Val = IdentMsg.Message.Value<double>("weapVariance");
                }
                else {
                    DoubleVals.Add(new KeyDouble(167772171, IdentMsg.Message.Value<double>("weapVariance")));
                }
                if (DoubleVals.FirstOrDefault(x => x.Key == 167772174) is KeyDouble kd2) {
                    kd2.Val = IdentMsg.Message.Value<double>("weapModifier");
                }
                else {
                    DoubleVals.Add(new KeyDouble(167772174, IdentMsg.Message.Value<double>("weapModifier")));
                }
                if (DoubleVals.FirstOrDefault(x => x.Key == 167772173) is KeyDouble kd3) {
                    kd3.Val = IdentMsg.Message.Value<double>("weapPower");
                }
                else {
                    DoubleVals.Add(new KeyDouble(167772173, IdentMsg.Message.Value<double>("weapPower")));
                }
                if (DoubleVals.FirstOrDefault(x => x.Key == 167772172) is KeyDouble kd4) {
                    kd4.Val = IdentMsg.Message.Value<double>("weapAttack");
                }
                else {
                    DoubleVals.Add(new KeyDouble(167772172, IdentMsg.Message.Value<double>("weapAttack")));
                }
            }
            // Set after all sections have been merged, even when flags was 0, so HasIdData records
            // that an Identify ran rather than that any particular property arrived.
            HasIdData = true;
        }

        /// <summary>
        /// Refreshes an existing object from a later create message. It reads the same fields as
        /// the create-message constructor but upserts each one, so values change in place and keys
        /// whose flag bits are now clear keep their earlier values instead of being removed.
        /// </summary>
        internal void Update(NetworkMessageEventArgs CreateMsg) {

            LogTime = DateTime.Now.ToString();
            
            // Equals and == compare Id, so overwriting it here changes which other objects this
            // one is equal to.
            Id = CreateMsg.Message.Value<int>("object");
            MessageStruct game = CreateMsg.Message.Struct("game");

            // Name, type, icon, category and behavior are always present in the message, so they
            // are always refreshed.
            if (StringVals.FirstOrDefault(x => x.Key == 1) is KeyString ks) {
                ks.Val = game.Value<string>("name");
            }
            else {
                StringVals.Add(new KeyString(1, game.Value<string>("name")));
            }
            if (LongVals.FirstOrDefault(x => x.Key == 218103808) is KeyLong kl) {
                kl.Val = game.Value<int>("type");
            }
            else {
                LongVals.Add(new KeyLong(218103808, game.Value<int>("type"))); // ITEM_TYPE_INT
            }

            if (LongVals.FirstOrDefault(x => x.Key == 218103809) is KeyLong kl2) {
                kl2.Val = game.Value<int>("icon");
            }
            else {
                LongVals.Add(new KeyLong(218103809, game.Value<int>("icon"))); // ICON_INT
            }

            if (LongVals.FirstOrDefault(x => x.Key == 218103834) is KeyLong kl3) {
                kl3.Val = game.Value<int>("category");
            }
            else {
                LongVals.Add(new KeyLong(218103834, game.Value<int>("category"))); // CATEGORY_INT
            }

            if (LongVals.FirstOrDefault(x => x.Key == 218103835) is KeyLong kl4) {
                kl4.Val = game.Value<int>("behavior");
            }
            else {
                LongVals.Add(new KeyLong(218103835, game.Value<int>("behavior"))); // BEHAVIOR_INT
            }
            int flags = game.Value<int>("flags1");

            // A zero flags1 leaves any earlier FLAGS1_INT entry untouched instead of clearing it;
            // flags2 below behaves the same way.
            if (flags != 0) {
                if (LongVals.FirstOrDefault(x => x.Key == 218103832) is KeyLong kl5) {
                    kl5.Val = flags;
                }
                else {
                    LongVals.Add(new KeyLong(218103832, flags)); // FLAGS1_INT
                }
            }
            int flags2 = 0;
            // As in the constructor, flags2 is only read when the behavior word has bit 0x04000000
            // set.
            if ((game.Value<int>("behavior") & 0x04000000) != 0) // this is a flag2 - icon underlay
                flags2 = game.Value<int>("flags2");
            if (flags2 != 0) {
                if (LongVals.FirstOrDefault(x => x.Key == 218103833) is KeyLong kl5) {
                    kl5.Val = flags2;
                }
                else {
                    LongVals.Add(new KeyLong(218103833, flags2)); // FLAGS2_INT
                }
            }

            // As in the constructor, each set bit of flags1 refreshes one property. The if
            // statements have no braces; each one governs the whole if/else that follows it.
            if ((flags & 0x1) != 0)
                if (StringVals.FirstOrDefault(x => x.Key == 184549376) is KeyString ks6) {
                    ks6.Val = game.Value<string>("namePlural");
                }
                else {
                    StringVals.Add(new KeyString(184549376, game.Value<string>("namePlural"))); // NAME_PLURAL_STRING
                }
            if ((flags & 0x2) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103812) is KeyLong kl7) {
                    kl7.Val = game.Value<int>("itemSlots");
                }
                else {
                    LongVals.Add(new KeyLong(218103812, game.Value<int>("itemSlots"))); // ITEM_SLOTS_INT
                }
            if ((flags & 0x4) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103813) is KeyLong kl8) {
                    kl8.Val = game.Value<int>("packSlots");
                }
                else {
                    LongVals.Add(new KeyLong(218103813, game.Value<int>("packSlots"))); // PACK_SLOTS_INT
                }
            if ((flags & 0x8) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 19) is KeyLong kl9) {
                    kl9.Val = game.Value<int>("value");
                }
                else {
                    LongVals.Add(new KeyLong(19, game.Value<int>("value"))); // VALUE_INT
                }
            if ((flags & 0x10) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103843) is KeyLong kl10) {
                    kl10.Val = game.Value<int>("unknown10");
                }
                else {
                    LongVals.Add(new KeyLong(218103843, game.Value<int>("unknown10"))); // UNKNOWN10_INT
                }
            // Approach distance is refreshed in DoubleVals, matching where the constructor put it.
            if ((flags & 0x20) != 0)
                if (DoubleVals.FirstOrDefault(x => x.Key == 167772168) is KeyDouble kd) {
                    kd.Val = game.Value<double>("approachDistance");
                }
                else {
                    DoubleVals.Add(new KeyDouble(167772168, game.Value<double>("approachDistance"))); // APPROACH_DISTANCE_FLOAT
                }
            if ((flags & 0x40) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103820) is KeyLong kl11) {
                    kl11.Val = game.Value<int>("monarch");
                }
                else {
                    LongVals.Add(new KeyLong(218103820, game.Value<int>("monarch"))); // MONARCH_INT
                }
            if ((flags & 0x80) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103824) is KeyLong kl12) {
                    kl12.Val = game.Value<int>("iconHighlight");
                }
                else {
                    LongVals.Add(new KeyLong(218103824, game.Value<int>("iconHighlight"))); // ICON_HIGHLIGHT_INT
                }
            if ((flags & 0x100) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103825) is KeyLong kl13) {
                    kl13.Val = game.Value<int>("ammunition");
                }
                else {
                    LongVals.Add(new KeyLong(218103825, game.Value<int>("ammunition"))); // AMMUNITION_INT
                }
            if ((flags & 0x200) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103823) is KeyLong kl14) {
                    kl14.Val = game.Value<int>("wieldType");
                }
                else {
                    LongVals.Add(new KeyLong(218103823, game.Value<int>("wieldType"))); // WIELD_TYPE_INT
                }
            if ((flags & 0x400) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 92) is KeyLong kl15) {
                    kl15.Val = game.Value<int>("uses");
                }
                else {
                    LongVals.Add(new KeyLong(92, game.Value<int>("uses"))); // USES_INT
                }
            if ((flags & 0x800) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 91) is KeyLong kl16) {
                    kl16.Val = game.Value<int>("usesLimit");
                }
                else {
                    LongVals.Add(new KeyLong(91, game.Value<int>("usesLimit"))); // USE_LIMIT_INT
                }
            if ((flags & 0x1000) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103814) is KeyLong kl17) {
                    kl17.Val = game.Value<int>("stack");
                }
                else {
                    LongVals.Add(new KeyLong(218103814, game.Value<int>("stack"))); // STACK_INT
                }
            if ((flags & 0x2000) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103815) is KeyLong kl18) {
                    kl18.Val = game.Value<int>("stackLimit");
                }
                else {
                    LongVals.Add(new KeyLong(218103815, game.Value<int>("stackLimit"))); // STACK_LIMIT_INT
                }
            // Container and equipper again share key 218103810. Here both bits update the same
            // entry in turn, so when both are set the equipper value, written second, is the one
            // left.
            if ((flags & 0x4000) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103810) is KeyLong kl19) {
                    kl19.Val = game.Value<int>("container");
                }
                else {
                    LongVals.Add(new KeyLong(218103810, game.Value<int>("container"))); // CONTAINER_INT
                }
            if ((flags & 0x8000) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103810) is KeyLong kl20) {
                    kl20.Val = game.Value<int>("equipper");
                }
                else {
                    LongVals.Add(new KeyLong(218103810, game.Value<int>("equipper"))); // CONTAINER_INT
                }
            if ((flags & 0x10000) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103822) is KeyLong kl21) {
                    kl21.Val = game.Value<int>("equipPossible");
                }
                else {
                    LongVals.Add(new KeyLong(218103822, game.Value<int>("equipPossible"))); // EQUIP_POSSIBLE_INT
                }
            if ((flags & 0x20000) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 10) is KeyLong kl22) {
                    kl22.Val = game.Value<int>("equipActual");
                }
                else {
                    LongVals.Add(new KeyLong(10, game.Value<int>("equipActual"))); // EQUIP_ACTUAL_INT = EQUIP_SLOTS_INT?
                }
            if ((flags & 0x40000) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103821) is KeyLong kl23) {
                    kl23.Val = game.Value<int>("coverage");
                }
                else {
                    LongVals.Add(new KeyLong(218103821, game.Value<int>("coverage"))); // COVERAGE_INT
                }
            if ((flags & 0x80000) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103826) is KeyLong kl24) {
                    kl24.Val = game.Value<int>("useableOn");
                }
                else {
                    LongVals.Add(new KeyLong(218103826, game.Value<int>("useableOn"))); // USEABLE_ON_INT
                }
            if ((flags & 0x100000) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103844) is KeyLong kl25) {
                    kl25.Val = game.Value<int>("unknown100000");
                }
                else {
                    LongVals.Add(new KeyLong(218103844, game.Value<int>("unknown100000"))); // UNKNOWN100000_INT
                }
            if ((flags & 0x200000) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 5) is KeyLong kl26) {
                    kl26.Val = game.Value<int>("burden");
                }
                else {
                    LongVals.Add(new KeyLong(5, game.Value<int>("burden"))); // BURDEN_INT
                }
            if ((flags & 0x400000) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103816) is KeyLong kl27) {
                    kl27.Val = game.Value<int>("spell");
                }
                else {
                    LongVals.Add(new KeyLong(218103816, game.Value<int>("spell"))); // SPELL_INT
                }
            if ((flags & 0x800000) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103845) is KeyLong kl28) {
                    kl28.Val = game.Value<int>("unknown800000");
                }
                else {
                    LongVals.Add(new KeyLong(218103845, game.Value<int>("unknown800000"))); // UNKNOWN800000_INT
                }
            // Workmanship is refreshed in DoubleVals like approach distance.
            if ((flags & 0x1000000) != 0)
                if (DoubleVals.FirstOrDefault(x => x.Key == 167772169) is KeyDouble kd2) {
                    kd2.Val = game.Value<double>("workmanship");
                }
                else {
                    DoubleVals.Add(new KeyDouble(167772169, game.Value<double>("workmanship"))); // WORKMANSHIP_FLOAT
                }
            if ((flags & 0x2000000) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103827) is KeyLong kl29) {
                    kl29.Val = game.Value<int>("owner");
                }
                else {
                    LongVals.Add(new KeyLong(218103827, game.Value<int>("owner"))); // OWNER_INT
                }
            if ((flags & 0x8000000) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103846) is KeyLong kl30) {
                    kl30.Val = game.Value<int>("unknown8000000");
                }
                else {
                    LongVals.Add(new KeyLong(218103846, game.Value<int>("unknown8000000"))); // UNKNOWN8000000_INT
                }
            if ((flags & 0x10000000) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103828) is KeyLong kl31) {
                    kl31.Val = game.Value<int>("hookableOn");
                }
                else {
                    LongVals.Add(new KeyLong(218103828, game.Value<int>("hookableOn"))); // HOOK_ON_INT
                }
            if ((flags & 0x20000000) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103829) is KeyLong kl32) {
                    kl32.Val = game.Value<int>("hookType");
                }
                else {
                    LongVals.Add(new KeyLong(218103829, game.Value<int>("hookType"))); // HOOK_TYPE_INT
                }
            if ((flags & 0x40000000) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 218103849) is KeyLong kl33) {
                    kl33.Val = game.Value<int>("iconOverlay");
                }
                else {
                    LongVals.Add(new KeyLong(218103849, game.Value<int>("iconOverlay"))); // UNKNOWN40000000_INT
                }
            // The 0x80000000 test relies on the same long promotion as in the constructor.
            if ((flags & 0x80000000) != 0)
                if (LongVals.FirstOrDefault(x => x.Key == 131) is KeyLong kl34) {
                    kl34.Val = game.Value<int>("material");
                }
                else {
                    LongVals.Add(new KeyLong(131, game.Value<int>("material"))); // MATERIAL_INT                
                }
            // The underlay is refreshed only when the behavior bit is set; clearing that bit
            // leaves an old ICON_UNDERLAY_INT entry in place.
            if ((game.Value<int>("behavior") & 0x04000000) != 0) // this is a flag2 - icon underlay
                if (LongVals.FirstOrDefault(x => x.Key == 218103850) is KeyLong ka) {
                    ka.Val = game.Value<int>("iconUnderlay");
                }
                else {
                    LongVals.Add(new KeyLong(218103850, game.Value<int>("iconUnderlay"))); // ICON_UNDERLAY_INT
                }
            // Model data is replaced per list: a nonzero count clears that list and refills it,
            // while a zero count leaves the previous palettes, textures or models as they were.
            MessageStruct model = CreateMsg.Message.Struct("model");
            int paletteCount = model.Value<int>("paletteCount");
            if (paletteCount != 0) {
                Palettes.Clear();
                MessageStruct palettes = model.Struct("palettes");
                for (int i = 0; i < paletteCount; i++) {
                    Palettes.Add(palettes.Struct(i).Value<int>("palette"));
                }
            }
            int textureCount = model.Value<int>("textureCount");
            if (textureCount != 0) {
                Textures.Clear();
                MessageStruct textures = model.Struct("textures");
                for (int i = 0; i < textureCount; i++) {
                    txture tmpttur = new txture();
                    tmpttur.Index = textures.Struct(i).Value<int>("index");
                    tmpttur.Old = textures.Struct(i).Value<int>("old");
                    tmpttur.New = textures.Struct(i).Value<int>("new");
                    Textures.Add(tmpttur);
                }
            }
            int modelCount = model.Value<int>("modelCount");
            if (modelCount != 0) {
                Models.Clear();
                MessageStruct models = model.Struct("models");
                for (int i = 0; i < modelCount; i++) {
                    model newmod = new model();
                    newmod.Index = models.Struct(i).Value<int>("index");
                    newmod.Model = models.Struct(i).Value<int>("model");
                    Models.Add(newmod);
                }
            }
        }

        /// <summary>
        /// Applies a stack-size change: the message's count goes to STACK_INT and its value to
        /// VALUE_INT, both upserted, so StackCount and Value reflect the change through their
        /// cached entries.
        /// </summary>
        internal void SetStack(NetworkMessageEventArgs e) {
            if (LongVals.FirstOrDefault(x => x.Key == 218103814) is KeyLong kl) {
                kl.Val = e.Message.Value<long>("count");
            }
            else {
                LongVals.Add(new KeyLong(218103814, e.Message.Value<long>("count")));
            }
            if (LongVals.FirstOrDefault(x => x.Key == 19) is KeyLong kl2) {
                kl2.Val = e.Message.Value<long>("value");
            }
            else {
                LongVals.Add(new KeyLong(19, e.Message.Value<long>("value")));
            }
        }

        /// <summary>
        /// Applies one property change chosen by message type. Types not listed fall through the
        /// switch and change nothing, as do unlisted keys inside the string-remapping case and
        /// unlisted events inside 0xF7B0.
        /// </summary>
        internal void Set(NetworkMessageEventArgs e) {
            switch (e.Message.Type) {
                // Long property update upserted into LongVals. Key 18 is first rewritten to
                // 218103824, the ICON_HIGHLIGHT_INT key the create message uses, so both sources
                // land on the same entry.
                case 0x02CE: {
                        int key = e.Message.Value<int>("key");
                        if (key == 18)
                            key = 218103824;
                        if (LongVals.FirstOrDefault(x => x.Key == key) is KeyLong kl) {
                            kl.Val = e.Message.Value<long>("value");
                        }
                        else {
                            LongVals.Add(new KeyLong(key, e.Message.Value<long>("value")));
                        }
                    }
                    break;
                // Bool property update, upserted into BoolVals under the message key.
                case 0x02D2: {
                        int key = e.Message.Value<int>("key");
                        if (BoolVals.FirstOrDefault(x => x.Key == key) is KeyBool kb) {
                            kb.Val = e.Message.Value<bool>("value");
                        }
                        else {
                            BoolVals.Add(new KeyBool(key, e.Message.Value<bool>("value")));
                        }
                    }
                    break;
                // String property update, upserted into StringVals; key 1 here renames the object
                // and Name picks it up through its cached entry.
                case 0x02D6: {
                        int key = e.Message.Value<int>("key");
                        if (StringVals.FirstOrDefault(x => x.Key == key) is KeyString ks) {
                            ks.Val = e.Message.Value<string>("value");
                        }
                        else {
                            StringVals.Add(new KeyString(key, e.Message.Value<string>("value")));
                        }
                    }
                    break;
                // Resource update into ResourceVals; the value is read as int and widened.
                case 0x02D8: {
                        int key = e.Message.Value<int>("key");
                        if (ResourceVals.FirstOrDefault(x => x.Key == key) is KeyResource kr) {
                            kr.Val = e.Message.Value<int>("value");
                        }
                        else {
                            ResourceVals.Add(new KeyResource(key, e.Message.Value<int>("value")));
                        }
                    }
                    break;
                // Only some keys are accepted here, each remapped onto a string key: 26 becomes
                // string key 21, and both 32 and 25 become string key 35. Any other key is
                // dropped.
                case 0x02DA: {
                        int key = e.Message.Value<int>("key");
                        if (key == 26) {
                            if (StringVals.FirstOrDefault(x => x.Key == 21) is KeyString ks) {
                                ks.Val = e.Message.Value<string>("value");
                            }
                            else {
                                StringVals.Add(new KeyString(21, e.Message.Value<string>("value")));
                            }
                        }
                        if (key == 32 || key == 25) {
                            if (StringVals.FirstOrDefault(x => x.Key == 35) is KeyString ks) {
                                ks.Val = e.Message.Value<string>("value");
                            }
                            else {
                                StringVals.Add(new KeyString(35, e.Message.Value<string>("value")));
                            }
                        }
                    }
                    break;
                // Carries an event id: 0x01C0 replaces FractionalHealth and 0x0264 replaces
                // FractionalMana with the fraction in the message. Neither field is serialized, so
                // on a reloaded object they stay 0 until one of these events arrives.
                case 0xF7B0: {
                        int eventID = e.Message.Value<int>("event");
                        switch (eventID) {
                            case 0x01C0:
                                FractionalHealth = e.Message.Value<double>("health");
                                break;
                            case 0x0264:
                                FractionalMana = e.Message.Value<double>("mana");
                                break;
                        }
                    }
                    break;
            }
        }

        #endregion

        #region Non Event Calls

        /// <summary>
        /// Moves the object into a container by upserting key 218103810, which the Container
        /// property reads through its cached entry.
        /// </summary>
        internal void SetContainer(int ContainerId) {
            if (LongVals.FirstOrDefault(x => x.Key == 218103810) is KeyLong kl) {
                kl.Val = ContainerId;
            }
            else {
                LongVals.Add(new KeyLong(218103810, ContainerId));
            }
        }

        /// <summary>
        /// Records the equipped slot under key 10, the same key the create message fills from
        /// equipActual.
        /// </summary>
        internal void SetEquippedSlot(int EquippedSlot) {
            KeyLong kl = LongVals.FirstOrDefault(x => x.Key == 10);
            // With no entry and a slot of 0, nothing is added, so an item that was never equipped
            // has no key 10 and Equipped and CreateBaseValues treat it as unequipped. Once an
            // entry exists, 0 is written into it rather than removing it.
            if (kl == null && EquippedSlot == 0)
                return;
            if (kl != null) {
                kl.Val = EquippedSlot;
                return;
            }
            LongVals.Add(new KeyLong(10, EquippedSlot));
        }

        /// <summary>
        /// Starts tracking a debuff with a fixed duration in seconds chosen by spell id: two ids
        /// get 15, three get 30 and any other id gets 300. Entries go into a plain list, so
        /// applying the same spell twice yields two entries.
        /// </summary>
        internal void ApplyDebuff(int spellid) {
            switch (spellid) {
                case 5386:
                case 5394:
                    DebuffSpells.Add(new ObjectDebuff(spellid, 15));
                    break;
                case 5338:
                case 5378:
                case 5402:
                    DebuffSpells.Add(new ObjectDebuff(spellid, 30));
                    break;
                default:
                    DebuffSpells.Add(new ObjectDebuff(spellid, 300));
                    break;
            }
        }

        /// <summary>
        /// Drops every tracked entry with this spell id; with none tracked the call changes
        /// nothing.
        /// </summary>
        internal void RemoveDebuff(int spellid) {
            DebuffSpells.RemoveAll(x => x.DebuffId == spellid);
        }

        /// <summary>
        /// Overwrites the remaining time of the first debuff with this spell id only; any later
        /// duplicate keeps its old time, and an untracked id is ignored.
        /// </summary>
        internal void UpdateDebuff(int spellid, double timeRemaining) {
            int debuffIndex = DebuffSpells.FindIndex(x => x.DebuffId == spellid);
            if (debuffIndex != -1) {
                DebuffSpells[debuffIndex].SecondsRemaining = timeRemaining;
            }
        }

        /// <summary>
        /// Derives unbuffed values into BaseVals for a fixed set of properties. For each property
        /// present, it takes the current value, removes the contribution of the item's own active
        /// spells when ActiveSpellCount is nonzero and, for the equip-sensitive ones, the wearer's
        /// enchantments in ToonEnchants when key 10 is nonzero. Within each else-if chain only the
        /// first matching spell counts, so one tier per chain is removed. Properties missing from
        /// the object get no BaseVals entry.
        /// </summary>
        internal void CreateBaseValues(HashSet<int> ToonEnchants) {
            KeyBase keyb;
            double bValue;
            double bMinusValue;
            // strength
            if (LongVals.Any(x => x.Key == 28)) {
                // Key 28 is read from LongVals and widened to double. The three chains below are
                // independent, so at most one tier of each applies: the first two subtract and the
                // last adds. Example: 400 with 2592 and 1485 active gives 400 - 40 - 150 = 210.
                bValue = LongVals.First(x => x.Key == 28).Val;
                if (ActiveSpellCount != 0) {
                    // ActiveSpells rebuilds its set on each access, so every Contains in these
                    // chains reads the current SpellVals.
                    if (ActiveSpells.Contains(6095))
                        bValue -= 80;
                    else if (ActiveSpells.Contains(4667))
                        bValue -= 60;
                    else if (ActiveSpells.Contains(2592))
                        bValue -= 40;
                    else if (ActiveSpells.Contains(2604))
                        bValue -= 20;
                    if (ActiveSpells.Contains(3710))
                        bValue -= 1000;
                    else if (ActiveSpells.Contains(3827) || ActiveSpells.Contains(4062))
                        bValue -= 500;
                    else if (ActiveSpells.Contains(5009))
                        bValue -= 400;
                    else if (ActiveSpells.Contains(4217))
                        bValue -= 300;
                    else if (ActiveSpells.Contains(4407))
                        bValue -= 240;
                    else if (ActiveSpells.Contains(3980))
                        bValue -= 240;
                    else if (ActiveSpells.Contains(3094))
                        bValue -= 225;
                    else if (ActiveSpells.Contains(2108) || ActiveSpells.Contains(2015) || ActiveSpells.Contains(2948))
                        bValue -= 220;
                    else if (ActiveSpells.Contains(3093))
                        bValue -= 205;
                    else if (ActiveSpells.Contains(1486))
                        bValue -= 200;
                    else if (ActiveSpells.Contains(3092))
                        bValue -= 180;
                    else if (ActiveSpells.Contains(2349))
                        bValue -= 170;
                    else if (ActiveSpells.Contains(1485))
                        bValue -= 150;
                    else if (ActiveSpells.Contains(1484))
                        bValue -= 100;
                    else if (ActiveSpells.Contains(1483))
                        bValue -= 75;
                    else if (ActiveSpells.Contains(1482))
                        bValue -= 50;
                    else if (ActiveSpells.Contains(51))
                        bValue -= 20;
                    if (ActiveSpells.Contains(4399))
                        bValue += 300;
                    else if (ActiveSpells.Contains(2100))
                        bValue += 220;
                    else if (ActiveSpells.Contains(1492))
                        bValue += 200;
                    else if (ActiveSpells.Contains(1491))
                        bValue += 150;
                    else if (ActiveSpells.Contains(1490))
                        bValue += 100;
                    else if (ActiveSpells.Contains(1489))
                        bValue += 75;
                    else if (ActiveSpells.Contains(1488))
                        bValue += 50;
                    else if (ActiveSpells.Contains(1487))
                        bValue += 22;
                }
                // Upserted into BaseVals under the same key as the source property, so
                // Values(ABaseValueKeys) finds base values by the original key.
                keyb = BaseVals.FirstOrDefault(x => x.Key == 28);
                if (keyb != null)
                    keyb.Val = bValue;
                else
                    BaseVals.Add(new KeyBase(28, bValue));
            }

            // acid
            if (DoubleVals.Any(x => x.Key == 167772163)) {
                // Protections use a subtractive total: bMinusValue gathers the bonuses to remove,
                // starting at 0, and the stored base is bValue - bMinusValue.
                bValue = DoubleVals.Where(x => x.Key == 167772163).First().Val;
                bMinusValue = 0;
                if (ActiveSpellCount != 0) {
                    if (ActiveSpells.Contains(6088))
                        bMinusValue += 0.25;
                    else if (ActiveSpells.Contains(4660))
                        bMinusValue += 0.20;
                    else if (ActiveSpells.Contains(2585))
                        bMinusValue += 0.15;
                    else if (ActiveSpells.Contains(2597))
                        bMinusValue += 0.1;
                    // Second chain, independent of the first, so one tier from each can apply
                    // together.
                    if (ActiveSpells.Contains(3679))
                        bMinusValue += 5.0;
                    else if (ActiveSpells.Contains(4391))
                        bMinusValue += 2;
                    else if (ActiveSpells.Contains(2092))
                        bMinusValue += 1.7;
                    else if (ActiveSpells.Contains(1498))
                        bMinusValue += 1.5;
                    else if (ActiveSpells.Contains(1497) || ActiveSpells.Contains(2350))
                        bMinusValue += 1.0;
                    else if (ActiveSpells.Contains(1496))
                        bMinusValue += 0.75;
                    else if (ActiveSpells.Contains(1495))
                        bMinusValue += 0.5;
                    else if (ActiveSpells.Contains(1494))
                        bMinusValue += 0.25;
                    else if (ActiveSpells.Contains(1493))
                        bMinusValue += 0.1;
                    // This chain subtracts from bMinusValue, so its spells raise the stored base.
                    // Example: acid value 1.0 with 2597 and 1501 active gives bMinusValue 0.1 -
                    // 0.5 = -0.4 and a base of 1.0 + 0.4 = 1.4.
                    if (ActiveSpells.Contains(4392))
                        bMinusValue -= 2.0;
                    else if (ActiveSpells.Contains(2093))
                        bMinusValue -= 1.7;
                    else if (ActiveSpells.Contains(1504))
                        bMinusValue -= 1.5;
                    else if (ActiveSpells.Contains(1503))
                        bMinusValue -= 1;
                    else if (ActiveSpells.Contains(1502))
                        bMinusValue -= 0.75;
                    else if (ActiveSpells.Contains(1501))
                        bMinusValue -= 0.5;
                    else if (ActiveSpells.Contains(1500))
                        bMinusValue -= 0.25;
                    else if (ActiveSpells.Contains(1499))
                        bMinusValue -= 0.1;
                }
                keyb = BaseVals.FirstOrDefault(x => x.Key == 167772163);
                if (keyb != null)
                    keyb.Val = bValue - bMinusValue;
                else
                    BaseVals.Add(new KeyBase(167772163, bValue - bMinusValue));
            }

            // bludgeon
            if (DoubleVals.Any(x => x.Key == 167772162)) {
                // Bludgeon, cold, fire, lightning, pierce and slash repeat the acid pattern with
                // their own spell ids, but have only the two chains that add to bMinusValue.
                bValue = DoubleVals.Where(x => x.Key == 167772162).First().Val;
                bMinusValue = 0;
                if (ActiveSpellCount != 0) {
                    if (ActiveSpells.Contains(6090))
                        bMinusValue += 0.25;
                    else if (ActiveSpells.Contains(4662))
                        bMinusValue += 0.20;
                    else if (ActiveSpells.Contains(2587))
                        bMinusValue += 0.15;
                    else if (ActiveSpells.Contains(2599))
                        bMinusValue += 0.1;
                    if (ActiveSpells.Contains(4397))
                        bMinusValue += 2;
                    else if (ActiveSpells.Contains(2098))
                        bMinusValue += 1.7;
                    else if (ActiveSpells.Contains(1516))
                        bMinusValue += 1.5;
                    else if (ActiveSpells.Contains(1515))
                        bMinusValue += 1.0;
                    else if (ActiveSpells.Contains(1514))
                        bMinusValue += 0.75;
                    else if (ActiveSpells.Contains(1513))
                        bMinusValue += 0.5;
                    else if (ActiveSpells.Contains(1512))
                        bMinusValue += 0.25;
                    else if (ActiveSpells.Contains(1511))
                        bMinusValue += 0.1;
                }
                keyb = BaseVals.FirstOrDefault(x => x.Key == 167772162);
                if (keyb != null)
                    keyb.Val = bValue - bMinusValue;
                else
                    BaseVals.Add(new KeyBase(167772162, bValue - bMinusValue));
            }

            // cold
            if (DoubleVals.Any(x => x.Key == 167772166)) {
                bValue = DoubleVals.Where(x => x.Key == 167772166).First().Val;
                bMinusValue = 0;
                if (ActiveSpellCount != 0) {
                    if (ActiveSpells.Contains(6093))
                        bMinusValue += 0.25;
                    else if (ActiveSpells.Contains(4665))
                        bMinusValue += 0.20;
                    else if (ActiveSpells.Contains(2590))
                        bMinusValue += 0.15;
                    else if (ActiveSpells.Contains(2602))
                        bMinusValue += 0.1;
                    if (ActiveSpells.Contains(4403))
                        bMinusValue += 2;
                    else if (ActiveSpells.Contains(2104))
                        bMinusValue += 1.7;
                    else if (ActiveSpells.Contains(1528))
                        bMinusValue += 1.5;
                    else if (ActiveSpells.Contains(1527))
                        bMinusValue += 1.0;
                    else if (ActiveSpells.Contains(1526))
                        bMinusValue += 0.75;
                    else if (ActiveSpells.Contains(1525))
                        bMinusValue += 0.5;
                    else if (ActiveSpells.Contains(1524))
                        bMinusValue += 0.25;
                    else if (ActiveSpells.Contains(1523))
                        bMinusValue += 0.1;
                }
                keyb = BaseVals.FirstOrDefault(x => x.Key == 167772166);
                if (keyb != null)
                    keyb.Val = bValue - bMinusValue;
                else
                    BaseVals.Add(new KeyBase(167772166, bValue - bMinusValue));
            }

            // fire
            if (DoubleVals.Any(x => x.Key == 167772165)) {
                bValue = DoubleVals.Where(x => x.Key == 167772165).First().Val;
                bMinusValue = 0;
                if (ActiveSpellCount != 0) {
                    if (ActiveSpells.Contains(6092))
                        bMinusValue += 0.25;
                    else if (ActiveSpells.Contains(4664))
                        bMinusValue += 0.20;
                    else if (ActiveSpells.Contains(2589))
                        bMinusValue += 0.15;
                    else if (ActiveSpells.Contains(2601))
                        bMinusValue += 0.1;
                    if (ActiveSpells.Contains(4401))
                        bMinusValue += 2;
                    else if (ActiveSpells.Contains(2102))
                        bMinusValue += 1.7;
                    else if (ActiveSpells.Contains(1552))
                        bMinusValue += 1.5;
                    else if (ActiveSpells.Contains(1551))
                        bMinusValue += 1.0;
                    else if (ActiveSpells.Contains(1550))
                        bMinusValue += 0.75;
                    else if (ActiveSpells.Contains(1549))
                        bMinusValue += 0.5;
                    else if (ActiveSpells.Contains(1548))
                        bMinusValue += 0.25;
                    else if (ActiveSpells.Contains(1547))
                        bMinusValue += 0.1;
                }
                keyb = BaseVals.FirstOrDefault(x => x.Key == 167772165);
                if (keyb != null)
                    keyb.Val = bValue - bMinusValue;
                else
                    BaseVals.Add(new KeyBase(167772165, bValue - bMinusValue));
            }

            // lightning
            if (DoubleVals.Any(x => x.Key == 167772164)) {
                bValue = DoubleVals.Where(x => x.Key == 167772164).First().Val;
                bMinusValue = 0;
                if (ActiveSpellCount != 0) {
                    if (ActiveSpells.Contains(6099))
                        bMinusValue += 0.25;
                    else if (ActiveSpells.Contains(4671))
                        bMinusValue += 0.20;
                    else if (ActiveSpells.Contains(2595))
                        bMinusValue += 0.15;
                    else if (ActiveSpells.Contains(2607))
                        bMinusValue += 0.1;
                    if (ActiveSpells.Contains(4409))
                        bMinusValue += 2;
                    else if (ActiveSpells.Contains(2110))
                        bMinusValue += 1.7;
                    else if (ActiveSpells.Contains(1540))
                        bMinusValue += 1.5;
                    else if (ActiveSpells.Contains(1539))
                        bMinusValue += 1.0;
                    else if (ActiveSpells.Contains(1538))
                        bMinusValue += 0.75;
                    else if (ActiveSpells.Contains(1537))
                        bMinusValue += 0.5;
                    else if (ActiveSpells.Contains(1536))
                        bMinusValue += 0.25;
                    else if (ActiveSpells.Contains(1535))
                        bMinusValue += 0.1;
                }
                keyb = BaseVals.FirstOrDefault(x => x.Key == 167772164);
                if (keyb != null)
                    keyb.Val = bValue - bMinusValue;
                else
                    BaseVals.Add(new KeyBase(167772164, bValue - bMinusValue));
            }

            // pierce
            if (DoubleVals.Any(x => x.Key == 167772161)) {
                bValue = DoubleVals.Where(x => x.Key == 167772161).First().Val;
                bMinusValue = 0;
                if (ActiveSpellCount != 0) {
                    if (ActiveSpells.Contains(6096))
                        bMinusValue += 0.25;
                    else if (ActiveSpells.Contains(4668))
                        bMinusValue += 0.20;
                    else if (ActiveSpells.Contains(2593))
                        bMinusValue += 0.15;
                    else if (ActiveSpells.Contains(2605))
                        bMinusValue += 0.1;
                    if (ActiveSpells.Contains(4212))
                        bMinusValue += 2;
                    else if (ActiveSpells.Contains(2113))
                        bMinusValue += 1.7;
                    else if (ActiveSpells.Contains(1574))
                        bMinusValue += 1.5;
                    else if (ActiveSpells.Contains(1573))
                        bMinusValue += 1.0;
                    else if (ActiveSpells.Contains(1572))
                        bMinusValue += 0.75;
                    else if (ActiveSpells.Contains(1571))
                        bMinusValue += 0.5;
                    else if (ActiveSpells.Contains(1570))
                        bMinusValue += 0.25;
                    else if (ActiveSpells.Contains(1569))
                        bMinusValue += 0.1;
                }
                keyb = BaseVals.FirstOrDefault(x => x.Key == 167772161);
                if (keyb != null)
                    keyb.Val = bValue - bMinusValue;
                else
                    BaseVals.Add(new KeyBase(167772161, bValue - bMinusValue));
            }

            // slash
            if (DoubleVals.Any(x => x.Key == 167772160)) {
                // Slash follows the same two-chain pattern; its lowest tier in the second chain is
                // spell 37.
                bValue = DoubleVals.Where(x => x.Key == 167772160).First().Val;
                bMinusValue = 0;
                if (ActiveSpellCount != 0) {
                    if (ActiveSpells.Contains(6097))
                        bMinusValue += 0.25;
                    else if (ActiveSpells.Contains(4669))
                        bMinusValue += 0.20;
                    else if (ActiveSpells.Contains(2594))
                        bMinusValue += 0.15;
                    else if (ActiveSpells.Contains(2606))
                        bMinusValue += 0.1;
                    if (ActiveSpells.Contains(4293))
                        bMinusValue += 2;
                    else if (ActiveSpells.Contains(2094))
                        bMinusValue += 1.7;
                    else if (ActiveSpells.Contains(1562))
                        bMinusValue += 1.5;
                    else if (ActiveSpells.Contains(1561))
                        bMinusValue += 1.0;
                    else if (ActiveSpells.Contains(1560))
                        bMinusValue += 0.75;
                    else if (ActiveSpells.Contains(1559))
                        bMinusValue += 0.5;
                    else if (ActiveSpells.Contains(1568))
                        bMinusValue += 0.25;
                    else if (ActiveSpells.Contains(37))
                        bMinusValue += 0.1;
                }
                keyb = BaseVals.FirstOrDefault(x => x.Key == 167772160);
                if (keyb != null)
                    keyb.Val = bValue - bMinusValue;
                else
                    BaseVals.Add(new KeyBase(167772160, bValue - bMinusValue));
            }

            // nether
            if (DoubleVals.Any(x => x.Key == 167772175)) {
                // The nether protection is copied unchanged; no spell adjustment applies to it.
                bValue = DoubleVals.Where(x => x.Key == 167772175).First().Val;
                keyb = BaseVals.FirstOrDefault(x => x.Key == 167772175);
                if (keyb != null)
                    keyb.Val = bValue;
                else
                    BaseVals.Add(new KeyBase(167772175, bValue));
            }

            // armor level
            if (DoubleVals.Any(x => x.Key == 29)) {
                // Key 29 is read from DoubleVals. Its first chain removes the item's own spell
                // tier; the equip block below removes the wearer's tier as well.
                bValue = DoubleVals.Where(x => x.Key == 29).First().Val;
                bMinusValue = 0;
                if (ActiveSpellCount != 0) {
                    if (ActiveSpells.Contains(6091))
                        bMinusValue += 0.09;
                    else if (ActiveSpells.Contains(4663))
                        bMinusValue += 0.07;
                    else if (ActiveSpells.Contains(2588))
                        bMinusValue += 0.05;
                    else if (ActiveSpells.Contains(2600))
                        bMinusValue += 0.03;
                }
                // The wearer's enchantments are removed only when key 10 exists and is nonzero and
                // ToonEnchants is non-empty; an unequipped item keeps them in its base. Example:
                // 1.3 with 2600 active, equipped, wearer holding 1603, gives 1.3 - (0.03 + 0.1) =
                // 1.17.
                if (LongVals.Any(x => x.Key == 10)) {
                    if (LongVals.Where(x => x.Key == 10).First().Val != 0) // equiped
                        if (ToonEnchants.Count != 0) {
                            if (ToonEnchants.Contains(4400) || ToonEnchants.Contains(6006))
                                bMinusValue += 0.20;
                            else if (ToonEnchants.Contains(6005) || ToonEnchants.Contains(2101))
                                bMinusValue += 0.17;
                            else if (ToonEnchants.Contains(1605) || ToonEnchants.Contains(6004))
                                bMinusValue += 0.15;
                            else if (ToonEnchants.Contains(1604) || ToonEnchants.Contains(6003))
                                bMinusValue += 0.13;
                            else if (ToonEnchants.Contains(1603) || ToonEnchants.Contains(6002))
                                bMinusValue += 0.1;
                            else if (ToonEnchants.Contains(1602) || ToonEnchants.Contains(6001))
                                bMinusValue += 0.075;
                            else if (ToonEnchants.Contains(1601) || ToonEnchants.Contains(6000))
                                bMinusValue += 0.05;
                            else if (ToonEnchants.Contains(1599) || ToonEnchants.Contains(5999))
                                bMinusValue += 0.03;
                        }
                }
                keyb = BaseVals.FirstOrDefault(x => x.Key == 29);
                if (keyb != null)
                    keyb.Val = bValue - bMinusValue;
                else
                    BaseVals.Add(new KeyBase(29, bValue - bMinusValue));
            }

            // attack bonus
            if (DoubleVals.Any(x => x.Key == 167772172)) {
                // Attack follows the same pattern as key 29, with its own item and wearer spell
                // ids, under key 167772172 in DoubleVals.
                bValue = DoubleVals.Where(x => x.Key == 167772172).First().Val;
                bMinusValue = 0;
                if (ActiveSpellCount != 0) {
                    if (ActiveSpells.Contains(6094))
                        bMinusValue += 0.09;
                    else if (ActiveSpells.Contains(4666))
                        bMinusValue += 0.07;
                    else if (ActiveSpells.Contains(2591))
                        bMinusValue += 0.05;
                    else if (ActiveSpells.Contains(2603))
                        bMinusValue += 0.03;
                }
                if (LongVals.Any(x => x.Key == 10)) {
                    if (LongVals.Where(x => x.Key == 10).First().Val != 0) // equiped
                        if (ToonEnchants.Count != 0) {
                            if (ToonEnchants.Contains(4405) || ToonEnchants.Contains(6014))
                                bMinusValue += 0.20;
                            else if (ToonEnchants.Contains(2106) || ToonEnchants.Contains(6013))
                                bMinusValue += 0.17;
                            else if (ToonEnchants.Contains(1592) || ToonEnchants.Contains(6012))
                                bMinusValue += 0.15;
                            else if (ToonEnchants.Contains(1591) || ToonEnchants.Contains(6011))
                                bMinusValue += 0.13;
                            else if (ToonEnchants.Contains(1590) || ToonEnchants.Contains(6010))
                                bMinusValue += 0.1;
                            else if (ToonEnchants.Contains(1589) || ToonEnchants.Contains(6009))
                                bMinusValue += 0.075;
                            else if (ToonEnchants.Contains(1588) || ToonEnchants.Contains(6008))
                                bMinusValue += 0.05;
                            else if (ToonEnchants.Contains(1587) || ToonEnchants.Contains(6007))
                                bMinusValue += 0.03;
                        }
                }
                keyb = BaseVals.FirstOrDefault(x => x.Key == 167772172);
                if (keyb != null)
                    keyb.Val = bValue - bMinusValue;
                else
                    BaseVals.Add(new KeyBase(167772172, bValue - bMinusValue));
            }
            // armor level - underwater
            if (DoubleVals.Any(x => x.Key == 144)) {
                bValue = DoubleVals.Where(x => x.Key == 144).First().Val;
                bMinusValue = 1; // these are divisors
                // Here bMinusValue starts at 1 and acts as a divisor: each matching tier adds to
                // it and the stored base is bValue / bMinusValue, which can never divide by zero.
                // Example: 1.5 with 3200 active and an equipped wearer holding 1478 gives 1.5 / (1
                // + 0.2 + 0.4) = 0.9375.
                if (ActiveSpellCount != 0) {
                    if (ActiveSpells.Contains(6087))
                        bMinusValue += 0.30;
                    else if (ActiveSpells.Contains(6086))
                        bMinusValue += 0.25;
                    else if (ActiveSpells.Contains(3200))
                        bMinusValue += 0.20;
                    else if (ActiveSpells.Contains(3202))
                        bMinusValue += 0.15;
                    else if (ActiveSpells.Contains(3199))
                        bMinusValue += 0.1;
                    else if (ActiveSpells.Contains(3201))
                        bMinusValue += 0.05;
                }
                if (LongVals.Any(x => x.Key == 10)) {
                    if (LongVals.Where(x => x.Key == 10).First().Val != 0) // equiped
                        if (ToonEnchants.Count != 0) {
                            if (ToonEnchants.Contains(4418) || ToonEnchants.Contains(5989))
                                bMinusValue += 0.80;
                            else if (ToonEnchants.Contains(2117) || ToonEnchants.Contains(5988))
                                bMinusValue += 0.7;
                            else if (ToonEnchants.Contains(1480) || ToonEnchants.Contains(5987))
                                bMinusValue += 0.6;
                            else if (ToonEnchants.Contains(1479) || ToonEnchants.Contains(5986))
                                bMinusValue += 0.5;
                            else if (ToonEnchants.Contains(1478) || ToonEnchants.Contains(5985))
                                bMinusValue += 0.4;
                            else if (ToonEnchants.Contains(1477) || ToonEnchants.Contains(5984))
                                bMinusValue += 0.3;
                            else if (ToonEnchants.Contains(1476) || ToonEnchants.Contains(5983))
                                bMinusValue += 0.2;
                            else if (ToonEnchants.Contains(1474) || ToonEnchants.Contains(5982))
                                bMinusValue += 0.1;
                        }
                }
                keyb = BaseVals.FirstOrDefault(x => x.Key == 144);
                if (keyb != null)
                    keyb.Val = bValue / bMinusValue;
                else
                    BaseVals.Add(new KeyBase(144, bValue / bMinusValue));
            }
            // weapon speed
            if (LongVals.Any(x => x.Key == 218103839)) {
                // Weapon speed reverses the sign: matched tiers are added, giving bValue +
                // bMinusValue. Example: 30 with 2596 active and no wearer tier gives 30 + 20 = 50.
                bValue = LongVals.Where(x => x.Key == 218103839).First().Val;
                bMinusValue = 0;
                if (ActiveSpellCount != 0) {
                    if (ActiveSpells.Contains(6100))
                        bMinusValue += 40;
                    else if (ActiveSpells.Contains(4672))
                        bMinusValue += 30;
                    else if (ActiveSpells.Contains(2596))
                        bMinusValue += 20;
                    else if (ActiveSpells.Contains(2608))
                        bMinusValue += 10;
                }
                if (LongVals.Any(x => x.Key == 10)) {
                    if (LongVals.Where(x => x.Key == 10).First().Val != 0) // equiped
                        if (ToonEnchants.Count != 0) {
                            if (ToonEnchants.Contains(4417) || ToonEnchants.Contains(6031))
                                bMinusValue += 80;
                            else if (ToonEnchants.Contains(2116) || ToonEnchants.Contains(6030))
                                bMinusValue += 70;
                            else if (ToonEnchants.Contains(1627) || ToonEnchants.Contains(6029))
                                bMinusValue += 60;
                            else if (ToonEnchants.Contains(1626) || ToonEnchants.Contains(6028))
                                bMinusValue += 50;
                            else if (ToonEnchants.Contains(1625) || ToonEnchants.Contains(6027))
                                bMinusValue += 40;
                            else if (ToonEnchants.Contains(1624) || ToonEnchants.Contains(6026))
                                bMinusValue += 30;
                            else if (ToonEnchants.Contains(1623) || ToonEnchants.Contains(6025))
                                bMinusValue += 20;
                            else if (ToonEnchants.Contains(31) || ToonEnchants.Contains(6024))
                                bMinusValue += 10;
                        }
                }
                keyb = BaseVals.FirstOrDefault(x => x.Key == 218103839);
                if (keyb != null)
                    keyb.Val = bValue + bMinusValue;
                else
                    BaseVals.Add(new KeyBase(218103839, bValue + bMinusValue));
            }
            // max damage
            if (LongVals.Any(x => x.Key == 218103842)) {
                // Max damage follows the subtractive pattern with whole-number tiers. Example: 40
                // with 4661 active and an equipped wearer holding 1614 gives 40 - (7 + 12) = 21.
                bValue = LongVals.Where(x => x.Key == 218103842).First().Val;
                bMinusValue = 0;
                if (ActiveSpellCount != 0) {
                    if (ActiveSpells.Contains(6089))
                        bMinusValue += 10;
                    else if (ActiveSpells.Contains(4661))
                        bMinusValue += 7;
                    else if (ActiveSpells.Contains(2586))
                        bMinusValue += 4;
                    else if (ActiveSpells.Contains(2598))
                        bMinusValue += 2;
                    else if (ActiveSpells.Contains(2486))
                        bMinusValue += 2;
                }
                if (LongVals.Any(x => x.Key == 10)) {
                    if (LongVals.Where(x => x.Key == 10).First().Val != 0) // equiped
                        if (ToonEnchants.Count != 0) {
                            // The top wearer tier matches any of four spell ids; the remaining
                            // tiers each accept two.
                            if (ToonEnchants.Contains(5183) || ToonEnchants.Contains(4395) || ToonEnchants.Contains(5997) || ToonEnchants.Contains(5998))
                                bMinusValue += 24;
                            else if (ToonEnchants.Contains(2096) || ToonEnchants.Contains(5996))
                                bMinusValue += 22;
                            else if (ToonEnchants.Contains(1616) || ToonEnchants.Contains(5995))
                                bMinusValue += 20;
                            else if (ToonEnchants.Contains(1615) || ToonEnchants.Contains(5994))
                                bMinusValue += 16;
                            else if (ToonEnchants.Contains(1614) || ToonEnchants.Contains(5993))
                                bMinusValue += 12;
                            else if (ToonEnchants.Contains(1613) || ToonEnchants.Contains(5992))
                                bMinusValue += 8;
                            else if (ToonEnchants.Contains(1612) || ToonEnchants.Contains(5991))
                                bMinusValue += 4;
                            else if (ToonEnchants.Contains(35) || ToonEnchants.Contains(5990))
                                bMinusValue += 2;
                        }
                }
                keyb = BaseVals.FirstOrDefault(x => x.Key == 218103842);
                if (keyb != null)
                    keyb.Val = bValue - bMinusValue;
                else
                    BaseVals.Add(new KeyBase(218103842, bValue - bMinusValue));
            }
            // mana conversion                       
            if (DoubleVals.Any(x => x.Key == 152)) {
                // Key 152 in DoubleVals follows the subtractive pattern with small fractional
                // tiers, the largest removing 0.07 from item spells and 0.08 from the wearer.
                bValue = DoubleVals.Where(x => x.Key == 152).First().Val;
                bMinusValue = 0;
                if (ActiveSpellCount != 0) {
                    if (ActiveSpells.Contains(6098))
                        bMinusValue += 0.07;
                    else if (ActiveSpells.Contains(4670))
                        bMinusValue += 0.05;
                    else if (ActiveSpells.Contains(3250))
                        bMinusValue += 0.03;
                    else if (ActiveSpells.Contains(3251))
                        bMinusValue += 0.01;
                }
                if (LongVals.Any(x => x.Key == 10)) {
                    if (LongVals.Where(x => x.Key == 10).First().Val != 0) // equipped
                        if (ToonEnchants.Count != 0) {
                            if (ToonEnchants.Contains(4414) || ToonEnchants.Contains(5182) || ToonEnchants.Contains(6022) || ToonEnchants.Contains(6023))
                                bMinusValue += 0.08;
                            else if (ToonEnchants.Contains(3259) || ToonEnchants.Contains(6021))
                                bMinusValue += 0.07;
                            else if (ToonEnchants.Contains(3258) || ToonEnchants.Contains(6020))
                                bMinusValue += 0.06;
                            else if (ToonEnchants.Contains(3257) || ToonEnchants.Contains(6019))
                                bMinusValue += 0.05;
                            else if (ToonEnchants.Contains(3256) || ToonEnchants.Contains(6018))
                                bMinusValue += 0.04;
                            else if (ToonEnchants.Contains(3255) || ToonEnchants.Contains(6017))
                                bMinusValue += 0.03;
                            else if (ToonEnchants.Contains(3254) || ToonEnchants.Contains(6016))
                                bMinusValue += 0.02;
                            else if (ToonEnchants.Contains(3253) || ToonEnchants.Contains(6015))
                                bMinusValue += 0.01;
                        }
                }
                keyb = BaseVals.FirstOrDefault(x => x.Key == 152);
                if (keyb != null)
                    keyb.Val = bValue - bMinusValue;
                else
                    BaseVals.Add(new KeyBase(152, bValue - bMinusValue));
            }

        }

        #endregion

        /// <summary>
        /// Every instance returns 0, so hash-based collections place all objects in one bucket and
        /// decide matches through Equals, which compares Id.
        /// </summary>
        public override int GetHashCode() {
            int hash = 0;
            return hash;
        }
        /// <summary>
        /// Equality is by Id only; property contents are ignored, and null or any other type is
        /// never equal.
        /// </summary>
        public override bool Equals(object obj) {
            AetherObject that = obj as AetherObject;
            if (that == null) { return false; }
            return this.Id == that.Id;
        }

        /// <summary>
        /// Reference check first, so two nulls compare equal and a single null compares unequal
        /// before Equals is reached.
        /// </summary>
        public static bool operator ==(AetherObject lhs, AetherObject rhs) {
            if (ReferenceEquals(lhs, rhs))
                return true;
            
            if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
                return false;

            return lhs.Equals(rhs);
        }
        
        /// <summary>
        /// Defined as the negation of == so both operators stay consistent.
        /// </summary>
        public static bool operator !=(AetherObject lhs, AetherObject rhs) {
            return !(lhs == rhs);
        }

        #region Protobuf Kvs
        /// <summary>
        /// Text of the last update time, replaced by the create-message constructor, Identify and
        /// Update. The ProtoMember numbers name fields in stored data, so changing one stops
        /// existing saved data from mapping onto that property.
        /// </summary>
        [ProtoMember(2000)]
        public string LogTime {
            get { return _LogTime; }
            set { _LogTime = value; }
        }

        [ProtoMember(2001)]
        public int Id {
            get { return _Id; }
            set { _Id = value; }
        }

        /// <summary>
        /// Filled only by CreateBaseValues. Like the other collections, the getter creates an empty
        /// set on first read, which also covers objects deserialized without this member.
        /// </summary>
        [ProtoMember(2002)]
        public HashSet<KeyBase> BaseVals {
            get { return _BaseVals ?? (_BaseVals = new HashSet<KeyBase>()); }
            set { _BaseVals = value; }
        }

        [ProtoMember(2006)]
        public HashSet<KeyBool> BoolVals {
            get { return _BoolVals ?? (_BoolVals = new HashSet<KeyBool>()); }
            set { _BoolVals = value; }
        }

        /// <summary>
        /// Entries compare by Key alone, so this set holds at most one entry per key and Add with
        /// an existing key leaves the old entry in place.
        /// </summary>
        [ProtoMember(2007)]
        public HashSet<KeyLong> LongVals {
            get { return _LongVals ?? (_LongVals = new HashSet<KeyLong>()); }
            set { _LongVals = value; }
        }

        [ProtoMember(2008)]
        public HashSet<KeyDouble> DoubleVals {
            get { return _DoubleVals ?? (_DoubleVals = new HashSet<KeyDouble>()); }
            set { _DoubleVals = value; }
        }

        [ProtoMember(2009)]
        public HashSet<KeyString> StringVals {
            get { return _StringVals ?? (_StringVals = new HashSet<KeyString>()); }
            set { _StringVals = value; }
        }

        [ProtoMember(2010)]
        public HashSet<KeyQuad> QuadVals {
            get { return _QuadVals ?? (_QuadVals = new HashSet<KeyQuad>()); }
            set { _QuadVals = value; }
        }

        [ProtoMember(2011)]
        public HashSet<KeyResource> ResourceVals {
            get { return _ResourceVals ?? (_ResourceVals = new HashSet<KeyResource>()); }
            set { _ResourceVals = value; }
        }

        /// <summary>
        /// Entries compare by SpellId; Flags carries the per-spell state ActiveSpells filters on.
        /// </summary>
        [ProtoMember(2012)]
        public HashSet<ObjectSpell> SpellVals {
            get { return _SpellVals ?? (_SpellVals = new HashSet<ObjectSpell>()); }
            set { _SpellVals = value; }
        }

        /// <summary>
        /// Palettes, Textures and Models keep message order; Update replaces each list whole when
        /// its count is nonzero.
        /// </summary>
        [ProtoMember(2013)]
        public List<int> Palettes {
            get { return _Palettes ?? (_Palettes = new List<int>()); }
            set { _Palettes = value; }
        }

        [ProtoMember(2014)]
        public List<txture> Textures {
            get { return _Textures ?? (_Textures = new List<txture>()); }
            set { _Textures = value; }
        }

        [ProtoMember(2015)]
        public List<model> Models {
            get { return _Models ?? (_Models = new List<model>()); }
            set { _Models = value; }
        }

        /// <summary>
        /// Set true by Identify and serialized, so a reloaded object still shows it was appraised.
        /// </summary>
        [ProtoMember(2016)]
        public bool HasIdData {
            get { return _HasIdData; }
            set { _HasIdData = value; }
        }

        /// <summary>
        /// Debuff timers are ProtoIgnore and exist only for the current session; a deserialized
        /// object starts with an empty list through this getter.
        /// </summary>
        [ProtoIgnore]
        public List<ObjectDebuff> DebuffSpells {
            get { return _DebuffSpells ?? (_DebuffSpells = new List<ObjectDebuff>()); }
            set { _DebuffSpells = value; }
        }
        [ProtoIgnore]
        public double FractionalHealth {
            get { return _FractionalHealth; }
            set { _FractionalHealth = value; }
        }

        [ProtoIgnore]
        public double FractionalMana {
            get { return _FractionalMana; }
            set { _FractionalMana = value; }
        }

        /// <summary>
        /// Vitals are not serialized either; they come only from Identify.
        /// </summary>
        [ProtoIgnore]
        public HashSet<KeyVital> VitalVals {
            get { return _VitalVals ?? (_VitalVals = new HashSet<KeyVital>()); }
            set { _VitalVals = value; }
        }
        #endregion

        #region Object/Item Properties

        /// <summary>
        /// Caches the key-1 entry after the first successful lookup. Identify, Update and Set
        /// change that entry in place, so the cached object reflects later renames. With no key-1
        /// entry the getter returns an empty string and retries the lookup on the next read.
        /// </summary>
        [ProtoIgnore]
        public string Name {
            get {
                if (_NameKey == null) {
                    _NameKey = StringVals.FirstOrDefault(x => x.Key == 1);
                }

                if (_NameKey != null)
                    return _NameKey.Val;

                return string.Empty;
            }
        }

        [ProtoIgnore]
        public int ActiveSpellCount {
            get {
                // Caches the key-218103848 entry written by Identify; until that entry exists the
                // getter returns 0 and looks again on each read.
                if (_ActiveSpellKey == null) {
                    _ActiveSpellKey = LongVals.FirstOrDefault(x => x.Key == 218103848);
                }

                if (_ActiveSpellKey != null) {
                    return (int)_ActiveSpellKey.Val;
                }

                return 0;
            }
        }

        /// <summary>
        /// These expression-bodied getters share one pattern: look the key up once, keep the entry
        /// in a field, and read its Val on each call; a missing key yields 0 and is looked up again
        /// next time. The stored long is cast to int.
        /// </summary>
        [ProtoIgnore]
        public int Container => (int)((_KeyContainer ?? (_KeyContainer = LongVals.FirstOrDefault(x => x.Key == 218103810)))?.Val ?? 0);

        [ProtoIgnore]
        public int Icon => (int)((_KeyIcon ?? (_KeyIcon = LongVals.FirstOrDefault(x => x.Key == 218103809)))?.Val ?? 0);

        [ProtoIgnore]
        public int Type => (int)((_KeyType ?? (_KeyType = LongVals.FirstOrDefault(x => x.Key == 218103808)))?.Val ?? 0);

        /// <summary>
        /// Value keeps the full long without a cast.
        /// </summary>
        [ProtoIgnore]
        public long Value => (_KeyValue ?? (_KeyValue = LongVals.FirstOrDefault(x => x.Key == 19 /* VALUE_INT */ )))?.Val ?? 0;

        /// <summary>
        /// True whenever an EQUIP_POSSIBLE_INT entry exists, whatever its value, including 0.
        /// </summary>
        [ProtoIgnore]
        public bool Equipable => (_KeyEquipable ?? (_KeyEquipable = LongVals.FirstOrDefault(x => x.Key == 218103822 /* EQUIP_POSSIBLE_INT */ ))) != null;

        /// <summary>
        /// Unlike Equipable, this needs the key-10 entry to exist and hold a nonzero value;
        /// SetEquippedSlot(0) therefore makes it false while keeping the entry.
        /// </summary>
        [ProtoIgnore]
        public bool Equipped => (_KeyEquipped ?? (_KeyEquipped = LongVals.FirstOrDefault(x => x.Key == 10 /* EQUIP_ACTUAL_INT */))) != null && _KeyEquipped.Val != 0;

        /// <summary>
        /// Shares the _KeyEquipable cache with Equipable, so whichever is read first fills it for
        /// both.
        /// </summary>
        [ProtoIgnore]
        public int EquipableSlots => (int)((_KeyEquipable ?? (_KeyEquipable = LongVals.FirstOrDefault(x => x.Key == 218103822 /* EQUIP_POSSIBLE_INT */)))?.Val ?? 0);

        /// <summary>
        /// Shares the _KeyEquipped cache with Equipped in the same way.
        /// </summary>
        [ProtoIgnore]
        public int EquippedSlots => (int)((_KeyEquipped ?? (_KeyEquipped = LongVals.FirstOrDefault(x => x.Key == 10 /* EQUIP_ACTUAL_INT */)))?.Val ?? 0);


        /// <summary>
        /// Classifies the object from three stored words: the category word (key 218103834, local
        /// Flags1), the behavior word (218103835, local Flags2) and the create-message flags1
        /// (218103832, local Flags3). Later steps override earlier ones, so their order matters. A
        /// result other than Unknown is cached and never recomputed, so later changes to those keys
        /// do not reclassify the object; an Unknown result is recomputed on every read.
        /// </summary>
        [ProtoIgnore]
        public AetherEnums.AObjectClass ObjectClass {
            get {
                if (_ObjectClass == AetherEnums.AObjectClass.Unknown) {
                    KeyLong Flags1 = LongVals.FirstOrDefault(x => x.Key == 218103834);
                    KeyLong Flags2 = LongVals.FirstOrDefault(x => x.Key == 218103835);
                    KeyLong Flags3 = LongVals.FirstOrDefault(x => x.Key == 218103832);
                    // A missing word counts as 0, which matches no bit and leaves the class
                    // Unknown unless another word decides it.
                    long flags1 = 0;
                    long flags2 = 0;
                    long flags3 = 0;
                    if (Flags1 != null)
                        flags1 = Flags1.Val;
                    if (Flags2 != null)
                        flags2 = Flags2.Val;
                    if (Flags3 != null)
                        flags3 = Flags3.Val;
                    // Category bits are tested from lowest to highest and the first set bit wins.
                    // Example: category 0x102 has bits 0x2 and 0x100 set and yields Armor, not
                    // MissileWeapon.
                    if ((flags1 & 0x00000001) != 0) //melee wep
                        _ObjectClass = AetherEnums.AObjectClass.MeleeWeapon;
                    else if ((flags1 & 0x00000002) != 0) //armor
                        _ObjectClass = AetherEnums.AObjectClass.Armor;
                    else if ((flags1 & 0x00000004) != 0) //clothing
                        _ObjectClass = AetherEnums.AObjectClass.Clothing;
                    else if ((flags1 & 0x00000008) != 0) //jewlery
                        _ObjectClass = AetherEnums.AObjectClass.Jewelry;
                    else if ((flags1 & 0x00000010) != 0) //monster
                        _ObjectClass = AetherEnums.AObjectClass.Monster;
                    else if ((flags1 & 0x00000020) != 0) //food
                        _ObjectClass = AetherEnums.AObjectClass.Food;
                    else if ((flags1 & 0x00000040) != 0) //money
                        _ObjectClass = AetherEnums.AObjectClass.Money;
                    else if ((flags1 & 0x00000080) != 0) //misc
                        _ObjectClass = AetherEnums.AObjectClass.Misc;
                    else if ((flags1 & 0x00000100) != 0) //missile wep
                        _ObjectClass = AetherEnums.AObjectClass.MissileWeapon;
                    else if ((flags1 & 0x00000200) != 0) //container
                        _ObjectClass = AetherEnums.AObjectClass.Container;
                    else if ((flags1 & 0x00000400) != 0) //bundle / stackable  (pyreal)
                        _ObjectClass = AetherEnums.AObjectClass.Bundle;
                    else if ((flags1 & 0x00000800) != 0) //valuable
                        _ObjectClass = AetherEnums.AObjectClass.Gem;
                    else if ((flags1 & 0x00001000) != 0) //components
                        _ObjectClass = AetherEnums.AObjectClass.SpellComponent;
                    else if ((flags1 & 0x00004000) != 0) //key
                        _ObjectClass = AetherEnums.AObjectClass.Key;
                    else if ((flags1 & 0x00008000) != 0) //caster
                        _ObjectClass = AetherEnums.AObjectClass.WandStaffOrb;
                    else if ((flags1 & 0x00010000) != 0) //portals
                        _ObjectClass = AetherEnums.AObjectClass.Portal;
                    else if ((flags1 & 0x00040000) != 0) //trade notes
                        _ObjectClass = AetherEnums.AObjectClass.TradeNote;
                    else if ((flags1 & 0x00080000) != 0) //mana stone
                        _ObjectClass = AetherEnums.AObjectClass.ManaStone;
                    else if ((flags1 & 0x00100000) != 0) //service
                        _ObjectClass = AetherEnums.AObjectClass.Services;
                    else if ((flags1 & 0x00200000) != 0) //plant
                        _ObjectClass = AetherEnums.AObjectClass.Plant;
                    else if ((flags1 & 0x00400000) != 0) //cooking
                        _ObjectClass = AetherEnums.AObjectClass.BaseCooking;
                    else if ((flags1 & 0x00800000) != 0) //alch
                        _ObjectClass = AetherEnums.AObjectClass.BaseAlchemy;
                    else if ((flags1 & 0x01000000) != 0) //fletching
                        _ObjectClass = AetherEnums.AObjectClass.BaseFletching;
                    else if ((flags1 & 0x02000000) != 0) //cooking
                        _ObjectClass = AetherEnums.AObjectClass.CraftedCooking;
                    else if ((flags1 & 0x04000000) != 0) //alch
                        _ObjectClass = AetherEnums.AObjectClass.CraftedAlchemy;
                    else if ((flags1 & 0x08000000) != 0) //fletching
                        _ObjectClass = AetherEnums.AObjectClass.CraftedFletching;
                    else if ((flags1 & 0x20000000) != 0) //ust
                        _ObjectClass = AetherEnums.AObjectClass.Ust;
                    else if ((flags1 & 0x40000000) != 0) //salvage
                        _ObjectClass = AetherEnums.AObjectClass.Salvage;
                    // Behavior bit 0x1 overrides any category result with Container.
                    if ((flags2 & 0x00000001) != 0) //container
                        _ObjectClass = AetherEnums.AObjectClass.Container;

                    // The first matching behavior bit in this chain overrides again; for example
                    // an object with behavior bits 0x1 and 0x8 ends as Player.
                    if ((flags2 & 0x00000008) != 0)
                        _ObjectClass = AetherEnums.AObjectClass.Player;
                    else if ((flags2 & 0x00000200) != 0)
                        _ObjectClass = AetherEnums.AObjectClass.Vendor;
                    else if ((flags2 & 0x00001000) != 0)
                        _ObjectClass = AetherEnums.AObjectClass.Door;
                    else if ((flags2 & 0x00002000) != 0)
                        _ObjectClass = AetherEnums.AObjectClass.Corpse;
                    else if ((flags2 & 0x00004000) != 0)
                        _ObjectClass = AetherEnums.AObjectClass.Lifestone;
                    else if ((flags2 & 0x00008000) != 0)
                        _ObjectClass = AetherEnums.AObjectClass.Food;
                    else if ((flags2 & 0x00010000) != 0)
                        _ObjectClass = AetherEnums.AObjectClass.HealingKit;
                    else if ((flags2 & 0x00020000) != 0)
                        _ObjectClass = AetherEnums.AObjectClass.Lockpick;
                    else if ((flags2 & 0x00040000) != 0)
                        _ObjectClass = AetherEnums.AObjectClass.Portal;
                    else if ((flags2 & 0x00800000) != 0)
                        _ObjectClass = AetherEnums.AObjectClass.Foci;

                    // Journal, Sign and Book are chosen only when nothing earlier matched and both
                    // category bit 0x2000 and behavior bit 0x100 are set.
                    if ((flags1 & 0x00002000) != 0 && (flags2 & 0x00000100) != 0 && _ObjectClass == AetherEnums.AObjectClass.Unknown) {
                        if ((flags2 & 0x00000002) != 0)
                            _ObjectClass = AetherEnums.AObjectClass.Journal;
                        else if ((flags2 & 0x00000004) != 0)
                            _ObjectClass = AetherEnums.AObjectClass.Sign;
                        else if ((flags2 & 0x00000010) != 0)
                            _ObjectClass = AetherEnums.AObjectClass.Book;
                    }
                    // Scroll overrides any earlier result when category bit 0x2000 and bit
                    // 0x400000 of the create-message flags1 are both set.
                    if ((flags1 & 0x00002000) > 0)
                        if ((flags3 & 0x00400000) > 0)
                            _ObjectClass = AetherEnums.AObjectClass.Scroll;
                    // A Monster is refined last: without behavior bit 0x10 it becomes Npc, with
                    // both 0x10 and 0x04000000 it becomes Summoned, and with 0x10 alone it stays
                    // Monster.
                    if (_ObjectClass == AetherEnums.AObjectClass.Monster) {
                        if ((flags2 & 0x00000010) == 0)
                            _ObjectClass = AetherEnums.AObjectClass.Npc;
                        else if ((flags2 & 0x04000000) != 0)
                            _ObjectClass = AetherEnums.AObjectClass.Summoned;
                    }

                }
                return _ObjectClass;
            }
        }

        /// <summary>
        /// The count Identify stored from the raw spell entries, not SpellVals.Count.
        /// </summary>
        [ProtoIgnore]
        public int SpellCount => (int)((_SpellCountKey ?? (_SpellCountKey = LongVals.FirstOrDefault(x => x.Key == 218103838)))?.Val ?? 0);

        /// <summary>
        /// Max health from the key-7 vital; 0 until Identify supplies vitals.
        /// </summary>
        [ProtoIgnore]
        public int BaseHealth {
            get {
                if (_BaseHealth == null) {
                    _BaseHealth = VitalVals.FirstOrDefault(x => x.Key == 7 /* Health */);
                }
                if (_BaseHealth != null)
                    return _BaseHealth.Base;
                return 0;
            }
        }

        /// <summary>
        /// Current health from the same key-7 entry, cached in its own field apart from BaseHealth.
        /// </summary>
        [ProtoIgnore]
        public int CurrentHealth {
            get {
                if (_CurrentHealth == null) {
                    _CurrentHealth = VitalVals.FirstOrDefault(x => x.Key == 7 /* Health */);
                }
                if (_CurrentHealth != null)
                    return _CurrentHealth.Current;
                return 0;
            }
        }

        /// <summary>
        /// Reads the STACK_INT entry that the create-message constructor, Update and SetStack
        /// write.
        /// </summary>
        [ProtoIgnore]
        public int StackCount => (int)((_StackCount ?? (_StackCount = LongVals.FirstOrDefault(x => x.Key == 218103814)))?.Val ?? 0);

        /// <summary>
        /// Reads STACK_LIMIT_INT, written only from the create message when its flag bit is set.
        /// </summary>
        [ProtoIgnore]
        public int StackMax => (int)((_StackMax ?? (_StackMax = LongVals.FirstOrDefault(x => x.Key == 218103815)))?.Val ?? 0);
        #endregion

        #region Stats
        /// <summary>
        /// Returns the value of a spell or item property from the items full list.  If not found, returns zero.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public long Values(AetherEnums.ALongValueKeys key) {
            // One-entry cache: if the last entry found has the requested key, its live Val is
            // returned without a scan. A miss rescans and replaces the cache, which becomes null
            // when the key is absent, so the next call scans again. The enum is cast to int to
            // match stored keys.
            if (_LastLongValue != null && _LastLongValue.Key == (int)key)
                return _LastLongValue.Val;

            _LastLongValue = LongVals.FirstOrDefault(x => x.Key == (int)key);
            if (_LastLongValue != null)
                return _LastLongValue.Val;

            return 0;
        }

        /// <summary>
        /// Same one-entry cache, kept apart per value type so reads of different types do not evict
        /// each other.
        /// </summary>
        public long Values(AetherEnums.AQuadValueKeys key) {
            if (_LastQuadValue != null && _LastQuadValue.Key == (int)key)
                return _LastQuadValue.Val;

            _LastQuadValue = QuadVals.FirstOrDefault(x => x.Key == (int)key);
            if (_LastQuadValue != null)
                return _LastQuadValue.Val;

            return 0;
        }

        public double Values(AetherEnums.ADoubleValueKeys key) {
            if (_LastDoubleValue != null && _LastDoubleValue.Key == (int)key)
                return _LastDoubleValue.Val;

            _LastDoubleValue = DoubleVals.FirstOrDefault(x => x.Key == (int)key);
            if (_LastDoubleValue != null)
                return _LastDoubleValue.Val;

            return 0;
        }

        public bool Values(AetherEnums.ABoolValueKeys key) {
            if (_LastBoolValue != null && _LastBoolValue.Key == (int)key)
                return _LastBoolValue.Val;

            _LastBoolValue = BoolVals.FirstOrDefault(x => x.Key == (int)key);
            if (_LastBoolValue != null)
                return _LastBoolValue.Val;

            // A missing bool reads as false.
            return false;
        }

        public string Values(AetherEnums.AStringValueKeys key) {
            if (_LastStringValue != null && _LastStringValue.Key == (int)key)
                return _LastStringValue.Val;

            _LastStringValue = StringVals.FirstOrDefault(x => x.Key == (int)key);
            if (_LastStringValue != null)
                return _LastStringValue.Val;

            // A missing string reads as an empty string rather than null.
            return string.Empty;
        }

        /// <summary>
        /// Base values are computed lazily: the first call on an object with no BaseVals runs
        /// CreateBaseValues with the spell ids of the current character's enchantments from Decal's
        /// CharacterFilter. Once any base value exists, later calls reuse the stored ones even if
        /// the character's enchantments have changed.
        /// </summary>
        public double Values(AetherEnums.ABaseValueKeys key) {
            if (BaseVals.Count == 0)
                CreateBaseValues(new HashSet<int>(CoreManager.Current.CharacterFilter.Enchantments.Select(x => x.SpellId)));

            if (_LastBaseValue != null && _LastBaseValue.Key == (int)key)
                return _LastBaseValue.Val;

            _LastBaseValue = BaseVals.FirstOrDefault(x => x.Key == (int)key);
            if (_LastBaseValue != null)
                return _LastBaseValue.Val;

            // A property with no base value reads as 0.
            return 0;
        }

        #endregion

        /// <summary>
        /// Reads the live position from Decal's world filter by Id rather than from anything stored
        /// on this object.
        /// </summary>
        public string Coordinates() {
            return CoreManager.Current.WorldFilter[_Id].Coordinates().ToString();
        }
        /// <summary>
        /// Rebuilt from SpellVals on every access: the ids of entries whose Flags equal -0x8000.
        /// Identify counts this set and CreateBaseValues treats it as the item's active spells.
        /// </summary>
        [ProtoIgnore]
        public HashSet<int> ActiveSpells { get { return new HashSet<int>(SpellVals.Where(x => x.Flags == -0x8000).Select(x => x.SpellId)); } }

        /// <summary>
        /// All spell ids regardless of flags, also rebuilt on each access. The gear score methods
        /// test this set, so a spell counts there whether or not it is active.
        /// </summary>
        [ProtoIgnore]
        public HashSet<int> Spells { get { return new HashSet<int>(SpellVals.Select(x => x.SpellId).Distinct()); } }

        #region Calculated Types
        /// <summary>
        /// Adds item level, armor, rating, skill and offense scores, subtracts the variance
        /// penalty, then adds tinkering and imbue bonuses. Each component returns 0 for object
        /// classes it does not handle, so a piece of jewelry, for example, scores only item level,
        /// ratings and any bonuses.
        /// </summary>
        public double GetGearScore() {
            double Score = 0.0;
            Score += Values(AetherEnums.ALongValueKeys.MaxItemLevel);
            Score += GetArmorScore();
            Score += GetRatingScore();
            Score += GetSkillScore();
            Score += GetOffenseScore();
            Score -= GetVariancePenalty();
            
            // The tinker bonus applies only when SalvageWorkmanship is nonzero and the object is a
            // weapon or caster or has armor level; it is 10 minus the times tinkered, so an item
            // tinkered 3 times gains 7 and one tinkered 12 times loses 2.
            if (Values(AetherEnums.ADoubleValueKeys.SalvageWorkmanship) != 0)
                // updated for tinkering bonus change for non-jewelry
                if (ObjectClass == AetherEnums.AObjectClass.MeleeWeapon ||
                     ObjectClass == AetherEnums.AObjectClass.MissileWeapon ||
                     ObjectClass == AetherEnums.AObjectClass.WandStaffOrb ||
                     Values(AetherEnums.ALongValueKeys.ArmorLevel) > 0)
                    Score += 10 - Values(AetherEnums.ALongValueKeys.NumberTimesTinkered);    // 10 infused/imbued/whatever

            if (Values(AetherEnums.ALongValueKeys.Imbued) != 0)
                Score += 1; // enlightenment
            // Math.Round's default midpoint rule rounds halves to the even neighbour, so 42.5
            // becomes 42 and 43.5 becomes 44; the int result is then returned as a double.
            return Convert.ToInt32(Math.Round(Score,0));
        }

        /// <summary>
        /// Scores armor and clothing only. Starting from a twentieth of the base armor level, it
        /// adds points for armor spells and then either a flat 12 when Unenchantable reads 0, or
        /// per-element protection deductions otherwise.
        /// </summary>
        private double GetArmorScore() {
            if (ObjectClass != AetherEnums.AObjectClass.Armor && ObjectClass != AetherEnums.AObjectClass.Clothing)
                return 0.0;
            // Objects whose equippable slots include any of these three bits score 0 here.
            int ObjectSlots = (int)Values(AetherEnums.ALongValueKeys.EquipableSlots);
            if ((ObjectSlots & 2) != 0)
                return 0.0;
            if ((ObjectSlots & 64) != 0)
                return 0.0;
            if ((ObjectSlots & 134217728) != 0)
                return 0.0;
            // Uses the base armor level from CreateBaseValues and adds spell points separately
            // below. Example: base armor 600 gives 30 before spells.
            double ArmorScore = Values(AetherEnums.ABaseValueKeys.ArmorLevel) / 20.0;
            double ProtValue = 1.0;

            #region Armor Level Spells

            // First matching tier only: 6095 adds 4, stepping down to 2604 adding 1.
            if (Spells.Contains(6095))
                ArmorScore += 4;
            else if (Spells.Contains(4667))
                ArmorScore += 3;
            else if (Spells.Contains(2592))
                ArmorScore += 2;
            else if (Spells.Contains(2604))
                ArmorScore += 1;

            if (Values(AetherEnums.ALongValueKeys.Unenchantable) == 0) // no life spells, so stop here
                return ArmorScore + 12;

            // Second armor chain, worth up to 12 points, again first match only.
            if (Spells.Contains(4407) || Spells.Contains(3908))
                ArmorScore += 12;
            else if (Spells.Contains(2108))
                ArmorScore += 11;
            else if (Spells.Contains(1486))
                ArmorScore += 10;
            else if (Spells.Contains(1485))
                ArmorScore += 7.5;
            else if (Spells.Contains(1484))
                ArmorScore += 5;
            else if (Spells.Contains(1483))
                ArmorScore += 3.75;
            else if (Spells.Contains(1482))
                ArmorScore += 2.5;
            else if (Spells.Contains(51))
                ArmorScore += 1;

            #endregion

            #region Acid Spells

            // Each element starts from its base protection, adds the first matching tier of each
            // of two spell chains, and is penalised only if the total stays below 2.0.
            ProtValue = Values(AetherEnums.ABaseValueKeys.AcidProt);
            if (Spells.Contains(6088))
                ProtValue += .25;
            else if (Spells.Contains(4660))
                ProtValue += .20;
            else if (Spells.Contains(2585))
                ProtValue += .15;
            else if (Spells.Contains(2597))
                ProtValue += .1;

            if (Spells.Contains(4391))
                ProtValue += 2.0;
            else if (Spells.Contains(2092))
                ProtValue += 1.7;
            else if (Spells.Contains(1498))
                ProtValue += 1.5;
            else if (Spells.Contains(1497))
                ProtValue += 1.0;
            else if (Spells.Contains(1496))
                ProtValue += 0.75;
            else if (Spells.Contains(1495))
                ProtValue += 0.5;
            else if (Spells.Contains(1494))
                ProtValue += 0.25;
            else if (Spells.Contains(1493))
                ProtValue += 0.1;

            // Example: a total of 1.2 deducts 5 - 1.2/0.4 = 2 points; at 2.0 the formula would
            // give 0, so the penalty shrinks smoothly to nothing at the threshold.
            if (ProtValue < 2.0) // no life spells, deduct
                ArmorScore -= 5 - ProtValue / 0.4; // 0.4 acid prot = 1 life weight

            #endregion

            #region Cold Spells

            // Cold, fire and lightning repeat the acid steps with their own spell ids and the same
            // 0.4 weighting.
            ProtValue = Values(AetherEnums.ABaseValueKeys.ColdProt);
            if (Spells.Contains(6093))
                ProtValue += .25;
            else if (Spells.Contains(4665))
                ProtValue += .20;
            else if (Spells.Contains(2590))
                ProtValue += .15;
            else if (Spells.Contains(2602))
                ProtValue += .1;

            if (Spells.Contains(4403))
                ProtValue += 2.0;
            else if (Spells.Contains(2104))
                ProtValue += 1.7;
            else if (Spells.Contains(1528))
                ProtValue += 1.5;
            else if (Spells.Contains(1527))
                ProtValue += 1.0;
            else if (Spells.Contains(1526))
                ProtValue += 0.75;
            else if (Spells.Contains(1525))
                ProtValue += 0.5;
            else if (Spells.Contains(1524))
                ProtValue += 0.25;
            else if (Spells.Contains(1523))
                ProtValue += 0.1;
            if (ProtValue < 2.0) // no life spells, deduct
                ArmorScore -= 5 - ProtValue / 0.4; // 0.4 prot = 1 life weight

            #endregion

            #region Fire Spells

            ProtValue = Values(AetherEnums.ABaseValueKeys.FireProt);
            if (Spells.Contains(6092))
                ProtValue += .25;
            else if (Spells.Contains(4664))
                ProtValue += .20;
            else if (Spells.Contains(2589))
                ProtValue += .15;
            else if (Spells.Contains(2601))
                ProtValue += .1;

            if (Spells.Contains(4401))
                ProtValue += 2.0;
            else if (Spells.Contains(2102))
                ProtValue += 1.7;
            else if (Spells.Contains(1552))
                ProtValue += 1.5;
            else if (Spells.Contains(1551))
                ProtValue += 1.0;
            else if (Spells.Contains(1550))
                ProtValue += 0.75;
            else if (Spells.Contains(1549))
                ProtValue += 0.5;
            else if (Spells.Contains(1548))
                ProtValue += 0.25;
            else if (Spells.Contains(1547))
                ProtValue += 0.1;
            if (ProtValue < 2.0) // no life spells, deduct
                ArmorScore -= 5 - ProtValue / 0.4; // 0.4 prot = 1 life weight

            #endregion

            #region Lightning Spells

            ProtValue = Values(AetherEnums.ABaseValueKeys.LightningProt);
            if (Spells.Contains(6099))
                ProtValue += .25;
            else if (Spells.Contains(4671))
                ProtValue += .20;
            else if (Spells.Contains(2595))
                ProtValue += .15;
            else if (Spells.Contains(2607))
                ProtValue += .1;

            if (Spells.Contains(4409))
                ProtValue += 2.0;
            else if (Spells.Contains(2110))
                ProtValue += 1.7;
            else if (Spells.Contains(1540))
                ProtValue += 1.5;
            else if (Spells.Contains(1539))
                ProtValue += 1.0;
            else if (Spells.Contains(1538))
                ProtValue += 0.75;
            else if (Spells.Contains(1537))
                ProtValue += 0.5;
            else if (Spells.Contains(1536))
                ProtValue += 0.25;
            else if (Spells.Contains(1535))
                ProtValue += 0.1;
            if (ProtValue < 2.0) // no life spells, deduct
                ArmorScore -= 5 - ProtValue / 0.4; // 0.4 prot = 1 life weight

            #endregion

            #region Bludgeon Spells

            // Bludgeon, pierce and slash repeat the same steps with their own spell ids but a 0.2
            // weighting.
            ProtValue = Values(AetherEnums.ABaseValueKeys.BludgeonProt);
            if (Spells.Contains(6090))
                ProtValue += .25;
            else if (Spells.Contains(4662))
                ProtValue += .20;
            else if (Spells.Contains(2587))
                ProtValue += .15;
            else if (Spells.Contains(2599))
                ProtValue += .1;

            if (Spells.Contains(4397))
                ProtValue += 2.0;
            else if (Spells.Contains(2098))
                ProtValue += 1.7;
            else if (Spells.Contains(1516))
                ProtValue += 1.5;
            else if (Spells.Contains(1515))
                ProtValue += 1.0;
            else if (Spells.Contains(1514))
                ProtValue += 0.75;
            else if (Spells.Contains(1513))
                ProtValue += 0.5;
            else if (Spells.Contains(1512))
                ProtValue += 0.25;
            else if (Spells.Contains(1511))
                ProtValue += 0.1;
            // Physical elements weigh twice as much: a total of 1.2 deducts 10 - 1.2/0.2 = 4
            // points, again reaching 0 at 2.0.
            if (ProtValue < 2.0) // no life spells, deduct
                ArmorScore -= 10 - ProtValue / 0.2; // 0.2 prot = 1 life weight

            #endregion

            #region Pierce Spells

            ProtValue = Values(AetherEnums.ABaseValueKeys.PierceProt);
            if (Spells.Contains(6096))
                ProtValue += .25;
            else if (Spells.Contains(4668))
                ProtValue += .20;
            else if (Spells.Contains(2593))
                ProtValue += .15;
            else if (Spells.Contains(2605))
                ProtValue += .1;

            if (Spells.Contains(4212))
                ProtValue += 2.0;
            else if (Spells.Contains(2113))
                ProtValue += 1.7;
            else if (Spells.Contains(1574))
                ProtValue += 1.5;
            else if (Spells.Contains(1573))
                ProtValue += 1.0;
            else if (Spells.Contains(1572))
                ProtValue += 0.75;
            else if (Spells.Contains(1571))
                ProtValue += 0.5;
            else if (Spells.Contains(1570))
                ProtValue += 0.25;
            else if (Spells.Contains(1569))
                ProtValue += 0.1;
            if (ProtValue < 2.0) // no life spells, deduct
                ArmorScore -= 10 - ProtValue / 0.2; // 0.2 prot = 1 life weight

            #endregion

            #region Slash Spells

            ProtValue = Values(AetherEnums.ABaseValueKeys.SlashProt);
            if (Spells.Contains(6097))
                ProtValue += .25;
            else if (Spells.Contains(4669))
                ProtValue += .20;
            else if (Spells.Contains(2594))
                ProtValue += .15;
            else if (Spells.Contains(2606))
                ProtValue += .1;

            if (Spells.Contains(4293))
                ProtValue += 2.0;
            else if (Spells.Contains(2094))
                ProtValue += 1.7;
            else if (Spells.Contains(1562))
                ProtValue += 1.5;
            else if (Spells.Contains(1561))
                ProtValue += 1.0;
            else if (Spells.Contains(1560))
                ProtValue += .75;
            else if (Spells.Contains(1559))
                ProtValue += .50;
            else if (Spells.Contains(1568))
                ProtValue += .25;
            else if (Spells.Contains(37))
                ProtValue += 0.1;
            if (ProtValue < 2.0) // no life spells, deduct
                ArmorScore -= 10 - ProtValue / 0.2; // 0.2 prot = 1 life weight

            #endregion

            // The result can be negative when several protections fall well short of 2.0.
            return ArmorScore;
        }
        /// <summary>
        /// Sums the six rating properties as stored; absent ratings add 0.
        /// </summary>
        private double GetRatingScore() {
            return (Values(AetherEnums.ALongValueKeys.Crit)
                       + Values(AetherEnums.ALongValueKeys.CritResist)
                       + Values(AetherEnums.ALongValueKeys.CritDam)
                       + Values(AetherEnums.ALongValueKeys.CritDamResist)
                       + Values(AetherEnums.ALongValueKeys.Dam)
                       + Values(AetherEnums.ALongValueKeys.DamResist));
        }
        /// <summary>
        /// Weapons and casters only. Defense bonuses stored as multipliers count as percentage
        /// points, so 1.15 adds 15; a stored 0 is skipped instead of contributing -100.
        /// </summary>
        private double GetSkillScore() {
            if (ObjectClass != AetherEnums.AObjectClass.MeleeWeapon && ObjectClass != AetherEnums.AObjectClass.MissileWeapon && ObjectClass != AetherEnums.AObjectClass.WandStaffOrb)
                return 0.0;

            double SkillScore = 0.0;

            #region Shared Skills

            if (Values(AetherEnums.ABaseValueKeys.MeleeDefenseBonus) != 0)
                SkillScore += (Values(AetherEnums.ABaseValueKeys.MeleeDefenseBonus) - 1) * 100;

            // shared core
            if (Values(AetherEnums.ADoubleValueKeys.MissileDBonus) != 0)
                SkillScore += (Values(AetherEnums.ADoubleValueKeys.MissileDBonus) - 1) * 100;

            // shared core
            if (Values(AetherEnums.ADoubleValueKeys.MagicDBonus) != 0)
                SkillScore += (Values(AetherEnums.ADoubleValueKeys.MagicDBonus) - 1) * 100;

            #endregion

            // Melee adds the base attack bonus in the same percentage form without the zero check,
            // so 1.1 adds 10 and a value of 0 adds -100.
            if (ObjectClass == AetherEnums.AObjectClass.MeleeWeapon) {
                SkillScore += (Values(AetherEnums.ABaseValueKeys.AttackBonus) - 1) * 100;
            }
            else if (ObjectClass == AetherEnums.AObjectClass.WandStaffOrb) {
                // Casters add the base mana conversion times 100 with no subtraction, so 0.05 adds
                // 5.
                SkillScore += (Values(AetherEnums.ABaseValueKeys.ManaCBonus) * 100);
            }
            // Spell points use Spells, so inactive spells count too. The first chain applies to
            // all three classes; the next adds melee-only points or, for casters, a share of the
            // base mana conversion.
            if (SpellCount > 0) {
                if (Spells.Contains(6091))
                    SkillScore += 9;
                else if (Spells.Contains(4663))
                    SkillScore += 7;
                else if (Spells.Contains(2588))
                    SkillScore += 5;
                else if (Spells.Contains(2600))
                    SkillScore += 3;
                if (ObjectClass == AetherEnums.AObjectClass.MeleeWeapon) // melee only
                {
                    if (Spells.Contains(6094))
                        SkillScore += 9;
                    else if (Spells.Contains(4666))
                        SkillScore += 7;
                    else if (Spells.Contains(2591))
                        SkillScore += 5;
                    else if (Spells.Contains(2603))
                        SkillScore += 3;
                }
                else if (ObjectClass == AetherEnums.AObjectClass.WandStaffOrb) // caster only
                {
                    // Scaled by the base mana conversion: with 0.05 and spell 3200 present, 0.20 *
                    // 0.05 adds 0.01.
                    if (Spells.Contains(6087))
                        SkillScore += 0.30 * Values(AetherEnums.ABaseValueKeys.ManaCBonus);
                    else if (Spells.Contains(6086))
                        SkillScore += 0.25 * Values(AetherEnums.ABaseValueKeys.ManaCBonus);
                    else if (Spells.Contains(3200))
                        SkillScore += 0.20 * Values(AetherEnums.ABaseValueKeys.ManaCBonus);
                    else if (Spells.Contains(3202))
                        SkillScore += 0.15 * Values(AetherEnums.ABaseValueKeys.ManaCBonus);
                    else if (Spells.Contains(3199))
                        SkillScore += 0.10 * Values(AetherEnums.ABaseValueKeys.ManaCBonus);
                    else if (Spells.Contains(3201))
                        SkillScore += 0.05 * Values(AetherEnums.ABaseValueKeys.ManaCBonus);
                }


            }
            return SkillScore;
        }

        /// <summary>
        /// Melee weapons only. Counts how many times the variance must be multiplied by 0.8 to fall
        /// below a threshold set by the wield attribute; other attributes give 0.
        /// </summary>
        private double GetVariancePenalty() {
            if (ObjectClass != AetherEnums.AObjectClass.MeleeWeapon)
                return 0.0;
            double Penalty = 0.0;
            if (Values(AetherEnums.ALongValueKeys.WieldReqAttribute) == 44) // strength primary
            {
                // Example with variance 0.5 against 0.33: 0.5, 0.4, 0.32, so n = 2 is the penalty.
                // A variance already below the threshold gives n = 0, and one still above it after
                // n = 9 also leaves 0.
                for (int n = 0; n < 10; ++n) {
                    if (Values(AetherEnums.ADoubleValueKeys.Variance) * Math.Pow(0.8, n) < .33) // warGUI suggests less than
                    {
                        Penalty = n;
                        break;
                    }
                }
            }
            // Same search with threshold 0.28; variance 0.5 gives 0.5, 0.4, 0.32, 0.256, a penalty
            // of 3.
            if (Values(AetherEnums.ALongValueKeys.WieldReqAttribute) == 45 || Values(AetherEnums.ALongValueKeys.WieldReqAttribute) == 46) // quickness/coordination
            {
                for (int n = 0; n < 10; ++n) {
                    if (Values(AetherEnums.ADoubleValueKeys.Variance) * Math.Pow(0.8, n) < .28)
                    {
                        Penalty = n;
                        break;
                    }
                }
            }
            return Penalty;
        }

        /// <summary>
        /// True when the cleave animation value is 2 or the multi-strike skill requirement is 160
        /// or 320; GetOffenseScore uses it to pick a damage multiplier.
        /// </summary>
        [ProtoIgnore]
        private bool MSCleave {
            get {
                if (Values(AetherEnums.ALongValueKeys.CleaveAnimation) == 2) // using cleaving strike motion
                    return true;
                if (Values(AetherEnums.ALongValueKeys.MultiStrikeSkillRequired) == 160) // longsword uses flurry/brizik
                    return true;
                if (Values(AetherEnums.ALongValueKeys.MultiStrikeSkillRequired) == 320) // axe uses flurry/brizik
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Weapons and casters only. Melee starts from base max damage and may replace it with a
        /// scaled value by wield attribute and motion; missile scores damage and elemental bonuses;
        /// casters score the versus-monsters bonus. Melee and missile then add item damage spells,
        /// casters their mana conversion spells.
        /// </summary>
        private double GetOffenseScore() {
            if (ObjectClass != AetherEnums.AObjectClass.MeleeWeapon && ObjectClass != AetherEnums.AObjectClass.MissileWeapon && ObjectClass != AetherEnums.AObjectClass.WandStaffOrb)
                return 0.0;
            double OffenseScore = 0.0;
            if (ObjectClass == AetherEnums.AObjectClass.MeleeWeapon) {
                OffenseScore = Values(AetherEnums.ABaseValueKeys.MaxDamage);
                // Attribute 44: mastery 1 scales by 1.158, otherwise a cleaving motion scales by
                // 1.896, otherwise the base stays. Example: base 50 with MSCleave gives 94.8.
                if (Values(AetherEnums.ALongValueKeys.WieldReqAttribute) == 44) // strength
                {
                    if (Values(AetherEnums.ALongValueKeys.WeaponMastery) == 1) // polearm doesn't have cleaving/thrusting, cleaving caused by strength mod
                        OffenseScore = Values(AetherEnums.ABaseValueKeys.MaxDamage) * 1.158;
                    else if (MSCleave) // cleaving strike motion, strength affects damage
                        OffenseScore = Values(AetherEnums.ABaseValueKeys.MaxDamage) * 1.896;
                }
                else if (Values(AetherEnums.ALongValueKeys.WieldReqAttribute) == 41) // coordination
                {
                    // Attribute 41: a non-cleaving motion scales by 0.9454, a cleaving one keeps
                    // the base.
                    if (MSCleave == false) // multi strike motion
                        OffenseScore = Values(AetherEnums.ABaseValueKeys.MaxDamage) * 0.9454;
                    else // cleaving strike motion, coordination affects damage
                        OffenseScore = Values(AetherEnums.ABaseValueKeys.MaxDamage);
                }
                else if (Values(AetherEnums.ALongValueKeys.WieldReqAttribute) == 45 || Values(AetherEnums.ALongValueKeys.WieldReqAttribute) == 46) // quickness & coordination
                {
                    // Attributes 45 and 46: mastery 1 is tested after MSCleave and wins, so a
                    // weapon matching both scores 1.153 times base.
                    if (MSCleave) // cleaving strike motion, quickness affects damage
                        OffenseScore = Values(AetherEnums.ABaseValueKeys.MaxDamage) * 1.9332;
                    if (Values(AetherEnums.ALongValueKeys.WeaponMastery) == 1) // polearm (1), thrusting strike motion
                                OffenseScore = Values(AetherEnums.ABaseValueKeys.MaxDamage) * 1.153;
                }
                else
                {
                    // Any other attribute adds base max damage to the value already set above,
                    // giving twice the base; 30 becomes 60.
                    OffenseScore += Values(AetherEnums.ABaseValueKeys.MaxDamage);
                }
            }
            else if (ObjectClass == AetherEnums.AObjectClass.MissileWeapon) {
                // Damage bonus in steps of 0.04: 1.2 gives (1.2 - 1) / 0.04 = 5 points.
                OffenseScore += (Values(AetherEnums.ADoubleValueKeys.DamageBonus) - 1)/.04;
                OffenseScore += Values(AetherEnums.ALongValueKeys.ElementalDmgBonus);
                // Mastery 8 adds 6 and mastery 10 adds 1; other masteries add nothing.
                if (Values(AetherEnums.ALongValueKeys.WeaponMastery) == 8) // atlatl takes multi shots, slowest bow shoots 4
                    OffenseScore += 6;
                else if (Values(AetherEnums.ALongValueKeys.WeaponMastery) == 10)
                    OffenseScore += 1;
            }
            else if (ObjectClass == AetherEnums.AObjectClass.WandStaffOrb) {
                // Only a bonus of at least 1 counts, in percentage points: 1.12 adds 12.
                if (Values(AetherEnums.ABaseValueKeys.ElementalDamageVersusMonsters) >= 1) // monster_mod
                    OffenseScore += (Values(AetherEnums.ABaseValueKeys.ElementalDamageVersusMonsters) - 1)*100;
            }
            // Uses Spells, so a damage spell counts even when it is not active.
            if (ObjectClass == AetherEnums.AObjectClass.MeleeWeapon || ObjectClass == AetherEnums.AObjectClass.MissileWeapon) { // shared
                if (Spells.Contains(6089))
                    OffenseScore += 10;
                else if (Spells.Contains(4661))
                    OffenseScore += 7;
                else if (Spells.Contains(2586))
                    OffenseScore += 4;
                else if (Spells.Contains(2598))
                    OffenseScore += 2;
                else if (Spells.Contains(2486))
                    OffenseScore += 2;
            }
            else if (ObjectClass == AetherEnums.AObjectClass.WandStaffOrb) { // caster life spells
                if (Spells.Contains(6098))
                    OffenseScore += 7;
                else if (Spells.Contains(4670))
                    OffenseScore += 5;
                else if (Spells.Contains(3250))
                    OffenseScore += 3;
                else if (Spells.Contains(3251))
                    OffenseScore += 1;
            }

            return OffenseScore;
        }
        #endregion

        #region Garbage Collection Related

        /// <summary>
        /// Backing fields for the protobuf properties; the collection fields stay null until their
        /// getter first runs.
        /// </summary>
        private List<int> _Palettes;
        private List<txture> _Textures;
        private List<model> _Models;

        private string _LogTime;
        private int _Id;
        private HashSet<KeyBool> _BoolVals;
        private HashSet<KeyLong> _LongVals;
        private HashSet<KeyDouble> _DoubleVals;
        private HashSet<KeyString> _StringVals;
        private HashSet<KeyQuad> _QuadVals;
        private HashSet<KeyResource> _ResourceVals;
        private HashSet<KeyVital> _VitalVals;
        private HashSet<KeyBase> _BaseVals;
        private HashSet<ObjectSpell> _SpellVals;
        /// <summary>
        /// Not serialized; both start at 1 in the constructors and at 0 on a deserialized object.
        /// </summary>
        private double _FractionalHealth;
        private double _FractionalMana;

        private bool _HasIdData;
        private List<ObjectDebuff> _DebuffSpells;
        /// <summary>
        /// ObjectClass result; recomputed on each read while it equals Unknown.
        /// </summary>
        private AetherEnums.AObjectClass _ObjectClass;
        /// <summary>
        /// Lookup caches for the read-side properties. Each holds a reference to an entry in one of
        /// the sets, so in-place updates show through without a new lookup.
        /// </summary>
        private KeyString _NameKey;
        private KeyLong _ActiveSpellKey;
        private KeyLong _KeyContainer;
        private KeyLong _KeyIcon;
        private KeyLong _SpellCountKey;
        private KeyVital _BaseHealth;
        private KeyVital _CurrentHealth;
        private KeyLong _StackCount;
        private KeyLong _StackMax;
        private KeyLong _KeyType;
        private KeyLong _KeyValue;
        private KeyLong _KeyEquipable;
        private KeyLong _KeyEquipped;
        /// <summary>
        /// Last-hit caches for the Values overloads, one per value type.
        /// </summary>
        private KeyLong _LastLongValue;
        private KeyQuad _LastQuadValue;
        private KeyDouble _LastDoubleValue;
        private KeyBool _LastBoolValue;
        private KeyBase _LastBaseValue;
        private KeyString _LastStringValue;



        #endregion
    }
}
