/*
 * Tests the events and window state the filter derives from server and client messages. Covered
 * here are combat, trade, vendor, allegiance, friends, the character list, and using or
 * materializing items. Item messages of type 63301 are sent first where a later step refers to an
 * object id. Each test subscribes to an event, replays a short sequence, and checks the events
 * collected and the filter state.
 */
using System.Collections.Generic;
using System.Linq;
using AetherEnums;
using Xunit;

namespace AetherFilter.Tests
{
    public class EventTests : FilterTests
    {
        [Theory]
        [InlineData(433, CombatTypes.Melee, "Drudge", "", -1)]
        [InlineData(434, CombatTypes.Melee, "", "Drudge", 2)]
        [InlineData(435, CombatTypes.Evade, "Drudge", "", -1)]
        [InlineData(436, CombatTypes.Evade, "", "Drudge", -1)]
        public void CombatMessagesTellWhoStruckWhom(int gameEvent, CombatTypes type, string target, string attacker, int location)
        {
            var combat = new List<CombatEventArgs>();
            Filter.CombatMessage += (sender, e) => combat.Add(e);
            Server("{'type':63408,'event':" + gameEvent + ",'target':'Drudge','attacker':'Drudge','location':2,'damage':30}");
            CombatEventArgs hit = Assert.Single(combat);
            Assert.Equal(type, hit.CombatType);
            Assert.Equal(target, hit.Target ?? "");
            Assert.Equal(attacker, hit.Attacker ?? "");
            Assert.Equal(location, hit.Location);
        }

        [Fact]
        public void TradeStatusFollowsEachTradeStep()
        {
            var steps = new List<TradeEvents>();
            Filter.TradeMessage += (sender, e) => steps.Add(e.TradeEvent);
            // Items 7 and 8 are made known before the trade, so their adds can be placed in the
            // trade windows.
            Server("{'type':63301,'object':7,'game':{'name':'Gem'}}");
            Server("{'type':63301,'object':8,'game':{'name':'Note'}}");
            TradeStatus trade = Filter.TradeStatus;
            Server("{'type':63408,'event':509,'trader':100,'tradee':200}");
            Assert.True(trade.InTrade);
            Assert.Equal(new[] { 100, 200 }, new[] { trade.Trader1, trade.Trader2 });
            Assert.Equal(WindowState.Trade, Filter.WindowState);
            Server("{'type':63408,'event':512,'item':7,'side':1}");
            Server("{'type':63408,'event':512,'item':8,'side':2}");
            // Item 99 was never sent, so it stays out of window 2. It still raises a third
            // AddToTrade, as the step list at the end shows.
            Server("{'type':63408,'event':512,'item':99,'side':2}");
            Assert.Equal(new[] { 7 }, trade.TradeWindow1.Select(x => x.Id));
            Assert.Equal(new[] { 8 }, trade.TradeWindow2.Select(x => x.Id));
            Server("{'type':63408,'event':514,'trader':200}");
            Server("{'type':63408,'event':514,'trader':100}");
            // Event 515 withdraws trader 100's accept, leaving only trader 200 accepted.
            Server("{'type':63408,'event':515,'trader':100}");
            Assert.Equal(new[] { false, true }, new[] { trade.Trader1Accepted, trade.Trader2Accepted });
            // Event 517 empties both windows and clears both accepts, but the trade stays open.
            Server("{'type':63408,'event':517,'trader':100}");
            Assert.Empty(trade.TradeWindow1.Concat(trade.TradeWindow2));
            Assert.False(trade.Trader2Accepted);
            Server("{'type':63408,'event':512,'item':7,'side':1}");
            // Event 511 ends the trade, resets both traders to 0, empties the windows and closes
            // the window state.
            Server("{'type':63408,'event':511,'reason':0}");
            Assert.False(trade.InTrade);
            Assert.Equal(new[] { 0, 0 }, new[] { trade.Trader1, trade.Trader2 });
            Assert.Empty(trade.TradeWindow1);
            Assert.Equal(WindowState.Closed, Filter.WindowState);
            // Ten steps are expected: one open, the four adds including the unknown item 99, two
            // accepts, the unaccept, the reset and the end.
            Assert.Equal(new[] { TradeEvents.OpenTrade, TradeEvents.AddToTrade, TradeEvents.AddToTrade, TradeEvents.AddToTrade, TradeEvents.AcceptTrade,
                TradeEvents.AcceptTrade, TradeEvents.UnacceptTrade, TradeEvents.ResetTrade, TradeEvents.AddToTrade, TradeEvents.EndTrade }, steps.ToArray());
        }

        [Fact]
        public void ApproachingAVendorListsItsGoods()
        {
            Server("{'type':63408,'event':98,'merchant':60,'buyCategories':1,'buyRate':0.8,'sellRate':1.2,'itemCount':2,'items':["
                + "{'count':-1,'object':61,'game':{'name':'Sword','category':1,'flags1':8,'value':500}},"
                + "{'count':10,'object':62,'game':{'name':'Scroll of Strength','category':8192,'behavior':4194304}}]}");
            Vendor vendor = Filter.Vendor;
            Assert.Equal(WindowState.Vendor, Filter.WindowState);
            Assert.Equal(60, vendor.VendorId);
            // The message's buyRate of 0.8 is expected as SellToVendorRate.
            Assert.Equal(0.8f, vendor.SellToVendorRate);
            Vendor.VendorItem sword = vendor.VendorItems.Single(x => x.Id == 61);
            Assert.Equal("Sword", sword.Name);
            Assert.Equal(500, sword.Values(ALongValueKeys.Value));
            // Category 8192 with behavior 4194304, which is 0x400000, makes this item a Scroll.
            Assert.Equal(AObjectClass.Scroll, vendor.VendorItems.Single(x => x.Id == 62).ObjectClass);
        }

