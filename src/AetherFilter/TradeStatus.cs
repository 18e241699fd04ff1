/*
 * Holds the state of one trade between two parties: whether a trade is open, the two trader ids,
 * each side's accept flag and a set of items per side. Every setter is internal, so only code in
 * this assembly changes the state, and each small method resets or updates just one piece. Nothing
 * ties the methods together, so the caller decides the order, for example setting the traders
 * before calling SetAccept.
 */
using System.Collections.Generic;

namespace AetherFilter
{
    public class TradeStatus
    {
        #region Property Backing
        bool _InTrade;
        int _Trader1;
        int _Trader2;
        bool _Trader1Accepted;
        bool _Trader2Accepted;
        
        HashSet<AetherObject> _TradeWindow1 = new HashSet<AetherObject>();
        HashSet<AetherObject> _Tradewindow2 = new HashSet<AetherObject>();
        #endregion Property Backing

        #region Properties
        public bool InTrade
        {
            get
            {
                return _InTrade;
            }
        }

        public int Trader1
        {
            get
            {
                return _Trader1;
            }
        }

        public int Trader2
        {
            get
            {
                return _Trader2;
            }
        }

        public bool Trader1Accepted
        {
            get
            {
                return _Trader1Accepted;
            }
        }

        public bool Trader2Accepted
        {
            get
            {
                return _Trader2Accepted;
            }
        }

        /// <summary>
        /// Returns the live set rather than a copy, so changes made by whoever holds it show up
        /// here.
        /// </summary>
        public HashSet<AetherObject> TradeWindow1
        {
            get
            {
                return _TradeWindow1;
            }
        }

        public HashSet<AetherObject> TradeWindow2
        {
            get
            {
                return _Tradewindow2;
            }
        }
        #endregion Properties

        #region Constructors
        internal TradeStatus() {}
        #endregion Constructors

        #region Methods
        internal void SetInTrade(bool trade)
        {
            _InTrade = trade;
        }

        internal void ResetTradeLists()
        {
            _TradeWindow1.Clear();
            _Tradewindow2.Clear();
        }

        internal void ResetAccepted()
        {
            _Trader1Accepted = false;
            _Trader2Accepted = false;
        }

        internal void ResetTraders()
        {
            _Trader1 = 0;
            _Trader2 = 0;
        }

        /// <summary>
        /// Window 1 goes to the first set, and any other number, not just 2, goes to the second.
        /// HashSet.Add ignores an object already present according to AetherObject's equality.
        /// </summary>
        internal void AddToTradeWindow(int window, AetherObject ao)
        {
            if (window == 1)
            {
                _TradeWindow1.Add(ao);
            }
            else
            {
                TradeWindow2.Add(ao);
            }
        }

        internal void SetTrader(int trader, int TraderId)
        {
            if (trader == 1)
            {
                _Trader1 = TraderId;
            }
            else
            {
                _Trader2 = TraderId;
            }
        }

        /// <summary>
        /// Matches by id, not by slot: if traderid equals Trader1, that flag changes, otherwise
        /// Trader2's does, including for an id that matches neither trader. If both traders are
        /// still 0 and traderid is 0, Trader1's flag is the one set.
        /// </summary>
        internal void SetAccept(int traderid, bool accepted)
        {
            if (_Trader1 == traderid)
            {
                _Trader1Accepted = accepted;
            }
            else
            {
                _Trader2Accepted = accepted;
            }
        }
        #endregion Methods
    }
}
