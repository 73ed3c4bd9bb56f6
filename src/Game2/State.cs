/*
 * Base NPC state whose empty virtual Enter, Execute and Exit hooks take the NPC they act on.
 */
using Microsoft.Xna.Framework;

namespace Game2
{
    public class State
    {
        public State()
        { }

        public virtual void Enter(NPC npc)
        { }

        public virtual void Execute(GameTime gameTime, NPC npc)
        { }

        public virtual void Exit(NPC npc)
        { }
    }
}
