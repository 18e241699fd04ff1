/*
 * Builds snapshots of an allegiance and of a friends list from Decal network messages, reading
 * each value by its field name. AllegianceInfo reads header counts, then one Member per record;
 * its LoginLogout later flips a known member's online flag or adds a bare member for an unknown
 * id. Friends loads a full list only from a type 0 message, and UpdateFriends then adds, removes
 * or replaces entries for types 1, 2 and 4. Every collection is a HashSet, so enumeration order is
 * unspecified.
 */
using System.Collections.Generic;
using System.Linq;
using Decal.Adapter;

namespace AetherFilter
{
    public class AllegianceInfo
    {
        private string _AllegianceName = string.Empty;
        public string AllegianceName
        {
            get { return _AllegianceName; }
        }

        private int _AllegianceSize;
        public int AllegianceSize
        {
            get { return _AllegianceSize; }
        }

        private int _Followers;
        public int Followers
        {
            get { return _Followers; }
        }

        private int _RecordCount;
        public int RecordCount
        {
            get { return _RecordCount; }
        }

        private HashSet<Member> _Members = new HashSet<Member>();
        public HashSet<Member> Members
        {
            // Recreates an empty set if the field is null; since the field is initialised inline,
            // this normally returns the same live set the class itself mutates.
            get { return _Members ?? (_Members = new HashSet<Member>()); }
        }

        public int MonarchId
        {
            get
            {
                // Picks the first member whose TreeParent is 0, or returns 0 if none match.
                // Members added through LoginLogout also have TreeParent 0, and HashSet order is
                // unspecified, so with such members present the result depends on enumeration
                // order.
                var monarch = _Members.Where(x => x.TreeParent == 0).FirstOrDefault();

                if (monarch != null)
                    return monarch.CharacterId;

                return 0;
            }
        }

        public AllegianceInfo()
        {
        }

        /// <summary>
        /// Reads the four header fields, then builds one Member from each of the first recordCount
        /// entries of the records struct; a count of 0 leaves Members empty. For example,
        /// recordCount 3 reads records.Struct(0) through Struct(2).
        /// </summary>
        public AllegianceInfo(NetworkMessageEventArgs e)
        {
            _AllegianceSize = e.Message.Value<int>("allegianceSize");
            _Followers = e.Message.Value<int>("followers");
            _RecordCount = e.Message.Value<int>("recordCount");
            _AllegianceName = e.Message.Value<string>("allegianceName");

            for (int i = 0; i < _RecordCount; i++)
            {
                var records = e.Message.Struct("records");
                _Members.Add(new Member(records.Struct(i)));
            }
        }

        /// <summary>
        /// Finds the member by the message's member id; if present, only its online flag changes,
        /// otherwise a new Member holding just the id and logon flag is added, with every other
        /// field left at zero.
        /// </summary>
        internal void LoginLogout(NetworkMessageEventArgs e)
        {
            var member = _Members.Where(x => x.CharacterId == e.Message.Value<int>("member")).FirstOrDefault();

            if (member != null)
            {
                member.LoginLogout(e);
                return;
            }
            member = new Member(e.Message.Value<int>("member"), e.Message.Value<bool>("logon"));
            _Members.Add(member);
        }

        /// <summary>
        /// One allegiance record; all fields are set by a constructor, and only Online changes
        /// afterwards, through LoginLogout.
        /// </summary>
        public class Member
        {
            private int _TreeParent;
            public int TreeParent
            { get { return _TreeParent; } }

            private int _CharacterId;
            public int CharacterId
            { get { return _CharacterId; } }

            private long _PendingXP;
            public long PendingXP
            { get { return _PendingXP; } }

            private long _TotalXP;
            public long TotalXP
            { get { return _TotalXP; } }

            private int _Gender;
            public int Gender
            { get { return _Gender; } }

            private int _Race;
            public int Race
            { get { return _Race; } }

            private int _Rank;
            public int Rank
            { get { return _Rank; } }

            private bool _Online;
            public bool Online
            { get { return _Online; } }

            private int _Loyalty;
            public int Loyalty
            { get { return _Loyalty; } }

