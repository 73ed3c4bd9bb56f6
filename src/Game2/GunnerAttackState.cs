/*
 * An NPC state whose Enter, Execute and Exit overrides are empty, matching the base State's no-op
 * behaviour.
 */
using Microsoft.Xna.Framework;

namespace Game2
{
    public class GunnerAttackState : State
    {
        public GunnerAttackState()
        { }

        public override void Enter(NPC npc)
        { }

        public override void Execute(GameTime gameTime, NPC npc)
        { }

        public override void Exit(NPC npc)
        { }
    }
}
