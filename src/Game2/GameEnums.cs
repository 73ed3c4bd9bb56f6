namespace Game2
{
    /// <summary>
    /// Sounds played by SoundManagerInGame.
    /// </summary>
    public enum SoundInGame
    {
        antiairfire, antiairhit, barelexplode, barelhit, briqueexplode, briquehit, buildingexplode,
        buildinghit, bulletImpact1, changeObj, done, fire, gunnerFire, heliGun, helicoAlarm,
        helicoExplosion, helicoFuelAlarm, helicoStart, helicoStop, helicoTorqueAlarm1,
        helicoTorqueAlarm2, helicoland, hook, persoHit1, rocketExplosion, rocketLauch, screenAlarm,
        tankexplosion, timber, waterDrop, waterSplash, winch
    }

    /// <summary>
    /// Sounds played by SoundManagerMenu.
    /// </summary>
    public enum SoundInMenu
    {
        Ambiance, SetSound, select, change, cancel
    }

    /// <summary>
    /// Difficulty of the missions; the level file names end in its number.
    /// </summary>
    public enum Difficulty
    {
        Easy = 0,
        Hard = 1
    }

    /// <summary>
    /// The helicopter flown in the current mission.
    /// </summary>
    public enum HelicoType
    {
        HUEY = 0,
        SKYCRANE,
        BLACKHAWK,
        APPACHE
    }

    /// <summary>
    /// Geom.collisionCategory values. Scenery keeps the Geom default -1; the categories from
    /// multiplicator1 to multiplicator6 are not ground for a helicopter.
    /// </summary>
    public enum CollisionCategory
    {
        BACKGROUND = -1,
        Helicopter = 0,
        BasicEnnemy = 0,
        HELI_HOOK = 1,
        helicoFloat = 2,
        multiplicator1 = 2,
        Rocket = 3,
        Bullet = 3,
        Plateforme = 4,
        NPC = 5,
        Enemy = 6,
        multiplicator6 = 7,
        BALL = 8,
        owner = 10,
        sea = 11
    }

    /// <summary>
    /// Geom.team values.
    /// </summary>
    public enum EntityTeam
    {
        NPC = 5
    }

    /// <summary>
    /// Mass.id values.
    /// </summary>
    public enum MassId
    {
        ROPE = 19
    }

    /// <summary>
    /// DrawableComponent ids.
    /// </summary>
    public enum DrawableComponentType
    {
        Explosion = 0
    }
}
