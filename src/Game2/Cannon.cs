#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Game2
{
    /// <summary>
    /// The class of the cannon. The cannon, in level 3, is delivered at the zone target.
    /// </summary>
    class Cannon : DrawableComponent
    {
        // id of the helico who bring this cannon.
        int helicoId = -1;
        // is the cannon on the rope ?
        bool onRope ;
        // is the cannon falling without rope ?
        bool fall ;
        // the gravity applying to it when falling.
        float gravity;
        // the velocity of the cannon on x axe.
        float velocityX;
        // the oldX position (used to calculte velocityX)
        float oldX;
        // is the color going up or down.
        bool colorUp;
        // intensity of the color (R, G and B will be the same)
        int colorLvl = 255;
        // originY is the original Y position.
        float originY;
        // is the cannon a little lifted ?
        bool lifted;
        // does the cannon collide the ground ?
        bool collideGround;
        // is the cannon delivered (at the target zone) ?
        public bool delivered;


        // zone of acceptance at the target (+- interval of the x axe of the center
        int interval;

        /// <summary>
        /// Constructor of the Cannon class.
        /// </summary>
        /// <param name="position">The position of the cannon.</param>
        /// <param name="id">Its id</param>
        public Cannon(Vector2 position, int id)
        {
            texture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level3/acannon");
            textureLowRes = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level3/lowres/acannon");
            this.id = id;
            geom = new Geom();
            geom.CreateRectangleGeom(textureLowRes, position);

            geom.OnCollision += OnCollision;

            geom.collisionCategory = 8;
            geom.team = 2;

            geom.scale = 4;

            geom.name = "cannon";

            geom.notCollidingList.Add(2);

            scale = 1;
            // originY is the resting height from which the 50-unit lift test at the rope is
            // measured.
            originY = position.Y;
            origin = new Vector2(texture.Width / 2, texture.Height / 2);
            geom.position = position;
            geom.Active = true;
            geom.team = 9;
            startPosition = position;

            // The delivery tolerance is interval + 45 each side of the zone centre: 65 on
            // difficulty 0 and 60 otherwise.
            if (GameInfo.Instance.difficulty == Difficulty.Easy)
            {
                interval = 20;
            }
            else
            {
                interval = 15;
            }
        }
        /// <summary>
        /// Update DrawableComponent position according to Geom position
        /// </summary>
        /// <param name="gameTime">Current GameTime</param>
        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                // This is horizontal speed in units per update, not scaled by time. The crash test
                // compares it with 0.7.
                velocityX = geom.position.X - oldX;
                velocityX = Math.Abs(velocityX);
                oldX = geom.position.X;

                if (!geom.Colliding)
                {
                    collideGround = false;
                }
                // While touching the ground the cannon is nudged up 0.1 per update. The flag is
                // cleared every update, so OnCollision must set it again each time.
                if (collideGround)
                {
                    geom.position += new Vector2(0f, -0.1f);
                }
                collideGround = false;
                if (onRope)
                {
                    // The cannon hangs with its centre half a texture height below the rope point.
                    geom.position = new Vector2(GameInfo.Instance.playerInfo[helicoId].ropePosition.X, GameInfo.Instance.playerInfo[helicoId].ropePosition.Y + texture.Height / 2);
                    // The cannon counts as lifted only once it is more than 50 units above its
                    // resting height, since Y grows downward.
                    if (geom.position.Y < originY - 50f)
                    {
                        lifted = true;
                        GameInfo.Instance.playerInfo[helicoId].lifted = true;
                    }
                }

                // A drop request is honoured only after lifting. dropObj is cleared, so one
                // request drops the cannon once.
                if (onRope && GameInfo.Instance.playerInfo[helicoId].dropObj && lifted)
                {
                    fall = true;
                    onRope = false;
                    GameInfo.Instance.playerInfo[helicoId].dropObj = false;
                }
                if (fall)
                {
                    // The fall speed grows 0.1 per update. After 31 updates of falling it exceeds
                    // 3, and a landing then counts as a crash.
                    geom.position += new Vector2(0f, gravity);
                    gravity += 0.1f;
                }
                UpdateObjectivePosition();
                base.Update(gameTime);
            }
            else
            {
                // An inactive cannon has its geom deactivated and removed on every update.
                PhysicManager.Instance.Deactivate(geom.id);
                PhysicManager.Instance.RemoveGeom(geom);
            }
            if (!delivered)
            {
                // While undelivered, the grey level pulses between 150 and 255, one step per
                // update. Delivery fixes it at white.
                if (colorUp)
                {
                    colorLvl++;
                    if (colorLvl >= 255)
                        colorUp = false;
                }
                else
                {
                    colorLvl--;
                    if (colorLvl <= 150)
                        colorUp = true;
                }
                color.R = (byte)colorLvl;
                color.G = (byte)colorLvl;
                color.B = (byte)colorLvl;
            }
            else
            {
                color = Color.White;
            }
        }
        /// <summary>
        /// Reset the Cannon's position
        /// </summary>
        public override void Reset()
        {
            delivered = false;
            lifted = false;
            collideGround = false;
            onRope = false;
            fall = false;
            gravity = 0f;
            Active = true;
            base.Reset();
        } 
        /// <summary>
        /// draw the cannon.
        /// </summary>
        /// <param name="gameTime">Current GameTime</param>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        /// <summary>
        /// Resolution of collision.
        /// </summary>
        /// <param name="geom1">The geom of the cannon.</param>
        /// <param name="geom2">The geom colliding with the cannon.</param>
        private void OnCollision(Geom geom1, Geom geom2)
        {
            // Hooking needs a helicopter with a free place, nothing already on its rope and
            // takeObj set. It must sit within ±20 in X and within ±7 of two geom heights above the
            // cannon. For example, with height 10 its Y must lie between cannon Y − 27 and − 13.
            if (geom2.collisionCategory == (int)CollisionCategory.HELI_HOOK && ((Mass)geom2.tag).id == (int)MassId.ROPE && GameInfo.Instance.playerInfo[((Mass)geom2.tag).playerId].placesLeft > 0
            && !GameInfo.Instance.playerInfo[((Mass)geom2.tag).playerId].objOnRope && !onRope && geom2.position.Y < geom1.position.Y - geom1.height * 2 + 7 &&
                geom2.position.Y > geom1.position.Y - geom1.height * 2 - 7 &&
                geom2.position.X < geom1.position.X + 20 && geom2.position.X > geom1.position.X - 20 && GameInfo.Instance.playerInfo[((Mass)geom2.tag).playerId].takeObj)
            {
                // We hook the cannon to the rope and the rope to the helicopter.
                SoundManagerInGame.Instance.PlaySound(SoundInGame.hook);
                GameInfo.Instance.playerInfo[((Mass)geom2.tag).playerId].mass++;
                GameInfo.Instance.playerInfo[((Mass)geom2.tag).playerId].objOnRope = true;
                // Setting placesLeft to 0 stops victims boarding while the cannon is carried.
                GameInfo.Instance.playerInfo[((Mass)geom2.tag).playerId].placesLeft = 0; // 1 place = 1 physics mass
                helicoId = ((Mass)geom2.tag).playerId;
                onRope = true;
                collideGround = false;
            }
            else if ((geom2.collisionCategory == -1 || geom2.collisionCategory == 8) && lifted && (gravity > 3f || velocityX > 0.7f))
            {
                // OH noes, too strong, we do not hold that, we go boom.
                SoundManagerInGame.Instance.PlaySound(SoundInGame.buildingexplode);
                // A lifted cannon that hits category -1 or 8 while falling faster than 3, or
                // moving sideways faster than 0.7, fails the level.
                GameInfo.Instance.levelFailed = true;
                collideGround = true;

                // begin explosion, go away and tell the helicopter he has 1 place left and its empty mass
                gravity = 0f;
                fall = false;
                onRope = false;
                lifted = false;
                GameInfo.Instance.playerInfo[helicoId].lifted = false;
                GameInfo.Instance.playerInfo[helicoId].dropObj = false;
                GameInfo.Instance.playerInfo[helicoId].objOnRope = false;
                GameInfo.Instance.playerInfo[helicoId].placesLeft = 1;
                GameInfo.Instance.playerInfo[helicoId].mass = GameInfo.Instance.playerInfo[helicoId].massEmpty;
                ParticleManager.Instance.rocketSmokeExEmitter.Reset(geom.position, Vector2.Zero);
                ParticleManager.Instance.rocketSmokeExEmitter.Start();

                // and it sais: goodbye.
                Active = false;

                // and this objctive to, but there is no need for telling it :'(
                RemoveObjective();
                // A broken cannon is not delivered by the same contact.
                return;
            }
            else if ((geom2.collisionCategory == -1 || geom2.collisionCategory == 8) && lifted)
            {
                // hit it and recover its place
                if (gravity < 3f)
                {
                    // This is a gentle set-down. The cannon stays, and the helicopter gets its
                    // place and its empty mass back.
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.buildinghit);
                    gravity = 0f;
                    fall = false;
                    onRope = false;
                    collideGround = true;
                    lifted = false;
                    // The new resting height becomes the reference for the next 50-unit lift test.
                    originY = geom.position.Y;
                    GameInfo.Instance.playerInfo[helicoId].lifted = false;
                    GameInfo.Instance.playerInfo[helicoId].dropObj = false;
                    GameInfo.Instance.playerInfo[helicoId].objOnRope = false;
                    GameInfo.Instance.playerInfo[helicoId].placesLeft = 1;
                    GameInfo.Instance.playerInfo[helicoId].mass = GameInfo.Instance.playerInfo[helicoId].massEmpty;
                }
            }
            // Delivery does not require the cannon to be lifted. The sounds play only on the first
            // delivery, but the rest repeats on every contact.
            if (geom2.collisionCategory == -1 && geom2.name == "xzone" && geom.position.X > geom2.position.X - (interval + 45f) &&
                geom.position.X < geom2.position.X + (interval + 45f))
            {
                // YOU WIN :D :D
                if (!delivered)
                {
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.buildinghit);
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.done);
                }
                RemoveObjective();
                delivered = true;
                GameInfo.Instance.playerInfo[helicoId].lifted = false;
            }
        }
    }
}
