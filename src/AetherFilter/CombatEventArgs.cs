/*
 * Turns a combat network message into a read-only event object. The constructor keeps the raw
 * message and, based on its "event" code, copies only the fields that code carries. Fields a code
 * does not fill keep their defaults. Whether Target or Attacker is non-empty shows which of the
 * two damage or evade codes supplied the data.
 */
using dw = Decal.Adapter.Wrappers;
using Decal.Adapter;

namespace AetherFilter
{
    //===========================================================================
    public class CombatEventArgs
    {
        private NetworkMessageEventArgs _MessageEvent;
        public NetworkMessageEventArgs MessageEvent { get { return _MessageEvent; } }

        private AetherEnums.CombatTypes _CombatType;
        public AetherEnums.CombatTypes CombatType { get { return _CombatType; } }

        private int _AttacksCompleted;
        public int AttacksCompleted { get { return _AttacksCompleted; } }

        /// <summary>
        /// Stays empty unless the event code carries a target name.
        /// </summary>
        private string _Target = string.Empty;
        public string Target { get { return _Target; } }

        /// <summary>
        /// Stays empty unless the event code carries an attacker name.
        /// </summary>
        private string _Attacker = string.Empty;
        public string Attacker { get { return _Attacker; } }

        private int _DamageType;
        public int DamageType { get { return _DamageType; } }
        
        private double _Severity;
        public double Severity { get { return _Severity; } }

        private int _Damage;
        public int Damage { get { return _Damage; } }

        /// <summary>
        /// A value of -1 means no location. Only event 0x01B2 sets this field.
        /// </summary>
        private int _Location = -1;
        public int Location { get { return _Location; } }

        private bool _Critical;
        public bool Critical { get { return _Critical; } }

        internal CombatEventArgs(NetworkMessageEventArgs e)
        {
            _MessageEvent = e;

            // The event code decides which named fields exist in the message, so each case reads
            // only its own set.
            int value = e.Message.Value<int>("event");

            switch (value)
            {
                // Reads only the attack count. CombatType stays at the enum's zero value.
                case 0x01A7: // 423
                    _AttacksCompleted = e.Message.Value<int>("number");
                    break;
                // Reads the target name together with damage type, severity, damage and critical
                // flag. No location is read here.
                case 0x01B1: // 433
                    _CombatType = AetherEnums.CombatTypes.Melee;
                    _Target = e.Message.Value<string>("target");
                    _DamageType = e.Message.Value<int>("type");
                    _Severity = e.Message.Value<double>("severity");
                    _Damage = e.Message.Value<int>("damage");
                    _Critical = e.Message.Value<bool>("critical");
                    break;
                // Reads the attacker name together with damage details and the hit location.
                case 0x01B2: // 434
                    _CombatType = AetherEnums.CombatTypes.Melee;
                    _DamageType = e.Message.Value<int>("type");
                    _Attacker = e.Message.Value<string>("attacker");
                    _Severity = e.Message.Value<double>("severity");
                    _Damage = e.Message.Value<int>("damage");
                    _Location = e.Message.Value<int>("location");
                    _Critical = e.Message.Value<bool>("critical");
                    break;
                case 0x01B3: // 435
                    _CombatType = AetherEnums.CombatTypes.Evade;
                    _Target = e.Message.Value<string>("target");
                    break;
                case 0x01B4: // 436
                    _CombatType = AetherEnums.CombatTypes.Evade;
                    _Attacker = e.Message.Value<string>("attacker");
                    break;
                // Sets the combat type without reading any damage details.
                case 0x01B8: // 440
                    _CombatType = AetherEnums.CombatTypes.Melee;
                    break;
                // These codes read nothing, and neither does any code not listed. In those cases
                // only MessageEvent is set.
                case 0x01B5: // 437
                case 0x01B6: // 438
                case 0x01B7: // 439
                    break;
            }
        }
    }
}
