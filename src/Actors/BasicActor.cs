/*
 * Runs one character in the world. BasicActor.setActorType binds it to an ActorType and builds the
 * animation players; after that, Update, the weapon methods, the bone lookups and Render all read
 * that type. Each Update first lets an attached EscapeEngineRobotAI steer or fire. It then either
 * plays the die and dead sequence, or integrates speed, moves per axis against the level's floor
 * checks and picks an idle or run clip. Firing spawns a Bullet at an arm bone's world position and
 * registers it and its particle system with the engine's bulletManager.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
#endregion

using CpuSkinningDataTypes;

namespace FenriTro.Actors
{
    public class BasicActor
    {
        #region Class-level variables

        public EscapeEngine escapeEngine;
        public ActorType myActorType;

        public EscapeEngineRobotAI myBrain;
       
        public String Name;

        /// <summary>
        /// Overwritten by setActorType with Stats.health; firing drains it, and any value below 1
        /// puts Update into the death sequence.
        /// </summary>
        public int Health = 100;
        public bool autoTargetingEnabled = true;
        public bool aiControlled = false;

        public bool bTouchingGround = true;
        public Vector3 Position;
        public Vector3 physicsForce;
        /// <summary>
        /// Facing in radians about Y; the bullet direction, the movement step and the world
        /// matrices all derive from it.
        /// </summary>
        public float Direction;
        /// <summary>
        /// Signed speed; Update decays it toward zero, caps the negative side at -Stats.maxSpeed
        /// and snaps anything within 0.4 of zero to 0.
        /// </summary>
        public float currentSpeed = 0f;
        public float maxSpeed = 5f;

        public Vector3 destination;


        SoundEffect soundPrimaryWeapon;
        SoundEffect soundFootStep;

        public bool bAnimationOveride = false;
        /// <summary>
        /// Update clears this when it switches to the dead clip.
        /// </summary>
        public bool UpdateAnimation = true;

        public AnimationPlayer animationPlayer;
        public AnimationPlayer extraAnimationPlayer;

        /// <summary>
        /// Play times of the last shot for each weapon; both start at 0, so each weapon is ready
        /// once play time passes Stats.attackSpeed.
        /// </summary>
        double primaryWeaponFiredLast;
        double secondaryWeaponFiredLast;
        float tmpTargetingAngle;
        /// <summary>
        /// Zero means the actor has not died yet; Update sets it to play time on the first frame
        /// with Health below 1.
        /// </summary>
        double timeOfDeath;

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads the firing and footstep sounds through the engine's content manager; setActorType
        /// must also run before Update, Render or firing, since they use the type and
        /// animationPlayer.
        /// </summary>
        public BasicActor(EscapeEngine escapeEngine)
        {
            this.escapeEngine = escapeEngine;

            soundPrimaryWeapon = escapeEngine.Content.Load<SoundEffect>(@"Audio/Sounds/photon1");
            soundFootStep = escapeEngine.Content.Load<SoundEffect>(@"characters/Hero/Sounds/Footstep_Concrete_05");
        }

        /// <summary>
        /// Set the visible characteristics for this actor instance.
        /// </summary>
        /// <param name="myActorType"></param>
        public void setActorType(ActorType myActorType)
        {
            // Health resets from the type, so calling this again on a living actor restores full
            // health.
            this.myActorType = myActorType;
            this.Health = this.myActorType.Stats.health;

            // The type's clip list must hold at least one clip because the first one starts at
            // once; the second player is created only when the type has an extra model, and the
            // extra paths rely on it.
            animationPlayer = new AnimationPlayer(this.myActorType.skinnedModel.SkinningData);
            animationPlayer.StartClip(this.myActorType.animationClips[0]);

            if (this.myActorType.extraModel)
            {
                extraAnimationPlayer = new AnimationPlayer(this.myActorType.extraSkinnedModel.SkinningData);
                extraAnimationPlayer.StartClip(this.myActorType.extraAnimationClips[0]);
            }

        }

        public void FirePrimaryWeapon()
        {
            // Does nothing while on cooldown. With attackRange -2 the direction works out to (2
            // sin Direction, 0, 2 cos Direction), so Direction 0 gives (0, 0, 2), the same heading
            // Update moves along when currentSpeed is negative.
            if (PrimaryWeaponReadyToFire())
            {
                // Stamped first so the cooldown counts from this shot.
                primaryWeaponFiredLast = escapeEngine.playTimeInMilliseconds;

                Vector3 tmpDirection = Vector3.Zero;
                float attackRange = -2;

                tmpDirection.X = (float)Math.Sin(-Direction) * attackRange;
                tmpDirection.Z = (float)-Math.Cos(-Direction) * attackRange;
                tmpDirection.Y = 0;

                // The bullet starts at the right arm bone, placed from the most recent animation
                // pose.
                Bullet tmpBullet = new Bullet(escapeEngine, tmpDirection, getActorsRightArmPosition());
                tmpBullet.actorSource = this;
                tmpBullet.energyDrain = myActorType.Stats.attackStrength;

                tmpBullet.texture_ShockWave = myActorType.texture_BulletShock;
                tmpBullet.texture_Burst = myActorType.texture_BulletBurst;
                tmpBullet.texture_Trail = myActorType.texture_BulletTrail;
                tmpBullet.texture_Bullet = myActorType.texture_Bullet;

                // The particle system starts at the bullet's start point and is registered with
                // bulletManager apart from the bullet itself.
                tmpBullet.myParticleSystem = new EscapeParticleSystem(escapeEngine, tmpBullet.startPosition);

                escapeEngine.bulletManager.EscapeParticleSystems.Add(tmpBullet.myParticleSystem);

                escapeEngine.bulletManager.AddBullet(tmpBullet);

                // Each shot costs the shooter attackHealthDrain health (2 unless the type changes
                // it), so sustained firing can kill the actor through Update's Health check.
                Health -= this.myActorType.attackHealthDrain;

                //play the sound associated with the weapon fired
                soundPrimaryWeapon.Play();
            }
            
        }
        /// <summary>
        /// Mirrors FirePrimaryWeapon but uses its own cooldown stamp and launches from the left arm
        /// bone; both weapons share Stats.attackSpeed and attackStrength.
        /// </summary>
        public void FireSecondaryWeapon()
        {
            if (SecondaryWeaponReadyToFire())
            {
                secondaryWeaponFiredLast = escapeEngine.playTimeInMilliseconds;

                Vector3 tmpDirection = Vector3.Zero;
                float attackRange = -2;

                tmpDirection.X = (float)Math.Sin(-Direction) * attackRange;
                tmpDirection.Z = (float)-Math.Cos(-Direction) * attackRange;
                tmpDirection.Y = 0;

                Bullet tmpBullet = new Bullet(escapeEngine, tmpDirection, getActorsLeftArmPosition());
                tmpBullet.actorSource = this;
                tmpBullet.energyDrain = myActorType.Stats.attackStrength;

                tmpBullet.texture_ShockWave = myActorType.texture_BulletShock;
                tmpBullet.texture_Burst = myActorType.texture_BulletBurst;
                tmpBullet.texture_Trail = myActorType.texture_BulletTrail;
                tmpBullet.texture_Bullet = myActorType.texture_Bullet;

                tmpBullet.myParticleSystem = new EscapeParticleSystem(escapeEngine, tmpBullet.startPosition);

                escapeEngine.bulletManager.EscapeParticleSystems.Add(tmpBullet.myParticleSystem);

                escapeEngine.bulletManager.AddBullet(tmpBullet);

                Health -= this.myActorType.attackHealthDrain;

                //play the sound associated with the weapon fired
                soundPrimaryWeapon.Play();
            }

        }

        /// <summary>
        /// Ready only once strictly more than Stats.attackSpeed ms have passed since the last shot:
        /// fired at 1000 with attackSpeed 250, this returns false at 1250 and true at 1251.
        /// </summary>
        public bool PrimaryWeaponReadyToFire()
        {
            if (primaryWeaponFiredLast + myActorType.Stats.attackSpeed < escapeEngine.playTimeInMilliseconds) return true;
            return false;
        }

        public bool SecondaryWeaponReadyToFire()
        {
            if (secondaryWeaponFiredLast + myActorType.Stats.attackSpeed < escapeEngine.playTimeInMilliseconds) return true;
            return false;
        }

        /// <summary>
        /// Scans actorManager.Actors in list order and returns a facing toward the first other
        /// actor within 1500 units whose bearing lies inside the window around the current facing,
        /// not the nearest one. With no such actor it returns Direction unchanged, so a caller can
        /// assign the result unconditionally.
        /// </summary>
        public float findAutoTargetAngle()
        {
            foreach (BasicActor ba in escapeEngine.actorManager.Actors)
            {
                if (ba != this)
                {
                    float distanceToTarget = Vector3.Distance(this.Position, ba.Position);

                    if (distanceToTarget < 1500)
                    {
                        // The 1.57 offset turns the atan2 angle into this game's facing
                        // convention; the result is the negated facing that faceTarget in the AI
                        // gives, so it is compared with -Direction and negated on return.
                        tmpTargetingAngle = getAngle(ba.Position, this.Position) - 1.57f;

                        // The window is 0.6 rad (about 34 degrees) either side, with strict
                        // bounds, so a bearing exactly 0.6 off is rejected.
                        if (tmpTargetingAngle < -Direction + .6f & tmpTargetingAngle > -Direction - .6f)
                        {
                            return -tmpTargetingAngle;
                        }

                    }
                }
            }
            return Direction;
        }


        #region Bone information

        /// <summary>
        /// Chains the bone offset, the rotation by Direction and the translation to Position,
        /// applied left to right in XNA's row-vector order. It reads the translation row M41 to M43
        /// as the world point; the unit scale changes nothing.
        /// </summary>
        public Vector3 getActorsLeftArmPosition()
        {
            Matrix tmpWorld = Matrix.CreateTranslation(getBonePosition("leftarm2"))

                              * Matrix.CreateScale(1.0f)
                              * Matrix.CreateRotationY(Direction)
                              * Matrix.CreateTranslation(this.Position);

            return new Vector3(tmpWorld.M41, tmpWorld.M42, tmpWorld.M43);

        }

        /// <summary>
        /// Uses the same transform chain as the left arm, with bone rightarm2.
        /// </summary>
        public Vector3 getActorsRightArmPosition()
        {
            Matrix tmpWorld = Matrix.CreateTranslation(getBonePosition("rightarm2"))

                              * Matrix.CreateScale(1.0f)
                              * Matrix.CreateRotationY(Direction)
                              * Matrix.CreateTranslation(this.Position);

            return new Vector3(tmpWorld.M41, tmpWorld.M42, tmpWorld.M43);
        }

        /// <summary>
        /// Looks the bone up by name in the type's skinning data, so the model must contain that
        /// bone. Returns the translation of its current transform from animationPlayer, which the
        /// arm methods then rotate and move into the world.
        /// </summary>
        public Vector3 getBonePosition(string boneName)
        {
            int boneIndex = this.myActorType.skinnedModel.SkinningData.BoneIndices[boneName];

            return new Vector3(animationPlayer.WorldTransforms[boneIndex].M41,
                animationPlayer.WorldTransforms[boneIndex].M42,
                animationPlayer.WorldTransforms[boneIndex].M43);
        }

        #endregion

        /// <summary>
        /// this method controls the characters movement
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // The brain runs first, so the facing and firing it sets affect this frame's movement
            // and clip choice; it returns at once when the body is dead.
            if (myBrain != null) myBrain.Update();


            if (Health < 1)
            {
                // Starts the die clip only once, on the first dead frame.
                if (timeOfDeath == 0)
                {
                    timeOfDeath = escapeEngine.playTimeInMilliseconds;

                    animationPlayer.StartClip(this.myActorType.skinnedModel.SkinningData.AnimationClips["die"]);
                    if (this.myActorType.extraModel) extraAnimationPlayer.StartClip(this.myActorType.extraSkinnedModel.SkinningData.AnimationClips["die"]);
                }
                // 950 ms after death the clip switches to dead; the CurrentClip check keeps it
                // from restarting every frame.
                if (timeOfDeath + 950 < escapeEngine.playTimeInMilliseconds)
                {
                    if (animationPlayer.CurrentClip !=  this.myActorType.skinnedModel.SkinningData.AnimationClips["dead"])
                    {
                        UpdateAnimation = false;
                        animationPlayer.StartClip(this.myActorType.skinnedModel.SkinningData.AnimationClips["dead"]);
                        if (this.myActorType.extraModel) extraAnimationPlayer.StartClip(this.myActorType.extraSkinnedModel.SkinningData.AnimationClips["dead"]);
                    }
                }
                 


            }
                          
            else
            {
                // Speed decays toward zero at 0.015 per ms, so a 16 ms frame brings -5 to -4.76.
                // The cap then limits only the negative side, so -7 becomes -maxSpeed.
                if (currentSpeed < 0f) currentSpeed = currentSpeed + 0.015f * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (currentSpeed > 0f) currentSpeed = currentSpeed - 0.015f * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (-currentSpeed > myActorType.Stats.maxSpeed) currentSpeed = -myActorType.Stats.maxSpeed;

                Vector3 dir = Vector3.Zero;
                // The step is speed times elapsed ms times 0.08 along the facing: speed -5, 16 ms
                // and Direction 0 give dir = (0, 0, 6.4).
                dir.X = (float)Math.Sin(-Direction) * currentSpeed * (float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.08f;
                dir.Z = (float)-Math.Cos(-Direction) * currentSpeed * (float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.08f;
                dir.Y = 0;

                float? testX_sample;
                float? testZ_sample;
                bool okToGo;

                // X and Z are probed separately, so a blocked axis does not stop movement along
                // the other and the actor can slide along an edge.
                Vector3 tmpPos = Position;
                tmpPos.X = tmpPos.X + dir.X;
                Vector3 tmpPos2 = Position;
                tmpPos2.Z = tmpPos2.Z + dir.Z;

                //test the ground and make sure it is not too steep, too deep, or off the map
                okToGo = escapeEngine.currentLevel.checkPosition(tmpPos, escapeEngine.currentLevel.floorFootPrint, out testX_sample);
                if (testX_sample > 15) okToGo = false;


                bool okToGoZ;
                okToGoZ = escapeEngine.currentLevel.checkPosition(tmpPos2, escapeEngine.currentLevel.floorFootPrint, out testZ_sample);
                if (testZ_sample > 15) okToGoZ = false;



                // Movement happens only when the Z probe returned a sample; otherwise the actor
                // stays put this frame.
                if (testZ_sample != null)
                {
                    //if it's OK.. move
                    if (okToGo) Position.X = Position.X + dir.X;

                    //if it's OK.. move
                    if (okToGoZ) Position.Z = Position.Z + dir.Z;

                    //test position and stick to the ground
                    okToGo = escapeEngine.currentLevel.checkPosition(Position, escapeEngine.currentLevel.floorFootPrint, out testZ_sample);
                    // Lowers Y by the sample taken at the final position: a sample of 3 moves Y
                    // down by 3, and a negative sample raises it.
                    Position.Y = Position.Y - (float)testZ_sample;
                }

                //this is used by the brain to force animations if needed.
                if (!bAnimationOveride)
                {
                    // Speeds within 0.4 of zero count as standing, so speed snaps to 0 and idle
                    // plays; otherwise run plays. A clip starts only when it differs from the
                    // current one, so it keeps playing instead of restarting.
                    if (currentSpeed > -.4f & currentSpeed < .4f)
                    {
                        currentSpeed = 0;
                        if (animationPlayer.CurrentClip != this.myActorType.skinnedModel.SkinningData.AnimationClips["idle"])
                        {
                            animationPlayer.StartClip(this.myActorType.skinnedModel.SkinningData.AnimationClips["idle"]);
                            if (this.myActorType.extraModel) extraAnimationPlayer.StartClip(this.myActorType.extraSkinnedModel.SkinningData.AnimationClips["idle"]);
                        }
                    }
                    else
                    {
                        if (animationPlayer.CurrentClip != this.myActorType.skinnedModel.SkinningData.AnimationClips["run"])
                        {
                            animationPlayer.StartClip(this.myActorType.skinnedModel.SkinningData.AnimationClips["run"]);
                            if (this.myActorType.extraModel) extraAnimationPlayer.StartClip(this.myActorType.extraSkinnedModel.SkinningData.AnimationClips["run"]);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Uses the caller's world matrix. Each part first takes the current skin transforms; with
        /// bAdvancedRender set, it is drawn through the type's normal-mapping effect, with the
        /// inverse-transpose world for normals and the chase camera position.
        /// </summary>
        public void Render(Matrix world, Matrix view, Matrix projection)
        {

            foreach (CpuSkinnedModelPart part in myActorType.skinnedModel.Parts)
            {
                part.SetBones(animationPlayer.SkinTransforms);

                if (myActorType.bAdvancedRender)
                {
                    Effect effect = myActorType.normalMapingEffect;

                    Matrix worldInverseTransposeParameter = Matrix.Transpose(Matrix.Invert(world));
                    Matrix worldViewProjection = world * view * projection;

                    effect.CurrentTechnique = effect.Techniques["NormalMappingDirectionalLighting"];

                    // The light map is set only when the type has one; otherwise the effect
                    // parameter keeps whatever value it last held.
                    if (myActorType.texLightMap != null)
                    {
                        effect.Parameters["lightMapTexture"].SetValue(myActorType.texLightMap);
                    }

                    effect.Parameters["normalMapTexture"].SetValue(myActorType.texNormal);
                    effect.Parameters["colorMapTexture"].SetValue(myActorType.texDiffuse);
                   
                    effect.Parameters["worldMatrix"].SetValue(world);

                    effect.Parameters["worldInverseTransposeMatrix"].SetValue(worldInverseTransposeParameter);
                    effect.Parameters["worldViewProjectionMatrix"].SetValue(worldViewProjection);
                    effect.Parameters["cameraPos"].SetValue(escapeEngine.chaseCam.Position);

                    // The level gets the effect last, just before the part is drawn.
                    escapeEngine.currentLevel.updateEffect(effect);

                    part.Draw(escapeEngine.GraphicsDevice, effect);

                }
            }
        }

        /// <summary>
        /// Works like the overload above, but builds the world from Direction and Position in the
        /// same order the arm methods use, and sets no light map.
        /// </summary>
        public void Render(Matrix view, Matrix projection)
        {

            foreach (CpuSkinnedModelPart part in myActorType.skinnedModel.Parts)
            {
                part.SetBones(animationPlayer.SkinTransforms);

                if (myActorType.bAdvancedRender)
                {
                    Effect effect = myActorType.normalMapingEffect;

                    Matrix world = Matrix.CreateScale(1.0f)
                                  * Matrix.CreateRotationY(Direction)
                                  * Matrix.CreateTranslation(Position);
                    Matrix worldInverseTransposeParameter = Matrix.Transpose(Matrix.Invert(world));
                    Matrix worldViewProjection = world * view * projection;

                    effect.CurrentTechnique = effect.Techniques["NormalMappingDirectionalLighting"];

                    effect.Parameters["normalMapTexture"].SetValue(myActorType.texNormal);
                    effect.Parameters["colorMapTexture"].SetValue(myActorType.texDiffuse);
               
                    effect.Parameters["worldMatrix"].SetValue(world);

                    effect.Parameters["worldInverseTransposeMatrix"].SetValue(worldInverseTransposeParameter);
                    effect.Parameters["worldViewProjectionMatrix"].SetValue(worldViewProjection);
                    effect.Parameters["cameraPos"].SetValue(escapeEngine.chaseCam.Position);


                    escapeEngine.currentLevel.updateEffect(effect);

                    part.Draw(escapeEngine.GraphicsDevice, effect);

                }
            }
        }


        /// <summary>
        /// Draws the extra model with its own animation player and textures; it needs the type's
        /// extraModel set, since extraAnimationPlayer is created only then.
        /// </summary>
        public void RenderExtraModel(Matrix view, Matrix projection)
        {

            foreach (CpuSkinnedModelPart part in myActorType.extraSkinnedModel.Parts)
            {
                part.SetBones(extraAnimationPlayer.SkinTransforms);

                if (myActorType.bAdvancedRender)
                {
                    Effect effect = myActorType.normalMapingEffect;

                    Matrix world = Matrix.CreateScale(1.0f)
                                  * Matrix.CreateRotationY(Direction)
                                  * Matrix.CreateTranslation(Position);
                    Matrix worldInverseTransposeParameter = Matrix.Transpose(Matrix.Invert(world));
                    Matrix worldViewProjection = world * view * projection;

                    effect.CurrentTechnique = effect.Techniques["NormalMappingDirectionalLighting"];

                    effect.Parameters["normalMapTexture"].SetValue(myActorType.extraTexNormal);
                    effect.Parameters["colorMapTexture"].SetValue(myActorType.extraTexDiffuse);
               
                    effect.Parameters["worldMatrix"].SetValue(world);

                    effect.Parameters["worldInverseTransposeMatrix"].SetValue(worldInverseTransposeParameter);
                    effect.Parameters["worldViewProjectionMatrix"].SetValue(worldViewProjection);
                    effect.Parameters["cameraPos"].SetValue(escapeEngine.chaseCam.Position);


                    escapeEngine.currentLevel.updateEffect(effect);

                    part.Draw(escapeEngine.GraphicsDevice, effect);

                }
            }
        }



        public void setDestination(Vector3 location)
        {
            destination = location;
        }

        ///<summary>
        ///Returns the angle of the line between two characters.
        ///</summary>
        public float getAngle(Vector3 v1, Vector3 v2)
        {
            // Returns atan2(dZ, dX) of v1 minus v2 in radians, from -pi to pi, ignoring Y; points
            // at the same X and Z give 0. Example: v1 (0, 0, 10) and v2 at the origin give pi/2.
            Vector3 d = v1 - v2;
            if (d.X == 0 && d.Z == 0)
            {
                return 0f;
            }
            else
            {
                return (float)Math.Atan2(d.Z, d.X);
            }
        }


        #endregion
    }
}