            private int _Leadership;
            public int Leadership
            { get { return _Leadership; } }

            public Member()
            {
            }

            /// <summary>
            /// Used for members first seen in a login or logout message, so tree position, XP, rank
            /// and the rest stay at their defaults.
            /// </summary>
            internal Member(int Id, bool online)
            {
                _CharacterId = Id;
                _Online = online;
            }

            internal Member(MessageStruct MemberData)
            {
                _TreeParent = MemberData.Value<int>("treeParent");
                _CharacterId = MemberData.Value<int>("character");
                _PendingXP = MemberData.Value<long>("pendingXP");
                _TotalXP = MemberData.Value<long>("exp");
                _Gender = MemberData.Value<int>("gender");
                _Race = MemberData.Value<int>("race");
                _Rank = MemberData.Value<int>("rank");
                _Online = MemberData.Value<bool>("online");
                _Loyalty = MemberData.Value<int>("loyalty");
                _Leadership = MemberData.Value<int>("leadership");
            }

            internal void LoginLogout(NetworkMessageEventArgs e)
            {
                _Online = e.Message.Value<bool>("logon");
            }
        }
    }

    /// <summary>
    /// FriendsCount is the count field of the latest message handled, which after an update message
    /// is the number of changed entries, not the size of FriendsList.
    /// </summary>
    public class Friends
    {
        private int _FriendsCount;
        public int FriendsCount
        {
            get { return _FriendsCount; }
        }

        private HashSet<Friend> _FriendsList = new HashSet<Friend>();
        public HashSet<Friend> FriendsList
        {
            get { return _FriendsList; }
        }

        public Friends()
        {
        }

        /// <summary>
        /// Only a type 0 message fills the list; any other type leaves it empty while FriendsCount
        /// is still set.
        /// </summary>
        public Friends(NetworkMessageEventArgs e)
        {
            _FriendsCount = e.Message.Value<int>("friendsCount");
            int _Type = e.Message.Value<int>("type");

            if (_Type == 0)
            {
                _FriendsList.Clear();

                for (int i = 0; i < _FriendsCount; i++)
                {
                    _FriendsList.Add(new Friend(e.Message.Struct("friends").Struct(i)));
                }
            }
        }

        /// <summary>
        /// Applies an incremental change: type 1 adds each listed friend, type 2 removes entries
        /// matching each listed friend id, and type 4 removes then re-adds each one so its name and
        /// online flag are replaced. Any other type only overwrites FriendsCount.
        /// </summary>
        public void UpdateFriends(NetworkMessageEventArgs e)
        {
            _FriendsCount = e.Message.Value<int>("friendsCount");
            int _Type = e.Message.Value<int>("type");

            if (_Type == 1)
            {
                for (int i = 0; i < _FriendsCount; i++)
                {
                    _FriendsList.Add(new Friend(e.Message.Struct("friends").Struct(i)));
                }
            }

            if (_Type == 2)
            {
                for (int i = 0; i < _FriendsCount; i++)
                {
                    _FriendsList.RemoveWhere(x => x.FriendId == e.Message.Struct("friends").Struct(i).Value<int>("friend"));
                }
            }

            if (_Type == 4)
            {
                for (int i = 0; i < _FriendsCount; i++)
                {
                    // Removing first drops the old entry for this id before the fresh one is
                    // added.
                    _FriendsList.RemoveWhere(x => x.FriendId == e.Message.Struct("friends").Struct(i).Value<int>("friend"));
                    _FriendsList.Add(new Friend(e.Message.Struct("friends").Struct(i)));
                }
            }
        }

        public class Friend
        {
            private int _FriendId;
            public int FriendId
            {
                get { return _FriendId; }
            }

            private string _FriendName = string.Empty;
            public string FriendName
            {
                get { return _FriendName; }
            }

            private bool _Online;
            public bool Online
            {
                get { return _Online; }
            }

            public Friend()
            {
            }

            public Friend(MessageStruct FriendStruct)
            {
                _FriendId = FriendStruct.Value<int>("friend");
                _Online = FriendStruct.Value<bool>("online");
                _FriendName = FriendStruct.Value<string>("name");
            }
        }
    }
}
