/*
 * Two states of the game's state machine, each named after its type.
 */
using DalriVex.FSM;

namespace DalriVex.FlatArmy
{
    public class HangarState : State
    {
        public static readonly string StateName = typeof(HangarState).Name;
    }

    public class CombatState : State
    {
        public static readonly string StateName = typeof(CombatState).Name;
    }
}
