using Microsoft.Xna.Framework;

namespace Game2
{
    /// <summary>
    /// Watch state of the enemies: aims at the nearest active helicopter and attacks while it is
    /// within range.
    /// </summary>
    public class GunnerIdleState : State
    {
        /// <summary>
        /// Distance within which an enemy fires.
        /// </summary>
        const float range = 1000;

        public GunnerIdleState()
        { }

        public override void Execute(GameTime gameTime, NPC npc)
        {
            float nearest = float.MaxValue;
            for (int i = 0; i < GameInfo.Instance.playerInfo.Length; i++)
            {
                PlayerInfo player = GameInfo.Instance.playerInfo[i];
                if (player != null && player.active)
                {
                    float distance = Vector2.Distance(player.position, npc.geom.position);
                    if (distance < nearest)
                    {
                        nearest = distance;
                        npc.target = player.position;
                    }
                }
            }
            npc.attack = nearest < range;
        }
    }
}
