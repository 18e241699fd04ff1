/*
 * Records one spell cast: its animation, spell id, and the local time at which the record was
 * created.
 */
using System;

namespace AetherFilter
{
    class SpellCasts
    {
        internal int Animation = 0;
        internal int SpellId = 0;
        internal DateTime CastTime = DateTime.MinValue;
        internal SpellCasts(int animation, int spell)
        {
            CastTime = DateTime.Now;
            Animation = animation;
            SpellId = spell;
        }

    }
}
