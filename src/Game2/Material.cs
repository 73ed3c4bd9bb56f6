/*
 * A liftable load whose textures are chosen by its nameid character, which a helicopter hooks with
 * its rope, carries, drops and delivers. Update measures horizontal speed and makes the load
 * follow the rope end while hooked. It marks the load lifted once it is raised 50 units above its
 * resting Y, starts a fall when the carrier asks to drop, and pulses the grey level until
 * delivery. OnCollision decides between hooking, breaking (which sets levelFailed), soft landing
 * and delivery. The load and the helicopter communicate through the carrier's playerInfo entry,
 * selected by helicoId, via objOnRope, lifted, dropObj, takeObj, placesLeft and mass.
 */
namespace Game2
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;

    internal class Material : DrawableComponent
    {
        /// <summary>
        /// True from a hook until a drop, a break or a landing. While it is true, Update places the
        /// load under the carrier's rope end.
        /// </summary>
        private bool onRope;
        private bool fall;
        private float gravity;
        private float velocityX;
        /// <summary>
        /// Holds the previous frame's X so Update can compute velocityX.
        /// </summary>
        private float oldX;
        /// <summary>
        /// Stays -1 until the first hook, then holds the carrier's index into playerInfo.
        /// </summary>
        private int helicoId = -1;
        /// <summary>
        /// Moves by 1 per frame between 150 and 255 while the load is undelivered. It is applied to
        /// R, G and B to make the load pulse.
        /// </summary>
        private int colorLvl = 255;
        private bool colorUp;
        /// <summary>
        /// The resting Y. The load counts as lifted once the rope raises it more than 50 units
        /// above this value.
        /// </summary>
        private float originY;
        private bool lifted;
        /// <summary>
        /// Set by a landing or a break in OnCollision. The next Update then nudges the load up 0.1
        /// if its geom is still colliding.
        /// </summary>
        private bool collideGround;
        public bool delivered;
        private char nameid;
        private int interval;

        public Material(char nameid, int id, Vector2 position)
        {
            this.nameid = nameid;
            base.id = id;
            // The texture path is built from nameid. For example, '3' loads
            // "Sprites/Level1/material3", and the low-res copy defines the collision rectangle.
            base.texture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level1/material" + nameid);
            base.textureLowRes = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/Level1/lowres/material" + nameid);
            this.startPosition = position;
            base.geom = new Geom();
            base.geom.CreateRectangleGeom(base.textureLowRes, position);
            base.geom.OnCollision += this.OnCollision;
            // Category 8 is the value OnCollision tests to recognise another load, for example
            // when a load is stacked on another load.
            base.geom.collisionCategory = 8;
            base.geom.team = 2;
            // The team of 2 is replaced by -id a few lines below.
            base.geom.scale = 4f;
            base.geom.name = "material";
            base.geom.notCollidingList.Add(2);
            base.scale = 1f;
            this.originY = position.Y;
            // Centring the origin draws the texture centred on the geom position.
            base.origin = new Vector2(base.texture.Width / 2, base.texture.Height / 2);
            base.geom.position = position;
            base.geom.Active = true;
            base.geom.team = -id;
            // Half-width of the delivery window around X 1102: easy accepts 1093 to 1111,
            // other difficulties 1098 to 1106.
            if (GameInfo.Instance.difficulty == Difficulty.Easy)
            {
                this.interval = 10;
            }
            else
            {
                this.interval = 5;
            }
        }

        /// <summary>
        /// Restores the position and all motion and delivery flags. Setting Active again lets
        /// Update resume physics.
        /// </summary>
        public override void Reset()
        {
            base.geom.position = this.startPosition;
            this.onRope = false;
            this.lifted = false;
            this.delivered = false;
            this.fall = false;
            this.gravity = 0f;
            this.collideGround = false;
            base.Active = true;
        }

        public override void Update(GameTime gameTime)
        {
            if (base.Active)
            {
                // Horizontal speed is the absolute X change since the last frame. For example,
                // 10.0 to 10.9 gives 0.9, which is above the 0.7 break threshold.
                this.velocityX = base.geom.position.X - this.oldX;
                this.velocityX = Math.Abs(this.velocityX);
                this.oldX = base.geom.position.X;
                // The nudge only follows a fresh landing contact while the geom still collides.
                // collideGround is cleared every frame afterwards.
                if (!base.geom.Colliding)
                {
                    this.collideGround = false;
                }
                if (this.collideGround)
                {
                    base.geom.position += new Vector2(0f, -0.1f);
                }
                this.collideGround = false;
                if (this.onRope)
                {
                    // Hangs the load half a texture height below the rope end.
                    base.geom.position = new Vector2(GameInfo.Instance.playerInfo[this.helicoId].ropePosition.X, GameInfo.Instance.playerInfo[this.helicoId].ropePosition.Y + (base.texture.Height / 2));
                    // For example, with originY 1000 the load counts as lifted once the rope pulls
                    // it above Y 950. The carrier's lifted flag is raised along with the load's
                    // own.
                    if (base.geom.position.Y < (this.originY - 50f))
                    {
                        GameInfo.Instance.playerInfo[this.helicoId].lifted = true;
                        this.lifted = true;
                    }
                }
                // A drop is honoured only after the load has been lifted, so asking to drop while
                // it is still on the ground keeps it hooked. dropObj is cleared so one request
                // gives one drop.
                if (this.onRope && (GameInfo.Instance.playerInfo[this.helicoId].dropObj && this.lifted))
                {
                    this.fall = true;
                    this.onRope = false;
                    GameInfo.Instance.playerInfo[this.helicoId].dropObj = false;
                }
                if (this.fall)
                {
                    // Gravity grows by 0.1 per frame and is only reset on landing or a level reset,
                    // so after about 30 frames of fall it passes 3 and the next landing breaks the
                    // load.
                    base.geom.position += new Vector2(0f, this.gravity);
                    this.gravity += 0.1f;
                }
                this.UpdateObjectivePosition();
                base.Update(gameTime);
            }
            else
            {
                // While inactive, the geom is deactivated and removed from the physics manager on
                // every update.
                PhysicManager.Instance.Deactivate(base.geom.id);
                PhysicManager.Instance.RemoveGeom(base.geom);
            }
            // The grey pulse takes about 105 frames in each direction. A delivered load is drawn
            // white.
            if (!this.delivered)
            {
                if (this.colorUp)
                {
                    this.colorLvl++;
                    if (this.colorLvl >= 255)
                    {
                        this.colorUp = false;
                    }
                }
                else
                {
                    this.colorLvl--;
                    if (this.colorLvl <= 150)
                    {
                        this.colorUp = true;
                    }
                }
                base.color.R = (byte)this.colorLvl;
                base.color.G = (byte)this.colorLvl;
                base.color.B = (byte)this.colorLvl;
            }
            else
            {
                base.color = Color.White;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        /// <summary>
        /// Handles three outcomes in order: hooking by a rope end, breaking or resting on landing,
        /// then delivery checks, which run even after a hook or a soft landing, but not after a break.
        /// </summary>
        private void OnCollision(Geom geom1, Geom geom2)
        {
            // A hook needs a rope mass (MassId.ROPE) whose player has a free place, nothing on the
            // rope, and asked to take; the rope end must be within 7 units vertically of a point
            // two geom heights above the load and within 20 horizontally.
            if ((geom2.collisionCategory == (int)CollisionCategory.HELI_HOOK) && ((geom2.tag as Mass).id == (int)MassId.ROPE)
                && (GameInfo.Instance.playerInfo[(geom2.tag as Mass).playerId].placesLeft > 0)
                && !GameInfo.Instance.playerInfo[(geom2.tag as Mass).playerId].objOnRope
                && !this.onRope
                && (geom2.position.Y < ((geom1.position.Y - (geom1.height * 2f)) + 7f))
                && (geom2.position.Y > ((geom1.position.Y - (geom1.height * 2f)) - 7f))
                && ((geom2.position.X < (geom1.position.X + 20f)) && (geom2.position.X > (geom1.position.X - 20f)))
                && GameInfo.Instance.playerInfo[(geom2.tag as Mass).playerId].takeObj)
            {
                SoundManagerInGame.Instance.PlaySound(SoundInGame.hook);
                // Carrying adds 1 to the player's mass; landing or breaking sets it back to the empty mass.
                GameInfo.Instance.playerInfo[(geom2.tag as Mass).playerId].mass += 1f;
                GameInfo.Instance.playerInfo[(geom2.tag as Mass).playerId].objOnRope = true;
                // Setting placesLeft to 0 makes this player fail the placesLeft > 0 test for any
                // other load until this one lands or breaks.
                GameInfo.Instance.playerInfo[(geom2.tag as Mass).playerId].placesLeft = 0;
                this.helicoId = (geom2.tag as Mass).playerId;
                this.onRope = true;
                this.collideGround = false;
            }
            else if (!((geom2.collisionCategory != -1) && (geom2.collisionCategory != 8)) && (this.lifted && ((this.gravity > 3f) || (this.velocityX > 0.7f))))
            {
                switch (this.nameid)
                {
                    case '1':
                        SoundManagerInGame.Instance.PlaySound(SoundInGame.barelexplode);
                        break;

                    case '2':
                        SoundManagerInGame.Instance.PlaySound(SoundInGame.briqueexplode);
                        break;

                    case '3':
                        SoundManagerInGame.Instance.PlaySound(SoundInGame.buildingexplode);
                        break;

                    case '4':
                        SoundManagerInGame.Instance.PlaySound(SoundInGame.buildingexplode);
                        break;

                    case '5':
                        SoundManagerInGame.Instance.PlaySound(SoundInGame.barelexplode);
                        break;
                }
                // Any break marks the whole level as failed.
                GameInfo.Instance.levelFailed = true;
                this.collideGround = true;
                this.gravity = 0f;
                this.fall = false;
                this.onRope = false;
                this.lifted = false;
                GameInfo.Instance.playerInfo[this.helicoId].dropObj = false;
                GameInfo.Instance.playerInfo[this.helicoId].objOnRope = false;
                GameInfo.Instance.playerInfo[this.helicoId].lifted = false;
                // A break or a landing sets placesLeft back to 1.
                GameInfo.Instance.playerInfo[this.helicoId].placesLeft = 1;
                GameInfo.Instance.playerInfo[this.helicoId].mass = GameInfo.Instance.playerInfo[this.helicoId].massEmpty;
                ParticleManager.Instance.rocketSmokeExEmitter.Reset(base.geom.position, Vector2.Zero);
                ParticleManager.Instance.rocketSmokeExEmitter.Start();
                base.Active = false;
                base.RemoveObjective();
                // A broken load is not delivered by the same contact.
                return;
            }
            else
            {
                // Reached only when the break test failed, so this branch covers slow contacts
                // with ground or another load by a lifted load.
                if (((geom2.collisionCategory == -1) || (geom2.collisionCategory == 8)) && (this.lifted && (this.gravity < 3f)))
                {
                    this.PlayHitSound();
                    this.gravity = 0f;
                    this.fall = false;
                    this.onRope = false;
                    this.collideGround = true;
                    this.lifted = false;
                    // originY is set from the load's position where it rests.
                    this.originY = base.geom.position.Y;
                    GameInfo.Instance.playerInfo[this.helicoId].dropObj = false;
                    GameInfo.Instance.playerInfo[this.helicoId].objOnRope = false;
                    GameInfo.Instance.playerInfo[this.helicoId].lifted = false;
                    GameInfo.Instance.playerInfo[this.helicoId].placesLeft = 1;
                    GameInfo.Instance.playerInfo[this.helicoId].mass = GameInfo.Instance.playerInfo[this.helicoId].massEmpty;
                }
            }
            // Delivery needs contact with a category -1 geom. A Palette accepts loads '1', '2' and
            // '5' at any X. Building5a accepts load '3' only inside the X window around 1102.
            if (geom2.collisionCategory == -1)
            {
                if (((geom2.name == "Palette") || (geom2.name == "palette")) && ((this.nameid == '1') || (this.nameid == '2') || (this.nameid == '5')))
                {
                    // The sound and objective removal happen only on the first delivering contact.
                    // The return skips the stacking check below.
                    if (!this.delivered)
                    {
                        this.PlayHitSound();
                        SoundManagerInGame.Instance.PlaySound(SoundInGame.done);
                        base.RemoveObjective();
                    }
                    this.delivered = true;
                    GameInfo.Instance.playerInfo[this.helicoId].lifted = false;
                    return;
                }
                if ((geom2.name == "Building5a") && ((this.nameid == '3') && ((this.geom.position.X > (1102 - this.interval)) && (this.geom.position.X < (1102 + this.interval)))))
                {
                    if (!this.delivered)
                    {
                        this.PlayHitSound();
                        SoundManagerInGame.Instance.PlaySound(SoundInGame.done);
                        base.RemoveObjective();
                    }
                    this.delivered = true;
                    GameInfo.Instance.playerInfo[this.helicoId].lifted = false;
                    return;
                }
            }
            // Load '4' is delivered by resting on another load while inside the X window around
            // 1102.
            if (((geom2.collisionCategory == 8) && (geom2.name == "material")) && ((this.nameid == '4') && ((this.geom.position.X > (1102 - this.interval)) && (this.geom.position.X < (1102 + this.interval)))))
            {
                if (!this.delivered)
                {
                    this.PlayHitSound();
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.done);
                    base.RemoveObjective();
                }
                this.delivered = true;
                GameInfo.Instance.playerInfo[this.helicoId].lifted = false;
            }
        }

        /// <summary>
        /// Plays the contact sound for this load's nameid. '1' and '5' share the barrel sound, '3'
        /// and '4' share the building sound, and any other character plays nothing.
        /// </summary>
        private void PlayHitSound()
        {
            switch (this.nameid)
            {
                case '1':
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.barelhit);
                    break;

                case '2':
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.briquehit);
                    break;

                case '3':
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.buildinghit);
                    break;

                case '4':
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.buildinghit);
                    break;

                case '5':
                    SoundManagerInGame.Instance.PlaySound(SoundInGame.barelhit);
                    break;
            }
        }
    }
}
