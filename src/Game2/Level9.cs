using Microsoft.Xna.Framework;

namespace Game2
{
    /// <summary>
    /// Level id 9: the forest search and rescue of Level8, with the winch working.
    /// </summary>
    class Level9 : Level8
    {
        public Level9(int nbOfPlayer, PlayerIndex?[] playingPlayers, PlayerIndex controllingPlayer)
            : base(9, true, nbOfPlayer, playingPlayers, controllingPlayer)
        {
        }
    }
}
