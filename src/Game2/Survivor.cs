/*
 * A survivor is a non-player character that a helicopter picks up, either by touching it with the
 * rope hook or by landing on it with free seats. Once taken, it uses up a seat, adds mass to that
 * helicopter and removes its objective. A survivor hanging on the rope follows the rope end until
 * it is close enough to the helicopter to board. Its grey tint pulses all the time.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;



namespace Game2
{
    class Survivor : NPC
    {
        private bool onRope = false;
        /// <summary>
        /// helicoId is the playerInfo index of the carrying helicopter, −1 when none. colorLvl is
        /// the grey level, and colorUp tells which way it moves.
        /// </summary>
        private int helicoId = -1, colorLvl = 255;
        private bool colorUp = false;

        public Survivor(char nameid, int id, Vector2 position)
        {
            this.startPosition = position;
            // The char from the level's sprite name picks the texture, in full and low resolution.
            texture = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/NPC/survivor" + nameid);
            textureLowRes = GameInfo.Instance.inGameContent.Load<Texture2D>("Sprites/NPC/lowres/survivor" + nameid);
            this.id = id;
            geom = new Geom();
            // The collision rectangle comes from the low-resolution texture and is scaled by 4;
            // the drawing scale stays at 1.
            geom.CreateRectangleGeom(textureLowRes, position);
            geom.OnCollision += OnCollision;
            geom.collisionCategory = (int)CollisionCategory.NPC;
            geom.notCollidingList.Add((int)CollisionCategory.BACKGROUND);
            geom.team = (int)EntityTeam.NPC;
            geom.scale = 4;
            this.scale = 1;
            origin = new Vector2(texture.Width / 2, texture.Height / 2);
            geom.position = position;
        }

        public override void Reset()
        {
            geom.position = startPosition;
            onRope = false;
            helicoId = -1;
            base.Reset();
        }

        /// <summary>
        /// A survivor on the rope takes its seat only when it boards in Update: placesLeft drops
        /// there, not at the hook.
        /// </summary>
        public override void Update(GameTime gameTime)
        {

            if (Active)
            {
                if (onRope)
                {
                    // The position is overwritten every frame, so physics does not move a hooked
                    // survivor.
                    geom.position = GameInfo.Instance.playerInfo[helicoId].ropePosition;
                    // The survivor counts as boarded once the rope end is less than 40 units below
                    // the helicopter and within 60 units to either side (the rope hangs 40 units
                    // toward the facing side).
                    if (geom.position.Y < GameInfo.Instance.playerInfo[helicoId].position.Y + 40)
                    {
                        if (geom.position.X < GameInfo.Instance.playerInfo[helicoId].position.X + 60 &&
                            geom.position.X > GameInfo.Instance.playerInfo[helicoId].position.X - 60)
                        {
                            GameInfo.Instance.playerInfo[helicoId].placesLeft--;
                            GameInfo.Instance.playerInfo[helicoId].objOnRope = false;                            
                            this.Active = false;
                            SoundManagerInGame.Instance.PlaySound(SoundInGame.done);
                            RemoveObjective();
                        }
                    }
                }

                UpdateObjectivePosition();
                base.Update(gameTime);
            }
            else
            {
                // This runs on each Update for as long as the survivor stays inactive.
                PhysicManager.Instance.Deactivate(this.geom.id);
                PhysicManager.Instance.RemoveGeom(geom);
            }

            // The level goes down from 255 to 150 and back up, one step per Update, so a full
            // pulse takes 210 calls. It keeps running while the survivor is inactive.
            if (colorUp)
            {
                colorLvl++;
                if (colorLvl >= 255)
                {
                    colorUp = false;
                }
            }
            else
            {
                colorLvl--;
                if (colorLvl <= 150)
                {
                    colorUp = true;
                }
            }

            color.R = (byte)colorLvl;
            color.G = (byte)colorLvl;
            color.B = (byte)colorLvl;
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        private void OnCollision(Geom geom1, Geom geom2)
        {
            // The rope case needs a rope mass, a free seat and nothing already on that
            // helicopter's rope. It adds 0.3 mass and marks the rope as taken so no second
            // survivor can hook on.
            if (geom2.collisionCategory == (int)CollisionCategory.HELI_HOOK && ((Mass)geom2.tag).id == (int)MassId.ROPE
                && GameInfo.Instance.playerInfo[((Mass)(geom2.tag)).playerId].placesLeft > 0 && !GameInfo.Instance.playerInfo[((Mass)(geom2.tag)).playerId].objOnRope)
            {
                GameInfo.Instance.playerInfo[((Mass)(geom2.tag)).playerId].mass += 0.3f;
                GameInfo.Instance.playerInfo[((Mass)(geom2.tag)).playerId].objOnRope = true;
                helicoId = ((Mass)(geom2.tag)).playerId;
                onRope = true;
                geom.Active = false;
                geom2.Colliding = false;
                geom.Colliding = false;
                PhysicManager.Instance.Deactivate(geom.id);
                SoundManagerInGame.Instance.PlaySound(SoundInGame.hook);
            }
            else if (geom2.collisionCategory == (int)CollisionCategory.Helicopter
                && GameInfo.Instance.playerInfo[((Helicopter)geom2.tag).PlayerId].placesLeft > 0 && GameInfo.Instance.playerInfo[((Helicopter)geom2.tag).PlayerId].landed && !onRope)
            {
                GameInfo.Instance.playerInfo[((Helicopter)geom2.tag).PlayerId].placesLeft--;
                GameInfo.Instance.playerInfo[((Helicopter)geom2.tag).PlayerId].mass += 0.2f;
                helicoId = ((Helicopter)geom2.tag).PlayerId;
                this.Active = false;
                PhysicManager.Instance.Deactivate(geom.id);
                geom2.Colliding = false;
                geom.Colliding = false;
                geom.Active = false;
                SoundManagerInGame.Instance.PlaySound(SoundInGame.done);
                RemoveObjective();
            }
        }
    }
}