        [Theory]
        [InlineData(3, 0, 0, AObjectClass.MeleeWeapon)]
        [InlineData(1, 0x8000, 0, AObjectClass.Food)]
        [InlineData(0x10, 0, 0, AObjectClass.Npc)]
        [InlineData(0x10, 0x10, 0, AObjectClass.Monster)]
        [InlineData(0x2000, 0x104, 0, AObjectClass.Sign)]
        [InlineData(0x2000, 0, 0x400000, AObjectClass.Scroll)]
        public void VendorItemClassFollowsCategoryThenType(int category, int type, int behavior, AObjectClass expected)
        {
            Server("{'type':63408,'event':98,'merchant':60,'itemCount':1,'items':[{'object':61,'game':{'category':" + category
                + ",'type':" + type + ",'behavior':" + behavior + "}}]}");
            Assert.Equal(expected, Filter.Vendor.VendorItems.Single().ObjectClass);
        }

        [Fact]
        public void AllegianceMembersLogInAndOut()
        {
            // This logon arrives before any allegiance exists. Member 5 is then absent from the
            // count of 3 checked below.
            Server("{'type':63408,'event':634,'member':5,'logon':true}");
            Server("{'type':63408,'event':32,'allegianceName':'Order','allegianceSize':2,'recordCount':2,'records':["
                + "{'treeParent':0,'character':1,'online':false},{'treeParent':1,'character':2,'online':false}]}");
            AllegianceInfo allegiance = Filter.Allegiance;
            Assert.Equal("Order", allegiance.AllegianceName);
            // The record with treeParent 0 is character 1, which is the expected monarch.
            Assert.Equal(1, allegiance.MonarchId);
            Server("{'type':63408,'event':634,'member':2,'logon':true}");
            // Member 3 is not in the records but is added on logon, making three members.
            Server("{'type':63408,'event':634,'member':3,'logon':true}");
            Assert.Equal(new[] { 2, 3 }, allegiance.Members.Where(x => x.Online).Select(x => x.CharacterId).OrderBy(x => x));
            Assert.Equal(3, allegiance.Members.Count);
        }

        [Fact]
        public void FriendsListIsReplacedOrUpdatedByType()
        {
            // Type 1 adds to the list, 0 replaces the whole list, 2 removes, and 4 updates. Friend
            // 9 is gone once the type 0 list arrives.
            Server("{'type':63408,'event':33,'type':1,'friendsCount':1,'friends':[{'friend':9,'name':'Early'}]}");
            Assert.Equal(new[] { 9 }, Filter.Friends.FriendsList.Select(x => x.FriendId));
            Server("{'type':63408,'event':33,'type':0,'friendsCount':2,'friends':[{'friend':1,'name':'Ann'},{'friend':2,'name':'Bob'}]}");
            Friends friends = Filter.Friends;
            Server("{'type':63408,'event':33,'type':1,'friendsCount':1,'friends':[{'friend':3,'name':'Cy'}]}");
            Server("{'type':63408,'event':33,'type':2,'friendsCount':1,'friends':[{'friend':1}]}");
            Server("{'type':63408,'event':33,'type':4,'friendsCount':1,'friends':[{'friend':2,'name':'Bob','online':true}]}");
            // Later updates change the same Friends instance rather than creating a new one.
            Assert.Same(friends, Filter.Friends);
            Assert.Equal(new[] { 2, 3 }, friends.FriendsList.Select(x => x.FriendId).OrderBy(x => x));
            Assert.True(friends.FriendsList.Single(x => x.FriendId == 2).Online);
        }

        [Fact]
        public void CharacterListIsRefilledInPlace()
        {
            List<Characters> list = Filter.CharacterList;
            Server("{'type':63064,'characterCount':2,'characters':[{'character':1,'name':'Ann'},{'character':2,'name':'Bob'}]}");
            // The second list replaces the first inside the same List instance, leaving only Cy.
            Server("{'type':63064,'characterCount':1,'characters':[{'character':3,'name':'Cy'}]}");
            Assert.Same(list, Filter.CharacterList);
            Assert.Equal(new[] { "Cy" }, list.Select(x => x.Name));
        }

        [Fact]
        public void UsingAnItemAndMaterializingRaiseActions()
        {
            var used = new List<int>();
            int materialized = 0;
            Filter.ActionUseItem += (sender, target) => used.Add(target);
            Filter.ActionMaterialize += sender => materialized++;
            // Category 2048 and category 536870912, which is 0x20000000, decide what using each
            // item does to the window state.
            Server("{'type':63301,'object':7,'game':{'name':'Gem','category':2048}}");
            Server("{'type':63301,'object':8,'game':{'name':'Ust','category':536870912}}");
            Client("{'type':63409,'action':54,'object':7}");
            Assert.Equal(WindowState.Closed, Filter.WindowState);
            // Using item 8 opens the Ust window. Both uses raise ActionUseItem, in the order 7
            // then 8.
            Client("{'type':63409,'action':54,'object':8}");
            Assert.Equal(WindowState.Ust, Filter.WindowState);
            // Client action 161 raises ActionMaterialize once.
            Client("{'type':63409,'action':161}");
            Assert.Equal(new[] { 7, 8 }, used);
            Assert.Equal(1, materialized);
        }
    }
}
